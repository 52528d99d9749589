/*
 * Shortens a count for display with K for thousands and M for millions. Converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace InstaStoriesXamarin.Converters
{
    /// <summary>
    /// Shortens an integer span to thousands (K) and millions (M)
    /// </summary>
    public class NumberShortenerConverter : IValueConverter
    {
        /// <summary>
        /// Shortens the integer value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing throws unless the value is a boxed int, so a long or null fails.
            // Integer division truncates in the branches below: 15,999 gives "15K", 999,999 gives
            // "999K" and 2,750,000 gives "2M". Negative numbers fall under 10,000 and print
            // unchanged.
            int number = (int)value;

            // less than 10,000, we return the number as it is
            if (number < 10_000) return $"{number}";

            // less than 1,000,000, and higher than or equal to 10,000, we want the value in thousands
            if (number < 1_000_000) return $"{number / 1000}K";

            // more than 1,000,000, we want the value in millions
            return $"{number / 1_000_000}M";
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
