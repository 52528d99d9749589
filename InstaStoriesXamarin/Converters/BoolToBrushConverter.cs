/*
 * Maps true to green, and false or any non-bool value to blue. Converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace InstaStoriesXamarin.Converters
{
    public class BoolToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool test)
            {
                return test ? Color.Green : Color.Blue;
            }
            // Null and non-bool inputs get the same colour as false.
            return Color.Blue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
