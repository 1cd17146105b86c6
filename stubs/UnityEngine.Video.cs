// Stand-in for the Unity engine's video player: it prepares on the next frame, its texture is
// blank, and playing shows nothing.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public string url;
        [System.NonSerialized] int preparedFrame = -1;

        public bool isPrepared { get { return preparedFrame >= 0 && Player.frameCount >= preparedFrame; } }
        public Texture texture { get { return isPrepared ? new Texture { width = 1, height = 1 } : null; } }

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
        public void Prepare() { preparedFrame = Player.frameCount + 1; }

        public void Play()
        {
            System.Console.WriteLine("[video] playing " + url);
        }
    }
}
