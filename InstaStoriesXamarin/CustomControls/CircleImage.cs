/*
 * An image drawn as a circle with an optional coloured border; the platform renderer does the
 * clipping.
 */
using Xamarin.Forms;

namespace InstaStoriesXamarin.CustomControls
{
    /// <summary>
    /// Only stores the two border settings as bindable properties, so markup can bind them; nothing
    /// in this class reads them.
    /// </summary>
    public class CircleImage : Image
    {
        /// <summary>
        /// The defaults, a transparent colour and a thickness of 0, leave the image with no visible
        /// border until both are given.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CircleImage), Color.Transparent);

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(CircleImage), 0d);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double BorderThickness
        {
            get => (double)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }
    }
}
