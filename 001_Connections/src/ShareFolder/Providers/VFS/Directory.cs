/*
 * Maps a local database table of directories, each row holding a generated integer key, a name, a
 * creation time and an optional parent key, with indexes on name and parent for lookups. Every
 * setter raises PropertyChanging before storing the new value and PropertyChanged after it, so
 * listeners such as the data context can see both the old and the new state.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using System.Runtime.CompilerServices;
using Microsoft.Phone.Data.Linq.Mapping;

namespace ShareFolder.Providers.VFS
{
    [Table]
    [Index(Name = "IdxName", Columns = "Name")]
    [Index(Name = "IdxParent", Columns = "ParentId")]
    internal sealed class Directory : INotifyPropertyChanged, INotifyPropertyChanging
    {
        private string _name;
        private DateTime _creationTime;
        private int? _parentId;

        /// <summary>
        /// The database assigns this value on insert, and the private setter keeps other code from
        /// overwriting it.
        /// </summary>
        [Column(DbType = "INT NOT NULL Identity", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; private set; }

        [Column]
        public string Name
        {
            get { return _name; }

            set
            {
                // This is raised before the write so that handlers still read the old value.
                NotifyPropertyChanging();
                _name = value;
                NotifyPropertyChanged();
            }
        }

        [Column]
        public DateTime CreationTime
        {
            get { return _creationTime; }
            set
            {
                NotifyPropertyChanging();
                _creationTime = value;
                NotifyPropertyChanged();
            }
        }

        [Column]
        public int? ParentId
        {
            get { return _parentId; }
            set
            {
                // Null means the row has no parent directory.
                NotifyPropertyChanging();
                _parentId = value;
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        // Используется в методах установки каждого свойства
        // для извещения о том, что эти свойства были изменены.
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the handler to a local means an unsubscribe between the null check and the
            // call cannot cause a null dereference.
            var handler = PropertyChanged;
            if (null != handler) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        // Используется в методах установки каждого свойства
        // для извещения о том, что эти свойства
        // будут изменены.
        private void NotifyPropertyChanging([CallerMemberName] string propertyName = "")
        {
            var handler = PropertyChanging;
            if (null != handler) handler(this, new PropertyChangingEventArgs(propertyName));
        }
    }
}
