/*
 * Named group of settings where each Register call declares a keyed value with its default and
 * returns a property to read it and watch for changes.
 */
namespace ModFrameworkNs.Publish
{
    public interface IModSettingBlock
    {
        ISettingProperty<bool> RegisterToggle(string key, bool defaultValue);

        ISettingProperty<int> RegisterNumberInt(string key, int defaultValue);
        ISettingProperty<float> RegisterNumberFloat(string key, float defaultValue);

        ISettingPropertySlider<int> RegisterSliderInt(string key, int defaultValue, int minValue, int maxValue);
        ISettingPropertySlider<float> RegisterSliderFloat(string key, float defaultValue, float minValue, float maxValue);

        /// <summary>
        /// Selection settings take the choices as an array and the default as an index into that
        /// array, not as a value.
        /// </summary>
        ISettingPropertySelection<int> RegisterSelectionInt(string key, int defaultIndex, int[] selections);
        ISettingPropertySelection<float> RegisterSelectionFloat(string key, int defaultIndex, float[] selections);
        ISettingPropertySelection<string> RegisterSelectionString(string key, int defaultIndex, string[] selections);
    }
}
