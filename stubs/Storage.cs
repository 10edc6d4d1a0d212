// Stand-in for Microsoft.Xna.Framework.Storage, which no served package holds. ScreenManager
// keeps a field of this type; files go through the EasyStorage replacement instead.
namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
    }
}
