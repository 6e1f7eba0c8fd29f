/*
 * Caches, on a background task, the file list of the installed package's asset folder, then maps
 * display names to asset paths. LoadFilesAsync must have completed before ResolvePackagePath runs,
 * because resolution reads only the cached list and never touches storage.
 */
namespace Connections {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Windows.ApplicationModel;
    using Windows.Storage;

    public static class PackageFiles {
        public static System.Threading.Tasks.Task LoadFilesAsync() {
            return System.Threading.Tasks.Task.Run(async () => {
                    // The flag is set only after both awaits succeed, so a failed load leaves it
                    // false and a later call tries again.
                    if (!PackageFiles.filesLoaded) {
                        StorageFolder packageFolder = await Package.Current.InstalledLocation.GetFolderAsync("AssetsShareFolder");
                        PackageFiles.files = await packageFolder.GetFilesAsync();
                        PackageFiles.filesLoaded = true;
                    }

                });
        }

        public static bool FilesLoaded {
            get { return filesLoaded; }
        }

        public static string ResolvePackagePath(string name) {
            // Spaces are removed and the name is lower-cased, so "Home Server" becomes
            // "homeserver.png", which resolves to "/AssetsShareFolder/homeserver.png".
            string fileName = name.Replace(" ", "").ToLower() + ".png";

            if (PackageFiles.files.SingleOrDefault(file => file.Name == fileName) != null) {
                return System.String.Format("/AssetsShareFolder/{0}", fileName);
            } else {
                // An empty string means no packaged image matches the name.
                return "";
            }
        }

        private static System.Collections.Generic.IReadOnlyList<global::Windows.Storage.StorageFile> files;

        private static bool filesLoaded;
    }
}
