/*
 * Picks the seen or unseen border colour from the application resources by a boolean flag,
 * treating null as unseen.
 */
using System;
using Xamarin.Forms;

namespace InstaStoriesXamarin.Converters
{
    public class IsSeenToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value == null)
            {
                // The keys are looked up on every call, so both must exist in
                // Application.Current.Resources or the indexer throws.
                return (Color)Application.Current.Resources["CycleUnseenBorderBrush"];
            }    

            // A non-null value that is not a bool makes this cast throw.
            if((bool)value)
            {
                return (Color)Application.Current.Resources["CycleSeenBorderBrush"];
            } else
            {
                return (Color)Application.Current.Resources["CycleUnseenBorderBrush"];
            }
        }

        /// <summary>
        /// This overload takes a language string and is not part of Xamarin.Forms' IValueConverter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
