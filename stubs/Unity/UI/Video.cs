// Stand-in for Unity's UnityEngine.Video (VideoClip, VideoPlayer): nothing is decoded or shown; a
// playing video ends once its length has passed on the stand-in clock. Also holds the empty
// UnityEngine.Networking namespace the project imports.
using System;
using System.Globalization;

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        // Seconds; set by the host.
        public double length;
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        public string url { get; set; }
        public VideoClip clip { get; set; }

        [System.NonSerialized]
        bool playing;

        [System.NonSerialized]
        float startTime;

        public bool isPlaying
        {
            get { return playing; }
        }

        /// <summary>
        /// Starts from the beginning: the clip's length, or UNITY_VIDEO_LENGTH seconds (10 when unset)
        /// for a url, from now on the clock.
        /// </summary>
        public void Play()
        {
            Host.Tick -= Advance;
            Host.Tick += Advance;
            playing = true;
            startTime = Time.time;
        }

        public void Stop()
        {
            Host.Tick -= Advance;
            playing = false;
        }

        void Advance()
        {
            double length = clip != null
                ? clip.length
                : double.Parse(Environment.GetEnvironmentVariable("UNITY_VIDEO_LENGTH") ?? "10", CultureInfo.InvariantCulture);
            if (Time.time < startTime + (float)length)
                return;
            Stop();
            loopPointReached?.Invoke(this);
        }
    }
}

namespace UnityEngine.Networking
{
    // Imported by the project's files; nothing in it is used.
    internal static class NetworkingNamespace
    {
    }
}
