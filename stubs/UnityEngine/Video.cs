// Stand-in for UnityEngine.Video.VideoPlayer and VideoClip: no picture; time runs while playing and
// stops at the clip's length.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }

        public double length { get; set; }
        public double frameRate { get; set; } = 30;
        public ulong frameCount => (ulong)(length * frameRate);
    }

    public class VideoPlayer : Behaviour
    {
        [SerializeField] private VideoClip _clip;
        [SerializeField] private RenderTexture _targetTexture;
        private bool _playing;

        public VideoClip clip
        {
            get { return _clip; }
            set
            {
                _clip = value;
                Stop();
            }
        }

        public RenderTexture targetTexture { get { return _targetTexture; } set { _targetTexture = value; } }
        public bool isPlaying => _playing;
        /// <summary>
        /// Ready as soon as a clip is set; Unity needs Prepare or Play to finish preparing first.
        /// </summary>
        public bool isPrepared => _clip != null;
        public double time { get; set; }
        public double length => _clip != null ? _clip.length : 0;
        public long frame
        {
            get { return _clip != null ? (long)(time * _clip.frameRate) : -1; }
            set { time = _clip != null ? value / _clip.frameRate : 0; }
        }

        public void Play()
        {
            if (time >= length)
                time = 0;
            _playing = length > 0;
        }

        public void Pause() => _playing = false;

        public void Stop()
        {
            _playing = false;
            time = 0;
        }

        private void Update()
        {
            if (!_playing)
                return;
            time += Time.deltaTime;
            if (time >= length)
            {
                time = length;
                _playing = false;
            }
        }

        private void OnDisable() => Stop();
    }
}
