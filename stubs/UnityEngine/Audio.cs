// Stand-in for Unity's engine (not Unity): audio sources keep their playing state and print a line
// for each sound that starts; no sound is heard.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A blank clip: only its name and length, the sound is missing.
    /// </summary>
    public class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }

    /// <summary>
    /// A sound plays for its clip's length of unscaled time, or until stopped when it loops.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private bool muted;
        private float playedFor;

        public AudioSource()
        {
            playOnAwake = true;
        }

        public AudioClip clip { get; set; }

        public bool playOnAwake { get; set; }

        public bool loop { get; set; }

        public bool isPlaying { get; private set; }

        public bool mute
        {
            get { return muted; }
            set
            {
                if (muted != value && isPlaying)
                {
                    Console.WriteLine("Sound: " + clip.name + (value ? " muted" : " unmuted"));
                }

                muted = value;
            }
        }

        public void Play()
        {
            if (Announce(clip))
            {
                isPlaying = true;
                playedFor = 0;
            }
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            Announce(clip);
        }

        private bool Announce(AudioClip sound)
        {
            if (sound == null || !live)
            {
                return false;
            }

            Console.WriteLine("Sound: " + sound.name + (mute ? " (muted)" : ""));
            return true;
        }

        private void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        private void Update()
        {
            if (isPlaying && !loop)
            {
                playedFor += Engine.FrameTime;
                isPlaying = playedFor < clip.length;
            }
        }
    }
}
