/*
 * Extension that wraps a value with a mod location as an MUV.
 */
namespace ModFrameworkNs.Publish
{
    public static class ModUtil
    {
        public static MUV<TValue> ToMUV<TValue>(this ModLocation modLocation, TValue value)
        {
            return new MUV<TValue>(modLocation, value);
        }
    }
}
