/*
 * Media kinds of a story, with image as 1 and video as 2.
 */
namespace InstaStoriesXamarin.ViewModels
{
    public enum MediaTypes
    {
        Image = 1,
        Video = 2
    }
}
