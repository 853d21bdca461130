/*
 * Converts a bool binding to opacity for display. True gives 0.4, while false, null or any
 * non-bool gives full opacity 1.0. It works one way only, and ConvertBack throws.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace ClientCBTMobile.Converters
{
    public class BoolToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? 0.4 : 1.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
