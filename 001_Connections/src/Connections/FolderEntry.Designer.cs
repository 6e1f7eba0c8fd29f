namespace Connections {
    using System.Xml.Serialization;

    public sealed class FolderEntry : FileEntry2 {
        private string id;

        public string Id {
            get {
                return this.id;
            }
            set {
                this.id = value;
            }
        }
    }
}
