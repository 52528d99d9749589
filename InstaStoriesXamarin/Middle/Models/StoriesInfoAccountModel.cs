/*
 * Holds one found account as an identifier and a username, both settable strings with no checks.
 */
namespace InstaStoriesXamarin.Middle.Models
{
    public class StoriesInfoAccountModel
    {
        public string Id { get; set; }

        // Note: this is the username and NOT the 'fullname'
        // which is the name the user set
        public string Username { get; set; }
    }
}
