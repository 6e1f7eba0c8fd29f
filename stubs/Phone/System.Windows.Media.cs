// Stand-in for the phone platform (Silverlight's System.Windows.Media): plain state, no rendering.
using System.IO;

namespace System.Windows.Media
{
    public abstract class ImageSource : DependencyObject
    {
    }

    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color Transparent
        {
            get { return Color.FromArgb(0, 255, 255, 255); }
        }

        public static Color Red
        {
            get { return Color.FromArgb(255, 255, 0, 0); }
        }
    }

    public abstract class Brush : DependencyObject
    {
        /// <summary>Reads a named colour of <see cref="Colors"/> ("Transparent"), as a view writes it.</summary>
        public static Brush Parse(string text)
        {
            return new SolidColorBrush((Color)typeof(Colors).GetProperty(text).GetValue(null));
        }
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    /// <summary>The tree is the parents recorded when elements are added to panels and contents.</summary>
    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            return (reference as FrameworkElement)?.Parent;
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        /// <summary>The size in pixels: 0 here, as nothing is decoded.</summary>
        public int PixelWidth { get; protected set; }

        public int PixelHeight { get; protected set; }

        /// <summary>Keeps the image's bytes; nothing is decoded.</summary>
        public void SetSource(Stream streamSource)
        {
            MemoryStream copy = new MemoryStream();
            streamSource.CopyTo(copy);
            Data = copy.ToArray();
        }

        internal byte[] Data { get; private set; }
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }

    public sealed class WriteableBitmap : BitmapSource
    {
    }

    /// <summary>The phone's JPEG encoder; nothing is encoded here.</summary>
    public static class Extensions
    {
        /// <summary>Writes the bytes the bitmap was given by SetSource, as they are (none if it was given none).</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            if (bitmap.Data != null)
            {
                targetStream.Write(bitmap.Data, 0, bitmap.Data.Length);
            }
        }
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard : DependencyObject
    {
    }
}
