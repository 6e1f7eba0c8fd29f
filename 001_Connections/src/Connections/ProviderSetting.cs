/*
 * Describes one provider entry: its display name, whether it is active, the ClassName used to
 * match it to a built-in default, and its Order position. ProviderConfig serializes these public
 * read-write properties to XML.
 */
using System.ComponentModel;

namespace Connections
{
	public sealed class ProviderSetting : INotifyPropertyChanged
	{		
		private string _providerName;
		private bool _active;
		private string _className;
		private int _order;

		/// <summary>
		/// Unlike AlbumItem and FolderInfo, the setters here raise PropertyChanged on every
		/// assignment, including one that repeats the current value.
		/// </summary>
		public string ProviderName { 
			get
			{
				return _providerName;
			}
			set
			{
				_providerName = value;
					FirePropertyChanged("ProviderName");
			}	
		}

		public bool Active { 
			get
			{
				return _active;
			}
			set
			{
				_active = value;
					FirePropertyChanged("Active");
			}	}

		public string ClassName { 
			get
			{
				return _className;
			}
			set
			{
				_className = value;
					FirePropertyChanged("ClassName");
			}	}

		public int Order { 
			get
			{
				return _order;
			}
			set
			{
				_order = value;
					FirePropertyChanged("Order");
			}	}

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
