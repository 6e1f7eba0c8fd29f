/*
 * Maps true to Visibility.Collapsed and false to Visibility.Visible for one-way XAML bindings, so
 * an element hides while the bound flag is set.
 */
using System;
using System.Windows.Data;
using System.Windows;
namespace Connections
{
    public sealed class BoolToVisibilityConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws if the bound value is null or not a bool.
            bool isTaskActive = (bool)value;
            if (isTaskActive)
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Two-way bindings would reach this and fail.
            throw new NotSupportedException();
        }
    }



}
