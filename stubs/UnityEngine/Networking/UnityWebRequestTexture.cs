// Stand-in for Unity's UnityWebRequestTexture: a GET whose body is decoded to a Texture2D.
namespace UnityEngine.Networking
{
    public static partial class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, new DownloadHandlerTexture(), null);
    }
}
