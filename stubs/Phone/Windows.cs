// Stand-in for the phone platform (WinRT's Windows.* namespaces): storage items are the files and
// folders of this machine, the package's installed location is the program's folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Windows.Storage
{
    public interface IStorageItem
    {
        string Name { get; }

        string Path { get; }
    }

    public sealed class StorageFolder : IStorageItem
    {
        internal StorageFolder(string path)
        {
            Path = path;
        }

        public string Name
        {
            get { return System.IO.Path.GetFileName(Path); }
        }

        public string Path { get; }

        public Task<StorageFolder> GetFolderAsync(string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            if (!Directory.Exists(path))
            {
                throw new FileNotFoundException("The folder " + path + " does not exist.");
            }
            return Task.FromResult(new StorageFolder(path));
        }

        public Task<IReadOnlyList<StorageFile>> GetFilesAsync()
        {
            IReadOnlyList<StorageFile> files = Directory.GetFiles(Path).Select(file => new StorageFile(file)).ToList();
            return Task.FromResult(files);
        }
    }

    public sealed class StorageFile : IStorageItem
    {
        internal StorageFile(string path)
        {
            Path = path;
        }

        public string Name
        {
            get { return System.IO.Path.GetFileName(Path); }
        }

        public string Path { get; }
    }
}

namespace Windows.ApplicationModel
{
    public sealed class Package
    {
        public static Package Current { get; } = new Package();

        public Windows.Storage.StorageFolder InstalledLocation { get; } = new Windows.Storage.StorageFolder(AppContext.BaseDirectory);
    }
}

namespace Windows.ApplicationModel.DataTransfer.ShareTarget
{
    public sealed class ShareOperation
    {
    }
}

namespace Windows.ApplicationModel.Activation
{
    public sealed class ShareTargetActivatedEventArgs
    {
        public Windows.ApplicationModel.DataTransfer.ShareTarget.ShareOperation ShareOperation { get; set; }
    }
}
