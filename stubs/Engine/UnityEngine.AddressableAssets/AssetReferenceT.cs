// Stand-in for UnityEngine.AddressableAssets.AssetReferenceT<TObject>: an asset reference restricted to one asset type.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid)
        {
        }

        public virtual AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
    }
}
