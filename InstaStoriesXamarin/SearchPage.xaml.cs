/*
 * Binds the page to a new search view model, runs a search when the page appears with a starting
 * query and again on each change to the search box, and opens a stories page for a tapped result.
 * Connection errors raise an alert only for searches typed by the user; other exceptions go to App
 * Center crash reporting.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using InstaStoriesXamarin.ViewModels;
using System.Threading.Tasks;
using InstaStoriesXamarin.Classes;
using InstaStoriesXamarin.Exceptions;
using Microsoft.AppCenter.Crashes;

namespace InstaStoriesXamarin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPage
    {
        public SearchResultViewModel SearchResult { get; set; }

        public string Query { get; set; }

        public AdvertisementsViewModel AdModel { get; set; }

        public SearchPage(string searchQuery = null)
        {
            InitializeComponent();

            SearchResult = new SearchResultViewModel();

            Query = searchQuery;

            BindingContext = SearchResult;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();   
            
            App.FirebaseService.LogEvent("PageView", GetType().Name);

            // The HasUsers check keeps the starting query from running again when the page
            // reappears with results already loaded.
            if (!string.IsNullOrWhiteSpace(Query) && !SearchResult.HasUsers)
            {
                SearchResult.SearchQuery = Query;

                searchBox.Focus();

                // Passing false keeps this automatic search from showing an error alert.
                await SearchAsync(Query, false);
            }
            else Focus();
        }

        async Task SearchAsync(string query, bool notifyErrorMessage)
        {
            try
            {
                // Blank or whitespace text, such as a cleared box, does nothing and leaves the
                // current results.
                if (string.IsNullOrWhiteSpace(query)) return;

                searchBox.Focus();

                await SearchResult.SearchAccountsAsync(query);
            }
            catch (ConnectionException ex)
            {
                var msg = string.IsNullOrWhiteSpace(ex.Message) ? "Something wrong happened." : ex.Message;
               
                if (notifyErrorMessage)
                    await DisplayAlert("Error", msg, "OK");
            }
            catch (Exception ex) { Crashes.TrackError(ex); }
        }

        async void searchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            await SearchAsync(e.NewTextValue, true);
        }

        async void resultListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {          
            var item = e.Item as SearchUserViewModel;

            await Navigate.ToAsync(this, new UserStoriesPage(item), false);
        }
    }
}
