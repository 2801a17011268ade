/*
 * Abstract base for attributes placed on properties. ModAssetCreatorHandleUtil finds these on an
 * object's public instance properties and calls Reset, Save and CheckConfigValid, passing the mod
 * asset, the property and the object that owns it.
 */
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 模组创造器处理特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class ModAssetCreatorHandleAttribute : Attribute
    {
        /// <summary>
        /// 标签
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Reset and Save take the same three arguments, so each subclass decides what to read from
        /// or write to the property.
        /// </summary>
        public abstract void Reset(ModAssetBase modAsset, PropertyInfo propertyInfo, object target);
        public abstract void Save(ModAssetBase modAsset, PropertyInfo propertyInfo, object target);

        /// <summary>
        /// 检查是否有效
        /// </summary>
        public abstract bool CheckConfigValid(ModAssetBase modAsset, PropertyInfo propertyInfo, object target);

    }
}
