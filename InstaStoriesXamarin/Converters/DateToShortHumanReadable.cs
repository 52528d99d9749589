/*
 * Formats the time elapsed since a date as seconds, as minutes, or as hours plus minutes. After a
 * day it falls back to the culture's short date pattern.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace InstaStoriesXamarin.Converters
{
    /// <summary>
    /// Converter that transforms a datetime into a more human readable style with minute, hour and day granularity
    /// </summary>
    public class DateToShortHumanReadable : IValueConverter
    {
        /// <summary>
        /// Transforms the input date
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return "0";
            // The cast throws for any value that is not a DateTime.
            DateTime publishDate = (DateTime)value;
            // An unset DateTime is treated like null and shown as "0".
            if (publishDate == default(DateTime)) return "0";

            // The input is subtracted from UtcNow, so it is expected in UTC.
            TimeSpan timeBetween = DateTime.UtcNow - publishDate;

            if (timeBetween < TimeSpan.FromSeconds(60)) return $"{timeBetween.Seconds}s";
            if (timeBetween < TimeSpan.FromMinutes(60)) return $"{timeBetween.Minutes}m";
            // Only the components of the span are printed, not totals. For example, 3h 4m 59s
            // elapsed gives "3h 4m", while 25 hours falls through to the short date.
            if (timeBetween < TimeSpan.FromHours(24)) return $"{timeBetween.Hours}h {timeBetween.Minutes}m";

            return publishDate.ToString("d");
        }

        /// <summary>
        /// Not implemented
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
