/*
 * Script asset whose metadata names an entry DLL; LoadFunctions loads it and creates an instance
 * of each concrete IModFunction type it defines. The nested Creator edits the entry path and
 * copies that file when saving. Disposing the asset clears the function list and drops the
 * assembly reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    public sealed class ScriptModAsset : ModAssetBase<ScriptModAssetMetadata>
    {
        public const string TypeString = "Script";

        public sealed class Creator : ModAssetCreatorTM<ScriptModAsset>
        {
            public override string AssetType => TypeString;
            public string EntryPath { get; set; }

            protected override void OnReset()
            {
                // The null-conditional chain lets Reset run before any asset or metadata exists,
                // passing null on to the helper.
                EntryPath = GetExistFilePathOrEmpty(modAsset?.GenericMetadata?.Entry);
            }
            protected override void OnSave()
            {
                // Unlike OnReset, this dereferences modAsset and its metadata directly, so an
                // asset must be set before saving; the returned path replaces EntryPath and the
                // out argument rewrites the stored entry.
                EntryPath = TryCopyFileToLocalByFileName(EntryPath, out modAsset.GenericMetadata.Entry);
            }
            protected override void OnClone()
            {
            }
        }

        /// <summary>
        /// ModFunctions returns this same instance, so callers see it cleared on reload or dispose.
        /// </summary>
        private readonly List<IModFunction> modFunctions = new List<IModFunction>();
        private Assembly assembly;
        public List<IModFunction> ModFunctions => modFunctions;

        public void LoadFunctions()
        {
            // Cleared first so repeated calls do not accumulate; each early return below leaves it
            // empty.
            modFunctions.Clear();
            var entryDllFilePath = GetFilePath(metadata.Entry);
            if (!File.Exists(entryDllFilePath)) return;

            // 加载 dll
            // Load dll
            LoadAssembly(entryDllFilePath);

            // 检查是否加载成功
            // Check if load successfully
            if (assembly == null) return;

            // 检查是否为 ModAssembly (拥有 [ModEntry] 标记)
            // Check if it is a ModAssembly (marked with [ModEntry])
            if (!assembly.IsDefined(typeof(ModEntryAttribute))) return;

            var type = typeof(IModFunction);
            Type[] types;
            try
            {
                // GetTypes can throw when dependent types fail to load; the whole load is then
                // abandoned with nothing added.
                types = assembly.GetTypes();
            } catch (Exception ex)
            {
                Debug.LogError("Failed to load mod function: " + ex);
                return;
            }
            foreach (var subType in types)
            {
                // Interfaces also report as abstract, so interfaces derived from IModFunction are
                // skipped along with abstract classes.
                if (subType.IsAbstract) continue;

                // 寻找所有继承 IModFunction 的类型
                // Find all types that inherit IModFunction
                if (!type.IsAssignableFrom(subType)) continue;

                // 创建实例
                // Create instance
                IModFunction function = null;
                try
                {
                    // Needs a public parameterless constructor; a throwing constructor is logged
                    // and that type skipped while the loop continues.
                    function = Activator.CreateInstance(subType) as IModFunction;
                } catch (Exception ex)
                {
                    UnityEngine.Debug.LogException(ex);
                }
                if (function == null) continue;
                modFunctions.Add(function);
            }
        }
        private Assembly LoadAssembly(string dllPath)
        {
            // Reset first so a failed load leaves the field null, which LoadFunctions checks,
            // rather than a previous assembly.
            assembly = null;
            try
            {
                // 加载 dll
                // Load dll
                assembly = Assembly.LoadFile(dllPath);
            } catch (Exception ex)
            {
                // 加载失败
                // Load failed
                UnityEngine.Debug.LogException(ex);
            }
            return assembly;
        }
        protected override void OnDispose()
        {
            DisposeAssembly();
            modFunctions.Clear();
            base.OnDispose();
        }

        public void DisposeAssembly()
        {
            // Only drops the reference held here.
            assembly = null;
        }
    }
}
