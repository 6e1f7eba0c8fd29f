namespace Connections {
    using Windows.Storage;
    using System.Windows;
    using System.Xml.Serialization;

    public sealed class StorageFileEntry : FileEntry2 {
        private StorageFile file;

        public StorageFile File {
            get {
                return this.file;
            }
            set {
                this.file = value;
            }
        }
    }
}
