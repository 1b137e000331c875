// Stand-in for Unity's UnityWebRequestAsyncOperation: done when its request has finished.
namespace UnityEngine.Networking
{
    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }

        public override bool isDone => webRequest.isDone;

        public override float progress => webRequest.isDone ? 1f : 0f;
    }
}
