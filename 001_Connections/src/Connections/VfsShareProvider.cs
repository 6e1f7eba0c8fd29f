/*
 * Maps a virtual file tree, stored as Directory and File rows in a VfsDbContext, onto the app's
 * local storage, where each Directory row has a physical subfolder named by its Id under one local
 * folder and root-level files sit in that folder itself. ConnectAsync must run first, because
 * every other member uses the context and the local folder it sets. Text paths are resolved one
 * segment at a time, from the root down, into Directory rows, with case-insensitive name matching,
 * and each resolved path is cached under its upper-cased form. Renaming or re-parenting a
 * directory only changes rows, because the physical folder names never change. Listing, opening
 * and directory copying run on Task.Run, capture any exception and rethrow it after the await.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ShareFolder.Providers.VFS;
using Windows.Storage;
using Directory = ShareFolder.Providers.VFS.Directory;
using File = ShareFolder.Providers.VFS.File;

namespace Connections
{
    /// <summary>
    /// Provide Data Handle for File System 
    /// </summary>
    internal sealed class VfsShareProvider : IStorageProvider
    {
        /// <summary>
        /// Upper bound for the path cache. When it is reached, the whole cache is cleared rather
        /// than having single entries evicted.
        /// </summary>
        private const int MaxCachedDirectories = 150;

        /// <summary>
        /// Set by ConnectAsync. Until then it is null, and any method that queries it fails.
        /// </summary>
        private VfsDbContext _provider;
        /// <summary>
        /// Parent of every physical folder. A directory's files live in the subfolder named by that
        /// directory's Id.
        /// </summary>
        private StorageFolder _localFolder;
        /// <summary>
        /// Navigation breadcrumb that RemoveItem pushes onto, Disconnect pops from and
        /// GetAccountName reads.
        /// </summary>
        private BreadcrumbBuilder _pathBuilder = new BreadcrumbBuilder();
        /// <summary>
        /// Name of the local-data subfolder opened by ConnectAsync. It is also the first format
        /// argument in GetFileUri.
        /// </summary>
        private string _virtualFolder = ResourceStrings.GetString(3510);
        /// <summary>
        /// Cache of resolved Directory rows, keyed by the upper-cased path, so that lookups ignore
        /// case.
        /// </summary>
        private Dictionary<string, Directory> _dictionary = new Dictionary<string, Directory>();

        #region Constructure

        public VfsShareProvider()
        {
        }

        #endregion

        #region Method

        /// <summary>
        /// Always reports true, whether or not ConnectAsync has run.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Creates the database on first use, then opens the existing local subfolder.
        /// GetFolderAsync throws if that subfolder is absent, and nothing here creates it.
        /// </summary>
        public async Task ConnectAsync()
        {
            _provider = new VfsDbContext(ResourceStrings.GetString(13651));
            if (!_provider.DatabaseExists())
            {
                _provider.CreateDatabase();
            }

            _localFolder = await ApplicationData.Current.LocalFolder.GetFolderAsync(_virtualFolder);
        }

        /// <summary>
        /// Removes a known leading prefix by cutting off a fixed count of characters read from
        /// EmbeddedDataReader. Any other path, and any null or empty path, is returned unchanged.
        /// </summary>
        private string ToNonExtendFilePath(string path)
        {
            string fileName = "";

            if (!String.IsNullOrEmpty(path) && path.StartsWith(ResourceStrings.GetString(1709)))
            {
                fileName = path.Substring(EmbeddedDataReader.ReadInt32(1260));
            }
            else
            {
                fileName = path;
            }
            return fileName;
        }

        /// <summary>
        /// Returns the parent part of a path by dropping its last segment and rejoining the rest
        /// with the separator string. For example, segments A, B and C give A, separator, B. A
        /// single segment, a null path or an empty path gives "". Callers treat "" as the root.
        /// </summary>
        private string ToDirectorySystemFilePath(string path)
        {
            string absolutePath = "";

            string[] names = null;

            string dirctoryName = "";
            if (!String.IsNullOrEmpty(path))
            {
                names = path.Split((char)EmbeddedDataReader.ReadInt32(1272));

                for (int i = 0; i < names.Length - 1; i++)
                {

                    if (!String.IsNullOrEmpty(dirctoryName))
                    {
                        dirctoryName += ResourceStrings.GetString(1709);
                    }
                    dirctoryName += names[i];
                }
            }
            absolutePath = dirctoryName;
            return absolutePath;
        }

        private void AddCachedDirectory(string path, Directory entity)
        {
            // The check is for equality, so the cache holds at most MaxCachedDirectories entries
            // before it is emptied.
            if (_dictionary.Count == MaxCachedDirectories)
            {
                _dictionary.Clear();
            }

            // Dictionary.Add throws on a duplicate key. GetDirectory only adds a path after a
            // cache miss, which avoids that.
            _dictionary.Add(path.ToUpper(), entity);
        }

        private Directory GetCachedDirectory(string path)
        {
            if (_dictionary.ContainsKey(path.ToUpper()))
            {
                return _dictionary[path.ToUpper()];
            }

            return null;
        }

        /// <summary>
        /// Walks the path from the root. The first non-empty segment must match a row with no
        /// parent, and each later segment must match a child of the row found before it. Single
        /// throws when a segment matches no row or several, so a missing directory surfaces as an
        /// exception, not as null.
        /// </summary>
        private Directory GetDirectory(string path)
        {
            #region Init

            string[] names = path.Split((char)EmbeddedDataReader.ReadInt32(1300));
            Directory entity = null;

            #endregion Init

            // An empty path means the root, which has no Directory row.
            if (String.IsNullOrEmpty(path)) return null;

            #region Get Cached

            entity = GetCachedDirectory(path);

            if (entity != null) return entity;

            #endregion

            #region Foreach

            foreach (string name in names)
            {
                #region Init

                var name1 = name;

                #endregion Init

                // Empty segments, such as those produced by leading or doubled separators, are
                // skipped.
                if (!String.IsNullOrEmpty(name1))
                {
                    if (entity != null)
                    {
                        // Names are compared upper-cased on both sides, so "Docs" and "DOCS"
                        // resolve to the same row.
                        entity = _provider.Directorys.Single(p => p.ParentId.Value == entity.Id && p.Name.ToUpper() == name1.ToUpper());
                    }
                    else
                    {
                        entity = _provider.Directorys.Single(p => p.ParentId == null && p.Name.ToUpper() == name1.ToUpper());
                    }
                }
            }

            #endregion

            #region Dipose
            // Add To Cached
            AddCachedDirectory(path, entity);

            return entity;
            #endregion Dipose
        }

        /// <summary>
        /// Finds a File row by its parent directory and its name. SingleOrDefault returns null when
        /// no file matches. When the path has a parent part, the dir argument is replaced by the
        /// directory that GetDirectory resolves.
        /// </summary>
        private File GetFile(string path, Directory dir = null)
        {
            #region Init

            string parentPath = "";

            parentPath = ToDirectorySystemFilePath(path);

            string name = Path.GetFileName(path);
            if (!String.IsNullOrEmpty(parentPath))
            {
                dir = GetDirectory(parentPath);
                var entity = _provider.Files.SingleOrDefault(p => p.DirectoryId == dir.Id && p.Name.ToUpper() == name.ToUpper());

                return entity;
            }
            else
            {
                // With no parent part, only files stored directly at the root are matched.
                var entity = _provider.Files.SingleOrDefault(p => p.Name.ToUpper() == name.ToUpper() && p.DirectoryId == null);

                return entity;
            }

            #endregion Init
        }

        /// <summary>
        /// Uses the breadcrumb's current path as the folder and passes the argument on as the
        /// name-prefix filter.
        /// </summary>
        public async Task<List<FileEntry2>> ListItemsAsync(string rootFolder)
        {
            return await ListItemsAsync(GetAccountName(), rootFolder);
        }

        /// <summary>
        /// Builds the listing in this order: a ".." entry when not at the root, then subdirectories
        /// ordered by name, then the files in the order the query returns them. Every entry's Path
        /// is the listed folder's path.
        /// </summary>
        public async Task<List<FileEntry2>> ListItemsAsync(string path, string rootFolder)
        {
            Exception throwEx = null;
            var list = new List<FileEntry2>();
            Directory dir = null;
            await Task.Run(() =>
            {
                try
                {
                    path = ToNonExtendFilePath(path);
                    IQueryable<Directory> dirs = _provider.Directorys.AsQueryable();
                    List<File> files = null;
                    if (!String.IsNullOrEmpty(path))
                    {
                        // Resolving the folder throws if any segment is missing. That exception is
                        // captured and rethrown after the await.
                        dir = GetDirectory(path);
                        dirs = dirs.Where(p => p.ParentId.Value == dir.Id);
                        FileEntry2 item = new FileEntry2();
                        item.FileName = "..";
                        item.IsDirectory = true;
                        item.Path = path;
                        list.Add(item);
                    }
                    else
                    {
                        dirs = dirs.Where(p => p.ParentId == null);
                    }

                    // rootFolder works as a case-insensitive prefix filter on names. For example,
                    // "re" keeps "Reports" and "readme.txt".
                    if (!String.IsNullOrEmpty(rootFolder))
                    {
                        // Folder and file filters upper-case both the stored name and the filter.
                        dirs = dirs.Where(p => p.Name.ToUpper().StartsWith(rootFolder.ToUpper()));
                    }

                    dirs = dirs.OrderBy(p => p.Name);

                    IQueryable<File> dbFiles = _provider.Files.AsQueryable();
                    if (!String.IsNullOrEmpty(path))
                    {
                        dbFiles = dbFiles.Where(p => p.DirectoryId.Value == dir.Id);
                    }
                    else
                    {
                        dbFiles = dbFiles.Where(p => p.DirectoryId == null);
                    }

                    if (!String.IsNullOrEmpty(rootFolder))
                    {
                        dbFiles = dbFiles.Where(p => p.Name.ToUpper().StartsWith(rootFolder.ToUpper()));
                    }

                    files = dbFiles.ToList();

                    // The directory query runs here, when it is enumerated, while the file query
                    // already ran in ToList above.
                    foreach (var directory in dirs)
                    {
                        FileEntry2 item = new FileEntry2();
                        item.FileName = directory.Name;
                        item.IsDirectory = true;
                        item.Path = path;
                        list.Add(item);
                    }

                    foreach (var file in files)
                    {
                        FileEntry2 item = new FileEntry2();
                        item.FileName = file.Name;
                        item.Path = path;
                        item.FileSize = file.Size;
                        item.LastWriteTime = file.LastWriteTime;
                        item.CreationTime = file.CreationTime;
                        list.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    throwEx = ex;
                }
            });
            if (throwEx != null) throw throwEx;
            return list;
        }

        /// <summary>
        /// Pushes the entry's name onto the breadcrumb, so the next parameterless listing shows
        /// that folder.
        /// </summary>
        public void RemoveItem(FileEntry2 attributes)
        {
            _pathBuilder.PushSegment(attributes.FileName);
        }

        /// <summary>
        /// Pops one segment from the breadcrumb.
        /// </summary>
        public void Disconnect()
        {
            _pathBuilder.PopSegment();
        }

        public string GetAccountName()
        {
            return _pathBuilder.BuildPath();
        }

        /// <summary>
        /// True when a sibling with the same name, ignoring case, already exists under the same
        /// parent or at the root. SingleOrDefault throws if more than one sibling matches.
        /// </summary>
        private bool DirectoryExists(Directory entity)
        {
            Directory parent = null;
            if (entity.ParentId != null)
            {
                parent = _provider.Directorys.SingleOrDefault(p => p.Name.ToUpper() == entity.Name.ToUpper() && p.ParentId.Value == entity.ParentId);
            }
            else
            {
                parent = _provider.Directorys.SingleOrDefault(p => p.Name.ToUpper() == entity.Name.ToUpper() && p.ParentId == null);
            }

            return parent != null;
        }

        /// <summary>
        /// The name is a full path. Everything before its last segment must already exist, or
        /// GetDirectory throws, and the last segment becomes the new folder's name. If a folder of
        /// that name already exists there, nothing happens and no error is raised.
        /// </summary>
        public async Task CreateFolderAsync(string name)
        {
            Directory entity = new Directory();
            string parentPath = ToDirectorySystemFilePath(name);
            Directory parent = GetDirectory(parentPath);
            entity.Name = Path.GetFileName(name);
            entity.CreationTime = DateTime.Now;
            if (parent != null)
            {
                entity.ParentId = parent.Id;
            }
            if (!DirectoryExists(entity))
            {
                _provider.Directorys.InsertOnSubmit(entity);
                // The row is saved before the physical folder is created, and the folder is named
                // from entity.Id after that save.
                _provider.SubmitChanges();

                StorageFolder currentFolder = _localFolder;
                await currentFolder.CreateFolderAsync(entity.Id.ToString());
            }
        }

        /// <summary>
        /// Builds a relative Uri from format strings. Files inside a directory include its Id,
        /// matching the physical layout, and root files do not. When generateSasToken is true, a
        /// fixed prefix is added in front.
        /// </summary>
        public Uri GetFileUri(string fileUrl, bool generateSasToken)
        {
            var entity = GetFile(fileUrl);
            var path = "";

            if (entity.DirectoryId != null)
            {
                path = string.Format(ResourceStrings.GetString(3453), _virtualFolder, entity.DirectoryId.Value, entity.Name);
            }
            else
            {
                path = string.Format(ResourceStrings.GetString(3474), _virtualFolder, entity.Name);
            }

            if (generateSasToken)
            {
                path = ResourceStrings.GetString(3489) + path;
            }

            return new Uri(path, UriKind.Relative);
        }

        /// <summary>
        /// The cachMode value chooses both the FileMode and how the File row is handled. Read opens
        /// the existing row. Write requires that no row exists and inserts a new one. ReadWrite
        /// reuses or inserts a row and resets its fields. The returned VfsFileStream is built on
        /// that row with the chosen mode.
        /// </summary>
        public async Task<Stream> OpenReadAsync(string fileUrl, TransferMode cachMode, DateTime? deviceUpdatedTime = null)
        {
            Stream stream = null;
            Exception throwEx = null;

            string parentName = ToDirectorySystemFilePath(fileUrl);
            string fileName = Path.GetFileName(fileUrl);
            File entity = null;
            Directory dir = null;

            // Create stays the mode for any TransferMode value the switch does not handle.
            FileMode mode = FileMode.Create;
            #region Init

            await Task.Run(() =>
            {
                try
                {
                    // An empty parent part makes GetDirectory return null, so the file is treated
                    // as a root file.
                    dir = GetDirectory(parentName);

                    entity = GetFile(fileUrl, dir);

                    switch (cachMode)
                    {
                        case TransferMode.Read:
                            mode = FileMode.Open;
                            break;
                        case TransferMode.Write:
                            if (entity != null)
                            {
                                // Write never overwrites, so uploading to an existing name fails
                                // here, and the exception reaches the caller after the await.
                                throw new Exception(ResourceStrings.GetString(13714));
                            }
                            else
                            {
                                entity = new File();
                                if (dir != null)
                                {
                                    entity.DirectoryId = dir.Id;
                                }
                                entity.Name = fileName;
                                entity.CreationTime = DateTime.Now;
                                mode = FileMode.Create;

                                // A device time, when given, is kept as the last write time.
                                // Otherwise the last write time equals the creation time.
                                if (deviceUpdatedTime != null)
                                {
                                    entity.LastWriteTime = deviceUpdatedTime.Value;
                                }
                                else
                                {
                                    entity.LastWriteTime = entity.CreationTime;
                                }

                                _provider.Files.InsertOnSubmit(entity);
                                _provider.SubmitChanges();
                            }
                            break;
                        // ReadWrite always uses FileMode.Create and sets a fresh CreationTime,
                        // even when the row already existed.
                        case TransferMode.ReadWrite:
                            if (entity == null)
                            {
                                entity = new File();
                                _provider.Files.InsertOnSubmit(entity);
                            }

                            if (dir != null)
                            {
                                entity.DirectoryId = dir.Id;
                            }
                            entity.Name = fileName;
                            entity.CreationTime = DateTime.Now;

                            mode = FileMode.Create;

                            if (deviceUpdatedTime != null)
                            {
                                entity.LastWriteTime = deviceUpdatedTime.Value;
                            }
                            else
                            {
                                entity.LastWriteTime = entity.CreationTime;
                            }
                            _provider.SubmitChanges();

                            break;
                    }

                    // The stream gets the context as well, and that context is shared with every
                    // other call on this provider.
                    stream = new VfsFileStream(entity, mode, _provider);
                }
                catch (Exception ex)
                {
                    throwEx = ex;
                }
            });
            #endregion Init

            if (throwEx != null) throw throwEx;
            return stream;
        }

        /// <summary>
        /// Removes the physical file from its directory's Id folder, or from the root folder, and
        /// then deletes the row. A failure to find or delete the physical file is swallowed, so the
        /// row is still removed.
        /// </summary>
        public async Task DeleteAsync(string path)
        {
            var entity = GetFile(path);
            StorageFile file = null;
            StorageFolder currentFolder = _localFolder;
            if (entity.DirectoryId != null)
            {
                currentFolder = await currentFolder.GetFolderAsync(entity.DirectoryId.Value.ToString());
            }

            try
            {
                file = await currentFolder.GetFileAsync(entity.Name);
                await file.DeleteAsync();
            }
            catch (Exception)
            {
            }

            _provider.Files.DeleteOnSubmit(entity);
            _provider.SubmitChanges();
        }

        /// <summary>
        /// Deletes a directory tree depth first. Because of the recursion, each child's rows are
        /// submitted before its parent's rows.
        /// </summary>
        public async Task RefreshItemAsync(string path)
        {
            var entity = GetDirectory(path);
            // Subfolders, each stored in its own Id folder, are removed first.
            foreach (var child in _provider.Directorys.Where(p => p.ParentId == entity.Id).ToList())
                await RefreshItemAsync(path + ResourceStrings.GetString(1709) + child.Name);
            StorageFolder currentFolder = _localFolder;
            // The folder is deleted before the rows, so if the storage delete fails the rows
            // remain. The cache is cleared because cached paths below it would otherwise still
            // resolve.
            StorageFolder folder = await currentFolder.GetFolderAsync(entity.Id.ToString());

            await folder.DeleteAsync();

            // The physical files went with the folder, so only their rows are left to delete here.
            foreach (var child in _provider.Files.Where(p => p.DirectoryId == entity.Id).ToList())
                _provider.Files.DeleteOnSubmit(child);
            _provider.Directorys.DeleteOnSubmit(entity);
            _provider.SubmitChanges();
            _dictionary.Clear();
        }

        /// <summary>
        /// When the source and destination parents match, ignoring case, the file is renamed in
        /// place. Otherwise it is moved into the destination directory's Id folder, or into the
        /// root folder, and keeps its current name.
        /// </summary>
        public async Task MoveAsync(string sourceFile, string destFile)
        {
            string parentSourcePath = ToDirectorySystemFilePath(sourceFile);
            string parentDestPath = ToDirectorySystemFilePath(destFile);
            var entity = GetFile(sourceFile);

            StorageFolder currentFolder = null;
            if (!String.IsNullOrEmpty(parentSourcePath))
            {
                // Assumes that a non-empty parent part gives the row a DirectoryId, which names
                // the physical folder.
                currentFolder = await _localFolder.GetFolderAsync(entity.DirectoryId.Value.ToString());
            }
            else
            {
                currentFolder = _localFolder;
            }

            var file = await currentFolder.GetFileAsync(Path.GetFileName(sourceFile));

            if (parentSourcePath.ToUpper().Equals(parentDestPath.ToUpper()))
            {
                // StorageFile.MoveAsync fails by default when the target name already exists, and
                // in that case the row is not changed.
                await file.MoveAsync(currentFolder, Path.GetFileName(destFile));
                entity.Name = Path.GetFileName(destFile);
                _provider.SubmitChanges();
            }
            else
            {
                var destDirectory = GetDirectory(parentDestPath);
                StorageFolder destFolder = null;
                if (destDirectory != null)
                {
                    // The record is changed only after the physical move succeeds, so a failed
                    // move leaves no pending change for a later submit.
                    destFolder = await _localFolder.GetFolderAsync(destDirectory.Id.ToString());
                }
                else
                {
                    destFolder = _localFolder;
                }
                await file.MoveAsync(destFolder);
                entity.DirectoryId = destDirectory?.Id;
                _provider.SubmitChanges();
            }
        }

        /// <summary>
        /// Acts on a directory row, not on files. With the same parent it renames the row, and
        /// otherwise it also re-parents it. The physical folder is named by Id, so it stays where
        /// it is.
        /// </summary>
        public async Task CopyAsync(string sourceFolder, string destFolder)
        {
            Exception throwEx = null;
            string parentSourcePath = ToDirectorySystemFilePath(sourceFolder);
            string parentDestPath = ToDirectorySystemFilePath(destFolder);
            await Task.Run(() =>
            {
                try
                {
                    if (parentSourcePath.ToUpper().Equals(parentDestPath.ToUpper()))
                    {
                        var entity = GetDirectory(sourceFolder);
                        entity.Name = Path.GetFileName(destFolder);
                        _provider.SubmitChanges();
                    }
                    else
                    {
                        var source = GetDirectory(sourceFolder);
                        // The destination's parent becomes the new parent, and its last segment
                        // the folder's name.
                        var dest = GetDirectory(parentDestPath);
                        source.Name = Path.GetFileName(destFolder);
                        if (dest != null)
                        {
                            source.ParentId = dest.Id;
                        }
                        else
                        {
                            source.ParentId = null;
                        }

                        _provider.SubmitChanges();
                    }
                    // Cached paths at or below the changed directory would otherwise still resolve
                    // to the old location.
                    _dictionary.Clear();
                }
                catch (Exception ex)
                {
                    throwEx = ex;
                }
            });

            if (throwEx != null) throw throwEx;
        }

        /// <summary>
        /// Returns the physical file from its directory's Id folder or from the root folder.
        /// GetFileAsync throws if the file is absent.
        /// </summary>
        public async Task<StorageFile> GetStorageFileAsync(string fileUrl)
        {
            StorageFile file = null;

            string parentName = ToDirectorySystemFilePath(fileUrl);
            StorageFolder localFolder = null;
            var entity = GetFile(fileUrl);

            if (!String.IsNullOrEmpty(parentName))
            {
                localFolder = await _localFolder.GetFolderAsync(entity.DirectoryId.Value.ToString());
            }
            else
            {
                localFolder = _localFolder;
            }

            file = await localFolder.GetFileAsync(entity.Name);
            return file;
        }

        /// <summary>
        /// A rename is a move inside the same folder.
        /// </summary>
        public async Task RenameAsync(string path, string newName)
        {
            string parentPath = ToDirectorySystemFilePath(path);
            // Builds the new path in the same parent. For example, parent Docs and new name b.txt
            // give Docs, separator, b.txt. MoveAsync then sees equal parents and takes the
            // in-place rename branch.
            await MoveAsync(path, String.IsNullOrEmpty(parentPath) ? newName : parentPath + ResourceStrings.GetString(1709) + newName);
        }

        public async Task<Stream> DownloadAsync(FileEntry2 file, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, bool isSeekable)
        {
            // Rebuilds the full path from the entry's folder path and its file name.
            return await DownloadAsync(file.Path + ResourceStrings.GetString(1709) + file.FileName, progress, cancellationToken, isSeekable);
        }

        /// <summary>
        /// The files are on the phone, so a download reads the stored file.
        /// </summary>
        public async Task<Stream> DownloadAsync(string fileName, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, bool isSeekable)
        {
            // Opens the stored row in Read mode.
            return await OpenReadAsync(fileName, TransferMode.Read);
        }

        /// <summary>
        /// An upload writes the data into a new stored file.
        /// </summary>
        public async Task UploadAsync(string folder, string fileName, Stream data, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, long length)
        {
            // Write mode fails if the file already exists, so an upload never replaces an existing
            // file.
            using (Stream target = await OpenReadAsync(String.IsNullOrEmpty(folder) ? fileName : folder + ResourceStrings.GetString(1709) + fileName, TransferMode.Write))
            {
                // Copies in 16 KiB blocks (16384 bytes) and stops with an exception when the token
                // is cancelled. The using block disposes the target stream.
                await data.CopyToAsync(target, 16 * 1024, cancellationToken);
            }
        }

        /// <summary>
        /// Completes at once and does nothing. The directory cache is not touched.
        /// </summary>
        public Task FlushCacheAsync()
        {
            return Task.CompletedTask;
        }

        #endregion
    }
}
