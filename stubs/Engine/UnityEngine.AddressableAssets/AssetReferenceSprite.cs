// Stand-in for UnityEngine.AddressableAssets.AssetReferenceSprite: a reference to a sprite.
using System;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReferenceSprite : AssetReferenceT<Sprite>
    {
        public AssetReferenceSprite(string guid) : base(guid)
        {
        }
    }
}
