/*
 * Keeps the app-wide list of port-based connections in memory and persists it to dav_con.xml in
 * the user's isolated storage. LoadConnections builds a fresh collection and fills it from
 * dav_con.xml. When only ftp_srv.xml exists, it migrates that file instead by loading it, writing
 * dav_con.xml and then deleting the old file. On disk each entry is a LegacyConnectionRecord whose
 * User and Password pass through SecretProtector, while the ConnectionSettings2 objects in memory
 * hold plain strings. Connections is null until LoadConnections has run, so that call must come
 * before SaveConnections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Connections
{
    internal sealed class ConnectionStore
    {
        /// <summary>
        /// Shared through the static property and replaced rather than refilled on each
        /// LoadConnections call, so code still holding the previous collection will not see
        /// reloaded entries.
        /// </summary>
        private static ObservableCollection<ConnectionSettings2> connections;

        public static ObservableCollection<ConnectionSettings2> Connections
        {
            get
            {
                return connections;
            }

            private set
            {
                connections = value;
            }
        }

        public static void LoadConnections()
        {
            // Setting a new empty collection first means Connections is non-null and empty when
            // neither file exists.
            Connections = new ObservableCollection<ConnectionSettings2>();
            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            // When both files exist, dav_con.xml wins and ftp_srv.xml is left untouched.
            if (storage.FileExists("dav_con.xml"))
            {
                using (var stream = new IsolatedStorageFileStream("dav_con.xml", FileMode.Open, storage))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<LegacyConnectionRecord>));
                    // Read and XML errors on this path are not caught and reach the caller, and
                    // Connections stays the empty collection created above.
                    var records = (List<LegacyConnectionRecord>)serializer.Deserialize(stream);
                    Connections.Clear();
                    foreach (LegacyConnectionRecord record in records)
                    {
                        var settings = new ConnectionSettings2();
                        settings.ConnectionGuid = record.Guid;
                        settings.Name = record.Name;
                        settings.Host = record.Host;
                        settings.Port = record.Port;
                        // SaveConnections stores null for a null or empty user or password, and
                        // UnprotectText maps null back to null, so an empty string is restored as
                        // null.
                        settings.User = SecretProtector.UnprotectText(record.User);
                        settings.Password = SecretProtector.UnprotectText(record.Password);
                        Connections.Add(settings);
                    }
                }
            }
            else if (storage.FileExists("ftp_srv.xml"))
            {
                // Loading, then saving, then deleting must stay in this order. The old file is
                // removed only after dav_con.xml has been written, and kept when it cannot be read.
                if (LoadLegacyConnections(storage))
                {
                    SaveConnections();
                    storage.DeleteFile("ftp_srv.xml");
                }
            }
        }

        /// <summary>
        /// Reads ftp_srv.xml, whose entries are ConnectionSettings2 objects serialized directly,
        /// and returns true only if the whole read succeeded. Any exception, including a missing or
        /// malformed file, yields false.
        /// </summary>
        private static bool LoadLegacyConnections(IsolatedStorageFile storage)
        {
            try
            {
                using (var stream = new IsolatedStorageFileStream("ftp_srv.xml", FileMode.Open, storage))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<ConnectionSettings2>));
                    var records = (List<ConnectionSettings2>)serializer.Deserialize(stream);
                    Connections.Clear();
                    foreach (ConnectionSettings2 settings in records)
                    {
                        // Entries without an identifier get a fresh GUID, so every migrated
                        // connection has a ConnectionGuid before it is written to dav_con.xml.
                        if (string.IsNullOrEmpty(settings.ConnectionGuid))
                        {
                            settings.ConnectionGuid = Guid.NewGuid().ToString();
                        }

                        Connections.Add(settings);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static void SaveConnections()
        {
            // FileMode.Create overwrites any existing file, so dav_con.xml ends up holding exactly
            // the current contents of Connections.
            using (var stream = new IsolatedStorageFileStream("dav_con.xml", FileMode.Create, IsolatedStorageFile.GetUserStoreForApplication()))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<LegacyConnectionRecord>));
                var list = new List<LegacyConnectionRecord>();
                foreach (ConnectionSettings2 settings in Connections)
                {
                    var record = new LegacyConnectionRecord();
                    record.Guid = settings.ConnectionGuid;
                    record.Name = settings.Name;
                    record.Host = settings.Host;
                    record.Port = settings.Port;
                    record.User = SecretProtector.ProtectText(settings.User);
                    record.Password = SecretProtector.ProtectText(settings.Password);
                    list.Add(record);
                }

                serializer.Serialize(stream, list);
                stream.Flush();
            }
        }
    }
}
