/*
 * Unit of mod behaviour with a description, setup from a mod context, and disposal.
 */
namespace ModFrameworkNs.Publish
{
    public interface IModFunction
    {
        string GetDescription();
        void Init(IModContext context);
        void Dispose();
    }
}
