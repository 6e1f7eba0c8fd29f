/*
 * Exercises WebDavSession against a live server, so every test touches the network. Each test
 * builds its own session and creates a uniquely named folder through NewFolder, so runs do not
 * collide and leftovers never clash. Files are written from in-memory bytes through Upload, and
 * results are checked by listing the folder again. SyncProgress records the reported percentages
 * and can act on each report, which lets the upload test cancel partway through.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WebDavClient;
using Xunit;

namespace ShareFolder.Tests
{
    /// <summary>
    /// Runs against the WebDAV server that .ci/run starts; its address and account come from
    /// WEBDAV_HOST, WEBDAV_PORT, WEBDAV_NOROOT_PORT, WEBDAV_USER and WEBDAV_PASSWORD.
    /// </summary>
    public class WebDavSessionTests
    {
        internal static WebDavSession NewSession(bool emptyRoot = false)
        {
            // The second server (WEBDAV_NOROOT_PORT) serves the same files at its root.
            return new WebDavSession(
                Environment.GetEnvironmentVariable("WEBDAV_HOST") ?? "127.0.0.1",
                int.Parse(Environment.GetEnvironmentVariable(emptyRoot ? "WEBDAV_NOROOT_PORT" : "WEBDAV_PORT") ?? "80"),
                false, emptyRoot ? "" : Environment.GetEnvironmentVariable("WEBDAV_ROOT") ?? "",
                Environment.GetEnvironmentVariable("WEBDAV_USER"),
                Environment.GetEnvironmentVariable("WEBDAV_PASSWORD"));
        }

        /// <summary>
        /// Progress&lt;T&gt; posts reports to a captured context, but this Report runs inline on
        /// the caller. Values is therefore complete once the awaited upload returns, and OnReport
        /// sees each value already stored.
        /// </summary>
        private sealed class SyncProgress : IProgress<TransferProgress>
        {
            public readonly List<int> Values = new List<int>();
            public Action OnReport;
            public void Report(TransferProgress value) { Values.Add(value.ProgressPercentage); OnReport?.Invoke(); }
        }

        private static async Task<string> NewFolder(WebDavSession session)
        {
            // The "N" format gives 32 hex digits with no hyphens, so the name needs no escaping in
            // a URL.
            var folder = "t-" + Guid.NewGuid().ToString("N");
            await session.CreateFolderAsync(folder);
            return folder;
        }

        private static Task Upload(WebDavSession session, string path, byte[] data, SyncProgress progress = null, CancellationToken token = default)
        {
            // Passes data.Length as the declared size and substitutes a throwaway reporter when
            // none is given, so a null reporter is only tried by the dedicated test below.
            return session.UploadAsync(path, new MemoryStream(data), data.Length, progress ?? new SyncProgress(), token);
        }

        [Fact]
        public async Task ListFolder_GivesChildrenOnly_Unescaped_WithKinds_LengthsAndDates()
        {
            var session = NewSession();
            var folder = await NewFolder(session);
            await Upload(session, folder + "/a b é.txt", Encoding.UTF8.GetBytes("hello"));
            await session.CreateFolderAsync(folder + "/sub");

            var items = await session.ListFolderAsync(folder);

            Assert.Equal(new[] { "a b é.txt", "sub" }, items.Select(i => i.Name).OrderBy(n => n, StringComparer.Ordinal));
            var file = items.Single(i => i.Name == "a b é.txt");
            Assert.False(file.IsFolder);
            Assert.Equal(5, file.Length);
            // The one-hour tolerance allows for clock differences between the server and the test
            // host.
            Assert.True(Math.Abs((DateTime.Now - file.LastModifiedTime).TotalHours) < 1);
            Assert.True(items.Single(i => i.Name == "sub").IsFolder);
            var root = await session.ListFolderAsync("");
            Assert.True(root.Single(i => i.Name == folder).IsFolder);
            // The listed folder itself must not come back as a child, whether its name would come
            // out empty or as the root segment.
            Assert.DoesNotContain(root, i => i.Name == "" || i.Name == Environment.GetEnvironmentVariable("WEBDAV_ROOT"));
            // Listing the same folder through the root-less server must give the same children,
            // which checks path building when the root is empty.
            Assert.Equal(new[] { "a b é.txt", "sub" }, (await NewSession(emptyRoot: true).ListFolderAsync(folder)).Select(i => i.Name).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public async Task Download_ReturnsTheFileBytes()
        {
            var session = NewSession();
            var folder = await NewFolder(session);
            var data = Encoding.UTF8.GetBytes("some bytes to fetch");
            await Upload(session, folder + "/d.bin", data);

            using var stream = await session.DownloadAsync(folder + "/d.bin", true);
            var copy = new MemoryStream();
            await stream.CopyToAsync(copy);

            Assert.Equal(data, copy.ToArray());
        }

        [Fact]
        public async Task Upload_StoresTheFile_ReportsProgressTo100_AndStopsOnCancel()
        {
            var session = NewSession();
            var folder = await NewFolder(session);
            var data = new byte[100000];
            new Random(1).NextBytes(data);
            var progress = new SyncProgress();

            await Upload(session, folder + "/up.bin", data, progress);

            // With 100000 bytes the upload should report more than once and finish at exactly 100.
            Assert.Equal(100, progress.Values.Last());
            Assert.True(progress.Values.Count > 1);
            Assert.Equal(data.Length, (await session.ListFolderAsync(folder)).Single().Length);

            var cts = new CancellationTokenSource();
            // Cancels on the first report. The awaited upload must then end without throwing, send
            // no further reports and leave no file behind.
            var cancelling = new SyncProgress { OnReport = cts.Cancel };
            await Upload(session, folder + "/cancelled.bin", data, cancelling, cts.Token);

            Assert.Single(cancelling.Values);
            Assert.DoesNotContain(await session.ListFolderAsync(folder), i => i.Name == "cancelled.bin");
        }

        [Fact]
        public async Task Upload_WithoutAProgressReporter_StoresTheFile()
        {
            var session = NewSession();
            var folder = await NewFolder(session);

            // Passes null directly, which Upload never does, to show that a missing reporter is
            // accepted.
            await session.UploadAsync(folder + "/p.bin", new MemoryStream(new byte[20000]), 20000, null, CancellationToken.None);

            Assert.Equal(20000, Assert.Single(await session.ListFolderAsync(folder)).Length);
        }

        [Fact]
        public async Task Delete_RemovesAFile_AndCreateFolder_AddsOne()
        {
            var session = NewSession();
            var folder = await NewFolder(session);
            await Upload(session, folder + "/gone.txt", new byte[] { 1 });
            await session.CreateFolderAsync(folder + "/new folder");

            await session.DeleteAsync(folder + "/gone.txt");

            // After the delete, only the new folder may remain, and its name must come back
            // unescaped with the space.
            var item = Assert.Single(await session.ListFolderAsync(folder));
            Assert.Equal("new folder", item.Name);
            Assert.True(item.IsFolder);
        }

        [Fact]
        public async Task Move_RenamesFilesAndFolders_AndCopy_DuplicatesAFile()
        {
            var session = NewSession();
            var folder = await NewFolder(session);
            await Upload(session, folder + "/one.txt", new byte[] { 1, 2 });
            await session.CreateFolderAsync(folder + "/dir");

            await session.MoveAsync(folder + "/one.txt", folder + "/two words.txt");
            await session.MoveAsync(folder + "/dir", folder + "/dir2");
            // Copying into dir2 only works if the folder move really took effect, and the copied
            // length of 2 confirms the content came along.
            await session.CopyAsync(folder + "/two words.txt", folder + "/dir2/copy.txt");

            Assert.Equal(new[] { "dir2", "two words.txt" }, (await session.ListFolderAsync(folder)).Select(i => i.Name).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(2, Assert.Single(await session.ListFolderAsync(folder + "/dir2")).Length);
        }

        [Fact]
        public async Task NamesWithHashQuestionMarkSpaceAndPercent_AddressTheirOwnResource()
        {
            var session = NewSession();
            var folder = await NewFolder(session);
            // Space, '#', '?' and '%' must all be escaped in the request path; "%41" has to stay
            // literal rather than be read as an escape.
            await session.CreateFolderAsync(folder + "/d #1?");
            await Upload(session, folder + "/d #1?/a #2?b %41.txt", new byte[] { 1, 2, 3 });

            await session.MoveAsync(folder + "/d #1?", folder + "/e #1?");
            await session.CopyAsync(folder + "/e #1?/a #2?b %41.txt", folder + "/e #1?/c #3?.txt");

            var items = await session.ListFolderAsync(folder + "/e #1?");
            Assert.Equal(new[] { "a #2?b %41.txt", "c #3?.txt" }, items.Select(i => i.Name).OrderBy(n => n, StringComparer.Ordinal));
            Assert.All(items, i => Assert.Equal(3, i.Length));
        }

        [Fact]
        public async Task ListFolder_ReadsTheDates_UnderANonGregorianCulture()
        {
            var session = NewSession();
            var folder = await NewFolder(session);
            await Upload(session, folder + "/f.txt", new byte[] { 1 });
            var culture = CultureInfo.CurrentCulture;
            // th-TH uses the Thai Buddhist calendar by default, whose years run 543 ahead of the
            // Gregorian calendar. Dates parsed with the current culture would land centuries off
            // and fail the one-hour check.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                var file = Assert.Single(await session.ListFolderAsync(folder));
                Assert.True(Math.Abs((DateTime.Now - file.LastModifiedTime).TotalHours) < 1);
            }
            finally
            {
                // Restoring the culture in finally keeps the change from leaking into later tests
                // on the same thread.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public async Task ServerError_SurfacesAsTheLibrarysMessage_WithTheStatusTextInside()
        {
            // A folder that does not exist makes the server answer with an error status.
            var error = await Assert.ThrowsAsync<Exception>(() => NewSession().ListFolderAsync("no-such-folder-" + Guid.NewGuid().ToString("N")));

            // The session throws a plain Exception with a fixed message and keeps the server's
            // status text as the inner exception's message.
            Assert.Equal("The action cannot be completed.", error.Message);
            Assert.Equal("Not Found", error.InnerException.Message);
        }
    }
}
