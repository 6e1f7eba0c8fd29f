/*
 * Exposes a local folder tree through IStorageProvider using the Windows.Storage API. ConnectAsync
 * must run first: it resolves the base path in driveLetter into Root. Listing, opening streams,
 * creating folders, renaming and moving then resolve '/'-separated relative paths against Root.
 * File lookup and deletion instead build a full path string from driveLetter. A breadcrumb that
 * RemoveItem pushes to and Disconnect pops from gives the directory that the one-argument
 * ListItemsAsync lists, while download, upload and RenameAsync throw NotSupportedException.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Search;
using Windows.Storage.Streams;
using Windows.Storage.AccessCache;


namespace Connections
{
    internal sealed class LocalFileStore : IStorageProvider
    {
        /// <summary>
        /// Null until ConnectAsync succeeds, so every member that resolves paths through Root needs
        /// that call first.
        /// </summary>
        StorageFolder Root;
        /// <summary>
        /// Holds the navigation segments; its built path is the directory the one-argument
        /// ListItemsAsync lists.
        /// </summary>
        BreadcrumbBuilder breadcrumb = new BreadcrumbBuilder();
        /// <summary>
        /// Base path used by ConnectAsync and joined directly into the paths of
        /// GetStorageFileAsync, DeleteAsync and RefreshItemAsync.
        /// </summary>
        string driveLetter = "";
        public LocalFileStore()
        {
        }
        public LocalFileStore(string driveLetter)
        {
            this.driveLetter = driveLetter;
        }

        public string RootPath
        {
            get { return driveLetter; }
            // Changing this after ConnectAsync leaves Root pointing at the old folder until
            // ConnectAsync runs again.
            set { driveLetter = value; }
        }

        public bool IsConnected
        {
            // Reports the open-socket count of SocketLayerSMB and does not look at Root.
            get { return SocketLayerSMB.GetCountOpenedSockets() > 0; }
        }

        public async Task ConnectAsync()
        {
            String folderPath = driveLetter;
            Root = await StorageFolder.GetFolderFromPathAsync(folderPath);
            
            return;

        }

        public async Task<List<FileEntry2>> ListItemsAsync(String nameFilter)
        {
            // Lists the folder named by the current breadcrumb path, as built by GetAccountName.
            return await ListItemsAsync(GetAccountName(), nameFilter);
        }

        /// <summary>
        /// Removes one backslash from a path that starts with two, so \\srv\docs becomes \srv\docs.
        /// Any other path, including null or empty, comes back unchanged.
        /// </summary>
        string NormalizePath(string Path)
        {
            string NormPath = Path;
            if (!string.IsNullOrEmpty(Path))
            {
                if (Path.StartsWith("\\\\"))
                {
                    NormPath = Path.Substring(1);
                }
                else
                    NormPath = Path;
            }
            return NormPath;
        }

        public async Task<List<FileEntry2>> ListItemsAsync(String Dirname, string Contains)
        {
            List<FileEntry2> fileItemList = new List<FileEntry2>();

            try
            {
                StorageFolder Ordner = null;

                // A null or empty directory lists Root itself.
                if (!string.IsNullOrEmpty(Dirname))
                {
                    Ordner = await Root.GetFolderAsync(NormalizePath(Dirname));
                }
                else
                    Ordner = Root;


                IReadOnlyList<IStorageItem> fileList = await Ordner.GetItemsAsync();

                // Name and filter are both upper-cased, so the prefix match ignores case. An empty
                // or null filter keeps every item.
                var filteredItems = from item in fileList
                                    where string.IsNullOrEmpty(Contains) ? true : item.Name.ToUpper().StartsWith(Contains.ToUpper())
                                    select item;

                List<IStorageItem> fileResults = filteredItems.ToList<IStorageItem>();

                var files = from item in fileResults where item.IsOfType(StorageItemTypes.File) select item;

                var folders = from item in fileResults where item.IsOfType(StorageItemTypes.Folder) select item;

                // The ".." entry is added for any non-null directory, including an empty string
                // that lists Root, and it carries the listed directory as its Path.
                if (Dirname != null)
                {
                    FileEntry2 parentItem = new FileEntry2();
                    parentItem.FileName = "..";
                    parentItem.IsDirectory = true;
                    parentItem.Path = Dirname;
                    fileItemList.Add(parentItem);
                }
                // Folders are added before files, each in the order GetItemsAsync returned them.
                foreach (IStorageItem curItem in folders)
                {
                    FileEntry2 item = new FileEntry2();
                    item.FileName = curItem.Name;
                    item.IsDirectory = true;
                    item.Path = Dirname;
                    fileItemList.Add(item);
                }

                // Size and item date are fetched only when the file count is below
                // FileSystemService.NumAllDetails. Otherwise entries keep a default FileSize, and
                // LastWriteTime stays the creation date.
                bool getDetails = files.Count() < FileSystemService.NumAllDetails;

                foreach (IStorageItem curItem in files)
                {

                    


                    FileEntry2 item = new FileEntry2();
                    item.FileName = curItem.Name;
                    item.Path = Dirname;
                    item.LastWriteTime = curItem.DateCreated.LocalDateTime;
                    if (getDetails)
                    {
                        var bp = await curItem.GetBasicPropertiesAsync();
                        item.FileSize = (long)bp.Size;
                        item.CreationTime = bp.ItemDate.LocalDateTime;
                        // With details loaded, the item date replaces the creation date set above
                        // as the write time.
                        item.LastWriteTime = item.CreationTime;
                    }
                    
                    fileItemList.Add(item);

                }

            }
            catch (Exception)
            {
                throw;
            }
            return fileItemList;
        }

        /// <summary>
        /// Converts items from startIndex through endIndex inclusive, so endIndex must be below
        /// items.Count. Details are optionally loaded the same way as in ListItemsAsync.
        /// </summary>
        async Task<List<FileEntry2>> BuildEntries(List<IStorageItem> items, int startIndex, int endIndex, string path, bool includeDetails)
        {
            List<FileEntry2> entries = new List<FileEntry2>();

            for (int index = startIndex; index <= endIndex; index++)
            {
                IStorageItem curItem = items[index];

                FileEntry2 item = new FileEntry2();
                item.FileName = curItem.Name;
                item.Path = path;
                item.LastWriteTime = curItem.DateCreated.LocalDateTime;
                if (includeDetails)
                {
                    var bp = await curItem.GetBasicPropertiesAsync();
                    item.FileSize = (long)bp.Size;
                    item.CreationTime = bp.ItemDate.LocalDateTime;
                    item.LastWriteTime = item.CreationTime;
                }

                entries.Add(item);
            }
            return entries;
        }

        /// <summary>
        /// Pushes the entry's name onto the breadcrumb, moving the one-argument listing one level
        /// deeper.
        /// </summary>
        public void RemoveItem(FileEntry2 item)
        {
            breadcrumb.PushSegment(item.FileName);
        }

        public void Disconnect()
        {
            // Pops the last breadcrumb segment, moving the listing back up one level.
            breadcrumb.PopSegment();
        }

        public string GetAccountName()
        {
            return breadcrumb.BuildPath();
        }

        /// <summary>
        /// Returns the folder that holds the last segment of a '/'-separated path, relative to
        /// Root. For "a/b/file.txt" the segments a, b and file.txt give the subpath a\b. A leading
        /// '/' yields an empty first segment that leaves no separator behind. A single segment, or
        /// an empty path, resolves to Root.
        /// </summary>
        async Task<StorageFolder> GetFolderFromPath(String Path)
        {
            if (!string.IsNullOrEmpty(Path))
            {

                char[] chars = new char[1];
                // The forward slash '/', used as the separator in the paths this class receives.
                chars[0] = (char)0x2F;
                string[] Pathelements = Path.Split(chars);
                String SubPath = "";
                for (int Pathcounter = 0; Pathcounter < Pathelements.Length - 1; Pathcounter++)
                {
                    if (!string.IsNullOrEmpty(SubPath))
                        SubPath += System.IO.Path.DirectorySeparatorChar;

                    SubPath += Pathelements[Pathcounter];
                }

                if (string.IsNullOrEmpty(SubPath))
                    return Root;
                else
                    return await Root.GetFolderAsync(SubPath);
            }
            else
                return Root;

        }

        /// <summary>
        /// Gibt die Datei zurück.
        /// </summary>
        public async Task<StorageFile> GetStorageFileAsync(String Path)
        {
            // Leading slashes are trimmed and the rest is appended to the base path. With no base
            // path, the trimmed path is used on its own.
            if (!string.IsNullOrEmpty(driveLetter))
            {
                char[] chars = new char[1];
                chars[0] = (char)0x2F;
                StorageFile file = await StorageFile.GetFileFromPathAsync(driveLetter + System.IO.Path.DirectorySeparatorChar + Path.TrimStart(chars));
                return file;
            }
            else
            {
                char[] chars = new char[1];
                chars[0] = (char)0x2F;
                StorageFile file = await StorageFile.GetFileFromPathAsync(Path.TrimStart(chars));
                return file;
            }
        }

        /// <summary>
        /// Gibt Stream zum lesen/schreiben zurück.
        /// </summary>
        public async Task<Stream> OpenReadAsync(String Path, TransferMode mode, DateTime? lastModify)
        {
            FileAccessMode fileAccess = FileAccessMode.Read;
            StorageFile file = null;



            // Resolves the parent folder, and the file name is then looked up in it.
            StorageFolder folder = await GetFolderFromPath(Path);

            string fileName = System.IO.Path.GetFileName(Path);

            switch (mode)
            {
                case TransferMode.Read:
                    {
                        file = await folder.GetFileAsync(fileName);
                        break;
                    }
                case TransferMode.Write:
                    {
                        try
                        {
                            // The default collision option fails when the file already exists, so
                            // Write mode only ever creates a new file.
                            file = await folder.CreateFileAsync(fileName);
                        }
                        catch (Exception e)
                        {
                            // Only this HResult becomes the "Datei schon vorhanden" exception. Any
                            // other failure is thrown as it is.
                            if (e.HResult == -2147024816)
                            {
                                throw new Exception("Datei schon vorhanden");
                            }
                            throw;

                        }
                        fileAccess = FileAccessMode.ReadWrite;
                        break;
                    }
                case TransferMode.ReadWrite:
                    {
                        // ReadWrite opens an existing file or creates a missing one.
                        file = await folder.CreateFileAsync(fileName, CreationCollisionOption.OpenIfExists);
                        fileAccess = FileAccessMode.ReadWrite;
                        break;
                    }
                default:
                    file = null;
                    break;
            }
            IRandomAccessStream stream = await file.OpenAsync(fileAccess);
            // Wraps the WinRT stream as a .NET Stream, opened with the access mode chosen for the
            // transfer mode.
            return stream.AsStream();
        }

        /// <summary>
        /// Löscht die Datei
        /// </summary>
        public async Task DeleteAsync(string Path)
        {
            char[] chars = new char[1];
            chars[0] = (char)0x2F;

            // Uses the base path string rather than Root. The leading slashes are trimmed so that
            // they do not follow the separator.
            StorageFile file = await StorageFile.GetFileFromPathAsync(driveLetter + System.IO.Path.DirectorySeparatorChar + Path.TrimStart(chars));
            await file.DeleteAsync();
        }

        /// <summary>
        /// Löscht den Ordner
        /// </summary>
        public async Task RefreshItemAsync(string Path)
        {
            char[] chars = new char[1];
            chars[0] = (char)0x2F;

            // Resolves the folder from the base path and deletes it.
            StorageFolder Folder = await StorageFolder.GetFolderFromPathAsync(driveLetter + System.IO.Path.DirectorySeparatorChar + Path.TrimStart(chars));

            await Folder.DeleteAsync();
        }

        /// <summary>
        /// Erstellt einen Ordner
        /// </summary>
        public async Task CreateFolderAsync(string Path)
        {
            StorageFolder Folder = await GetFolderFromPath(Path);

            // OpenIfExists makes an already existing folder no error.
            await Folder.CreateFolderAsync(System.IO.Path.GetFileName(Path), CreationCollisionOption.OpenIfExists);
        }

        /// <summary>
        /// Nennt den Ordner um
        /// </summary>
        public async Task CopyAsync(String oldName, string newName)
        {
            // The appended split character adds an empty last segment, which GetFolderFromPath
            // drops, so the named folder itself is resolved.
            StorageFolder Folder = await GetFolderFromPath(oldName + "/");

            // Only the last segment of newName is used, so the folder keeps its parent and gets a
            // new name.
            await Folder.RenameAsync(System.IO.Path.GetFileName(newName));
        }

        public async Task MoveAsync(String oldName, string newName)
        {
            // Both calls return parent folders. The source file is looked up by the last segment
            // of oldName.
            StorageFolder Folder = await GetFolderFromPath(oldName);
            StorageFolder Folder1 = await GetFolderFromPath(newName);
            StorageFile sourceFile = await Folder.GetFileAsync(System.IO.Path.GetFileName(oldName));

            // Moves the file into newName's parent folder under newName's last segment.
            await sourceFile.MoveAsync(Folder1, System.IO.Path.GetFileName(newName));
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
            // Nothing is cached here, so the flush finishes at once.
            return Task.CompletedTask;
        }
    }
}
