/*
 * Checks what the app writes to isolated storage: the three connection stores save and reload with
 * user names and passwords kept out of plain text, legacy plain-XML connection files are moved
 * into the current files and deleted, unreadable legacy files are left alone, download locations
 * survive a reload, and provider settings merge a saved order with the defaults. Each test reloads
 * from disk to check what was written, not what is held in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Serialization;
using Connections;
using Xunit;

// The app keeps its state in one isolated store, so tests that touch it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ShareFolder.Tests
{
    public class SavedStateTests : IDisposable
    {
        /// <summary>
        /// Every file the tests below can make, current and legacy; a file left off this list would
        /// carry over from one test into the next.
        /// </summary>
        private static readonly string[] Files =
        {
            "sbm_con.xml", "smb_srv.xml", "dav_con.xml", "ftp_srv.xml", "Connections.conf", "Connections.xml",
            "downloaded_locations.xml", "settingsP.xml",
        };

        private readonly IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();

        public SavedStateTests()
        {
            // xUnit makes a new instance for each test and disposes it after, so calling Dispose
            // here as well clears files left by an earlier run that stopped before its clean-up.
            Dispose();
        }

        public void Dispose()
        {
            foreach (var file in Files.Where(store.FileExists))
            {
                store.DeleteFile(file);
            }
        }

        private string ReadText(string file)
        {
            using var reader = new StreamReader(store.OpenFile(file, FileMode.Open));
            return reader.ReadToEnd();
        }

        /// <summary>
        /// Writes a legacy file as a plain XmlSerializer list of T, so user and password sit in it
        /// as clear text.
        /// </summary>
        private void WriteLegacy<T>(string file, List<T> connections)
        {
            using var stream = store.OpenFile(file, FileMode.Create);
            new XmlSerializer(typeof(List<T>)).Serialize(stream, connections);
        }

        /// <summary>
        /// Every connection gets the same name, host, user and password, so a saved file can be
        /// searched for the user and password text to see whether they were written in clear.
        /// </summary>
        private static T Filled<T>(T settings) where T : ConnectionSettings
        {
            settings.Name = "office";
            settings.Host = "files.example";
            settings.User = "alice-user";
            settings.Password = "s3cret-pw";
            return settings;
        }

        private static void AssertSame(ConnectionSettings expected, ConnectionSettings actual)
        {
            Assert.Equal(expected.ConnectionGuid, actual.ConnectionGuid);
            Assert.Equal(expected.Name, actual.Name);
            Assert.Equal(expected.Host, actual.Host);
            Assert.Equal(expected.User, actual.User);
            Assert.Equal(expected.Password, actual.Password);
        }

        [Fact]
        public void Connections_OfEachKind_AreSavedAndReloaded_WithCredentialsProtected()
        {
            // Loading first, from an empty store, leaves each list empty to add to; the
            // Assert.Single checks after the reload rely on that.
            ServiceConnectionStore.LoadConnections();
            var smb = Filled(new ConnectionSettings { ConnectionGuid = "g1", Service = "public" });
            ServiceConnectionStore.Connections.Add(smb);
            ServiceConnectionStore.SaveConnections();

            ConnectionStore.LoadConnections();
            var ftp = Filled(new ConnectionSettings2 { ConnectionGuid = "g2", Port = 2121 });
            ConnectionStore.Connections.Add(ftp);
            ConnectionStore.SaveConnections();

            ConnectionRegistry.Initialize();
            var dav = Filled(new SslConnectionSettings { ConnectionGuid = "g3", Port = 8443, IsSSL = true, Path = "dav/home" });
            ConnectionRegistry.Connections.Add(dav);
            ConnectionRegistry.SaveConnections();

            // The host must appear in each saved file while the user and password must not, which
            // shows the file was written but its credentials are not in plain text.
            foreach (var file in new[] { "sbm_con.xml", "dav_con.xml", "Connections.conf" })
            {
                var text = ReadText(file);
                Assert.Contains("files.example", text);
                Assert.DoesNotContain("alice-user", text);
                Assert.DoesNotContain("s3cret-pw", text);
            }

            // Reloading must replace the in-memory lists: had it appended, each would hold two
            // entries and Assert.Single would fail.
            ServiceConnectionStore.LoadConnections();
            ConnectionStore.LoadConnections();
            ConnectionRegistry.Initialize();
            var smbBack = Assert.Single(ServiceConnectionStore.Connections);
            AssertSame(smb, smbBack);
            Assert.Equal("public", smbBack.Service);
            var ftpBack = Assert.Single(ConnectionStore.Connections);
            AssertSame(ftp, ftpBack);
            Assert.Equal(2121, ftpBack.Port);
            var davBack = Assert.Single(ConnectionRegistry.Connections);
            AssertSame(dav, davBack);
            Assert.Equal((8443, true, "dav/home"), (davBack.Port, davBack.IsSSL, davBack.Path));
        }

        [Fact]
        public void LegacyFiles_AreMigrated_WithGuidsGiven_SavedProtected_AndRemoved()
        {
            // The first two legacy entries have no ConnectionGuid set and the third has "kept", to
            // check that a new GUID is made only where none exists.
            WriteLegacy("smb_srv.xml", new List<ConnectionSettings> { Filled(new ConnectionSettings { Service = "music" }) });
            WriteLegacy("ftp_srv.xml", new List<ConnectionSettings2> { Filled(new ConnectionSettings2 { Port = 21 }) });
            WriteLegacy("Connections.xml", new List<SslConnectionSettings> { Filled(new SslConnectionSettings { ConnectionGuid = "kept", Port = 80, Path = "dav" }) });

            ServiceConnectionStore.LoadConnections();
            ConnectionStore.LoadConnections();
            ConnectionRegistry.Initialize();

            var migrated = new ConnectionSettings[] { Assert.Single(ServiceConnectionStore.Connections), Assert.Single(ConnectionStore.Connections), Assert.Single(ConnectionRegistry.Connections) };
            Assert.All(migrated, c => Assert.Equal(("alice-user", "s3cret-pw"), (c.User, c.Password)));
            Assert.True(Guid.TryParse(migrated[0].ConnectionGuid, out _));
            Assert.True(Guid.TryParse(migrated[1].ConnectionGuid, out _));
            Assert.Equal("kept", migrated[2].ConnectionGuid);
            Assert.Equal("music", ServiceConnectionStore.Connections[0].Service);
            // Each legacy file is paired with the current file its store writes; after the loads
            // the legacy file must be gone and the current one must not hold the password in
            // clear.
            foreach (var (legacy, current) in new[] { ("smb_srv.xml", "sbm_con.xml"), ("ftp_srv.xml", "dav_con.xml"), ("Connections.xml", "Connections.conf") })
            {
                Assert.False(store.FileExists(legacy));
                Assert.DoesNotContain("s3cret-pw", ReadText(current));
            }

            // A further load, now from the current file alone, must give back the same record with
            // its generated GUID, which shows the migration saved what it made.
            ServiceConnectionStore.LoadConnections();
            AssertSame(migrated[0], Assert.Single(ServiceConnectionStore.Connections));
        }

        [Fact]
        public void LegacyFiles_ThatCannotBeRead_AreKept()
        {
            var legacyFiles = new[] { "smb_srv.xml", "ftp_srv.xml", "Connections.xml" };
            foreach (var legacy in legacyFiles)
            {
                // '<' followed by 'x' is cut-off XML that XmlSerializer cannot read.
                using var stream = store.OpenFile(legacy, FileMode.Create);
                stream.Write(new byte[] { (byte)'<', (byte)'x' });
            }

            ServiceConnectionStore.LoadConnections();
            ConnectionStore.LoadConnections();
            ConnectionRegistry.Initialize();

            // A failed read leaves the stores empty, keeps each legacy file for a later load and
            // writes no current file.
            Assert.Empty(ServiceConnectionStore.Connections);
            Assert.Empty(ConnectionStore.Connections);
            Assert.Empty(ConnectionRegistry.Connections);
            Assert.All(legacyFiles, legacy => Assert.True(store.FileExists(legacy)));
            Assert.All(new[] { "sbm_con.xml", "dav_con.xml", "Connections.conf" }, current => Assert.False(store.FileExists(current)));
        }

        [Fact]
        public void DownloadLocations_AreSavedAndReloaded_AndADamagedFileGivesNone()
        {
            LocationStore.LoadLocations();
            Assert.Empty(LocationStore.Locations);
            LocationStore.Locations.Add(new FolderInfo { FolderName = "Music", FolderPath = @"C:\Data\Music", FolderGuid = "f1" });
            LocationStore.SaveLocations();

            LocationStore.LoadLocations();
            var location = Assert.Single(LocationStore.Locations);
            Assert.Equal(("Music", @"C:\Data\Music", "f1"), (location.FolderName, location.FolderPath, location.FolderGuid));

            // Overwriting the saved file with unreadable XML must make the next load give an empty
            // list rather than throw.
            using (var stream = store.OpenFile("downloaded_locations.xml", FileMode.Create))
            {
                stream.Write(new byte[] { (byte)'<', (byte)'x' });
            }
            LocationStore.LoadLocations();
            Assert.Empty(LocationStore.Locations);
        }

        [Fact]
        public void ProviderSettings_StartWithTheDefaults_KeepASavedOrder_AndAppendMissingDefaults()
        {
            // With no settingsP.xml, Load gives the default providers in their order, numbered 0
            // to 5, which also pins the default count at six.
            var defaults = DefaultProviders.GetProviders().Select(p => p.ClassName).ToList();
            var first = ProviderConfig.Load();
            Assert.Equal(defaults, first.ProviderSettings.Select(p => p.ClassName));
            Assert.Equal(Enumerable.Range(0, 6), first.ProviderSettings.Select(p => p.Order));

            var saved = new ProviderConfig
            {
                ProviderSettings = new List<ProviderSetting>
                {
                    new ProviderSetting { ProviderName = "WebDAV", ClassName = defaults[5], Order = 0, Active = false },
                    new ProviderSetting { ProviderName = "OneDrive", ClassName = defaults[0], Order = 1, Active = true },
                },
            };
            // first is saved and then overwritten by saved; the test expects the file to hold only
            // saved's two entries when Load runs.
            first.Save();
            saved.Save();

            var loaded = ProviderConfig.Load();
            // Worked through: the saved order gives defaults 5 then 0, the missing defaults 1 to 4
            // are appended in default order, and Order is renumbered 0 to 5 across all six.
            Assert.Equal(new[] { defaults[5], defaults[0], defaults[1], defaults[2], defaults[3], defaults[4] }, loaded.ProviderSettings.Select(p => p.ClassName));
            // The first entry keeps its saved Active and ProviderName instead of taking the
            // default's.
            Assert.False(loaded.ProviderSettings[0].Active);
            Assert.Equal("WebDAV", loaded.ProviderSettings[0].ProviderName);
            Assert.Equal(Enumerable.Range(0, 6), loaded.ProviderSettings.Select(p => p.Order));
        }
    }
}
