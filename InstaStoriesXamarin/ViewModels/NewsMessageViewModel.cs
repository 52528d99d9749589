/*
 * Holds one news item (id, headline, optional link and display settings) and records which items
 * the user has read. Read ids are stored as a JSON list of ints in Application.Current.Properties
 * under the key "ArchivedNewsCollection". GetArchivedNews reads and parses that list, IsNew checks
 * the current Id against it, and Archive appends the Id and writes the whole list back. Every
 * public operation catches its own exceptions, so callers get a default result instead of an
 * error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace InstaStoriesXamarin.ViewModels
{
    public class NewsMessageViewModel : NotificationBase
    {
        private int id;
        private string headline;
        private string url;
        private int showAfter;
        private bool mustBeLoggedIn;

        public int Id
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

        public string Headline
        {
            get
            {
                return headline;
            }

            set
            {
                SetProperty(ref headline, value);
            }
        }

        public string Url
        {
            get
            {
                return url;
            }

            set
            {
                SetProperty(ref url, value);
            }
        }

        public int ShowAfter
        {
            get
            {
                return showAfter;
            }

            set
            {
                SetProperty(ref showAfter, value);
            }
        }

        public bool MustBeLoggedIn
        {
            get
            {
                return mustBeLoggedIn;
            }

            set
            {
                SetProperty(ref mustBeLoggedIn, value);
            }
        }

        /// <summary>
        /// True only when Url contains a non-whitespace character, so null, empty and all-space
        /// values all give false. LaunchUriAsync makes the same check before opening.
        /// </summary>
        public bool HasUrl
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Url))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Builds a Uri that may be absolute or relative and passes it to Device.OpenUri. A blank
        /// Url does nothing, and a string the Uri constructor rejects is caught and ignored.
        /// Nothing is awaited, so the returned task is already complete.
        /// </summary>
        public async Task LaunchUriAsync()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(Url))
                {
                    Device.OpenUri(new Uri(Url, UriKind.RelativeOrAbsolute));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// An item counts as new when no archive exists yet or its Id is not in it. For the archive
        /// [3, 7], Id 7 gives false and Id 9 gives true. Any exception reports false, so a failure
        /// hides the new marker rather than showing it.
        /// </summary>
        public bool IsNew()
        {
            try
            {
                var archivedNewsIds = GetArchivedNews();
                if (archivedNewsIds != null)
                {
                    if (archivedNewsIds.Any(x => x == Id))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Archive()
        {
            try
            {
                // This is a read-modify-write of the whole list. A missing or unreadable archive
                // starts a fresh list, and an Id that is already present leaves storage untouched.
                var archivedNewsIds = GetArchivedNews();
                if (archivedNewsIds == null)
                {
                    archivedNewsIds = new List<int>();
                }

                if (archivedNewsIds.Any(x => x == Id))
                {
                    return;
                }

                archivedNewsIds.Add(Id);
                // The full list is serialized and replaces the stored string. For example, [3,7]
                // plus Id 9 is stored as [3,7,9].
                var archivedNewsIdsJson = JsonConvert.SerializeObject(archivedNewsIds);
                Application.Current.Properties["ArchivedNewsCollection"] = archivedNewsIdsJson;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when the key is missing, the value is not a
        /// string or is blank, the JSON parses to null, or parsing throws. Both callers treat null
        /// as "nothing read yet".
        /// </summary>
        private List<int> GetArchivedNews()
        {
            try
            {
                if (!Application.Current.Properties.ContainsKey("ArchivedNewsCollection"))
                {
                    return null;
                }

                var archivedNewsCollection = Application.Current.Properties["ArchivedNewsCollection"] as string;
                if (string.IsNullOrWhiteSpace(archivedNewsCollection))
                {
                    return null;
                }

                var archivedNewsIds = JsonConvert.DeserializeObject<List<int>>(archivedNewsCollection);
                if (archivedNewsIds == null)
                {
                    return null;
                }

                return archivedNewsIds;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
