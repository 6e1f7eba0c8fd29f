// Stand-in for the parts of WinRT storage around Windows.Storage (which is in Windows.cs): the
// streams (Windows.Storage.Streams, and System.IO's AsStream that turns one into a .NET stream),
// an item's basic properties (Windows.Storage.FileProperties), and the namespaces the app only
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

    internal sealed class FileRandomAccessStream : IRandomAccessStream
    {
        internal FileRandomAccessStream(System.IO.Stream stream)
        {
            Stream = stream;
        }

        internal System.IO.Stream Stream { get; }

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
}

namespace Windows.Storage.Search
{
    public enum CommonFileQuery { DefaultQuery = 0 }
}

namespace Windows.Storage.AccessCache
{
    public static class StorageApplicationPermissions
    {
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
    }
}
