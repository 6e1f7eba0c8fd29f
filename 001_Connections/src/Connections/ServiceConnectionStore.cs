/*
 * Keeps the app-wide list of service-based connections, identified by host and service name with
 * no port, and persists it to sbm_con.xml in isolated storage. LoadConnections starts from an
 * empty collection and fills it from sbm_con.xml. When only smb_srv.xml exists, it migrates that
 * file by loading it, saving the entries as sbm_con.xml and deleting the old file. Entries are
 * written as ServiceConnectionRecord objects whose User and Password are converted by
 * SecretProtector, while ConnectionSettings in memory keep plain strings. Connections is null
 * until LoadConnections has run.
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
    internal sealed class ServiceConnectionStore
    {
        /// <summary>
        /// Replaced, not refilled, by each LoadConnections call, so references to an earlier
        /// collection do not see reloaded entries.
        /// </summary>
        private static ObservableCollection<ConnectionSettings> connections;

        public static ObservableCollection<ConnectionSettings> Connections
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
            // Assigned before any file check, so Connections is non-null and empty when neither
            // file exists.
            Connections = new ObservableCollection<ConnectionSettings>();

            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            // When both files exist, sbm_con.xml is used and smb_srv.xml is left as it is.
            if (storage.FileExists("sbm_con.xml"))
            {
                using (var stream = new IsolatedStorageFileStream("sbm_con.xml", FileMode.Open, storage))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<ServiceConnectionRecord>));
                    // Exceptions from opening or deserializing sbm_con.xml are not caught here and
                    // propagate to the caller.
                    var records = (List<ServiceConnectionRecord>)serializer.Deserialize(stream);
                    Connections.Clear();
                    foreach (ServiceConnectionRecord record in records)
                    {
                        var settings = new ConnectionSettings();
                        settings.ConnectionGuid = record.Guid;
                        settings.Name = record.Name;
                        settings.Host = record.Host;
                        settings.Service = record.Service;
                        // A null byte array decodes to null, so a user or password that was empty
                        // when saved comes back as null rather than an empty string.
                        settings.User = SecretProtector.UnprotectText(record.User);
                        settings.Password = SecretProtector.UnprotectText(record.Password);
                        Connections.Add(settings);
                    }
                }
            }
            else if (storage.FileExists("smb_srv.xml"))
            {
                // This order ensures smb_srv.xml is deleted only after sbm_con.xml exists. A legacy
                // file that cannot be read is kept.
                if (LoadLegacyConnections(storage))
                {
                    SaveConnections();
                    storage.DeleteFile("smb_srv.xml");
                }
            }
        }

        /// <summary>
        /// Reads smb_srv.xml, which holds ConnectionSettings objects serialized directly, and
        /// reports success as a bool. Any exception, such as bad XML, returns false, and the caller
        /// then skips saving and deleting.
        /// </summary>
        private static bool LoadLegacyConnections(IsolatedStorageFile storage)
        {
            try
            {
                using (var stream = new IsolatedStorageFileStream("smb_srv.xml", FileMode.Open, storage))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<ConnectionSettings>));
                    var records = (List<ConnectionSettings>)serializer.Deserialize(stream);
                    Connections.Clear();
                    foreach (ConnectionSettings settings in records)
                    {
                        // Missing identifiers are filled with a new GUID so each migrated entry
                        // has a ConnectionGuid when SaveConnections writes it.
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
            // FileMode.Create replaces any existing sbm_con.xml, so the file mirrors Connections
            // exactly after each save.
            using (var stream = new IsolatedStorageFileStream("sbm_con.xml", FileMode.Create, IsolatedStorageFile.GetUserStoreForApplication()))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<ServiceConnectionRecord>));
                var list = new List<ServiceConnectionRecord>();
                foreach (ConnectionSettings settings in Connections)
                {
                    var record = new ServiceConnectionRecord();
                    record.Guid = settings.ConnectionGuid;
                    record.Name = settings.Name;
                    record.Host = settings.Host;
                    record.Service = settings.Service;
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
