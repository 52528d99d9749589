/*
 * Negates a boolean for bindings. Null or any non-bool input becomes false, and converting back
 * throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace InstaStoriesXamarin.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool test)
            {
                return !test;
            }
            // A non-bool input yields false, not the inverse of anything.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
