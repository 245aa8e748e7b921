// Stand-in for UnityEngine.Video.VideoPlayer (Unity engine): play state only; there is no video, so it plays until stopped.
namespace UnityEngine.Video
{
    /// <summary>
    /// Plays a video: <see cref="isPlaying"/> from <see cref="Play"/> until <see cref="Stop"/> or <see cref="Pause"/>.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
