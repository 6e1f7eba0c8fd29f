// Stand-in for XNA's media library on the phone (Microsoft.Xna.Framework.Media): the phone's
// picture albums. There is no picture library here, so it holds state only: its albums start
// empty and a saved picture is kept in memory.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Picture
    {
        private readonly byte[] data;

        internal Picture(string name, byte[] data)
        {
            Name = name;
            Date = DateTime.Now;
            this.data = data;
        }

        public string Name { get; }

        public DateTime Date { get; }

        public Stream GetImage()
        {
            return new MemoryStream(data, false);
        }

        /// <summary>
        /// Gives the whole stored image rather than the smaller thumbnail the phone's library
        /// returns.
        /// </summary>
        public Stream GetThumbnail()
        {
            return new MemoryStream(data, false);
        }
    }

    public sealed class PictureCollection : List<Picture>
    {
    }

    public sealed class PictureAlbumCollection : List<PictureAlbum>
    {
    }

    public sealed class PictureAlbum
    {
        public string Name { get; set; }

        public PictureAlbumCollection Albums { get; } = new PictureAlbumCollection();

        public PictureCollection Pictures { get; } = new PictureCollection();
    }

    public sealed class MediaLibrary : IDisposable
    {
        private static readonly PictureAlbum Root = new PictureAlbum { Name = "Pictures" };

        public PictureAlbum RootPictureAlbum
        {
            get { return Root; }
        }

        public Picture SavePicture(string name, Stream source)
        {
            MemoryStream copy = new MemoryStream();
            source.CopyTo(copy);
            Picture picture = new Picture(name, copy.ToArray());
            Root.Pictures.Add(picture);
            return picture;
        }

        /// <summary>
        /// Saves into the same Pictures album as SavePicture; the phone puts the picture in its
        /// Camera Roll album.
        /// </summary>
        public Picture SavePictureToCameraRoll(string name, Stream source)
        {
            return SavePicture(name, source);
        }

        public void Dispose()
        {
        }
    }
}

namespace Microsoft.Xna.Framework.Media.PhoneExtensions
{
    public static class MediaLibraryExtensions
    {
    }
}
