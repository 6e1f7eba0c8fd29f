using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace Connections
{
	/// <summary>
	/// How a provider opens a file for OpenReadAsync.
	/// </summary>
	public enum TransferMode
	{
		Default,
		Read,
		Write,
		ReadWrite,
		Download
	}

	/// <summary>
	/// One place files are browsed in: the phone, OneDrive, a WebDAV, FTP or SMB server. It keeps a
	/// current path that RemoveItem goes into and Disconnect goes up from.
	/// </summary>
	public interface IStorageProvider
	{
		bool IsConnected { get; }

		Task ConnectAsync();

		Task<List<FileEntry2>> ListItemsAsync(string filter);

		Task<List<FileEntry2>> ListItemsAsync(string path, string filter);

		void RemoveItem(FileEntry2 folder);

		void Disconnect();

		string GetAccountName();

		Task CreateFolderAsync(string folderName);

		Task DeleteAsync(string fileName);

		Task RefreshItemAsync(string folderName);

		Task MoveAsync(string sourcePath, string targetPath);

		Task CopyAsync(string sourcePath, string targetPath);

		Task RenameAsync(string path, string newName);

		Task<Stream> OpenReadAsync(string fileName, TransferMode mode, DateTime? lastWriteTime = null);

		Task<StorageFile> GetStorageFileAsync(string fileName);

		Task<Stream> DownloadAsync(FileEntry2 file, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, bool isSeekable);

		Task<Stream> DownloadAsync(string fileName, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, bool isSeekable);

		Task UploadAsync(string folder, string fileName, Stream data, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, long length);

		Task FlushCacheAsync();
	}
}
