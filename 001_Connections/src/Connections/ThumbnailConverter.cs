/*
 * A one-way XAML binding converter that turns an AlbumItem's thumbnail into a BitmapImage.
 */
namespace Connections
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    public sealed class ThumbnailConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var bi = new BitmapImage();
            // A value that is not an AlbumItem throws InvalidCastException here.
            bi.SetSource(((AlbumItem)value).Thumbnail);
            return bi;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
