// Stand-in for Unity's video player: a blank clip played in game time at the clip's rate.
using System;

namespace UnityEngine.Video
{
    /// <summary>A blank placeholder: only its length is known.</summary>
    public class VideoClip : Object
    {
        public ulong frameCount { get; set; }
        public double frameRate { get; set; } = 30;
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        [SerializeField] VideoClip m_Clip;
        string m_Url = "";
        bool preparing;
        double time;

        public VideoClip clip { get => m_Clip; set => m_Clip = value; }
        /// <summary>A new url resets the player; the url plays with the placeholder clip's length.</summary>
        public string url { get => m_Url; set { if (m_Url == value) return; m_Url = value; Stop(); isPrepared = false; } }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public bool canStep => isPrepared;
        public ulong frameCount => isPrepared && m_Clip ? m_Clip.frameCount : 0;
        public long frame
        {
            get => (long)Math.Round(time * (m_Clip ? m_Clip.frameRate : 30), 6);
            set => time = value / (m_Clip ? m_Clip.frameRate : 30);
        }

        public void Prepare() { if (!isPrepared) preparing = true; }
        public void Play() { Prepare(); isPlaying = true; }
        public void Pause() => isPlaying = false;
        public void Stop() { isPlaying = false; time = 0; }

        /// <summary>Called once a frame by the player: finishes preparing and advances playback.</summary>
        internal void Advance()
        {
            if (preparing) { preparing = false; isPrepared = true; prepareCompleted?.Invoke(this); return; }
            if (!isPlaying || !isPrepared) return;
            time += Time.deltaTime;
            if (frame >= (long)frameCount)
            {
                frame = (long)frameCount;
                isPlaying = false;
                loopPointReached?.Invoke(this);
            }
        }
    }
}
