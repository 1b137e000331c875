// Stand-in for Unity's WWWForm: fields posted as application/x-www-form-urlencoded.
using System.Net;
using System.Text;

namespace UnityEngine
{
    public partial class WWWForm
    {
        readonly StringBuilder m_Fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (m_Fields.Length > 0)
                m_Fields.Append('&');
            m_Fields.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
        }

        public byte[] data => Encoding.UTF8.GetBytes(m_Fields.ToString());
    }
}
