/*
 * Playback states of a video player, with NotReady at zero.
 */
namespace FormsVideoLibrary
{
    public enum VideoStatus
    {
        NotReady = 0,  // Not loaded
        Playing,       // Playing
        Paused         // Either never played or was paused
    }
}
