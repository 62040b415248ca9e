// Stand-in for UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus: how an Addressables operation ended (here they all succeed).
namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None = 0,
        Succeeded = 1
    }
}
