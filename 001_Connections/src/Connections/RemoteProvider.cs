using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SMBLibrary;
using SMBLibrary.Client;
using SMBLibrary.NetBios;
using SMBLibrary.SMB1;

namespace Connections
{
	/// <summary>
	/// An SMB client over SMBLibrary (SMB2). A volume is a share; its paths are relative to it.
	/// Failures carry the server's NT status text (e.g. STATUS_LOGON_FAILURE), also kept in LastError.
	/// </summary>
	public sealed class RemoteProvider
	{
		private const int DiscoveryTimeout = 3000;
		private SMB2Client client;
		private UdpClient discovery;
		private Dictionary<ushort, ISMBFileStore> volumes = new Dictionary<ushort, ISMBFileStore>();
		private ushort lastVolume;

		/// <summary>
		/// Where DiscoverServersAsync sends its NetBIOS query: the network broadcast by default.
		/// </summary>
		public static string DiscoveryAddress { get; set; } = "255.255.255.255";

		/// <summary>
		/// Raised, possibly off the UI thread, for each server that answers discovery.
		/// </summary>
		public event EventHandler<ServerFoundEventArgs> ServerFound;

		public bool IsLoggedIn { get; private set; }

		/// <summary>
		/// The last failure's text; ListDirectoryAsync sets it instead of throwing, and clears it.
		/// </summary>
		public string LastError { get; private set; }

		public Task ConnectAsync(string host, string userName, string password)
		{
			return Task.Run(() =>
			{
				SMB2Client smb = new SMB2Client();
				this.client = smb;
				if (!smb.Connect(host, SMBTransportType.DirectTCPTransport))
				{
					throw this.Error("Cannot connect to " + host);
				}
				NTStatus status = smb.Login(string.Empty, userName, password);
				if (status != NTStatus.STATUS_SUCCESS)
				{
					smb.Disconnect();
				}
				this.Check(status);
				this.IsLoggedIn = true;
			});
		}

		/// <summary>
		/// Returns the names of the server's disk shares.
		/// </summary>
		public Task<List<string>> GetVolumesAsync()
		{
			return Task.Run(() =>
			{
				NTStatus status;
				List<string> shares = this.client.ListShares(out status);
				this.Check(status);
				return shares;
			});
		}

		/// <summary>
		/// Drops the connection, which ends any request still running.
		/// </summary>
		public void Cancel()
		{
			this.IsLoggedIn = false;
			if (this.client != null)
			{
				this.client.Disconnect();
			}
		}

		public void Logout()
		{
			if (this.IsLoggedIn)
			{
				this.client.Logoff();
			}
			this.Cancel();
		}

		/// <summary>
		/// Forgets the volumes left open; the connection keeps nothing else.
		/// </summary>
		public Task FlushCacheAsync()
		{
			lock (this.volumes)
			{
				this.volumes.Clear();
			}
			return Task.CompletedTask;
		}

		/// <summary>
		/// Lists a folder of a volume, "." and ".." included. On failure it returns an empty list
		/// and sets LastError.
		/// </summary>
		public Task<List<FileEntry>> ListDirectoryAsync(string volumeName, string path, string filter)
		{
			return Task.Run(() =>
			{
				List<FileEntry> entries = new List<FileEntry>();
				this.LastError = null;
				try
				{
					ISMBFileStore store = this.ConnectVolume(volumeName);
					try
					{
						object handle = this.Open(store, path, AccessMask.GENERIC_READ, CreateDisposition.FILE_OPEN, CreateOptions.FILE_DIRECTORY_FILE);
						List<QueryDirectoryFileInformation> found;
						NTStatus status = store.QueryDirectory(out found, handle, string.IsNullOrEmpty(filter) ? "*" : filter, FileInformationClass.FileDirectoryInformation);
						store.CloseFile(handle);
						if (status != NTStatus.STATUS_NO_MORE_FILES)
						{
							this.Check(status);
						}
						foreach (FileDirectoryInformation info in found)
						{
							FileEntry entry = new FileEntry();
							entry.Name = info.FileName;
							entry.IsDirectory = (info.FileAttributes & SMBLibrary.FileAttributes.Directory) != 0;
							entry.FileSize = info.EndOfFile;
							entry.CreationTime = info.CreationTime;
							entry.LastWriteTime = info.LastWriteTime;
							entries.Add(entry);
						}
					}
					finally
					{
						store.Disconnect();
					}
				}
				catch (Exception ex)
				{
					this.LastError = ex.Message;
				}
				return entries;
			});
		}

		/// <summary>
		/// Connects a volume for the calls that take its code, until CloseVolumeAsync.
		/// </summary>
		public Task<ushort> OpenVolumeAsync(string volumeName)
		{
			return Task.Run(() =>
			{
				ISMBFileStore store = this.ConnectVolume(volumeName);
				lock (this.volumes)
				{
					this.volumes[++this.lastVolume] = store;
					return this.lastVolume;
				}
			});
		}

