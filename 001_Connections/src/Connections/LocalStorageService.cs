/*
 * Implements IStorageProvider over the app's local data folder, mapping backslash-separated paths
 * onto StorageFolder and StorageFile calls. ConnectAsync sets _root to
 * ApplicationData.Current.LocalFolder. Every path-based method resolves against _root with
 * _rootIdentifier (BasePath) put in front, so ConnectAsync must run first. GetFolder turns a path
 * into its parent folder, and the open, create, delete and move methods then act on the last path
 * segment inside it. The path kept by _breadcrumb is the directory that the one-argument
 * ListItemsAsync lists, and rename, download and upload throw NotSupportedException.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;

namespace Connections
{
    internal sealed partial class LocalStorageService: IStorageProvider
    {
        /// <summary>
        /// Put in front of every relative path by plain concatenation with no separator added, so a
        /// non-empty value must carry its own trailing backslash to name a subfolder.
        /// </summary>
        private string _rootIdentifier = String.Empty;
        /// <summary>
        /// Stays null until ConnectAsync runs; every listing, lookup and file method dereferences
        /// it.
        /// </summary>
        private StorageFolder _root;
        private BreadcrumbBuilder _breadcrumb = new BreadcrumbBuilder();

        public string BasePath
        {
            get { return _rootIdentifier; }
            set { _rootIdentifier = value; }
        }
        /// <summary>
        /// The result depends only on an embedded value, not on whether _root has been set.
        /// </summary>
        public bool IsConnected { get { return EmbeddedDataReader.ReadInt32(1052) != 0; } }



        public Task ConnectAsync()
        {
            // Must come before any other path-based call, since they all start from _root.
            _root = ApplicationData.Current.LocalFolder;
            return Task.FromResult(EmbeddedDataReader.ReadInt32(1056) != 0);
        }

        /// <summary>
        /// Lists the directory that _breadcrumb currently builds, so its result follows the
        /// RemoveItem and Disconnect calls made before it.
        /// </summary>
        public async Task<List<FileEntry2>> ListItemsAsync(string filter)
        {
            List<FileEntry2> files = await ListItemsAsync(GetAccountName(), filter);

            return files;
        }
        /// <summary>
        /// Strips one leading backslash so the path can follow _rootIdentifier; null or empty gives
        /// "". Example: "\docs" gives "docs", and "docs" is returned unchanged.
        /// </summary>
        private string GetDirectoryPath(string directoryName)
        {
            string result = "";

            if (!string.IsNullOrEmpty(directoryName))
            {
                if (directoryName.StartsWith("\\"))
                {
                    result = directoryName.Substring(1);
                }
                else
                {
                    result = directoryName;
                }
            }

            return result;


        }

        /// <summary>
        /// Builds the listing in three groups: an optional first entry, then folders, then files,
        /// each group sorted by name. The filter is a case-insensitive prefix match made by
        /// upper-casing both sides, and null or empty keeps everything.
        /// </summary>
        public async Task<List<FileEntry2>> ListItemsAsync(string directoryName, string filter)
        {
            List<FileEntry2> files = new List<FileEntry2>();

            StorageFolder currentFolder = await _root.GetFolderAsync(_rootIdentifier + GetDirectoryPath(directoryName));

            IOrderedEnumerable<StorageFolder> folders = (await currentFolder.GetFoldersAsync())
                .Where(x => string.IsNullOrEmpty(filter) || x.Name.ToUpper().StartsWith(filter.ToUpper()))
                .OrderBy(GetFolderName);

            IOrderedEnumerable<StorageFile> storageFiles = (await currentFolder.GetFilesAsync())
                .Where(x => string.IsNullOrEmpty(filter) || x.Name.ToUpper().StartsWith(filter.ToUpper()))
                .OrderBy(GetFileName);

            // Only a non-null directory gets this extra first entry, a directory item named by a
            // resource string whose Path is the directory itself.
            if (directoryName != null)
            {
                FileEntry2 parent = new FileEntry2();
                parent.FileName = ResourceStrings.GetString(2067);
                parent.IsDirectory = true;
                parent.Path = directoryName;
                files.Add(parent);
            }

            foreach (StorageFolder folder in folders)
            {
                FileEntry2 item = new FileEntry2();
                item.FileName = folder.Name;
                item.IsDirectory = true;
                item.Path = directoryName;
                // A folder entry uses the item date for both CreationTime and LastWriteTime and
                // sets no FileSize.
                item.CreationTime = (await folder.GetBasicPropertiesAsync()).ItemDate.LocalDateTime;
                item.LastWriteTime = item.CreationTime;
                files.Add(item);
            }

            foreach (StorageFile storageFile in storageFiles)
            {
                FileEntry2 item = new FileEntry2();
                item.FileName = storageFile.Name;
                item.Path = directoryName;
                // Size is read as a ulong and cast to int.
                item.FileSize = (int)(await storageFile.GetBasicPropertiesAsync()).Size;
                item.CreationTime = (await storageFile.GetBasicPropertiesAsync()).ItemDate.LocalDateTime;
                item.LastWriteTime = item.CreationTime;
                files.Add(item);
            }

            return files;
        }

        /// <summary>
        /// Despite its name, this only pushes the entry's FileName onto _breadcrumb and removes
        /// nothing from storage.
        /// </summary>
        public void RemoveItem(FileEntry2 file)
        {
            _breadcrumb.PushSegment(file.FileName);
            
        }
        /// <summary>
        /// Pops the last breadcrumb segment and does not touch _root.
        /// </summary>
        public void Disconnect()
        {
            _breadcrumb.PopSegment();
        }
        public string GetAccountName()
        {
            return _breadcrumb.BuildPath();
        }




        /// <summary>
        /// Returns the folder that holds the last path segment by joining every segment but the
        /// last. Example: "a\b\c.txt" resolves _rootIdentifier + "a\b", and "c.txt" resolves
        /// _rootIdentifier alone. A leading backslash gives an empty first segment, which is
        /// skipped because no separator is added while newpath is empty.
        /// </summary>
        private async Task<StorageFolder> GetFolder(string path)
        {
            string[] paths = null;
            string newpath = "";
            if (!string.IsNullOrEmpty(path))
            {
                paths = path.Split('\\');
                for (int i = 0; i < paths.Length - 1; i++)
                {
                    if (!string.IsNullOrEmpty(newpath))
                    {
                        newpath = newpath + "\\";
                    }
                    newpath = newpath + paths[i];

                }
            }
            if (!string.IsNullOrEmpty(newpath))
            {
                newpath = _rootIdentifier + newpath;             
            } else
            {
                newpath = _rootIdentifier;
            }
            StorageFolder root = await _root.GetFolderAsync(newpath);

            return root;
        }
        public async Task<StorageFile> GetStorageFileAsync(string path)
        {
            // Resolves the whole path as a file under _root, with every leading backslash trimmed.
            StorageFile file = await _root.GetFileAsync(_rootIdentifier + path.TrimStart('\\'));
            return file;
        }

        public async Task<Stream> OpenReadAsync(string path, TransferMode mode, DateTime? lastModifiedDate)
        {
            // Read mode keeps this initial ReadWrite value, since only Write and ReadWrite
            // reassign it.
            FileAccessMode accessMode = FileAccessMode.ReadWrite;
            StorageFolder folder = await GetFolder(path);
            StorageFile file = null;
            if (path.Length > Int32.MaxValue)
            {
                throw new Exception("Path longth exceeds maximum allowed characters");
            }
            
            string fileName = Path.GetFileName(path);
            switch (mode)
            {
                case TransferMode.Read:
                    // Read mode opens an existing file only.
                    file = await folder.GetFileAsync(fileName);
                    break;
                case TransferMode.Write:
                    try
                    {
                        // OpenIfExists keeps an existing file's content and creates the file only
                        // when it is missing.
                        file = await folder.CreateFileAsync(fileName, CreationCollisionOption.OpenIfExists);                       
                    }
                    catch (Exception e)
                    {
                        // Only this HResult is turned into a new exception. Any other failure is
                        // thrown as it is.
                        if (e.HResult == -2147009286)
                        {
                            throw new Exception("Invalid File Name, Chars are missing");
                        }
                        throw;
                    }
                    accessMode = FileAccessMode.ReadWrite;
                    break;
                case TransferMode.ReadWrite:
                    // ReplaceExisting discards any file already at this name, so this mode always
                    // starts from a new, empty file.
                    file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
                    accessMode = FileAccessMode.ReadWrite;
                    break;
                default:
                    break;
            }



            // AsStream wraps the WinRT random-access stream so callers can use it as a .NET
            // Stream.
            Stream stream = (await file.OpenAsync(accessMode)).AsStream();
            return stream;
        }

        public async Task CreateFolderAsync(string directoryName)
        {
            if (directoryName.Length > Int32.MaxValue)
            {
                throw new Exception("Path longth exceeds maximum allowed characters");
            }
            // Resolves the parent, then creates the last segment inside it. Example: "a\new"
            // creates "new" inside _rootIdentifier + "a".
            StorageFolder root = await GetFolder(directoryName);
            // OpenIfExists keeps a folder already at this name, with what it holds.
            await root.CreateFolderAsync(Path.GetFileName(directoryName), CreationCollisionOption.OpenIfExists);
        }

        public async Task DeleteAsync(string path)
        {
            // Deletes only a file, looked up by the last segment in its parent folder, not a
            // folder.
            StorageFolder root = await GetFolder(path);
            StorageFile file = await root.GetFileAsync(Path.GetFileName(path));
            await file.DeleteAsync();
        }
       
        /// <summary>
        /// Despite its name, this resolves the whole path as a folder and deletes that folder.
        /// </summary>
        public async Task RefreshItemAsync(string path)
        {
            string fullPath = _rootIdentifier + GetDirectoryPath(path);
            StorageFolder folder = await _root.GetFolderAsync(fullPath);
            await folder.DeleteAsync();
        }

        public async Task CopyAsync(string from, string to)
        {
            // The appended backslash adds an empty last segment, so GetFolder returns the folder
            // named by from itself. Example: "x\y" becomes "x\y\", which resolves "x\y". That
            // folder is renamed in place to the last segment of to rather than copied.
            StorageFolder folder = await GetFolder(from + "\\");
            await folder.RenameAsync(Path.GetFileName(to));
        }
      
        public async Task MoveAsync(string from, string to)
        {
            // Both sides resolve to parent folders. Example: from "a\f.txt" and to "b\g.txt" move
            // f.txt out of "a" into "b" under the name g.txt.
            StorageFolder root = await GetFolder(from);
            StorageFolder folder = await GetFolder(to);
            StorageFile file = await root.GetFileAsync(Path.GetFileName(from));
            await file.MoveAsync(folder, Path.GetFileName(to));
         
        }

        private static string GetFolderName(StorageFolder x)
        {
            return x.Name;
        }

        private static string GetFileName(StorageFile x)
        {
            return x.Name;
        }
    

        public Task RenameAsync(string path, string newName)
        {
            throw new NotSupportedException();
        }

        public Task<Stream> DownloadAsync(FileEntry2 file, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, bool isSeekable)
        {
            throw new NotSupportedException();
        }

        public Task<Stream> DownloadAsync(string fileName, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, bool isSeekable)
        {
            throw new NotSupportedException();
        }

        public Task UploadAsync(string folder, string fileName, Stream data, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, long length)
        {
            throw new NotSupportedException();
        }

        public Task FlushCacheAsync()
        {
            // No cache is held, so this completes at once.
            return Task.CompletedTask;
        }
    }
}
