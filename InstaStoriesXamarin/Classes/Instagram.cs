/*
 * Opens a user profile, the main feed or the password reset page through Device.OpenUri. Each
 * method swallows any exception, so a failed launch never reaches the caller.
 */
using System;
using Xamarin.Forms;

namespace InstaStoriesXamarin.Classes
{
    public class Instagram
    {
        public static void OpenProfile(string username)
        {
            try
            {
                Device.OpenUri(new Uri(string.Format("instagram://user?username={0}", username),UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
            }
        }

        public static void OpenInstagram()
        {
            try
            {
                Device.OpenUri(new Uri("instagram://mainfeed", UriKind.RelativeOrAbsolute));
            }
            catch
            {
            }
        }

        public static void ResetPassword()
        {
            try
            {
                Device.OpenUri(new Uri("https://www.instagram.com/accounts/password/reset/", UriKind.RelativeOrAbsolute));
            }
            catch
            {
            }
        }
    }
}