		public Task CloseVolumeAsync(ushort volume)
		{
			return this.OnVolume(volume, store =>
			{
				lock (this.volumes)
				{
					this.volumes.Remove(volume);
				}
				store.Disconnect();
			});
		}

		public Task CreateFolderAsync(ushort volume, string path)
		{
			return this.OnVolume(volume, store => this.Change(store, path, AccessMask.GENERIC_WRITE, CreateDisposition.FILE_CREATE, CreateOptions.FILE_DIRECTORY_FILE, null));
		}

		/// <summary>
		/// Deletes an empty folder.
		/// </summary>
		public Task RefreshEntryAsync(ushort volume, string path)
		{
			return this.OnVolume(volume, store => this.Delete(store, path, CreateOptions.FILE_DIRECTORY_FILE));
		}

		/// <summary>
		/// Deletes a file.
		/// </summary>
		public Task DeleteAsync(ushort volume, string path)
		{
			return this.OnVolume(volume, store => this.Delete(store, path, CreateOptions.FILE_NON_DIRECTORY_FILE));
		}

		/// <summary>
		/// Moves or renames a file or folder within the volume; an existing target is not replaced.
		/// </summary>
		public Task MoveAsync(ushort volume, string sourcePath, string targetPath)
		{
			FileRenameInformationType2 rename = new FileRenameInformationType2();
			rename.FileName = RemoteProvider.ToSmbPath(targetPath);
			return this.OnVolume(volume, store => this.Change(store, sourcePath, AccessMask.DELETE, CreateDisposition.FILE_OPEN, 0, rename));
		}

		/// <summary>
		/// Sends a NetBIOS node status query to DiscoveryAddress and raises ServerFound for each
		/// file server that answers, until StopDiscovery or a quiet DiscoveryTimeout.
		/// </summary>
		public Task DiscoverServersAsync()
		{
			this.StopDiscovery();
			UdpClient udp = new UdpClient();
			udp.EnableBroadcast = true;
			udp.Client.ReceiveTimeout = RemoteProvider.DiscoveryTimeout;
			this.discovery = udp;
			NodeStatusRequest request = new NodeStatusRequest();
			request.Header.QDCount = 1;
			request.Question.Name = "*".PadRight(16, '\0');
			byte[] query = request.GetBytes();
			return Task.Run(() =>
			{
				try
				{
					udp.Send(query, query.Length, RemoteProvider.DiscoveryAddress, NameServiceClient.NetBiosNameServicePort);
					while (true)
					{
						IPEndPoint sender = null;
						NodeStatusResponse response = new NodeStatusResponse(udp.Receive(ref sender), 0);
						foreach (KeyValuePair<string, NameFlags> name in response.Names)
						{
							EventHandler<ServerFoundEventArgs> handler = this.ServerFound;
							if (handler != null && !name.Value.WorkGroup && NetBiosUtils.GetSuffixFromMSNetBiosName(name.Key) == NetBiosSuffix.FileServerService)
							{
								handler(this, new ServerFoundEventArgs(NetBiosUtils.GetNameFromMSNetBiosName(name.Key)));
							}
						}
					}
				}
				catch (SocketException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
				finally
				{
					udp.Close();
				}
			});
		}

		public void StopDiscovery()
		{
			if (this.discovery != null)
			{
				this.discovery.Close();
			}
		}

		internal ISMBFileStore ConnectVolume(string volumeName)
		{
			NTStatus status;
			ISMBFileStore store = this.client.TreeConnect(volumeName, out status);
			this.Check(status);
			return store;
		}

		internal object Open(ISMBFileStore store, string path, AccessMask access, CreateDisposition disposition, CreateOptions options)
		{
			object handle;
			FileStatus fileStatus;
			this.Check(store.CreateFile(out handle, out fileStatus, RemoteProvider.ToSmbPath(path), access | AccessMask.SYNCHRONIZE, SMBLibrary.FileAttributes.Normal, ShareAccess.Read | ShareAccess.Write | ShareAccess.Delete, disposition, options | CreateOptions.FILE_SYNCHRONOUS_IO_NONALERT, null));
			return handle;
		}

		internal void Check(NTStatus status)
		{
			if (status != NTStatus.STATUS_SUCCESS)
			{
				throw this.Error(status.ToString());
			}
		}

		private IOException Error(string message)
		{
			this.LastError = message;
			return new IOException(message);
		}

		/// <summary>
		/// Opens an entry, applies the information change if there is one, and closes it.
		/// </summary>
		private void Change(ISMBFileStore store, string path, AccessMask access, CreateDisposition disposition, CreateOptions options, FileInformation change)
		{
			object handle = this.Open(store, path, access, disposition, options);
			try
			{
				if (change != null)
				{
					this.Check(store.SetFileInformation(handle, change));
				}
			}
			finally
			{
				store.CloseFile(handle);
			}
		}

		private void Delete(ISMBFileStore store, string path, CreateOptions options)
		{
			FileDispositionInformation delete = new FileDispositionInformation();
			delete.DeletePending = true;
			this.Change(store, path, AccessMask.DELETE, CreateDisposition.FILE_OPEN, options, delete);
		}

		private Task OnVolume(ushort volume, Action<ISMBFileStore> action)
		{
			return Task.Run(() =>
			{
				ISMBFileStore store;
				lock (this.volumes)
				{
					store = this.volumes[volume];
				}
				action(store);
			});
		}

		private static string ToSmbPath(string path)
		{
			return (path ?? string.Empty).Replace('/', '\\').Trim('\\');
		}
	}

