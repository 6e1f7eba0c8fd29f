namespace Connections {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Media.Imaging;
    using System.Xml.Serialization;

    public class FileEntry2 : INotifyPropertyChanged {
        private bool isChecked;
        private string extension;
        private string fileName;
        private string link;
        private string path;
        private BitmapImage thumbnail;
        private DateTime creationTime;
        private DateTime lastWriteTime;
        private PropertyChangedEventHandler propertyChanged;
        private string id;
        private long fileSize;
        private bool isDirectory;
        private bool isNetworkShare;
        private bool isMenuEnabled = false;

        public FileEntry2() {
            this.isMenuEnabled = EmbeddedDataReader.ReadInt32(224) != 0;
        }

        public string Id { get { return this.id; } set { this.id = value; } }

        public string Path { get { return this.path; } set { this.path = value; } }

        public string FileName {
            get {
                return this.fileName;
            }
            set {
                this.fileName = value;
                this.extension = System.IO.Path.GetExtension(value).ToUpper();
                this.OnPropertyChanged("Extension");
                this.OnPropertyChanged("ImageSrc");
            }
        }

        public string Link {
            get {
                return this.link;
            }
            set {
                this.link = value;
            }
        }

        public string Size {
            get {
                if (this.FileSize == EmbeddedDataReader.ReadInt32(132))
                    return "";
                if (this.FileSize < EmbeddedDataReader.ReadInt32(136))
                    return string.Format("{0} B", this.FileSize);
                object[] args = new object[EmbeddedDataReader.ReadInt32(140)];
                args[EmbeddedDataReader.ReadInt32(144)] = (double)this.FileSize / EmbeddedDataReader.ReadInt32(148);
                args[EmbeddedDataReader.ReadInt32(152)] = EmbeddedDataReader.ReadInt32(156);
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:0.0} M", args);
            }
        }

        public DateTime CreationTime {
            get {
                return this.creationTime;
            }
            set {
                this.creationTime = value;
                this.OnPropertyChanged("CreationTime");
            }
        }

        public DateTime LastWriteTime {
            get {
                return this.lastWriteTime;
            }
            set {
                this.lastWriteTime = value;
                this.OnPropertyChanged("LastWriteTime");
            }
        }

        public string Extension {
            get {
                return this.extension;
            }
        }

        public long FileSize {
            get {
                return this.fileSize;
            }
            set {
                this.fileSize = value;
            }
        }

        public bool IsDirectory {
            get {
                return this.isDirectory;
            }
            set {
                this.isDirectory = value;
            }
        }

        public bool IsNetworkShare {
            get {
                return this.isNetworkShare;
            }
            set {
                this.isNetworkShare = value;
            }
        }

        public bool IsMenuEnabled {
            get {
                return this.isMenuEnabled;
            }
            set {
                this.isMenuEnabled = value;
            }
        }

        public BitmapImage Thumbnail {
            get {
                return this.thumbnail;
            }
            set {
                this.thumbnail = value;
                this.OnPropertyChanged("Thumbnail");
            }
        }

        public string ImageSrc {
            get {
                if (this.IsNetworkShare)
                    return "/Images/ic_store.png";
                if (this.IsDirectory)
                    return "/Images/ic_folder.png";
                if (!PackageFiles.FilesLoaded)
                    return "/cacheimages/";
                return PackageFiles.ResolvePackagePath(this.extension);
            }
        }

        public bool IsFile {
            get {
                return (this.IsDirectory ? 1 : 0) == EmbeddedDataReader.ReadInt32(160);
            }
        }

        public bool Checked {
            get {
                return this.isChecked;
            }
            set {
                this.isChecked = value;
                this.OnPropertyChanged("Checked");
            }
        }

        public bool IsImage {
            get {
                string upper = System.IO.Path.GetExtension(this.FileName).ToUpper();
                if (upper == ".JPG" || upper == ".PNG" || (upper == ".GIF" || upper == ".JPEG"))
                    return EmbeddedDataReader.ReadInt32(164) != 0;
                return EmbeddedDataReader.ReadInt32(168) != 0;
            }
        }

        public bool IsAudio {
            get {
                string upper = System.IO.Path.GetExtension(this.FileName).ToUpper();
                if (this.IsRingTone || upper == ".WAV" || upper == ".MID")
                    return EmbeddedDataReader.ReadInt32(172) != 0;
                return EmbeddedDataReader.ReadInt32(176) != 0;
            }
        }

        public bool IsVideo {
            get {
                string upper = System.IO.Path.GetExtension(this.FileName).ToUpper();
                if ((upper == ".MP4" || upper == ".MOV") || (upper == ".AVI" || upper == ".MPG"))
                    return EmbeddedDataReader.ReadInt32(180) != 0;
                return EmbeddedDataReader.ReadInt32(184) != 0;
            }
        }

        public bool IsRingTone {
            get {
                string upper = System.IO.Path.GetExtension(this.FileName).ToUpper();
                if (upper == ".WAV" || upper == ".MID")
                    return EmbeddedDataReader.ReadInt32(188) != 0;
                return EmbeddedDataReader.ReadInt32(192) != 0;
            }
        }

        public bool IsTextFile {
            get {
                string upper = System.IO.Path.GetExtension(this.FileName).ToUpper();
                if (upper == ".TXT" || upper == ".BAT")
                    return EmbeddedDataReader.ReadInt32(196) != 0;
                return EmbeddedDataReader.ReadInt32(200) != 0;
            }
        }

        public bool IsViewable {
            get {
                if (this.IsImage)
                    return EmbeddedDataReader.ReadInt32(204) != 0;
                return this.IsTextFile;
            }
        }

        public System.Windows.Visibility SizeVisible {
            get {
                if (this.IsDirectory)
                    return (System.Windows.Visibility)EmbeddedDataReader.ReadInt32(208);
                return (System.Windows.Visibility)EmbeddedDataReader.ReadInt32(212);
            }
        }

        public System.Windows.Visibility LastWriteVisible {
            get {
                if (this.LastWriteTime == DateTime.MinValue || this.IsDirectory)
                    return (System.Windows.Visibility)EmbeddedDataReader.ReadInt32(216);
                return (System.Windows.Visibility)EmbeddedDataReader.ReadInt32(220);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged {
            add {
                var handler = this.propertyChanged;
                PropertyChangedEventHandler comparandum;
                do {
                    comparandum = handler;
                    var newValue = (PropertyChangedEventHandler)Delegate.Combine(comparandum, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, newValue, comparandum);
                } while (handler != comparandum);
            }
            remove {
                var handler = this.propertyChanged;
                PropertyChangedEventHandler comparandum;
                do {
                    comparandum = handler;
                    var newValue = (PropertyChangedEventHandler)Delegate.Remove(comparandum, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, newValue, comparandum);
                } while (handler != comparandum);
            }
        }

        private void OnPropertyChanged(string propertyName) {
            var ev = this.propertyChanged;
            if (ev != null) { ev(this, new PropertyChangedEventArgs(propertyName)); }
        }
    }
}
