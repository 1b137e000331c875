// Stand-in for Unity's UnityWebRequestAsyncOperation: done when its request has finished.
namespace UnityEngine.Networking
{
    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest m_Request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { m_Request = request; }

        public override bool isDone => m_Request.isDone;
    }
}
