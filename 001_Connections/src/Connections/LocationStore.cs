/*
 * Holds the shared list of FolderInfo entries and stores it unchanged as an XML list in
 * downloaded_locations.xml in isolated storage. Locations is null until LoadLocations has run, so
 * that call must come before SaveLocations.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace Connections
{
    internal sealed class LocationStore
    {
        private static ObservableCollection<FolderInfo> locations;

        public static ObservableCollection<FolderInfo> Locations
        {
            get
            {
                return locations;
            }

            private set
            {
                locations = value;
            }
        }

        public static void LoadLocations()
        {
            Locations = new ObservableCollection<FolderInfo>();

            // Every failure is swallowed here, including a missing file, since FileMode.Open does
            // not create one. Locations is then left empty, and a following SaveLocations writes
            // an empty list over the file.
            try
            {
                using (var stream = new IsolatedStorageFileStream("downloaded_locations.xml", FileMode.Open, IsolatedStorageFile.GetUserStoreForApplication()))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<FolderInfo>));
                    var records = (List<FolderInfo>)serializer.Deserialize(stream);
                    Locations.Clear();
                    foreach (FolderInfo location in records)
                    {
                        Locations.Add(location);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static void SaveLocations()
        {
            // FileMode.Create truncates the old file, and the items are copied into a List to
            // match the type the serializer was created for.
            using (var stream = new IsolatedStorageFileStream("downloaded_locations.xml", FileMode.Create, IsolatedStorageFile.GetUserStoreForApplication()))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<FolderInfo>));
                var list = new List<FolderInfo>();
                foreach (FolderInfo location in Locations)
                {
                    list.Add(location);
                }

                serializer.Serialize(stream, list);
                stream.Flush();
            }
        }
    }
}
