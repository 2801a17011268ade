/*
 * Keeps a mod's settings in one JSON file under the mod folder as flat block, key and text
 * entries. The constructor reads the saved entries once. RegisterSettingBlock creates a block
 * seeded with that block's entries, and each property registered on it takes its saved text or
 * else keeps its default. Save writes only the registered properties, so saved entries whose block
 * or key is not registered again are dropped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 一个模组的设置，保存在 模组文件夹/ModSettings/Settings.json
    /// </summary>
    public sealed class ModSettings : IModSettings
    {
        private readonly string filePath;
        private readonly List<SavedValue> savedValues;
        private readonly List<ModSettingBlock> blocks = new List<ModSettingBlock>();

        public ModSettings(string modFolder)
        {
            filePath = Path.Combine(modFolder, ModConst.ModSettingFolder, ModConst.ModSettingFileName);
            // Entries are read only here, so later edits to the file are not picked up.
            savedValues = File.Exists(filePath) ? JsonUtility.FromJson<SettingsFile>(File.ReadAllText(filePath)).Values : new List<SavedValue>();
        }

        /// <summary>
        /// 设置块，供游戏的设置界面使用
        /// </summary>
        public IReadOnlyList<ModSettingBlock> Blocks => blocks;

        public IModSettingBlock RegisterSettingBlock(string name)
        {
            // A repeated name returns the existing block, so functions using the same name share
            // its properties.
            var block = blocks.Find(item => item.Name == name);
            if (block == null)
            {
                var values = new Dictionary<string, string>();
                // Later entries with the same block and key overwrite earlier ones.
                foreach (var savedValue in savedValues)
                    if (savedValue.Block == name)
                        values[savedValue.Key] = savedValue.Value;
                block = new ModSettingBlock(name, values);
                blocks.Add(block);
            }
            return block;
        }

        /// <summary>
        /// 保存所有属性的值
        /// </summary>
        public void Save()
        {
            // Every registered property is written, even one still at its default; for example,
            // the Level slider at 5 in block Sample gives Block Sample, Key Level, Value 5.
            var file = new SettingsFile();
            foreach (var block in blocks)
                foreach (var property in block.Properties)
                    file.Values.Add(new SavedValue { Block = block.Name, Key = property.Key, Value = property.ValueText });
            // Creates the settings folder on first save, which File.WriteAllText needs to exist.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, JsonUtility.ToJson(file));
        }

        [Serializable]
        private sealed class SettingsFile
        {
            /// <summary>
            /// A public field, because JsonUtility handles fields and not properties; the
            /// initialiser gives Save an empty list to fill.
            /// </summary>
            public List<SavedValue> Values = new List<SavedValue>();
        }

        [Serializable]
        private struct SavedValue
        {
            public string Block;
            public string Key;
            public string Value;
        }
    }

    /// <summary>
    /// 设置块
    /// </summary>
    public sealed class ModSettingBlock : IModSettingBlock
    {
        /// <summary>
        /// This block's saved text by key, taken from ModSettings once at creation.
        /// </summary>
        private readonly Dictionary<string, string> savedValues;
        private readonly List<SettingProperty> properties = new List<SettingProperty>();

        public ModSettingBlock(string name, Dictionary<string, string> savedValues)
        {
            Name = name;
            this.savedValues = savedValues;
        }

        public string Name { get; }
        public IReadOnlyList<SettingProperty> Properties => properties;

        public ISettingProperty<bool> RegisterToggle(string key, bool defaultValue) => Register(new SettingProperty<bool>(key, defaultValue));

        public ISettingProperty<int> RegisterNumberInt(string key, int defaultValue) => Register(new SettingProperty<int>(key, defaultValue));

        public ISettingProperty<float> RegisterNumberFloat(string key, float defaultValue) => Register(new SettingProperty<float>(key, defaultValue));

        public ISettingPropertySlider<int> RegisterSliderInt(string key, int defaultValue, int minValue, int maxValue) => Register(new SettingPropertySlider<int>(key, defaultValue, minValue, maxValue));

        public ISettingPropertySlider<float> RegisterSliderFloat(string key, float defaultValue, float minValue, float maxValue) => Register(new SettingPropertySlider<float>(key, defaultValue, minValue, maxValue));

        public ISettingPropertySelection<int> RegisterSelectionInt(string key, int defaultIndex, int[] selections) => Register(new SettingPropertySelection<int>(key, defaultIndex, selections));

        public ISettingPropertySelection<float> RegisterSelectionFloat(string key, int defaultIndex, float[] selections) => Register(new SettingPropertySelection<float>(key, defaultIndex, selections));

        public ISettingPropertySelection<string> RegisterSelectionString(string key, int defaultIndex, string[] selections) => Register(new SettingPropertySelection<string>(key, defaultIndex, selections));

        private TProperty Register<TProperty>(TProperty property) where TProperty : SettingProperty
        {
            // Saved text goes through ValueText, so it is parsed to the property's type, and text
            // that cannot be converted throws before the property is added. Registering a key
            // twice adds two properties, and both are saved.
            if (savedValues.TryGetValue(property.Key, out var valueText))
                property.ValueText = valueText;
            properties.Add(property);
            return property;
        }
    }

    /// <summary>
    /// 设置属性
    /// </summary>
    public abstract class SettingProperty : ISettingProperty
    {
        protected SettingProperty(string key)
        {
            Key = key;
        }

        public string Key { get; }
        public event Action OnValueChanged;

        /// <summary>
        /// 以不变区域文本表示的值，用于保存
        /// </summary>
        public abstract string ValueText { get; set; }

        protected void RaiseValueChanged() => OnValueChanged?.Invoke();
    }

    public class SettingProperty<TValue> : SettingProperty, ISettingProperty<TValue>
    {
        private TValue value;

        public SettingProperty(string key, TValue defaultValue) : base(key)
        {
            value = defaultValue;
        }

        /// <summary>
        /// 值，改变时触发 OnValueChanged
        /// </summary>
        public TValue Value
        {
            get => value;
            set
            {
                // An equal value is ignored, so OnValueChanged fires only on a real change.
                if (EqualityComparer<TValue>.Default.Equals(this.value, value))
                    return;
                this.value = value;
                RaiseValueChanged();
            }
        }

        public override string ValueText
        {
            // Invariant culture keeps saved text the same on every locale; for example, 0.5f is
            // written as 0.5, and true as True.
            get => Convert.ToString(value, CultureInfo.InvariantCulture);
            // Parsed with Convert.ChangeType; for example, "True" becomes true for a toggle and
            // "7" becomes 7 for an int slider, and text that does not fit the type throws.
            set => Value = (TValue)Convert.ChangeType(value, typeof(TValue), CultureInfo.InvariantCulture);
        }
    }

    public sealed class SettingPropertySlider<TValue> : SettingProperty<TValue>, ISettingPropertySlider<TValue>
    {
        /// <summary>
        /// Min and max are only stored; the value is never clamped, so saved text outside the range
        /// is kept as it is.
        /// </summary>
        public SettingPropertySlider(string key, TValue defaultValue, TValue minValue, TValue maxValue) : base(key, defaultValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public TValue MinValue { get; }
        public TValue MaxValue { get; }
    }

    /// <summary>
    /// 选择属性，值为选中的序号
    /// </summary>
    public sealed class SettingPropertySelection<TValue> : SettingProperty<int>, ISettingPropertySelection<TValue>
    {
        /// <summary>
        /// Value is the selected index and is saved as that number, so Mode with Easy and Hard at
        /// index 1 saves 1 and CurrentSelect gives Hard. The index is not range checked, so an
        /// out-of-range index makes CurrentSelect throw.
        /// </summary>
        public SettingPropertySelection(string key, int defaultIndex, TValue[] selections) : base(key, defaultIndex)
        {
            Selections = selections;
        }

        public TValue[] Selections { get; }
        public TValue CurrentSelect => Selections[Value];
    }
}
