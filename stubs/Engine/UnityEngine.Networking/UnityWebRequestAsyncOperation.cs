// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation: the sending of a request (already done here).
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }

        public bool isDone => true;
    }
}
