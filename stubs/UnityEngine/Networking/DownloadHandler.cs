// Stand-in for Unity's download handlers: the bytes received, as text or decoded to a texture.
using System.Text;

namespace UnityEngine.Networking
{
    public partial class DownloadHandler
    {
        volatile byte[] m_Data;

        public byte[] data => m_Data;
        public string text => m_Data == null ? "" : Encoding.UTF8.GetString(m_Data);

        internal void ReceiveData(byte[] received) => m_Data = received;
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
    }
}
