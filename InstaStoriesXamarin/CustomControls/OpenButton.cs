/*
 * A button that opens the profile of Username in Instagram.
 */
using InstaStoriesXamarin.Classes;
using Xamarin.Forms;

namespace InstaStoriesXamarin.CustomControls
{
    public class OpenButton : Button
    {
        public static readonly BindableProperty UsernameProperty =
            BindableProperty.Create(nameof(Username), typeof(string), typeof(OpenButton), null);

        public OpenButton()
        {
            // Set once in the constructor, so a Text given later in markup replaces it.
            Text = "Open in Instagram";
            // Username is read when the button is tapped, not when it is built, so a value bound
            // after construction is the one used.
            Clicked += (sender, e) => Instagram.OpenProfile(Username);
        }

        public string Username
        {
            get => (string)GetValue(UsernameProperty);
            set => SetValue(UsernameProperty, value);
        }
    }
}
