/*
 * Wraps an isolated-storage file as a Stream tied to a file row in the VFS database, passing
 * reads, writes, seeks and length changes straight to the inner stream. The constructor picks the
 * storage path from the row's name, and also its directory id when it has one, and opens it in the
 * given mode. On close, unless the mode matches a value read at run time, it copies the stream's
 * length into the row's Size and submits the data context, so the stored row follows the real byte
 * count. Close does its work once, however many times it is called.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Threading.Tasks;

namespace Connections
{
    internal sealed class VfsFileStream : Stream, IDisposable
    {
        /// <summary>
        /// Data context that owns the file row; Close commits through it, so it must still be
        /// usable when the stream closes.
        /// </summary>
        private ShareFolder.Providers.VFS.VfsDbContext _db;
        private IsolatedStorageFileStream _stream;
        private ShareFolder.Providers.VFS.File _file;
        private FileMode _mode;
        private bool _closed;

        public VfsFileStream(ShareFolder.Providers.VFS.File file, FileMode mode, ShareFolder.Providers.VFS.VfsDbContext db)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // A null DirectoryId means the file sits at the store root, so its path is built from
            // the name alone; otherwise the directory id goes into the path too.
            if (!file.DirectoryId.HasValue)
            {
                this._stream = store.OpenFile(string.Format(ResourceStrings.GetString(3612), file.Name), mode);
            }
            else
            {
                this._stream = store.OpenFile(string.Format(ResourceStrings.GetString(3641), file.DirectoryId.Value, file.Name), mode);
            }

            this._db = db;
            this._file = file;
            this._mode = mode;
        }

        public override bool CanRead
        {
            get { return this._stream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return this._stream.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return this._stream.CanWrite; }
        }

        public override void Flush()
        {
            this._stream.Flush();
        }

        public override long Length
        {
            get { return this._stream.Length; }
        }

        public override long Position
        {
            get { return this._stream.Position; }
            set { this._stream.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return this._stream.Read(buffer, offset, count);
        }

        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return this._stream.ReadAsync(buffer, offset, count, cancellationToken);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return this._stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            this._stream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            this._stream.Write(buffer, offset, count);
        }

        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return this._stream.WriteAsync(buffer, offset, count, cancellationToken);
        }

        public override void Close()
        {
            // The flag is set before any work, so a second call, such as the one from base
            // disposal, returns without submitting again.
            if (this._closed)
                return;
            this._closed = true;

            if (this._mode != (FileMode)EmbeddedDataReader.ReadInt32(1484))
            {
                // The length is read before the inner stream is closed, since it can no longer be
                // queried after that.
                this._file.Size = this._stream.Length;
                // SubmitChanges writes every pending change tracked by this context, not only this
                // row's new size.
                this._db.SubmitChanges();
            }

            this._stream.Close();
        }

        void IDisposable.Dispose()
        {
            this.Close();
            // Stream.Dispose calls Close again; the _closed flag makes that call return at once.
            base.Dispose();
        }
    }
}
