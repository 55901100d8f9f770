// Stand-in for UnityEngine.AudioClip and AudioSource: silent; a source plays for its clip's length in simulated time.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        private float _endTime = float.MinValue;

        public AudioClip clip { get { return _clip; } set { _clip = value; } }
        public float volume { get; set; } = 1f;
        public bool isPlaying => Time.time < _endTime;

        /// <summary>
        /// Unity's Play restarts the clip; here the end time only moves later, never earlier.
        /// </summary>
        public void Play() => Begin(_clip);
        public void Stop() => _endTime = float.MinValue;

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
            else
                Begin(clip);
        }

        private void Begin(AudioClip clip)
        {
            if (clip != null)
                _endTime = Mathf.Max(_endTime, Time.time + clip.length);
        }

        private void OnDisable() => Stop();
    }
}
