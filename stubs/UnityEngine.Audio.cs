// Stand-in for the Unity engine's audio: clips (blank, with a length), sources that play a clip for
// its length in simulated time and remember what they played, the listener's volume and the echo
// filter. No sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        static List<AudioSource> playing = new List<AudioSource>();

        public AudioClip clip;
        public float volume = 1;
        [System.NonSerialized] float endTime;
        // Every clip this source has started, for a test or a try to read.
        [System.NonSerialized] public List<string> played = new List<string>();

        public bool isPlaying { get { return playing.Contains(this); } }

        public void Play()
        {
            if (clip == null) return;
            played.Add(clip.name);
            endTime = Time.time + clip.length;
            if (!playing.Contains(this)) playing.Add(this);
        }

        public void Stop() { playing.Remove(this); }

        internal override void Refresh(bool active)
        {
            if (!active) playing.Remove(this);
        }

        internal static void Tick()
        {
            foreach (AudioSource s in playing.ToArray())
                if (s.destroyed || Time.time >= s.endTime) playing.Remove(s);
        }

        internal static void Clear() { playing.Clear(); }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class AudioEchoFilter : Behaviour { }
}

// Holds nothing the scripts call: it gives their `using UnityEngine.Audio;` a namespace to name.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
