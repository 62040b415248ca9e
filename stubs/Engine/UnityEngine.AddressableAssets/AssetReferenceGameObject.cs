// Stand-in for UnityEngine.AddressableAssets.AssetReferenceGameObject: a reference to a prefab.
using System;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject(string guid) : base(guid)
        {
        }
    }
}
