// Stand-in for the phone platform (WinRT's Windows.* namespaces): storage items are the files and
// folders of this machine, the package's installed location is the program's folder, the app's
// local folder is its isolated storage. Phone paths ('\'-separated) are read with this machine's
// separator.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public enum StorageItemTypes { None = 0, File = 1, Folder = 2 }

    public enum FileAccessMode { Read = 0, ReadWrite = 1 }

    /// <summary>
    /// Unlike the platform's enum, this one has no GenerateUniqueName (0), so no method in this
    /// stub ever picks a new name when names clash.
    /// </summary>
    public enum CreationCollisionOption { ReplaceExisting = 1, FailIfExists = 2, OpenIfExists = 3 }

    /// <summary>
    /// The platform's IStorageItem also declares Attributes, RenameAsync and DeleteAsync; this
    /// interface leaves them out, so code holding only an IStorageItem cannot rename or delete it
    /// here.
    /// </summary>
    public interface IStorageItem
    {
        string Name { get; }

        string Path { get; }

        DateTimeOffset DateCreated { get; }

        bool IsOfType(StorageItemTypes type);

        Task<BasicProperties> GetBasicPropertiesAsync();
    }

    /// <summary>The app's own data; its local folder is the app's isolated storage, as on the phone.</summary>
    public sealed class ApplicationData
    {
        public static ApplicationData Current { get; } = new ApplicationData();

        public StorageFolder LocalFolder
        {
            get
            {
                // IsolatedStorageFile keeps its folder to itself: the one way to reach it is its
                // non-public RootDirectory.
                PropertyInfo root = typeof(IsolatedStorageFile).GetProperty("RootDirectory", BindingFlags.NonPublic | BindingFlags.Instance);
                if (root == null)
                {
                    throw new NotSupportedException("This runtime does not tell where isolated storage is.");
                }
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    return new StorageFolder(global::System.IO.Path.TrimEndingDirectorySeparator((string)root.GetValue(store)));
                }
            }
        }
    }

    public sealed class StorageFolder : IStorageItem
    {
        internal StorageFolder(string path)
        {
            Path = path;
        }

        public string Name
        {
            get { return global::System.IO.Path.GetFileName(Path); }
        }

        public string Path { get; private set; }

        public DateTimeOffset DateCreated
        {
            get { return Directory.GetCreationTime(Path); }
        }

        public bool IsOfType(StorageItemTypes type)
        {
            return type == StorageItemTypes.Folder;
        }

        public Task<BasicProperties> GetBasicPropertiesAsync()
        {
            return Task.FromResult(new BasicProperties { ItemDate = DateCreated });
        }

        public static Task<StorageFolder> GetFolderFromPathAsync(string path)
        {
            path = StoragePath.Local(path);
            if (!Directory.Exists(path))
            {
                throw new FileNotFoundException("The folder " + path + " does not exist.");
            }
            return Task.FromResult(new StorageFolder(path));
        }

        public Task<StorageFolder> GetFolderAsync(string name)
        {
            return GetFolderFromPathAsync(StoragePath.Combine(Path, name));
        }

        public Task<StorageFile> GetFileAsync(string name)
        {
            return StorageFile.GetFileFromPathAsync(StoragePath.Combine(Path, name));
        }

        public Task<IReadOnlyList<StorageFile>> GetFilesAsync()
        {
            IReadOnlyList<StorageFile> files = Directory.GetFiles(Path).Select(file => new StorageFile(file)).ToList();
            return Task.FromResult(files);
        }

        public Task<IReadOnlyList<StorageFolder>> GetFoldersAsync()
        {
            IReadOnlyList<StorageFolder> folders = Directory.GetDirectories(Path).Select(folder => new StorageFolder(folder)).ToList();
            return Task.FromResult(folders);
        }

        public Task<IReadOnlyList<IStorageItem>> GetItemsAsync()
        {
            IReadOnlyList<IStorageItem> items = Directory.GetDirectories(Path).Select(folder => (IStorageItem)new StorageFolder(folder))
                .Concat(Directory.GetFiles(Path).Select(file => new StorageFile(file))).ToList();
            return Task.FromResult(items);
        }

        public Task<StorageFile> CreateFileAsync(string desiredName)
        {
            return CreateFileAsync(desiredName, CreationCollisionOption.FailIfExists);
        }

        public Task<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
        {
            string path = StoragePath.Combine(Path, desiredName);
            if (global::System.IO.File.Exists(path) && options == CreationCollisionOption.FailIfExists)
            {
                throw StoragePath.AlreadyExists(path);
            }
            if (!global::System.IO.File.Exists(path) || options == CreationCollisionOption.ReplaceExisting)
            {
                global::System.IO.File.Create(path).Dispose();
            }
            return Task.FromResult(new StorageFile(path));
        }

        public Task<StorageFolder> CreateFolderAsync(string desiredName)
        {
            return CreateFolderAsync(desiredName, CreationCollisionOption.FailIfExists);
        }

        public Task<StorageFolder> CreateFolderAsync(string desiredName, CreationCollisionOption options)
        {
            string path = StoragePath.Combine(Path, desiredName);
            if (Directory.Exists(path))
            {
                if (options == CreationCollisionOption.FailIfExists)
                {
                    throw StoragePath.AlreadyExists(path);
                }
                if (options == CreationCollisionOption.ReplaceExisting)
                {
                    Directory.Delete(path, true);
                }
            }
            Directory.CreateDirectory(path);
            return Task.FromResult(new StorageFolder(path));
        }

        public Task RenameAsync(string desiredName)
        {
            string path = StoragePath.Combine(global::System.IO.Path.GetDirectoryName(Path), desiredName);
            Directory.Move(Path, path);
            Path = path;
            return Task.CompletedTask;
        }

        public Task DeleteAsync()
        {
            Directory.Delete(Path, true);
            return Task.CompletedTask;
        }
    }

    public sealed class StorageFile : IStorageItem, IRandomAccessStreamReference
    {
        internal StorageFile(string path)
        {
            Path = path;
        }

        public string Name
        {
            get { return global::System.IO.Path.GetFileName(Path); }
        }

        public string Path { get; private set; }

        public DateTimeOffset DateCreated
        {
            get { return global::System.IO.File.GetCreationTime(Path); }
        }

        public bool IsOfType(StorageItemTypes type)
        {
            return type == StorageItemTypes.File;
        }

        public Task<BasicProperties> GetBasicPropertiesAsync()
        {
            return Task.FromResult(new BasicProperties { Size = (ulong)new FileInfo(Path).Length, ItemDate = DateCreated });
        }

        /// <summary>
        /// The mode is ignored and the whole file's bytes come back, where the platform gives a
        /// thumbnail image sized for the mode asked for.
        /// </summary>
        public Task<StorageItemThumbnail> GetThumbnailAsync(ThumbnailMode mode)
        {
            return Task.FromResult(new StorageItemThumbnail(global::System.IO.File.ReadAllBytes(Path)));
        }

        public static Task<StorageFile> GetFileFromPathAsync(string path)
        {
            path = StoragePath.Local(path);
            if (!global::System.IO.File.Exists(path))
            {
                throw new FileNotFoundException("The file " + path + " does not exist.", path);
            }
            return Task.FromResult(new StorageFile(path));
        }

        public Task<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            FileAccess access = accessMode == FileAccessMode.Read ? FileAccess.Read : FileAccess.ReadWrite;
            FileShare share = accessMode == FileAccessMode.Read ? FileShare.Read : FileShare.None;
            IRandomAccessStream stream = new FileRandomAccessStream(new FileStream(Path, FileMode.Open, access, share));
            return Task.FromResult(stream);
        }

        public Task MoveAsync(StorageFolder destinationFolder)
        {
            return MoveAsync(destinationFolder, Name);
        }

        public Task MoveAsync(StorageFolder destinationFolder, string desiredNewName)
        {
            string path = StoragePath.Combine(destinationFolder.Path, desiredNewName);
            if (path != Path)
            {
                if (global::System.IO.File.Exists(path))
                {
                    throw StoragePath.AlreadyExists(path);
                }
                global::System.IO.File.Move(Path, path);
                Path = path;
            }
            return Task.CompletedTask;
        }

        public Task DeleteAsync()
        {
            global::System.IO.File.Delete(Path);
            return Task.CompletedTask;
        }
    }

    /// <summary>The phone's paths on this machine's file system.</summary>
    internal static class StoragePath
    {
        /// <summary>A phone path with this machine's separator: the phone separates with '\'.</summary>
        public static string Local(string path)
        {
            return path.Replace('\\', global::System.IO.Path.DirectorySeparatorChar);
        }

        public static string Combine(string folder, string name)
        {
            return global::System.IO.Path.Combine(folder, Local(name));
        }

        /// <summary>The phone's error for an existing name (HRESULT 0x80070050, ERROR_FILE_EXISTS).</summary>
        public static Exception AlreadyExists(string path)
        {
            return new IOException("Cannot create " + path + " because it already exists.", unchecked((int)0x80070050));
        }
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
    /// <summary>What another app shares with this one, and the reports back to it.</summary>
    public sealed class ShareOperation
    {
        public Windows.ApplicationModel.DataTransfer.DataPackageView Data { get; set; }

        /// <summary>
        /// Each report here only prints a line, where the platform passes it on to the system.
        /// </summary>
        public void ReportStarted()
        {
            Console.WriteLine("ShareOperation: started");
        }

        public void ReportCompleted()
        {
            Console.WriteLine("ShareOperation: completed");
        }

        public void ReportError(string value)
        {
            Console.WriteLine("ShareOperation: error " + value);
        }
    }
}