	/// <summary>
	/// A file of a volume, opened on its own connection to the volume until disposed.
	/// </summary>
	public sealed class RemoteFileHandle : Stream
	{
		private RemoteProvider provider;
		private ISMBFileStore store;
		private object handle;
		private AccessMode access;

		/// <summary>
		/// accessMode and openFlags are SMB_COM_OPEN_ANDX's AccessMode (0 read, 1 write, 2 both) and
		/// OpenMode (0 fail if it exists, 1 open, 2 truncate; plus 0x10 to create it if missing).
		/// </summary>
		public RemoteFileHandle(RemoteProvider provider, string volumeName, string fileName, ushort accessMode, ushort openFlags)
		{
			this.provider = provider;
			this.access = new AccessModeOptions(BitConverter.GetBytes(accessMode), 0).AccessMode;
			OpenMode open = new OpenMode(BitConverter.GetBytes(openFlags), 0);
			bool create = open.CreateFile == SMBLibrary.SMB1.CreateFile.CreateIfNotExist;
			CreateDisposition disposition = CreateDisposition.FILE_CREATE;
			if (open.FileExistsOpts == FileExistsOpts.Append)
			{
				disposition = create ? CreateDisposition.FILE_OPEN_IF : CreateDisposition.FILE_OPEN;
			}
			else if (open.FileExistsOpts == FileExistsOpts.TruncateToZero)
			{
				disposition = create ? CreateDisposition.FILE_OVERWRITE_IF : CreateDisposition.FILE_OVERWRITE;
			}
			AccessMask mask = this.CanWrite ? AccessMask.GENERIC_WRITE : 0;
			if (this.CanRead)
			{
				mask |= AccessMask.GENERIC_READ;
			}
			this.store = provider.ConnectVolume(volumeName);
			try
			{
				this.handle = provider.Open(this.store, fileName, mask, disposition, CreateOptions.FILE_NON_DIRECTORY_FILE);
			}
			catch
			{
				this.store.Disconnect();
				throw;
			}
		}

		/// <summary>
		/// When set, the file's last write time is set to it on closing.
		/// </summary>
		public DateTime? LastWriteTime { get; set; }

		public override bool CanRead
		{
			get
			{
				return this.access != AccessMode.Write;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return this.access == AccessMode.Write || this.access == AccessMode.ReadWrite;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return true;
			}
		}

		public override long Length
		{
			get
			{
				FileInformation info;
				this.provider.Check(this.store.GetFileInformation(out info, this.handle, FileInformationClass.FileStandardInformation));
				return ((FileStandardInformation)info).EndOfFile;
			}
		}

		public override long Position { get; set; }

		public override int Read(byte[] buffer, int offset, int count)
		{
			byte[] data;
			NTStatus status = this.store.ReadFile(out data, this.handle, this.Position, (int)Math.Min(count, this.store.MaxReadSize));
			if (status == NTStatus.STATUS_END_OF_FILE)
			{
				return 0;
			}
			this.provider.Check(status);
			Array.Copy(data, 0, buffer, offset, data.Length);
			this.Position += data.Length;
			return data.Length;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				byte[] data = new byte[Math.Min(count, this.store.MaxWriteSize)];
				Array.Copy(buffer, offset, data, 0, data.Length);
				int written;
				this.provider.Check(this.store.WriteFile(out written, this.handle, this.Position, data));
				this.Position += written;
				offset += written;
				count -= written;
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			if (origin == SeekOrigin.Current)
			{
				offset += this.Position;
			}
			else if (origin == SeekOrigin.End)
			{
				offset += this.Length;
			}
			this.Position = offset;
			return offset;
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Flush()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.store != null)
			{
				if (this.LastWriteTime.HasValue)
				{
					FileBasicInformation times = new FileBasicInformation();
					times.LastWriteTime = this.LastWriteTime;
					this.store.SetFileInformation(this.handle, times);
				}
				this.store.CloseFile(this.handle);
				this.store.Disconnect();
				this.store = null;
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// An entry of a folder listing.
	/// </summary>
	public sealed class FileEntry
	{
		public string Name { get; set; }
		public bool IsDirectory { get; set; }
		public long FileSize { get; set; }
		public DateTime CreationTime { get; set; }
		public DateTime LastWriteTime { get; set; }
	}

	public sealed class ServerFoundEventArgs : EventArgs
	{
		public ServerFoundEventArgs(string serverName)
		{
			this.ServerName = serverName;
		}

		public string ServerName { get; private set; }
	}
}
