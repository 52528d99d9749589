/*
 * Banner ad placeholder: a stand-in for the ad service, which is not rebuilt here. It only holds
 * the ad unit id; nothing is loaded or shown.
 */
using Xamarin.Forms;

namespace InstaStoriesXamarin.CustomControls
{
    public class AdMobView : View
    {
        public static readonly BindableProperty AdUnitIdProperty =
            BindableProperty.Create(nameof(AdUnitId), typeof(string), typeof(AdMobView), string.Empty);

        public string AdUnitId
        {
            get => (string)GetValue(AdUnitIdProperty);
            set => SetValue(AdUnitIdProperty, value);
        }
    }
}
