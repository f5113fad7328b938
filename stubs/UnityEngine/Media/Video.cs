// Stand-in for Unity's VideoPlayer and VideoClip (UnityEngine.Video): preparing, playing and looping with the frame loop; nothing is decoded or shown.
namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }

    public sealed class VideoClip : Object
    {
        /// <summary>In seconds (stand-in: settable, as the imported file would give it).</summary>
        public double length { get; set; }
        public double frameRate { get; set; } = 30d;
    }

    /// <summary>
    /// Prepare makes the player ready on the next frame (raising prepareCompleted), or raises errorReceived when neither
    /// clip nor url is given. While playing, time advances with the frame loop; passing the clip's length raises
    /// loopPointReached, then the player goes on from the start if isLooping, else stops playing. A url plays with no known length.
    /// </summary>
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public VideoClip clip;
        public string url = "";
        public VideoRenderMode renderMode;
        public Camera targetCamera;
        public VideoAspectRatio aspectRatio = VideoAspectRatio.FitHorizontally;
        public bool isLooping;
        public bool skipOnDrop = true;
        public bool playOnAwake = true;
        public float playbackSpeed = 1f;
        private bool preparing, playRequested;

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double time { get; set; }
        public long frame { get { return (long)(time * (clip != null ? clip.frameRate : 30d)); } }
        public double length { get { return clip != null ? clip.length : 0d; } }
        public Texture texture { get; private set; }

        public void Prepare()
        {
            if (!isPrepared) preparing = true;
        }
        public void Play()
        {
            if (isPrepared) Begin();
            else
            {
                playRequested = true;
                Prepare();
            }
        }
        public void Pause() { isPlaying = playRequested = false; }
        public void Stop()
        {
            isPlaying = isPrepared = preparing = playRequested = false;
            time = 0d;
            texture = null;
        }

        private void Begin()
        {
            playRequested = false;
            if (isPlaying) return;
            isPlaying = true;
            if (texture == null) texture = new Texture2D(0, 0) { name = "VideoTexture" };
        }

        private void OnEnable() { if (playOnAwake) Play(); }
        private void OnDisable() { Stop(); }

        private void Update()
        {
            if (preparing)
            {
                preparing = false;
                if (clip != null || !string.IsNullOrEmpty(url))
                {
                    isPrepared = true;
                    prepareCompleted?.Invoke(this);
                    if (playRequested) Begin();
                }
                else
                {
                    playRequested = false;
                    errorReceived?.Invoke(this, "VideoPlayer cannot play: no clip or url is set.");
                }
                return;
            }
            if (!isPlaying) return;
            time += Time.deltaTime * playbackSpeed;
            if (length <= 0d || time < length) return;
            loopPointReached?.Invoke(this);
            if (isLooping) time %= length;
            else isPlaying = false;
        }
    }
}
