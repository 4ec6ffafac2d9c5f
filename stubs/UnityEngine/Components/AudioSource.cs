// Stand-in for UnityEngine's AudioSource and AudioClip: keeps clip, volume and mute; plays silently.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool isPlaying => playing && clip != null;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioClip : Object { }
}
