using System.ComponentModel;

namespace Connections
{
	/// <summary>
	/// A saved SMB connection as pages bind to it; User and Password are plain text in memory and
	/// protected only in the stored record (ServiceConnectionRecord). The old app serialised this
	/// class itself into smb_srv.xml.
	/// </summary>
	public class ConnectionSettings : INotifyPropertyChanged
	{
		private string _connectionGuid;
		private string _name;
		private string _host;
		private string _service;
		private string _user;
		private string _password;

		public string ConnectionGuid
		{
			get { return _connectionGuid; }
			set { _connectionGuid = value; FirePropertyChanged("ConnectionGuid"); }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; FirePropertyChanged("Name"); }
		}

		public string Host
		{
			get { return _host; }
			set { _host = value; FirePropertyChanged("Host"); }
		}

		public string Service
		{
			get { return _service; }
			set { _service = value; FirePropertyChanged("Service"); }
		}

		public string User
		{
			get { return _user; }
			set { _user = value; FirePropertyChanged("User"); }
		}

		public string Password
		{
			get { return _password; }
			set { _password = value; FirePropertyChanged("Password"); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// A copy with the same values, which an editor puts back with Restore when its edit is
		/// cancelled.
		/// </summary>
		public ConnectionSettings Copy()
		{
			return (ConnectionSettings)MemberwiseClone();
		}

		public void Restore(ConnectionSettings saved)
		{
			foreach (var property in GetType().GetProperties())
				if (property.CanWrite)
					property.SetValue(this, property.GetValue(saved, null), null);
		}

		protected void FirePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	/// <summary>
	/// A saved FTP connection (ftp_srv.xml in the old app, LegacyConnectionRecord now).
	/// </summary>
	public class ConnectionSettings2 : ConnectionSettings
	{
		private int _port;

		public int Port
		{
			get { return _port; }
			set { _port = value; FirePropertyChanged("Port"); FirePropertyChanged("Details"); }
		}

		/// <summary>
		/// The line a provider's status shows for the connection.
		/// </summary>
		public virtual string Details
		{
			get { return string.Format("ftp://{0}:{1}", Host, Port); }
		}
	}

	/// <summary>
	/// A saved WebDAV connection (Connections.xml in the old app, WebLocationRecord now).
	/// </summary>
	public class SslConnectionSettings : ConnectionSettings2
	{
		private string _path;
		private bool _isSSL;

		public string Path
		{
			get { return _path; }
			set { _path = value; FirePropertyChanged("Path"); FirePropertyChanged("Details"); }
		}

		public bool IsSSL
		{
			get { return _isSSL; }
			set { _isSSL = value; FirePropertyChanged("IsSSL"); FirePropertyChanged("Details"); }
		}

		public override string Details
		{
			get { return string.Format("{0}://{1}:{2}/{3}", IsSSL ? "https" : "http", Host, Port, Path); }
		}
	}
}
