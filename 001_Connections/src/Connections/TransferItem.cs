/*
 * Mutable holder that pairs a ScanResult with a path, a file list, a storage provider, a provider
 * UI and a flag. Consumers read and write these fields.
 */
namespace Connections
{
	public sealed class TransferItem
	{
		public ScanResult Source
		{
			get
			{
				return this.source;
			}
			set
			{
				this.source = value;
			}
		}
		public string Path
		{
			get
			{
				return this.path;
			}
			set
			{
				this.path = value;
			}
		}
		public System.Collections.Generic.List<FileEntry2> Files
		{
			get
			{
				return this.files;
			}
			set
			{
				this.files = value;
			}
		}
		public IStorageProvider FilesProvider
		{
			get
			{
				return this.filesProvider;
			}
			set
			{
				this.filesProvider = value;
			}
		}
		public ShareFolder.UI.Providers.BaseProviderUI ProviderUI
		{
			get
			{
				return this.providerUI;
			}
			set
			{
				this.providerUI = value;
			}
		}
		public bool IsCut
		{
			get
			{
				return this.isCut;
			}
			set
			{
				this.isCut = value;
			}
		}
		/// <summary>
		/// Only Source is set here, so Path, Files, FilesProvider and ProviderUI stay null and
		/// IsCut stays false until a caller assigns them.
		/// </summary>
		public TransferItem(ScanResult source)
		{
			this.Source = source;
		}
		private ScanResult source;
		private string path;
		private System.Collections.Generic.List<FileEntry2> files;
		private IStorageProvider filesProvider;
		private ShareFolder.UI.Providers.BaseProviderUI providerUI;
		private bool isCut;
	}
}
