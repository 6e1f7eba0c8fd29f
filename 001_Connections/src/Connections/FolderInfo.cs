/*
 * Describes one folder by name, path and an identifier string for data binding. Each setter raises
 * PropertyChanged with the property's name only when the new value differs from the stored one.
 */
using System;
using System.ComponentModel;

namespace Connections
{
	public sealed class FolderInfo : INotifyPropertyChanged
	{
	
		private String _pathField;
		private string _name;
		private string _guid;

		public string FolderName { 
			get
			{
				return _name;
			}
			set
			{
				// String != compares contents, so assigning an equal string from another source
				// raises nothing.
				if (_name != value)
				{
					_name = value;
					FirePropertyChanged("FolderName");
				}
			}	 }


	public string FolderPath { 
			get
			{
				return _pathField;
			}
			set
			{
				if (_pathField != value)
				{
					_pathField = value;
					FirePropertyChanged("FolderPath");
				}
			}	}

		/// Guid

		public string FolderGuid { 
			get
			{
				return _guid;
			}
			set
			{
				if (value != _guid)
				{
					_guid = value;
						FirePropertyChanged("FolderGuid");
				}
			}	
		}

		
		// Declare the PropertyChanged event
		public event PropertyChangedEventHandler PropertyChanged;
		
		// FirePropertyChanged will raise the PropertyChanged event passing the
		// source property that is being updated.
		private void FirePropertyChanged(string propertyName)
		{
			// The local copy keeps the null check and the call on the same delegate even if
			// handlers change in between.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
	}
}
