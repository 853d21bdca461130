/*
 * Negates a bool binding for display. True gives false, while false, null or any non-bool gives
 * true. It works one way only, and ConvertBack throws.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace ClientCBTMobile.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
