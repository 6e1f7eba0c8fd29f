// Stand-in for the parts of WinRT storage around Windows.Storage (which is in Windows.cs): the
// streams (Windows.Storage.Streams, and System.IO's AsStream that turns one into a .NET stream),
// an item's basic properties and thumbnail (Windows.Storage.FileProperties), and the namespaces the app only
// imports (Windows.Storage.Search, Windows.Storage.AccessCache,
// System.Runtime.InteropServices.WindowsRuntime), each with one of its types so it exists.
using System;
using Windows.Storage.Streams;

namespace Windows.Storage.Streams
{
    /// <summary>An open file: here a .NET stream over the file.</summary>
    public interface IRandomAccessStream : IDisposable
    {
    }

    /// <summary>Something that can be opened as a stream (a StorageFile, an attachment's data).</summary>
    public interface IRandomAccessStreamReference
    {
    }

    /// <summary>A stream to read from (a thumbnail's).</summary>
    public interface IInputStream : IDisposable
    {
    }

    internal sealed class FileRandomAccessStream : IRandomAccessStream, IInputStream
    {
        internal FileRandomAccessStream(global::System.IO.Stream stream)
        {
            Stream = stream;
        }

        internal global::System.IO.Stream Stream { get; }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}

namespace Windows.Storage.FileProperties
{
    public sealed class BasicProperties
    {
        public ulong Size { get; set; }

        public DateTimeOffset ItemDate { get; set; }
    }

    public enum ThumbnailMode { PicturesView = 0 }

    /// <summary>An item's thumbnail: here the file's own bytes.</summary>
    public sealed class StorageItemThumbnail
    {
        private readonly byte[] data;

        internal StorageItemThumbnail(byte[] data)
        {
            this.data = data;
        }

        public IInputStream GetInputStreamAt(ulong position)
        {
            return new FileRandomAccessStream(new global::System.IO.MemoryStream(data, (int)position, data.Length - (int)position, false));
        }
    }
}

namespace Windows.Storage.Search
{
    public enum CommonFileQuery { DefaultQuery = 0 }
}

namespace Windows.Storage.AccessCache
{
    public static class StorageApplicationPermissions
    {
        public static StorageItemAccessList FutureAccessList { get; } = new StorageItemAccessList();
    }

    /// <summary>The items the app may open again later, by token.</summary>
    public sealed class StorageItemAccessList
    {
        private readonly global::System.Collections.Generic.Dictionary<string, IStorageItem> items = new global::System.Collections.Generic.Dictionary<string, IStorageItem>();

        public void AddOrReplace(string token, IStorageItem file)
        {
            items[token] = file;
        }

        public void Remove(string token)
        {
            items.Remove(token);
        }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStreamExtensions
    {
        public static Stream AsStream(this IRandomAccessStream windowsRuntimeStream)
        {
            return ((FileRandomAccessStream)windowsRuntimeStream).Stream;
        }

        public static Stream AsStreamForRead(this IInputStream windowsRuntimeStream)
        {
            return ((FileRandomAccessStream)windowsRuntimeStream).Stream;
        }
    }
}
