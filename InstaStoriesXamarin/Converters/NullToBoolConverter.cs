/*
 * Returns a bool input unchanged. Null or any other value gives false, so a non-null object that
 * is not a bool still yields false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace InstaStoriesXamarin.Converters
{
    public class NullToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool test)
            {
                return test;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
