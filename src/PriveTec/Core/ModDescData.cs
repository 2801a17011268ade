/*
 * Names and descriptions for each language live in dictionaries at runtime. Unity does not
 * serialize dictionaries, so the serialization callbacks copy them into lists of language and
 * value pairs before saving, and back into the dictionaries after loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 模组描述数据
    /// </summary>
    [Serializable]
    public sealed class ModDescData : ISerializationCallbackReceiver
    {
        [SerializeField] private List<LanguageData> nameArr = new List<LanguageData>();

        [SerializeField] private List<LanguageData> descArr = new List<LanguageData>();

        private Dictionary<ModLanguageType, string> nameDict = new Dictionary<ModLanguageType, string>();

        private Dictionary<ModLanguageType, string> descDict = new Dictionary<ModLanguageType, string>();

        public string GetName(ModLanguageType steamLanguageType)
        {
            // A language with no entry gives an empty string rather than null. There is no
            // fallback to another language.
            return nameDict.GetValueOrDefault(steamLanguageType, "");
        }

        public string GetDesc(ModLanguageType steamLanguageType)
        {
            return descDict.GetValueOrDefault(steamLanguageType, "");
        }

        public void SetName(ModLanguageType steamLanguageType, string name)
        {
            nameDict[steamLanguageType] = name;
        }

        public void SetDesc(ModLanguageType steamLanguageType, string desc)
        {
            descDict[steamLanguageType] = desc;
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            nameArr.Clear();
            descArr.Clear();
            foreach (var (key, value) in nameDict)
                if (!string.IsNullOrEmpty(value))
                    nameArr.Add(new LanguageData { LanguageType = key, Value = value });
            foreach (var (key, value) in descDict)
                if (!string.IsNullOrEmpty(value))
                    descArr.Add(new LanguageData { LanguageType = key, Value = value });
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // Loading adds to the dictionaries without clearing them. If the list repeats a
            // language, the later entry wins.
            foreach (var item in nameArr) nameDict[item.LanguageType] = item.Value;
            foreach (var item in descArr) descDict[item.LanguageType] = item.Value;
        }

        [Serializable]
        private struct LanguageData
        {
            public ModLanguageType LanguageType;
            public string Value;
        }
    }
}
