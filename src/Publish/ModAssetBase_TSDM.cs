/*
 * Adds a runtime TData that is built lazily from SerializeData through ReadFromSerializeData.
 * ResetData and Dispose drop it, and destroy it first if it is a Unity object, so the next Data
 * read rebuilds it from the serialized form.
 */
namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 模组资源
    /// </summary>
    public abstract class ModAssetBase<TData, TSerializeData, TAssetMetadata> : ModAssetBase<TSerializeData, TAssetMetadata>
        where TAssetMetadata : ModAssetBasicMetadata, new()
        where TSerializeData : new()
    {
        protected TData data;

        /// <summary>
        /// 从序列化数据里读取数据到内存中
        /// </summary>
        protected abstract TData ReadFromSerializeData(TSerializeData serializeData);

        public TData Data
        {
            get
            {
                // If ReadFromSerializeData returns null, the build runs again on the next read.
                data ??= ReadFromSerializeData(SerializeData);
                return data;
            }
            set
            {
                data = value;
            }
        }

        public override void ResetData()
        {
            base.ResetData();
            // A Unity object would stay alive after the field is cleared, so it is destroyed
            // explicitly.
            if (data is UnityEngine.Object unityObj)
            {
                UnityEngine.Object.DestroyImmediate(unityObj, true);
            }
            data = default;
        }
        protected override void OnDispose()
        {
            base.OnDispose();
            DestroyData();
        }

        public void DestroyData()
        {
            if (data is UnityEngine.Object unityObj)
            {
                UnityEngine.Object.DestroyImmediate(unityObj, true);
            }
            data = default;
        }
    }
}
