/*
 * Holds one album entry's date, name, thumbnail stream, checked state and album name for data
 * binding. Each setter stores a new value and raises PropertyChanged with the property's name only
 * when the value differs from the stored one, so assigning the same value twice notifies once.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace Connections
{
	public sealed class AlbumItem : INotifyPropertyChanged
	{
		DateTime _dateField;
		string _name;
		Stream _thumbnail;
		bool _checked;
		string _albumName;
	
		public DateTime Date { 
			get
			{
				return _dateField;
			}
			set
			{
				if ((value != _dateField))
				{
					_dateField = value;
						FirePropertyChanged("Date");
				}
			}		}
			
		public string Name { 
			get
			{
				return _name;
			}
			set
			{
				if ((value != _name))
				{
					_name = value;
	
						FirePropertyChanged("Name");
				}
			}	}
			
		public Stream Thumbnail { 
			get
			{
				return _thumbnail;
			}
			set
			{
				// Stream has no equality operator of its own, so this compares references, and a
				// different stream with the same bytes still notifies.
				if ((value != _thumbnail))
				{
					_thumbnail = value;
					FirePropertyChanged("Thumbnail");
				}
			}	}

		public bool Checked
        {
			get
			{
				return _checked;
			}
			set
			{
				if ((value != _checked))
				{
					_checked = value;
					FirePropertyChanged("Checked");
				}
			}
		}
			
		public string AlbumName { 
			get
			{
				return _albumName;
			}
			set
			{
				if ((value != _albumName))
				{
					_albumName = value;
	
						FirePropertyChanged("AlbumName");
				}
			}	} 
		
		// Declare the PropertyChanged event
		public event PropertyChangedEventHandler PropertyChanged;
		
		// FirePropertyChanged will raise the PropertyChanged event passing the
		// source property that is being updated.
		private void FirePropertyChanged(string propertyName)
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot leave a null to invoke.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		
	}
}
