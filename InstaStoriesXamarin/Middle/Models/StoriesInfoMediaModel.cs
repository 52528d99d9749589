/*
 * Carries one media post's identifier and access code as strings with no checks.
 */
namespace InstaStoriesXamarin.Middle.Models
{
    public class StoriesInfoMediaModel
    {
        public string Id { get; set; }

        // The uniquie code access the media post
        public string Code { get; set; }
    }
}
