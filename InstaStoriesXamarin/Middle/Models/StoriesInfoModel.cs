/*
 * Bundles the found media and accounts into one result; both lists stay null until set.
 */
using System.Collections.Generic;

namespace InstaStoriesXamarin.Middle.Models
{
    public class StoriesInfoModel
    {
        public List<StoriesInfoMediaModel> Media { get; set; }

        public List<StoriesInfoAccountModel> Accounts { get; set; }
    }
}
