// Stand-in for Unity's UnityWebRequest: real HTTP through one shared HttpClient, run on a task a coroutine waits on.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        string m_Url;
        volatile bool m_Done;
        bool m_Sent;
        CancellationTokenSource m_Cancel;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url
        {
            get => m_Url;
            set => m_Url = value != null && !value.Contains("://") ? "http://" + value : value;
        }

        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public bool isDone => m_Done;
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var upload = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }

        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Sent)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its fields cannot be altered");
            m_Sent = true;
            m_Cancel = new CancellationTokenSource();
            if (timeout > 0)
                m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            Task.Run(Run);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Run()
        {
            try
            {
                using var request = new HttpRequestMessage(new HttpMethod(method), new Uri(m_Url));
                if (uploadHandler != null)
                {
                    request.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
                    if (uploadHandler.contentType != null)
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in m_Headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                using var response = await s_Client.SendAsync(request, m_Cancel.Token);
                byte[] body = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                responseCode = (long)response.StatusCode;
                downloadHandler?.ReceiveData(body);
                if (responseCode >= 400)
                    error = "HTTP/" + response.Version.ToString(2) + " " + responseCode + " " + response.ReasonPhrase;
            }
            catch (OperationCanceledException)
            {
                Fail(m_Cancel.IsCancellationRequested && timeout > 0 ? "Request timeout" : "Request aborted");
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

        void Fail(string message)
        {
            responseCode = 0;
            isNetworkError = true;
            error = message;
        }

        public void Abort() => m_Cancel?.Cancel();

        public void Dispose()
        {
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }
}
