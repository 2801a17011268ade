/*
 * Keeps serialized data in a JSON file at DataPath. It is read lazily on first access and written
 * out on every assignment. The nested creator copies it from the asset when reset and writes it
 * back when saved.
 */
namespace ModFrameworkNs.Publish
{
    public abstract class ModAssetBase<TSerializeData, TAssetMetadata> : ModAssetBase<TAssetMetadata>
        where TAssetMetadata : ModAssetBasicMetadata, new()
        where TSerializeData : new()
    {
        protected TSerializeData serializeData;

        public TSerializeData SerializeData
        {
            get
            {
                if (serializeData == null)
                {
                    // A null result, such as from a missing file, is read again on the next
                    // access.
                    serializeData = this.FromJsonFile<TSerializeData>(DataPath);
                }
                return serializeData;
            }
            set
            {
                serializeData = value;
                // Each assignment writes the file at once; null writes "{}".
                this.ToJsonFile(DataPath, value);
            }
        }

        public abstract string DataPath { get; }

        public abstract class ModAssetCreatorTSM<TAsset> : ModAssetBase<TAssetMetadata>.ModAssetCreatorTM<TAsset>
            where TAsset : ModAssetBase<TSerializeData, TAssetMetadata>, new()
        {
            public TSerializeData SerializeData
            {
                get;
                set;
            }

            protected override void OnReset()
            {
                // A new asset with no modAsset starts from default data.
                this.SerializeData = modAsset != null ? modAsset.SerializeData : default;
            }

            protected override void OnSave()
            {
                modAsset.SerializeData = this.SerializeData;
            }
        }
    }
}
