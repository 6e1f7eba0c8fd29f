/*
 * Maps a file row to a LINQ to SQL table for Windows Phone, with indexes on name and directory id,
 * and exposes it through a data context next to a directory table. Each mapped setter raises
 * PropertyChanging before storing its value and PropertyChanged after, so the context can track
 * which rows changed before SubmitChanges. Id is filled by the database on insert, so a new row
 * reads 0 until it is submitted.
 */
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Runtime.CompilerServices;
using Connections;
using Microsoft.Phone.Data.Linq.Mapping;

namespace ShareFolder.Providers.VFS
{
	[IndexAttribute(Name = "IdxName", Columns = "Name")]
	[IndexAttribute(Name = "IdxDirectory", Columns = "DirectoryId")]
	[Table]
	internal sealed class File : INotifyPropertyChanged, INotifyPropertyChanging
	{
		#region Db properties

		[Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity")]
		public int Id { get; private set; }

		private string _name;
		[Column]
		public string Name
		{
			get { return _name; }
			set
			{
				OnPropertyChanging(ResourceStrings.GetString(3533));
				_name = value;
				OnPropertyChanged(ResourceStrings.GetString(3533));
			}
		}

		private System.DateTime _creationTime;
		[Column]
		public System.DateTime CreationTime
		{
			get { return _creationTime; }
			set
			{
				OnPropertyChanging(ResourceStrings.GetString(700));
				_creationTime = value;
				OnPropertyChanged(ResourceStrings.GetString(700));
			}
		}

		private System.DateTime _lastWriteTime;
		[Column]
		public System.DateTime LastWriteTime
		{
			get { return _lastWriteTime; }
			set
			{
				OnPropertyChanging(ResourceStrings.GetString(725));
				_lastWriteTime = value;
				OnPropertyChanged(ResourceStrings.GetString(725));
			}
		}

		private long _size;
		[Column]
		public long Size
		{
			get { return _size; }
			set
			{
				OnPropertyChanging(ResourceStrings.GetString(3559));
				_size = value;
				OnPropertyChanged(ResourceStrings.GetString(3559));
			}
		}

		/// <summary>
		/// Null means the file has no directory; VfsFileStream then opens it by name alone.
		/// </summary>
		private int? _directoryId;
		[Column]
		public int? DirectoryId
		{
			get { return _directoryId; }
			set
			{
				OnPropertyChanging(ResourceStrings.GetString(3568));
				_directoryId = value;
				OnPropertyChanged(ResourceStrings.GetString(3589));
			}
		}

		#endregion

		public File() { }

		#region INotifyPropertyChanged and INotifyPropertyChanging handler

		public event PropertyChangedEventHandler PropertyChanged;

		// Used to notify that a property changed.
		private void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			// Copying the delegate first keeps a subscriber removed after the null check from
			// causing a null call.
			var handler = PropertyChanged;
			if (null != handler)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		public event PropertyChangingEventHandler PropertyChanging;

		// Used to notify that a property is about to changed.
		private void OnPropertyChanging([CallerMemberName] string propertyName = "")
		{
			var handler = PropertyChanging;
			if (null != handler)
				handler(this, new PropertyChangingEventArgs(propertyName));
		}

		#endregion
	}

	internal sealed class VfsDbContext : DataContext
	{
		public VfsDbContext(string connectionString) : base(connectionString) { }
		/// <summary>
		/// Each access fetches the context's table for the mapped type; queries and inserts on it
		/// are tracked by this context.
		/// </summary>
		public Table<Directory> Directorys { get { return GetTable<Directory>(); } }
		public Table<File> Files { get { return GetTable<File>(); } }
	}
}
