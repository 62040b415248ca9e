// Stand-in for UnityEngine.AddressableAssets.AssetReference: a serialized key (AssetGUID) of an addressable asset, loaded through Addressables.
using System;
using System.ComponentModel;
using System.Globalization;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    // The converter lets data files (Newtonsoft.Json) write an asset reference as its key string.
    [Serializable]
    [TypeConverter(typeof(AssetReferenceConverter))]
    public class AssetReference
    {
        string m_AssetGUID = "";
        AsyncOperationHandle m_Operation;

        public AssetReference()
        {
        }

        public AssetReference(string guid)
        {
            m_AssetGUID = guid ?? "";
        }

        public virtual object RuntimeKey => m_AssetGUID;

        public virtual string AssetGUID => m_AssetGUID;

        /// <summary>
        /// Any non-empty key counts as valid here; Addressables also requires the key, minus any
        /// sub-object suffix, to parse as a GUID.
        /// </summary>
        public virtual bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);

        public bool IsDone => m_Operation.IsDone;

        /// <summary>
        /// Loading again here just replaces the kept handle; Addressables logs an error and returns
        /// an invalid handle while the first is valid.
        /// </summary>
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            var handle = Addressables.LoadAssetAsync<TObject>(RuntimeKey);
            m_Operation = handle;
            return handle;
        }

        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false)
            => Addressables.InstantiateAsync(RuntimeKey, parent, instantiateInWorldSpace);

        public virtual void ReleaseInstance(GameObject obj) => Addressables.ReleaseInstance(obj);

        public override string ToString() => "[" + m_AssetGUID + "]";
    }

    /// <summary>Converts an asset reference of the given type to and from its key string.</summary>
    internal sealed class AssetReferenceConverter : TypeConverter
    {
        readonly Type m_Type;

        public AssetReferenceConverter(Type type)
        {
            m_Type = type;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            => value is string key ? Activator.CreateInstance(m_Type, key) : base.ConvertFrom(context, culture, value);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            => destinationType == typeof(string) && value is AssetReference reference ? reference.AssetGUID : base.ConvertTo(context, culture, value, destinationType);
    }
}
