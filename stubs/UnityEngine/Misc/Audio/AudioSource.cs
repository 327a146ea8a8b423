// Stand-in for the Unity engine's AudioSource (UnityEngine): plays a clip, as plain state: playing, paused, looping and
// volume. There is no sound output.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool m_Paused;

        // The clip PlayOneShot started last; a blank clip ends as it starts.
        internal AudioClip lastOneShot { get; private set; }

        [field: SerializeField]
        public AudioClip clip { get; set; }

        [field: SerializeField]
        public bool loop { get; set; }

        [field: SerializeField]
        public float volume { get; set; } = 1f;

        // The play position, in samples.
        public int timeSamples { get; set; }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            m_Paused = false;
            timeSamples = 0;
        }

        public void Stop()
        {
            isPlaying = false;
            m_Paused = false;
            timeSamples = 0;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                isPlaying = false;
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            if (m_Paused)
            {
                isPlaying = true;
                m_Paused = false;
            }
        }

        // Plays a clip once over what this source plays; the source's own clip and state stay as they are.
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && enabled && gameObject.activeInHierarchy)
            {
                lastOneShot = clip;
            }
        }

        // Plays the clip once from a new object at position, which is destroyed afterwards, as Unity does.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Destroy(go);
        }
    }
}
