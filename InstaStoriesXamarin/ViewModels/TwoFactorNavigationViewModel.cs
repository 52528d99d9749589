/*
 * Holds the values a two-factor sign-in step carries between pages: user name, password, the
 * masked phone number and the two-factor identifier, each stored through SetProperty, plus a
 * prompt text built from the phone number.
 */
namespace InstaStoriesXamarin.ViewModels
{
    public class TwoFactorNavigationViewModel : NotificationBase
    {
        private string username;
        private string password;
        private string obfuscatedPhoneNumber;
        private string twoFactorIdentifier;

        public string Username
        {
            get
            {
                return username;
            }

            set
            {
                SetProperty(ref username, value);
            }
        }

        public string Password
        {
            get
            {
                return password;
            }

            set
            {
                SetProperty(ref password, value);
            }
        }

        public string ObfuscatedPhoneNumber
        {
            get
            {
                return obfuscatedPhoneNumber;
            }

            set
            {
                SetProperty(ref obfuscatedPhoneNumber, value);
                // MessageText has no setter and is computed from this value. It must be announced
                // here, or bound prompts keep showing the old number.
                RaisePropertyChanged("MessageText");
            }
        }

        public string MessageText
        {
            get
            {
                // The number is inserted as it is, so a value of 12 gives a prompt ending in (12).
                // A null number is formatted as an empty string, which leaves the prompt ending in
                // empty parentheses.
                return string.Format("Enter the code we sent to your number ending in ({0})", ObfuscatedPhoneNumber);
            }
        }

        public string TwoFactorIdentifier
        {
            get
            {
                return twoFactorIdentifier;
            }

            set
            {
                SetProperty(ref twoFactorIdentifier, value);
            }
        }
    }
}
