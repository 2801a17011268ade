/*
 * BootableModFunctionBase moves a function through NotInitialized, then NotEnabled, then Enabled,
 * and registers its asset dictionaries on Enable and unregisters them on Disable. ModFunctionBase
 * only tracks whether Init has run. ModFunctionFactory finds concrete factory subclasses in each
 * registered assembly by reflection and asks each one to add functions for a mod. Subclasses put
 * their logic in the On* hooks, and the public methods ignore calls made in the wrong state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ModFrameworkNs.Publish;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    ///     可引导模组功能
    /// </summary>
    public abstract class BootableModFunctionBase : IBootableModFunction
    {
        /// <summary>
        /// Dictionaries added through ReigsterUsedModAssetDict. Each gets the mod's assets on
        /// Enable and loses them on Disable.
        /// </summary>
        private readonly List<IModAssetDict> usedModAssetDicts = new List<IModAssetDict>();

        /// <summary>
        ///     框架上下文
        /// </summary>
        protected IModContext context;

        private BootableModFunctionState state;

        public BootableModFunctionState State => state;

        /// <summary>
        ///     获取模组功能的描述
        /// </summary>
        public string GetDescription()
        {
            // Falls back to the concrete type name when the hook returns null or empty.
            var returnValue = OnGetDescription();
            if (string.IsNullOrEmpty(returnValue))
                return GetType().Name;
            return returnValue;
        }

        /// <summary>
        ///     初始化
        /// </summary>
        /// <param name="context">框架上下文</param>
        public void Init(IModContext context)
        {
            // The context is replaced on every call, but OnInit runs only from NotInitialized,
            // which means the first Init or the first one after Dispose.
            this.context = context;
            if (state != BootableModFunctionState.NotInitialized)
                return;

            state = BootableModFunctionState.NotEnabled;
            OnInit();
        }

        /// <summary>
        ///     启用
        /// </summary>
        public void Enable()
        {
            // Works only from NotEnabled, so calling Enable before Init does nothing.
            if (state != BootableModFunctionState.NotEnabled)
                return;

            // The state changes before registration and OnEnable run, so a dictionary added during
            // OnEnable is registered at once by ReigsterUsedModAssetDict.
            state = BootableModFunctionState.Enabled;
            foreach (var usedModAssetDict in usedModAssetDicts)
                usedModAssetDict.RegisterAllModAssets(context.Mod);

            OnEnable();
        }

        /// <summary>
        ///     关闭
        /// </summary>
        public void Disable()
        {
            if (state != BootableModFunctionState.Enabled)
                return;

            state = BootableModFunctionState.NotEnabled;
            // OnDisable runs before the dictionaries are emptied, which is the reverse of Enable,
            // so the hook still sees the mod's assets.
            OnDisable();

            foreach (var usedModAssetDict in usedModAssetDicts)
                usedModAssetDict.UnregisterAllModAssets(context.Mod);
        }

        /// <summary>
        ///     销毁
        /// </summary>
        public void Dispose()
        {
            if (state == BootableModFunctionState.NotInitialized)
                return;

            // Disposing from Enabled first runs the full Disable path, so OnDisable and
            // unregistration finish before OnDispose.
            if (state == BootableModFunctionState.Enabled)
                Disable();

            state = BootableModFunctionState.NotInitialized;
            // The list is emptied, so after a new Init the dictionaries must be registered again,
            // for example in OnInit.
            usedModAssetDicts.Clear();
            OnDispose();
        }

        protected void ReigsterUsedModAssetDict(IModAssetDict modAssetDict)
        {
            usedModAssetDicts.Add(modAssetDict);
            // A dictionary added while already enabled is filled at once instead of waiting for
            // the next Enable.
            if (state == BootableModFunctionState.Enabled)
                modAssetDict.RegisterAllModAssets(context.Mod);
        }

#region Other

        /// <summary>
        /// 在让模组功能初始化时调用
        /// </summary>
        protected virtual void OnInit()
        {
        }

        /// <summary>
        /// 在让模组功能启用时调用
        /// </summary>
        protected virtual void OnEnable()
        {
        }

        /// <summary>
        /// 在让模组功能关闭时调用
        /// </summary>
        protected virtual void OnDisable()
        {
        }

        /// <summary>
        /// 在让模组功能销毁时调用
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        protected virtual string OnGetDescription()
        {
            return default;
        }

#endregion
    }

    /// <summary>
    ///     模组功能
    /// </summary>
    public abstract class ModFunctionBase : IModFunction
    {
        protected bool isInited;

        /// <summary>
        ///     框架上下文
        /// </summary>
        protected IModContext context;

        /// <summary>
        ///     获取模组功能的描述
        /// </summary>
        public string GetDescription()
        {
            var returnValue = OnGetDescription();
            if (string.IsNullOrEmpty(returnValue))
                return GetType().Name;
            return returnValue;
        }

        /// <summary>
        ///     初始化
        /// </summary>
        /// <param name="context">框架上下文</param>
        public void Init(IModContext context)
        {
            this.context = context;
            // The context is updated even on a repeat call, but OnInit does not run again.
            if (isInited)
                return;

            OnInit();

            // The flag is set only after OnInit returns. If OnInit throws, the function stays
            // uninitialized and a later Init calls OnInit again.
            isInited = true;
        }

        /// <summary>
        ///     销毁
        /// </summary>
        public void Dispose()
        {
            if (!isInited)
                return;

            // The flag is cleared before OnDispose, so a second Dispose returns early even if
            // OnDispose threw.
            isInited = false;
            OnDispose();
        }

        /// <summary>
        /// 在让模组功能初始化时调用
        /// </summary>
        protected virtual void OnInit()
        {
        }

        /// <summary>
        /// 在让模组功能销毁时调用
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        /// <summary>
        /// 在让模组功能返回对应的描述文本
        /// </summary>
        protected virtual string OnGetDescription()
        {
            return default;
        }
    }

    /// <summary>
    ///     模组功能工厂
    /// </summary>
    public abstract class ModFunctionFactory
    {
        /// <summary>
        /// Factory instances grouped by the assembly they came from. An assembly's presence here
        /// marks it as scanned.
        /// </summary>
        private static readonly Dictionary<Assembly, List<ModFunctionFactory>> factories =
            new Dictionary<Assembly, List<ModFunctionFactory>>();

        static ModFunctionFactory()
        {
            // Scanning this class's own assembly picks up factories declared in it, such as the
            // nested Factory in ScriptModFunction.
            RegisterAssembly(typeof(ModFunctionFactory).Assembly);
        }

        /// <summary>
        ///     创建功能
        /// </summary>
        /// <param name="mod">模组</param>
        /// <param name="functions">功能集合</param>
        public abstract void CreateFunctions(IMod mod, ICollection<IModFunction> functions);

        public static void RegisterAssembly(Assembly assembly)
        {
            if (factories.TryGetValue(assembly, out _))
                return;

            var assemblyFactories = new List<ModFunctionFactory>();
            factories[assembly] = assemblyFactories;
            var factoryType = typeof(ModFunctionFactory);
            var types = assembly.GetTypes();
            foreach (var type in types)
                if (!type.IsAbstract && !type.IsGenericType && type.IsSubclassOf(factoryType))
                    try
                    {
                        if (Activator.CreateInstance(type) is not ModFunctionFactory factory)
                            continue;

                        assemblyFactories.Add(factory);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"创建模组功能工厂[{type.FullName}]失败, {e}");
                    }
        }

        /// <summary>
        ///     尝试创建模组功能
        /// </summary>
        public static void TryCreateFunctions(IMod mod, ICollection<IModFunction> functions)
        {
            // Every factory from every registered assembly is asked. Each factory decides for
            // itself whether to add anything for this mod.
            foreach (var (_, assemblyFactories) in factories)
                foreach (var factory in assemblyFactories)
                    factory.CreateFunctions(mod, functions);
        }
    }
}
