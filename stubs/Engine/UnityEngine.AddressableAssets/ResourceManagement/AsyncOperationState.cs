// Stand-in engine internal: the shared state behind Addressables' AsyncOperationHandle values (loads complete at once and succeed).
namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal sealed class AsyncOperationState
    {
        public readonly object Result;
        public bool Valid = true;

        public AsyncOperationState(object result)
        {
            Result = result;
        }
    }
}
