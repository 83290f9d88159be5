// Stands in for Unity's audio: a clip is a named placeholder, and an audio source writes what it
// plays to the host's log (music: NAME for Play, sound: NAME for PlayOneShot).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;

        public void Play() => Host.Log.WriteLine("music: " + clip.name);
        public void PlayOneShot(AudioClip clip) => Host.Log.WriteLine("sound: " + clip.name);
    }
}
