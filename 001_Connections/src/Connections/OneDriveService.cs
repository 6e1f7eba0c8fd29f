/*
 * Wraps a Live Connect client to list, upload, download, rename, copy and delete items in the
 * signed-in user's cloud storage behind IStorageProvider. A breadcrumb stack holds the id of the
 * current folder: RemoveItem pushes an id, Disconnect pops one, GetAccountName reads the top, and
 * the one-argument ListItemsAsync lists whatever id is on top. ConnectAsync must run before any
 * network call, because it creates the client they all use. Uploads and downloads share one
 * Progress object whose handler forwards to a reporter field that each transfer overwrites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Live;
using Windows.Storage.Streams;
using System.IO;
using System.Dynamic;
using Windows.Storage;
using System.Threading;

namespace Connections {
	internal sealed class OneDriveService : IStorageProvider
	{

	    #region Properties

        /// <summary>
        /// Set only by CreateFolderAsync, and only when the folder name contains a slash.
        /// </summary>
        private string _idLastCreated;
        /// <summary>
        /// Set by the one-argument ListItemsAsync, which uses "/" when the current id is
        /// "me/skydrive".
        /// </summary>
        private string _folderName;

        public string LastIDCreated
        {
			get { return _idLastCreated; }
			set { _idLastCreated = value; }
		}

        public string CurrentFolderName
        {
			get { return _folderName; }
			set { _folderName = value; }
		}

        public bool IsConnected
        {
            get
            {
                // Reports true whether or not ConnectAsync has run.
                return true;
            }
        }

        /// <summary>
        /// Appended to an item's id to download its thumbnail instead of its content.
        /// </summary>
        public const string WebDavThumbSuffix = "/picture?type=thumbnail";

        #endregion

        #region Ctor

        private LiveConnectClient client;
        private LiveConnectSession session;
        private BreadcrumbBuilder breadcrumb = new BreadcrumbBuilder();
        /// <summary>
        /// Progress&lt;T&gt; captures the synchronization context current at construction, so its
        /// events are raised there.
        /// </summary>
        Progress<LiveOperationProgress> progress = new Progress<LiveOperationProgress>();
        /// <summary>
        /// Replaced by each upload or download, so overlapping transfers all report to the caller
        /// that started last.
        /// </summary>
        IProgress<DownloadProgress> progressReporter;
        public OneDriveService(LiveConnectSession currentsession)
		{

            session = currentsession;
		}

        public Task ConnectAsync()
        {
            client = new LiveConnectClient(session);
            // The handler is detached first, so calling this twice still reports each progress
            // event once.
            this.progress.ProgressChanged -= progress_ProgressChanged;
            this.progress.ProgressChanged += progress_ProgressChanged;

            return Task.FromResult(true);
        }

        /// <summary>
        /// Convert.ToInt32 rounds a fractional percentage to the nearest integer, ties to even:
        /// 42.5 becomes 42 and 43.5 becomes 44.
        /// </summary>
        void progress_ProgressChanged(object sender, LiveOperationProgress e)
        {
            if (progressReporter != null)
            {
                progressReporter.Report(new DownloadProgress
                {
                    ProgressPercentage = Convert.ToInt32(e.ProgressPercentage)
                });
            }
        }

        #endregion

        #region Async functions
        /// <summary>
        /// The argument is a name-prefix filter, not a folder id; the folder listed is the id on
        /// top of the breadcrumb.
        /// </summary>
        public async Task<List<FileEntry2>> ListItemsAsync(string folder)
        {

            string currentFolderId = GetAccountName();

            // An extra request fetches the folder's display name for any id other than
            // "me/skydrive".
            if (currentFolderId != "me/skydrive")
            {
                LiveOperationResult operationResult = await client.GetAsync(currentFolderId);
                dynamic result = operationResult.Result;
                CurrentFolderName = result["name"];
            }
            else
            {
                CurrentFolderName = "/";
            }


            return await ListItemsAsync(currentFolderId, folder);

        }

        /// <summary>
        /// The first argument is the folder id, to which "/files" is appended; the second is a
        /// case-insensitive name prefix filter.
        /// </summary>
        public async Task<List<FileEntry2>> ListItemsAsync(string folder, string idfolder)
        {

            LiveOperationResult operationResult = await client.GetAsync(folder + "/files");

            List<FileEntry2> folders = new List<FileEntry2>();
            IDictionary<string, object> filelist = operationResult.Result;
            List<object> data = (List<object>)filelist["data"];

            // The synthesized ".." entry has no Id, Link or times and is added before filtering,
            // so the prefix never removes it.
            if (folder != "me/skydrive")
            {
                folders.Add(new FileEntry2 { FileName = "..", IsDirectory = true });
            }
            foreach (dynamic file in data)
            {
                var platformFile = new FileEntry2();

                platformFile.Id = file.id.ToString();
                platformFile.FileName = file.name.ToString();
                platformFile.Link = file.link.ToString();

                if (!string.IsNullOrEmpty(idfolder))
                {
                    // Name and filter are both upper-cased, so the match ignores case; an empty
                    // or null filter keeps every item.
                    if (!platformFile.FileName.ToUpper().StartsWith(idfolder.ToUpper()))
                        continue;
                }

                // Albums and folders both count as directories; other items take a size only when
                // one is present, so directories keep the default FileSize.
                if (file.type == "album" || file.type == "folder")
                {
                    platformFile.IsDirectory = true;
                }
                else if (file.size != null)
                {
                    platformFile.FileSize = file.size;
                }

                platformFile.CreationTime = DateTime.Parse(file.created_time);
                platformFile.LastWriteTime = DateTime.Parse(file.updated_time);
                folders.Add(platformFile);
            }

            return folders;
        }

        /// <summary>
        /// Only pushes the item's id onto the breadcrumb, descending into it; nothing is deleted
        /// remotely.
        /// </summary>
        public void RemoveItem(FileEntry2 cloudFile)
        {
            breadcrumb.PushSegment(cloudFile.Id);
        }

        /// <summary>
        /// Only pops one breadcrumb segment, moving up a level; the client and session stay open.
        /// </summary>
        public void Disconnect()
        {
            breadcrumb.PopSegment();
        }

        public string GetAccountName()
        {
            return breadcrumb.CurrentSegment();
        }

        public async Task CreateFolderAsync(string foldername)
        {
            Dictionary<string, object> dice = new Dictionary<string, object>();
            // With a slash, the text before the first slash is the new name and the next segment
            // is the parent id: "Photos/folder.123" posts name "Photos" to "folder.123" and stores
            // the returned id. Later segments are ignored, so "a/me/skydrive" posts to "me".
            if (foldername.Contains("/"))
            {
                string[] parts = foldername.Split('/');
                dice.Add("name", parts[0]);
                LiveOperationResult operationResult = await client.PostAsync(parts[1], dice);
                dynamic result = operationResult.Result;
                LastIDCreated = result.id;
            }
            else
            {
                // Without a slash the folder is created under the current breadcrumb folder, and
                // LastIDCreated is left unchanged.
                dice.Add("name", foldername);
                LiveOperationResult operationDelete = await client.PostAsync(GetAccountName(), dice);
            }
        }

        /// <summary>
        /// Deletes the item remotely.
        /// </summary>
        public async Task RefreshItemAsync(string fileId)
        {
            await DeleteAsync(fileId);
        }

        public async Task<System.IO.Stream> DownloadAsync(
			FileEntry2 file,
			IProgress<DownloadProgress> progress,
			CancellationToken cancToken,
            bool ignoreCache)
        {
            return await DownloadAsync(file.Id, progress, cancToken, ignoreCache);
        }

        public async Task DeleteAsync(string fileId)
        {
            LiveOperationResult operationDelete = await client.DeleteAsync(fileId);
        }

        /// <summary>
        /// Sends a PUT that changes the name of the item whose id is filename; the item stays in
        /// its folder.
        /// </summary>
        public async Task MoveAsync(string filename, string newname)
        {
            Dictionary<string, object> dice = new Dictionary<string, object>();
            dice.Add("name", newname);
            LiveOperationResult operationDelete = await client.PutAsync(filename, dice);
        }

        /// <summary>
        /// Delegates to MoveAsync, so the item is renamed, not duplicated.
        /// </summary>
        public async Task CopyAsync(string filename, string newname)
        {
            await MoveAsync(filename, newname);
        }

        /// <summary>
        /// Performs a service-side copy of the item into the folder id toFolder.
        /// </summary>
        public async Task RenameAsync(string filename, string toFolder)
        {
            LiveOperationResult operationResult = await client.CopyAsync(filename, toFolder);
        }

        public async Task UploadAsync(
			string fileId,
			string fileName,
			Stream stream,
			IProgress<DownloadProgress> progress,
			CancellationToken cancToken,
			long size)
        {
            // Must be set before the transfer starts so that progress events reach this caller.
            this.progressReporter = progress;
			// Uploads into the "/files" collection of the folder id, replacing any item with the
			// same name.
			LiveOperationResult operationResult =
				await client.UploadAsync(fileId + "/files", fileName, stream, OverwriteOption.Overwrite, cancToken, this.progress);
		}

        #endregion

        #region Support functions
        public async Task<Stream> DownloadAsync(
			string fileId,
			IProgress<DownloadProgress> progress,
			CancellationToken cancToken,
            bool ignoreCache)
        {
            LiveDownloadOperationResult result = null;
            this.progressReporter = progress;

            // An id that already contains a slash is treated as a full path, such as an id
            // followed by WebDavThumbSuffix for a thumbnail; a bare id gets "/content" appended to
            // fetch the file itself.
            if (fileId.Contains("/"))
                result = await this.client.DownloadAsync(fileId, cancToken, this.progress);
            else
                result = await this.client.DownloadAsync(fileId + "/content", cancToken, this.progress);
            
            return result.Stream;
        }
 
		public async Task<string> GetItemNameAsync(string fileId)
		{
			LiveOperationResult operationResult = await client.GetAsync(fileId + ResourceStrings.GetString(13467));
            dynamic result = operationResult.Result;
            // Returns the item's link field from the response, not its name.
            return result.link;
		}

        #endregion
    

        public Task<Stream> OpenReadAsync(string fileId, TransferMode mode, DateTime? lastWriteTime = null)
        {
            // Reading goes through DownloadAsync instead; this always throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public Task<StorageFile> GetStorageFileAsync(string fileId)
        {
            throw new NotSupportedException();
        }

        public Task FlushCacheAsync()
        {
            // Completes at once, since the service keeps no cache.
            return Task.CompletedTask;
        }
    }
}
