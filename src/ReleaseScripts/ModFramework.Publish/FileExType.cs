/*
 * Enumerates file kinds: any, image, sprite or plain file.
 */
namespace ModFrameworkNs.Publish
{
    public enum FileExType
    {
        Any,
        Image,
        Sprite,
        File,
    }
}
