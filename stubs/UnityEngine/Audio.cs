// Stand-in for the Unity engine (UnityEngine): audio clips, sources and settings (silent; only time advances).
using System;
using System.Text;

namespace UnityEngine
{
    /// <summary>A sound clip: its length read from a .wav header.</summary>
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        /// <summary>Length in seconds.</summary>
        public float length { get; }

        /// <summary>Reads channels, sample rate, bits per sample and data size from a RIFF/WAVE file.</summary>
        internal static AudioClip FromWav(byte[] data)
        {
            int channels = 1, sampleRate = 44100, bits = 16, dataSize = 0;
            for (int pos = 12; pos + 8 <= data.Length;)
            {
                string id = Encoding.ASCII.GetString(data, pos, 4);
                int size = BitConverter.ToInt32(data, pos + 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(data, pos + 10);
                    sampleRate = BitConverter.ToInt32(data, pos + 12);
                    bits = BitConverter.ToInt16(data, pos + 22);
                }
                else if (id == "data")
                {
                    dataSize = size;
                    break;
                }
                pos += 8 + size + (size & 1);
            }
            return new AudioClip(null, (float)dataSize / Math.Max(1, channels * bits / 8) / Math.Max(1, sampleRate));
        }
    }

    /// <summary>Plays a clip: time advances each frame while playing, and it stops at the clip's end (time = length) unless looping.</summary>
    public sealed class AudioSource : Behaviour
    {
        private float currentTime;
        private float currentVolume = 1f;
        internal bool paused;
        public AudioClip clip { get; set; }
        /// <summary>Playback position in seconds.</summary>
        public float time { get { return currentTime; } set { currentTime = Math.Max(0f, value); } }
        public float volume { get { return currentVolume; } set { currentVolume = Mathf.Clamp01(value); } }
        public bool isPlaying { get; private set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        /// <summary>Plays from the current time.</summary>
        public void Play()
        {
            isPlaying = clip != null;
            paused = false;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            isPlaying = false;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            isPlaying = true;
        }

        /// <summary>Stops and rewinds to 0.</summary>
        public void Stop()
        {
            isPlaying = false;
            paused = false;
            currentTime = 0f;
        }

        internal void Advance(float deltaTime)
        {
            if (!isPlaying) return;
            if (clip == null)
            {
                Stop();
                return;
            }
            currentTime += deltaTime;
            if (currentTime < clip.length) return;
            if (loop && clip.length > 0f)
            {
                currentTime %= clip.length;
                return;
            }
            // At the end it stops and its time stays at the clip's length.
            currentTime = clip.length;
            isPlaying = false;
            paused = false;
        }
    }

    /// <summary>Speaker layouts.</summary>
    public enum AudioSpeakerMode { Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }

    /// <summary>Audio output settings.</summary>
    public struct AudioConfiguration
    {
        public AudioSpeakerMode speakerMode;
        public int dspBufferSize;
        public int sampleRate;
    }

    /// <summary>The audio system's configuration.</summary>
    public sealed class AudioSettings
    {
        internal static AudioConfiguration configuration = DefaultConfiguration();
        public static AudioConfiguration GetConfiguration() { return configuration; }

        /// <summary>Applies the configuration.</summary>
        public static bool Reset(AudioConfiguration config)
        {
            configuration = config;
            return true;
        }

        internal static AudioConfiguration DefaultConfiguration()
        {
            return new AudioConfiguration { speakerMode = AudioSpeakerMode.Stereo, dspBufferSize = 1024, sampleRate = 48000 };
        }
    }
}
