// Stand-in for the phone platform (Silverlight's System.Windows.Data): bindings are kept as
// written, nothing is bound.
using System.Globalization;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
