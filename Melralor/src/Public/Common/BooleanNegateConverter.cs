/*
 * WPF value converter that inverts a Boolean in both directions. Unboxing throws when the value is
 * null or not a Boolean.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Melralor.Public.Common
{
    public class BooleanNegateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Boolean)value == false;
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Boolean)value == false;
        }
    }
}
