// Stand-in for Unity's download and upload handlers: the bytes received (as text, or decoded to a texture) and sent.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public partial class DownloadHandler : IDisposable
    {
        volatile byte[] m_Data;

        public bool isDone => m_Data != null;
        public byte[] data => m_Data;
        public string text => m_Data == null ? "" : Encoding.UTF8.GetString(m_Data);

        protected internal virtual void ReceiveData(byte[] received) => m_Data = received;

        public virtual void Dispose() { }
    }

    public sealed partial class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed partial class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;
        bool m_Decoded;

        public Texture2D texture
        {
            get
            {
                if (!m_Decoded && data != null)
                {
                    m_Decoded = true;
                    var tex = new Texture2D(2, 2);
                    m_Texture = tex.LoadImage(data) ? tex : null;
                }
                return m_Texture;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public partial class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public virtual void Dispose() { }
    }

    public sealed partial class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
