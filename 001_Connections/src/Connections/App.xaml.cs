/*
 * Exposes one static AppResources instance through an instance property, so every ResourceProvider
 * object returns that same shared object.
 */
using ShareFolder.Resources;

namespace Connections
{
    public sealed class ResourceProvider
    {
        private static global::ShareFolder.Resources.AppResources localizedResources = new ShareFolder.Resources.AppResources();
        public global::ShareFolder.Resources.AppResources LocalizedResources
        {
            get
            {
                return ResourceProvider.localizedResources;
            }
        }
    }
}
