/*
 * Holds the connection choices a view binds to: a selected settings object for each of three
 * settings types, the chosen server address and a list of server names. The three
 * selected-connection setters raise PropertyChanged on every assignment, even when the same object
 * is assigned again.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Connections
{
	public sealed class ConnectionViewModel : INotifyPropertyChanged
	{
		private ConnectionSettings _selectedConnection;
		private SslConnectionSettings _selectedWebDavConnection;
		private ConnectionSettings2 _selectedFtpConnection;
		private string serverAddress;
		private ObservableCollection<string> _serverList;
		
		public ConnectionViewModel()
		{
			// The list is created once here and its setter is private, so bindings always see the
			// same instance. Adding or removing names is reported by the collection itself, not by
			// PropertyChanged.
			ServerList = new ObservableCollection<string>();
		}

		public ConnectionSettings SelectedConnection
		{
			get { return _selectedConnection; }
			set {
				this._selectedConnection = value;
				FirePropertyChanged("SelectedConnection");
			}
        }

		public SslConnectionSettings SelectedWebDavConnection
		{
			get { return _selectedWebDavConnection; }
			set
			{
				this._selectedWebDavConnection = value;
				FirePropertyChanged("SelectedWebDavConnection");
			}
		}

		public ConnectionSettings2 SelectedFtpConnection
        {
			get { return _selectedFtpConnection; }
			set
			{
				this._selectedFtpConnection = value;
				FirePropertyChanged("SelectedFtpConnection");
			}
		}

		public ObservableCollection<string> ServerList
        {
			get
			{
				return _serverList;
			}
			private set {
				_serverList = value;
			}
        }

		/// <summary>
		/// Unlike the other properties, this one raises no change notification when set.
		/// </summary>
		public string SelectedServer { get => serverAddress; set => serverAddress = value; }

		// Declare the PropertyChanged event
		public event PropertyChangedEventHandler PropertyChanged;
		
		// FirePropertyChanged will raise the PropertyChanged event passing the
		// source property that is being updated.
		private void FirePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
	}
}
