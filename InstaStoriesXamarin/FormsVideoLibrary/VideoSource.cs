/*
 * Where a VideoPlayer takes its video from; UriVideoSource names it by address.
 */
namespace FormsVideoLibrary
{
    public abstract class VideoSource
    {
    }

    public class UriVideoSource : VideoSource
    {
        public string Uri { get; set; }
    }
}
