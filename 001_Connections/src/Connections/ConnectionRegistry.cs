/*
 * Keeps the app's connection settings in one static observable collection and stores them in the
 * current user's isolated storage for the application. Initialize fills the collection from
 * Connections.conf, copying each WebLocationRecord into an SslConnectionSettings and passing user
 * and password through SecretProtector.UnprotectText. SaveConnections does the reverse mapping
 * with ProtectText and overwrites the file. Initialize must run before Connections is read or
 * SaveConnections is called, because the collection is null until then and SaveConnections
 * enumerates it.
 */
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using System;

namespace Connections
{
    internal sealed class ConnectionRegistry
    {
        /// <summary>
        /// Each call to Initialize swaps in a new instance, so a handler attached to an earlier
        /// collection sees no later changes.
        /// </summary>
        static ObservableCollection<SslConnectionSettings> _connections = null;

        static public ObservableCollection<SslConnectionSettings> Connections
        {
            get { return _connections; }
            private set { _connections = value; }
        }

        /// <summary>
        /// A .conf file takes precedence, and the legacy .xml file is read only when no .conf
        /// exists. After a migration only the .conf remains, so the legacy path runs until one
        /// succeeds.
        /// </summary>
        public static void Initialize()
        {
            // When neither file exists, the collection is left empty.
            Connections = new ObservableCollection<SslConnectionSettings>();
            IsolatedStorageFile isolated = IsolatedStorageFile.GetUserStoreForApplication();
            if (isolated.FileExists("Connections.conf"))
            {
                using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream("Connections.conf", System.IO.FileMode.Open, isolated))
                {
                    // The .conf holds List<WebLocationRecord> rather than the settings type, so
                    // fields are copied by hand here and mapped back in SaveConnections.
                    XmlSerializer sr = new XmlSerializer(typeof(List<WebLocationRecord>));
                    // Unlike the legacy path, a deserialization exception here is not caught and
                    // reaches the caller of Initialize.
                    List<WebLocationRecord> conns = (List<WebLocationRecord>)sr.Deserialize(isfs);
                    Connections.Clear();

                    foreach (WebLocationRecord con in conns)
                    {
                        SslConnectionSettings c = new SslConnectionSettings();
                        c.ConnectionGuid = con.Guid;
                        c.Name = con.Name;
                        c.Host = con.Host;
                        c.Path = con.Path;
                        c.IsSSL = con.SSL;
                        c.Port = con.Port;
                        c.User = SecretProtector.UnprotectText(con.User);
                        c.Password = SecretProtector.UnprotectText(con.Password);

                        Connections.Add(c);
                    }
                }
            }
            else if (isolated.FileExists("Connections.xml"))
            {
                // "legacy" connections storage file, handles storing sensitive data as plaintext;
                // one that cannot be read is kept
                if (LoadPlainConnFile(isolated))
                {
                    // Save connections to new .conf format
                    SaveConnections();

                    // Remove legacy connections storage file
                    isolated.DeleteFile("Connections.xml");
                }
            }
        }

        private static bool LoadPlainConnFile(IsolatedStorageFile isolated)
        {
            // Any exception while reading the legacy file gives false, and Connections stays as it
            // was. Called from Initialize, that is an empty collection.
            try
            {
                using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream("Connections.xml", System.IO.FileMode.Open, isolated))
                {
                    XmlSerializer sr = new XmlSerializer(typeof(List<SslConnectionSettings>));
                    // The legacy file deserializes straight into SslConnectionSettings, so user
                    // and password are taken as stored, with no UnprotectText step.
                    List<SslConnectionSettings> conns = (List<SslConnectionSettings>)sr.Deserialize(isfs);
                    Connections.Clear();

                    foreach (SslConnectionSettings con in conns)
                    {
                        // Populate individual guids for each entry
                        if (string.IsNullOrEmpty(con.ConnectionGuid))
                        {
                            // The migration in Initialize then writes this new guid to .conf, so
                            // the entry keeps the same guid afterwards.
                            con.ConnectionGuid = Guid.NewGuid().ToString();
                        }
                        Connections.Add(con);
                    }
                }
            }
            catch (Exception) { return false; }
            // A legacy file with zero entries also returns true, so Initialize still writes an
            // empty .conf and deletes the .xml.
            return true;
        }

        public static void SaveConnections()
        {
            // FileMode.Create truncates any existing .conf, so the file mirrors the collection
            // exactly. For example, after one of three entries is removed in memory, a save leaves
            // two records.
            using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream("Connections.conf", System.IO.FileMode.Create, IsolatedStorageFile.GetUserStoreForApplication()))
            {
                XmlSerializer sr = new XmlSerializer(typeof(List<WebLocationRecord>));
                List<WebLocationRecord> conns = new List<WebLocationRecord>();
                foreach (SslConnectionSettings connection in Connections)
                {
                    WebLocationRecord con = new WebLocationRecord();
                    con.Guid = connection.ConnectionGuid;
                    con.Name = connection.Name;
                    con.Host = connection.Host;
                    con.Path = connection.Path;
                    con.Port = connection.Port;
                    con.SSL = connection.IsSSL;
                    con.User = SecretProtector.ProtectText(connection.User);
                    con.Password = SecretProtector.ProtectText(connection.Password);
                    conns.Add(con);
                }
                sr.Serialize(isfs, conns);
                isfs.Flush();
            }
        }
    }
}
