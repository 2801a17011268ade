/*
 * Read side of one setting: a key and change event, a typed value, slider bounds, and selection
 * choices; the covariant type parameter lets, for example, a string property be used as an object
 * one.
 */
using System;

namespace ModFrameworkNs.Publish
{
    public interface ISettingProperty
    {
        string Key { get; }
        event Action OnValueChanged;
    }
    public interface ISettingProperty<out TValue> : ISettingProperty
    {
        TValue Value { get; }
    }
    public interface ISettingPropertySlider<out TValue> : ISettingProperty<TValue>
    {
        TValue MinValue { get; }
        TValue MaxValue { get; }
    }
    /// <summary>
    /// Its inherited Value is an int, while CurrentSelect and Selections carry the element type.
    /// </summary>
    public interface ISettingPropertySelection<out TValue> : ISettingProperty<int>
    {
        TValue CurrentSelect { get; }
        TValue[] Selections { get; }
    }
}
