/*
 * Runs account searches and exposes the results as a bindable list with a selection.
 * SearchAccountsAsync cancels any search still in flight through the shared
 * CancellationTokenSource, then calls the InstaSharper search. It checks the reply with
 * ValidateResponse and refills Users with SearchUserViewModel wrappers. SelectedUser and
 * SelectedIndex are two views of one selection, and HasUsers is announced again whenever Users
 * changes or is replaced. Connection failures surface as ConnectionException; other failures are
 * swallowed after IsSearching is cleared.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using InstaSharper.API.Builder;
using InstaSharper.Classes;
using InstaSharper.Classes.Models;
using InstaSharper.Classes.ResponseWrappers;
using InstaStoriesXamarin.Exceptions;
using Microsoft.AppCenter.Crashes;

namespace InstaStoriesXamarin.ViewModels
{
    public class SearchResultViewModel : NotificationBase
    {
        private SearchUserViewModel selectedUser;
        private string searchQuery;
        private bool isSearching;
        private ObservableCollection<SearchUserViewModel> users = new ObservableCollection<SearchUserViewModel>();

        /// <summary>
        /// Token source of the newest search. It is replaced on each call, so cancelling it stops
        /// only the search that is still running.
        /// </summary>
        private CancellationTokenSource cts;

        public ObservableCollection<SearchUserViewModel> Users
        {
            get
            {
                return users;
            }

            set
            {
                // HasUsers is derived from Users. It is announced again only when SetProperty's
                // bool result reports that a different collection was assigned.
                if (SetProperty(ref users, value))
                {
                    RaisePropertyChanged("HasUsers");
                }
            }
        }

        /// <summary>
        /// Derived from SelectedUser, and -1 when nothing is selected. The setter turns any index
        /// outside 0..Count-1 into no selection. With 3 users, both -1 and 3 clear the selection
        /// and 2 selects the last user.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                if (SelectedUser == null)
                {
                    return -1;
                }

                return Users.IndexOf(SelectedUser);
            }

            set
            {
                if (value < 0 || value >= Users.Count)
                {
                    SelectedUser = null;
                }
                else
                {
                    SelectedUser = Users[value];
                }
            }
        }

        public SearchUserViewModel SelectedUser
        {
            get
            {
                return selectedUser;
            }

            set
            {
                SetProperty(ref selectedUser, value);
                // Keeps bindings on SelectedIndex in step with the selection, whichever property
                // was used to set it.
                RaisePropertyChanged("SelectedIndex");
            }
        }

        public string SearchQuery
        {
            get
            {
                return searchQuery;
            }

            set
            {
                SetProperty(ref searchQuery, value);
            }
        }

        public bool IsSearching
        {
            get
            {
                return isSearching;
            }

            set
            {
                SetProperty(ref isSearching, value);
            }
        }

        public bool HasUsers
        {
            get
            {
                if (Users != null && Users.Any())
                {
                    return true;
                }

                return false;
            }
        }

        public SearchResultViewModel()
        {
            cts = null;
            Users = new ObservableCollection<SearchUserViewModel>();
            // The handler is attached to this collection instance only. A collection assigned
            // later through Users announces HasUsers once on assignment, but not on its own later
            // adds and removes.
            Users.CollectionChanged += Users_CollectionChanged;
            SelectedIndex = -1;
        }

        private void Users_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("HasUsers");
        }

        public async Task SearchAccountsAsync(string query)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(query))
                {
                    return;
                }

                // Cancelling the earlier request makes its awaited call end in
                // TaskCanceledException. That earlier call swallows the exception without touching
                // IsSearching, which leaves the flag to this newer search.
                if (cts != null)
                {
                    cts.Cancel();
                }

                IsSearching = true;
                cts = new CancellationTokenSource();

                SearchQuery = query;
                var result = await InstaApiBuilder.Current.InstaApi.SearchUserAsync(query, cts.Token);
                // Validation runs before Clear, so a rejected reply throws and the previous
                // results stay in Users.
                ValidateResponse(result);
                Users.Clear();
                if (result.Value != null)
                {
                    if (result.Value.Users != null)
                    {
                        foreach (InstaUser user in result.Value.Users)
                        {
                            Users.Add(new SearchUserViewModel(user));
                        }
                    }
                }

                IsSearching = false;
                RaisePropertyChanged("HasUsers");
            }
            catch (TaskCanceledException)
            {
            }
            catch (HttpRequestException)
            {
                IsSearching = false;
                // Converted to the app's ConnectionException so the caller can show a connection
                // message. This is the only exception that leaves the method.
                throw new ConnectionException("Please check your internet connection.");
            }
            catch (Exception)
            {
                IsSearching = false;
            }
        }

        //The caller class is working with exceptions (try/catch)
        internal static void ValidateResponse<T>(IResult<T> result)
        {
            // Maps a failed reply to a typed exception. A reply with no Info gives a general
            // Exception, and challenge, login-required and bad-password replies each get their own
            // type. Any other failure falls through to LoginException. Inside SearchAccountsAsync,
            // all of these are caught by its general handler.
            if (result.Succeeded) return;
            if (result.Info == null)
                throw new Exception("Something wrong happened. Please try again");
            if (result.Info.ResponseType == ResponseType.ChallengeRequired)
                throw new CheckPointRequiredException(result.Info.Message, result.Info.Exception) { Data = { { "checkpointUrl", result.Info.Value as string } } };
            if (result.Info.ResponseType == ResponseType.LoginRequired)
                throw new LoginRequiredException(result.Info.Message, result.Info.Exception);
            if (result.Info.ResponseType == ResponseType.BadPassword)
                throw new LoginException(result.Info.Message, result.Info.Exception);
            if (result.Info.ResponseType == ResponseType.TwoFactorRequired)
            {
                var wrapper = result.Info.Value as LoginTwoFactorResponse;
                throw new TwoFactorRequiredException
                {
                    Data =
                    {
                        {"username", wrapper.TwoFactorInfo.Username},
                        {"obfuscated_phone_number", wrapper.TwoFactorInfo.ObfuscatedPhoneNumber},
                        {"two_factor_identifier", wrapper.TwoFactorInfo.TwoFactorIdentifier}
                    }
                };
            }

            throw new LoginException(result.Info.Message, result.Info.Exception);
        }
    }
}