namespace Windows.ApplicationModel.Activation
{
    /// <summary>
    /// The platform's interface carries Kind, PreviousExecutionState and SplashScreen; this one has
    /// no members.
    /// </summary>
    public interface IActivatedEventArgs
    {
    }

    /// <summary>The app is back from the folder picker with the folder the user chose, or null.</summary>
    public sealed class FolderPickerContinuationEventArgs : IActivatedEventArgs
    {
        public Windows.Storage.StorageFolder Folder { get; set; }
    }

    /// <summary>
    /// Unlike the platform's class, this one does not implement IActivatedEventArgs, so it cannot
    /// be passed where one is expected.
    /// </summary>
    public sealed class ShareTargetActivatedEventArgs
    {
        public Windows.ApplicationModel.DataTransfer.ShareTarget.ShareOperation ShareOperation { get; set; }
    }
}

namespace Windows.Storage.Pickers
{
    public enum PickerLocationId { DocumentsLibrary = 0, ComputerFolder = 1 }

    /// <summary>The system folder picker; there is none here, so it only prints that it was asked.</summary>
    public sealed class FolderPicker
    {
        public PickerLocationId SuggestedStartLocation { get; set; }

        public global::System.Collections.Generic.IDictionary<string, object> ContinuationData { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public void PickFolderAndContinue()
        {
            Console.WriteLine("FolderPicker: pick a folder from " + SuggestedStartLocation);
        }
    }
}

namespace Windows.System
{
    /// <summary>Opens a file in the app for its type; there is none here, so it prints the file.</summary>
    public static class Launcher
    {
        /// <summary>
        /// Always gives true, where the platform gives false when no app was launched for the file.
        /// </summary>
        public static Task<bool> LaunchFileAsync(Windows.Storage.StorageFile file)
        {
            Console.WriteLine("Launcher: open " + file.Path);
            return Task.FromResult(true);
        }
    }
}

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.UI
{
    /// <summary>
    /// Empty here: the platform's Color has A, R, G and B byte fields, so no colour can be set on
    /// or read from this one.
    /// </summary>
    public struct Color
    {
    }
}
