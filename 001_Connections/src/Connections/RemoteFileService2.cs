/*
 * Adapts a remote provider that works on named volumes to IStorageProvider, splitting each
 * incoming path into a volume and a remainder, opening that volume, acting on the remainder and
 * closing it again. ConnectAsync must run first: it signs in and loads the volume list that the
 * root listing shows. A breadcrumb builder holds the path state; RemoveItem pushes a segment,
 * Disconnect pops one and GetAccountName joins them for the one-argument listing. Most operations
 * overwrite currentVolume, so the latest path decides it. Five interface members throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace Connections
{
	internal sealed class RemoteFileService2 : IStorageProvider
	{
		private string host;
		private string userName;
		private string password;
		/// <summary>
		/// Volume split off the most recent path by a listing, folder creation, open, refresh or
		/// delete; MoveAsync leaves it unchanged.
		/// </summary>
		private string currentVolume;
		/// <summary>
		/// Null until ConnectAsync succeeds; a root listing iterates it, so listing an empty folder
		/// path before connecting throws.
		/// </summary>
		private List<string> volumes;
		/// <summary>
		/// Only stored and returned by IsCopyMode; nothing else in this class reads it.
		/// </summary>
		private bool isCopyMode;
		private RemoteProvider provider = new RemoteProvider();
		private BreadcrumbBuilder breadcrumb = new BreadcrumbBuilder();
		public RemoteFileService2(string host, string userName, string password)
		{
			this.host = host;
			this.userName = userName;
			this.password = password;
		}
		public bool IsCopyMode
		{
			get
			{
				return this.isCopyMode;
			}
			set
			{
				this.isCopyMode = value;
			}
		}
		public bool IsConnected
		{
			get
			{
				// Does not consult provider.IsLoggedIn; the result comes from embedded data alone.
				return EmbeddedDataReader.ReadInt32(1160) != 0;
			}
		}
		public async Task ConnectAsync()
		{
			// A second call while logged in skips both sign-in and the volume fetch, so the list
			// is loaded once per login.
			if (this.provider.IsLoggedIn)
			{
				return;
			}
			await this.provider.ConnectAsync(this.host, this.userName, this.password);
			// A failed volume fetch throws, like a failed sign-in.
			try
			{
				this.volumes = await this.provider.GetVolumesAsync();
				if (this.volumes != null)
				{
					// Sorting is skipped unless the count exceeds the embedded threshold.
					if (this.volumes.Count > EmbeddedDataReader.ReadInt32(6512))
					{
						this.volumes.Sort();
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// Splits on a one-character separator array from embedded data, returns one segment as the
		/// volume, and writes the remaining segments back through the ref argument, rejoined with a
		/// resource-string joiner. A null path throws in Split. While the rebuilt path is still
		/// empty no joiner is added, so an empty first segment merges with the next.
		/// </summary>
		private string SplitVolume(ref string folderPath)
		{
			string fullPath = folderPath;
			char[] separators = new char[EmbeddedDataReader.ReadInt32(1168)];
			separators[EmbeddedDataReader.ReadInt32(1172)] = (char)EmbeddedDataReader.ReadInt32(1176);
			string[] segments = fullPath.Split(separators);
			string volume = segments[EmbeddedDataReader.ReadInt32(1180)];
			folderPath = "";
			for (int index = EmbeddedDataReader.ReadInt32(1184); index < segments.Length; index += EmbeddedDataReader.ReadInt32(1188))
			{
				if (!string.IsNullOrEmpty(folderPath))
				{
					folderPath += ResourceStrings.GetString(1709);
				}
				folderPath += segments[index];
			}
			return volume;
		}
		public async Task<List<FileEntry2>> ListItemsAsync(string path)
		{
			return await this.ListItemsAsync(this.GetAccountName(), path);
		}
		/// <summary>
		/// An empty folderPath returns one entry per volume without contacting the provider; any
		/// other path goes through SplitVolume and a directory listing.
		/// </summary>
		public async Task<List<FileEntry2>> ListItemsAsync(string folderPath, string path)
		{
			List<FileEntry2> files = new List<FileEntry2>();
			if (string.IsNullOrEmpty(folderPath))
			{
				foreach (string volume in this.volumes)
				{
					FileEntry2 volumeEntry = new FileEntry2();
					volumeEntry.FileName = volume;
					volumeEntry.IsDirectory = (EmbeddedDataReader.ReadInt32(6560) != 0);
					volumeEntry.IsMenuEnabled = (EmbeddedDataReader.ReadInt32(6564) != 0);
					volumeEntry.IsNetworkShare = (EmbeddedDataReader.ReadInt32(6568) != 0);
					files.Add(volumeEntry);
				}
				return files;
			}
			this.currentVolume = this.SplitVolume(ref folderPath);
			List<FileEntry> entries = await this.provider.ListDirectoryAsync(this.currentVolume, folderPath, path);
			// A provider error throws, unless it matches one resource message, which yields an
			// empty list instead.
			if (!string.IsNullOrEmpty(this.provider.LastError))
			{
				if (this.provider.LastError != ResourceStrings.GetString(13502))
				{
					throw new Exception(this.provider.LastError);
				}
				return files;
			}
			// Directories are ordered by name, while files keep the provider's order and follow
			// all directories.
			IEnumerable<FileEntry> directories = entries.Where(new Func<FileEntry, bool>(RemoteFileService2.IsListedDirectory));
			IOrderedEnumerable<FileEntry> orderedEntries = directories.OrderBy(new Func<FileEntry, string>(RemoteFileService2.GetEntryName));
			IEnumerable<FileEntry> filteredEntries = entries.Where(new Func<FileEntry, bool>(RemoteFileService2.IsListedFile));
			foreach (FileEntry directory in orderedEntries)
			{
				// Entries already carrying the parent-marker name are dropped, so the entry
				// inserted below is the only one.
				if (directory.Name != ResourceStrings.GetString(2067))
				{
					FileEntry2 folderEntry = new FileEntry2();
					folderEntry.FileName = directory.Name;
					folderEntry.IsDirectory = (EmbeddedDataReader.ReadInt32(6584) != 0);
					// Path is the containing folder, volume plus joiner plus remainder, not the
					// entry's own full path.
					folderEntry.Path = this.currentVolume + ResourceStrings.GetString(1709) + folderPath;
					files.Add(folderEntry);
				}
			}
			foreach (FileEntry file in filteredEntries)
			{
				FileEntry2 fileEntry = new FileEntry2();
				fileEntry.FileName = file.Name;
				fileEntry.Path = this.currentVolume + ResourceStrings.GetString(1709) + folderPath;
				fileEntry.FileSize = file.FileSize;
				fileEntry.CreationTime = file.CreationTime;
				fileEntry.LastWriteTime = file.LastWriteTime;
				files.Add(fileEntry);
			}
			// The condition reduces to: inside a subfolder, or at a volume root when the volume
			// count exceeds the embedded threshold.
			if (!string.IsNullOrEmpty(folderPath) || (string.IsNullOrEmpty(folderPath) && this.volumes.Count > EmbeddedDataReader.ReadInt32(6588)))
			{
				FileEntry2 parentEntry = new FileEntry2();
				parentEntry.IsDirectory = (EmbeddedDataReader.ReadInt32(6592) != 0);
				parentEntry.FileName = ResourceStrings.GetString(2067);
				files.Insert(EmbeddedDataReader.ReadInt32(6596), parentEntry);
			}
			return files;
		}
		public void RemoveItem(FileEntry2 item)
		{
			this.breadcrumb.PushSegment(item.FileName);
		}
		public void Disconnect()
		{
			this.breadcrumb.PopSegment();
		}
		public string GetAccountName()
		{
			return this.breadcrumb.BuildPath();
		}
		/// <summary>
		/// Errors whose message matches one resource string are swallowed; any other error is
		/// rethrown.
		/// </summary>
		public async Task CreateFolderAsync(string folderName)
		{
			try
			{
				this.currentVolume = this.SplitVolume(ref folderName);
				ushort folderCode = await this.provider.OpenVolumeAsync(this.currentVolume);
				try
				{
					await this.provider.CreateFolderAsync(folderCode, folderName);
				}
				finally
				{
					// The volume is closed even when the folder could not be created.
					await this.provider.CloseVolumeAsync(folderCode);
				}
			}
			catch (Exception ex)
			{
				if (ex.Message != ResourceStrings.GetString(13533))
				{
					throw ex;
				}
			}
		}
		public async Task<Stream> OpenReadAsync(string fileName, TransferMode openMode, DateTime? lastWriteTime = null)
		{
			// Each of the three named modes replaces this default; any other enum value keeps it.
			ushort openFlags = (ushort)EmbeddedDataReader.ReadInt32(6672);
			RemoteFileHandle handle = null;
			this.currentVolume = this.SplitVolume(ref fileName);
			switch (openMode)
			{
			case TransferMode.Read:
				openFlags = (ushort)EmbeddedDataReader.ReadInt32(6676);
				break;
			case TransferMode.Write:
				openFlags = (ushort)EmbeddedDataReader.ReadInt32(6680);
				break;
			case TransferMode.ReadWrite:
				openFlags = (ushort)EmbeddedDataReader.ReadInt32(6684);
				break;
			}
			Exception error = null;
			// The handle is built on the thread pool; a construction error is captured and
			// rethrown after the await, wrapped in a resource message, with the file name appended
			// for errors other than the matched one.
			await Task.Run(() =>
			{
				try
				{
					int accessMode;
					// Access mode depends only on whether openMode is the enum's default value.
					if (openMode != default(TransferMode))
					{
						accessMode = EmbeddedDataReader.ReadInt32(6656);
					}
					else
					{
						accessMode = EmbeddedDataReader.ReadInt32(6660);
					}
					handle = new RemoteFileHandle(this.provider, this.currentVolume, fileName, (ushort)accessMode, openFlags);
					handle.LastWriteTime = lastWriteTime;
				}
				catch (Exception ex)
				{
					if (ex.Message == ResourceStrings.GetString(13533))
					{
						error = new Exception(ResourceStrings.GetString(12874), ex);
					}
					else
					{
						error = new Exception(ResourceStrings.GetString(13608) + fileName, ex);
					}
				}
			});
			if (error != null)
			{
				throw error;
			}
			// RemoteFileHandle is returned as the Stream itself, so the caller owns and disposes
			// it.
			return handle;
		}
		public async Task RefreshItemAsync(string entryName)
		{
			this.currentVolume = this.SplitVolume(ref entryName);
			ushort volumeCode = await this.provider.OpenVolumeAsync(this.currentVolume);
			await this.provider.RefreshEntryAsync(volumeCode, entryName);
			await this.provider.CloseVolumeAsync(volumeCode);
		}
		public async Task DeleteAsync(string entryName)
		{
			this.currentVolume = this.SplitVolume(ref entryName);
			ushort entryCode = await this.provider.OpenVolumeAsync(this.currentVolume);
			await this.provider.DeleteAsync(entryCode, entryName);
			await this.provider.CloseVolumeAsync(entryCode);
		}
		public async Task MoveAsync(string sourcePath, string targetPath)
		{
			string resolvedSourcePath = this.SplitVolume(ref sourcePath);
			// Only the remainder of the target path is kept; its volume part is discarded and both
			// remainders go to the source volume's handle.
			this.SplitVolume(ref targetPath);
			ushort targetCode = await this.provider.OpenVolumeAsync(resolvedSourcePath);
			await this.provider.MoveAsync(targetCode, sourcePath, targetPath);
			await this.provider.CloseVolumeAsync(targetCode);
		}
		public async Task CopyAsync(string sourcePath, string targetPath)
		{
			// Delegates to MoveAsync.
			await this.MoveAsync(sourcePath, targetPath);
		}
		public Task FlushCacheAsync()
		{
			// Runs FlushProvider on the thread pool.
			return Task.Run(new Action(this.FlushProvider));
		}
		public Task RenameAsync(string fileName, string newName)
		{
			throw new NotSupportedException();
		}
		public Task<Stream> DownloadAsync(FileEntry2 file, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, bool overwrite)
		{
			throw new NotSupportedException();
		}
		public Task<Stream> DownloadAsync(string path, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, bool overwrite)
		{
			throw new NotSupportedException();
		}
		public Task UploadAsync(string fileName, string path, Stream data, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, long length)
		{
			throw new NotSupportedException();
		}
		public Task<StorageFile> GetStorageFileAsync(string path)
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// Directories pass unless named by one resource string; non-directories pass or fail
		/// together by an embedded flag.
		/// </summary>
		private static bool IsListedDirectory(FileEntry entry)
		{
			if (entry.IsDirectory)
			{
				return entry.Name != ResourceStrings.GetString(3444);
			}
			return EmbeddedDataReader.ReadInt32(1244) != 0;
		}
		private static string GetEntryName(FileEntry entry)
		{
			return entry.Name;
		}
		private static bool IsListedFile(FileEntry entry)
		{
			// Keeps entries whose directory flag, as 0 or 1, equals the embedded value.
			return (entry.IsDirectory ? 1 : 0) == EmbeddedDataReader.ReadInt32(1248);
		}
		private void FlushProvider()
		{
			// Logs out before flushing; the flush task is not awaited, so FlushCacheAsync can
			// complete before it.
			this.provider.Logout();
			this.provider.FlushCacheAsync();
		}
	}
}
