// Stand-in for UnityEngine.AudioClip, AudioSource and AudioListener (Unity 4): nothing is heard, playing state is kept.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool mute, loop, playOnAwake = true;
        bool m_playing;
        float m_start;

        // a clip that is not looped stops by itself after its length
        public bool isPlaying => m_playing && clip != null && (loop || Time.time - m_start < clip.length);

        public void Play() { m_playing = clip != null; m_start = Time.time; }
        public void Stop() => m_playing = false;
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var s = go.AddComponent<AudioSource>();
            s.clip = clip;
            s.volume = volume;
            s.Play();
            Destroy(go, clip.length * Time.timeScale);
        }
    }
}
