/*
 * Code-behind for the home page. It binds to the shared current account view model, and each time
 * the page appears it loads the profile and story tray only if they are missing. Checkpoint and
 * login failures are routed to a browser or login page. Tray taps, search text changes and logout
 * each navigate onward through the same Navigate helper.
 */
using System;
using System.Linq;
using DLToolkit.Forms.Controls;
using InstaStoriesXamarin.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using InstaStoriesXamarin.Classes;
using InstaStoriesXamarin.Exceptions;

namespace InstaStoriesXamarin
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : ContentPage
	{
		public AccountViewModel Account { get; set; }

		public AdvertisementsViewModel AdModel { get; set; }

		public MainPage ()
		{
			InitializeComponent();

			// Because the page binds to the shared instance, profile and tray data already loaded
			// are reused when the page appears again.
			Account = AccountViewModel.Current;
			BindingContext = Account;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			try
			{
				if(Account == null || !Account.IsProfileLoaded)
				{
					await Account.LoadProfileAsync();
				}

				// An empty tray triggers a fetch, so an account with no stories refetches on every
				// appearance.
				if(!Account.StoryTray.Any())
				{
					await Account.LoadStoryTrayAsync();
				}

				App.FirebaseService.LogEvent("PageView", this.GetType().Name);
			}
			catch(CheckPointRequiredException cpex)
			{
				// Without a checkpoint URL the page stays put, but the error is still tracked.
				if(cpex.Data.Contains("checkpointUrl"))
				{
					var checkpointUrl = cpex.Data["checkpointUrl"] as string;
					Account.CheckpointUrl = checkpointUrl;

					await Navigate.ToAsync(this, new BrowserPage(checkpointUrl), true);
				}

				Crashes.TrackError(cpex);
			}
			catch(LoginRequiredException lrex)
			{
				await Navigate.ToAsync(this, new LoginPage(), true);

				Crashes.TrackError(lrex);
			}
			catch(ConnectionException cex)
			{
				// Connection errors are shown to the user but not reported to Crashes.
				string message = String.IsNullOrWhiteSpace(cex.Message) ?  "Something wrong happened." : cex.Message;

				await DisplayAlert("Error", message, "Dismiss");
			}
			catch(Exception ex)
			{
				await DisplayAlert("Error", "Something wrong happened!", "Dismiss");
				Crashes.TrackError(ex);
			}
		}

		async void storyTrayListView_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
		{
			var trayItem = e.Item as TrayItemViewModel;

			if(trayItem == null || trayItem.User == null)
			{
				return;
			}

			await Navigate.ToAsync(this, new UserStoriesPage(trayItem.User), false);
		}

		async void searchBox_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
		{
			Account.SearchQuery = e.NewTextValue;
			await Navigate.ToAsync(this, new SearchPage(Account.SearchQuery), false);
		}

		async void Logout_Clicked(object sender, EventArgs e)
		{
			AccountViewModel.Logout();
			await Navigate.ToAsync(this, new LoginPage(), true);
		}
	}
}
