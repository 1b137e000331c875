// Stand-in for Unity's UnityWebRequest: real HTTP through one shared HttpClient, run on a task a coroutine waits on.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly string m_Url;
        readonly WWWForm m_Form;
        long m_ResponseCode;
        volatile bool m_Done;

        internal UnityWebRequest(string url, DownloadHandler downloadHandler, WWWForm form)
        {
            m_Url = url != null && !url.Contains("://") ? "http://" + url : url;
            this.downloadHandler = downloadHandler;
            m_Form = form;
        }

        public DownloadHandler downloadHandler { get; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => m_ResponseCode >= 400;
        public bool isDone => m_Done;
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandler(), null);

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, new DownloadHandler(), formData);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task.Run(Run);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Run()
        {
            try
            {
                using var request = new HttpRequestMessage(m_Form != null ? HttpMethod.Post : HttpMethod.Get, new Uri(m_Url));
                if (m_Form != null)
                {
                    request.Content = new ByteArrayContent(m_Form.data);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                using var response = await s_Client.SendAsync(request);
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                m_ResponseCode = (long)response.StatusCode;
                downloadHandler.ReceiveData(body);
                if (m_ResponseCode >= 400)
                    error = "HTTP/" + response.Version.ToString(2) + " " + m_ResponseCode + " " + response.ReasonPhrase;
            }
            catch (HttpRequestException e) when (e.InnerException is SocketException se)
            {
                Fail(se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData
                    ? "Cannot resolve destination host" : "Cannot connect to destination host");
            }
            catch (Exception e)
            {
                Fail(e.Message);
            }
            finally
            {
                m_Done = true;
            }
        }

        // Releases what was received.
        public void Dispose() => downloadHandler.ReceiveData(null);

        void Fail(string message)
        {
            m_ResponseCode = 0;
            isNetworkError = true;
            error = message;
        }
    }
}
