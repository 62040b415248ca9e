// Stand-in for UnityEngine.AddressableAssets.ResourceLocators.IResourceLocator: a catalog of keys (there is no catalog here).
namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        string LocatorId { get; }
    }
}
