// Stand-in for Unity's AudioSource and AudioClip: state only, nothing is heard. A played clip counts as playing
// until its length has passed in unscaled time (a looping clip keeps playing).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float _length;

        public float length => _length;

        /// <summary>A clip of lengthSamples / frequency seconds (the data is not kept).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, _length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float time;

        private float _volume = 1f;
        private float _pitch = 1f;
        private float _pan;
        [NonSerialized] private bool _playing;

        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public float pitch { get => _pitch; set => _pitch = value; }
        public float pan { get => _pan; set => _pan = Mathf.Clamp(value, -1f, 1f); }

        public bool isPlaying => _playing;

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled)
                return;
            time = 0;
            _playing = true;
        }

        public void Pause()
        {
            _playing = false;
        }

        public void Stop()
        {
            _playing = false;
            time = 0;
        }

        /// <summary>Fire-and-forget: does not change the source's clip, time or isPlaying.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }

        private void Update()
        {
            if (!_playing)
                return;
            if (clip == null)
            {
                _playing = false;
                return;
            }
            time += Time.unscaledDeltaTime;
            if (time < clip.length)
                return;
            if (loop && clip.length > 0)
                time %= clip.length;
            else
                Stop();
        }

        private void OnDisable()
        {
            _playing = false;
        }
    }
}
