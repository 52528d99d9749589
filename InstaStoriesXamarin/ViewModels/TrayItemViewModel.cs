/*
 * Represents one account's group of stories in the story tray: its expiry time, id, seen flag,
 * owner and story items. FromInstaStory builds it from an InstaSharper InstaStory by copying those
 * fields and converting each story item with StoryViewModel.FromInstaStoryItem.
 */
using System;
using System.Collections.ObjectModel;
using InstaSharper.Classes.Models;

namespace InstaStoriesXamarin.ViewModels
{
    public class TrayItemViewModel : NotificationBase
    {
        private DateTime expiringAt;
        private string id;
        private bool isSeen;
        private UserViewModel user;
        private ObservableCollection<StoryViewModel> items;

        public DateTime ExpiringAt
        {
            get
            {
                return expiringAt;
            }

            set
            {
                SetProperty(ref expiringAt, value);
            }
        }

        public string Id
        {
            get
            {
                return id;
            }

            set
            {
                SetProperty(ref id, value);
            }
        }

        public bool IsSeen
        {
            get
            {
                return isSeen;
            }

            set
            {
                SetProperty(ref isSeen, value);
            }
        }

        public UserViewModel User
        {
            get
            {
                return user;
            }

            set
            {
                SetProperty(ref user, value);
            }
        }

        public ObservableCollection<StoryViewModel> Items
        {
            get
            {
                return items;
            }

            set
            {
                SetProperty(ref items, value);
            }
        }

        /// <summary>
        /// Items starts empty so FromInstaStory can add to it directly.
        /// </summary>
        public TrayItemViewModel()
        {
            Items = new ObservableCollection<StoryViewModel>();
        }

        /// <summary>
        /// instaStory must not be null, because its fields are read at once. IsSeen is true for any
        /// Seen value above zero, so 0 gives false and 1 gives true. A null Items list yields a
        /// tray item with no stories, and items that convert to null are skipped.
        /// </summary>
        public static TrayItemViewModel FromInstaStory(InstaStory instaStory)
        {
            var trayItem = new TrayItemViewModel
            {
                ExpiringAt = instaStory.ExpiringAt,
                Id = instaStory.Id,
                IsSeen = instaStory.Seen > 0
            };

            trayItem.User = UserViewModel.FromInstaUser(instaStory.User);

            if (instaStory.Items != null)
            {
                foreach (var item in instaStory.Items)
                {
                    var storyViewModel = StoryViewModel.FromInstaStoryItem(item);
                    if (storyViewModel != null)
                    {
                        trayItem.Items.Add(storyViewModel);
                    }
                }
            }

            return trayItem;
        }
    }
}
