// Plain stand-in for the Unity engine: AudioSource as a silent player that keeps Unity's timing (isPlaying, time).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pan, dopplerLevel = 1f;
        public bool loop, bypassEffects;
        float _pitch = 1f, position, stamp;
        bool playing;

        public float pitch { get { return _pitch; } set { Advance(); _pitch = value; } }
        public bool isPlaying { get { Advance(); return playing; } }

        // Seconds into the clip.
        public float time
        {
            get { Advance(); return playing && loop ? Mathf.Repeat(position, clip.length) : position; }
            set { Advance(); position = value; }
        }

        // Like Unity: a stopped source starts at the time set on it (0 after Stop or its end); a playing one restarts.
        public void Play()
        {
            if (isPlaying) position = 0f;
            playing = clip != null;
            stamp = Time.time;
        }

        public void Stop() { playing = false; position = 0f; }

        // Moves the play head by the game time passed at the current pitch; a clip that does not loop ends at its length.
        void Advance()
        {
            if (!playing) return;
            position += (Time.time - stamp) * Mathf.Abs(_pitch);
            stamp = Time.time;
            if (!loop && position >= clip.length) Stop();
        }
    }
}
