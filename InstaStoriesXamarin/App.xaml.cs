/*
 * The application: the platform's services (set by the host before it is created), the shared
 * resources, and the start. A saved session opens MainPage, otherwise LoginPage; each start counts
 * one use and lets LicenseInfoViewModel offer a purchase.
 */
using InstaStoriesXamarin.Classes;
using InstaStoriesXamarin.ViewModels;
using Xamarin.Forms;

namespace InstaStoriesXamarin
{
    public partial class App : Application
    {
        public static IStorageService StorageService { get; set; }

        public static IFirebaseService FirebaseService { get; set; }

        public static IBillingService BillingService { get; set; }

        public App()
        {
            InitializeComponent();

            MainPage = new NavigationPage(AccountViewModel.Current.IsLoggedIn ? (Page)new MainPage() : new LoginPage());
        }

        protected override async void OnStart()
        {
            UserSettingsViewModel.Current.UsageNumber++;
            await LicenseInfoViewModel.Current.CheckPurchaseOffersAsync();
        }
    }
}
