// Stand-in for UnityEngine's audio (AudioClip, AudioSource, AudioSettings): no sound is played. A clip knows its
// channels, frequency and length (read from the WAV or Ogg Vorbis data it is made from) and keeps its samples; a
// source keeps its settings and plays on the game clock: its time runs from Play at its pitch, and it stops at the
// clip's end unless it loops.
using System;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public sealed class AudioClip : Object
    {
        private float[] m_Data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[lengthSamples * channels] };

        /// <summary>
        /// A clip made by FromEncoded holds only zeros here, so this copies silence. Unity returns
        /// decoded samples and wraps a read past the clip's end back to its start, where this
        /// copies only up to the end.
        /// </summary>
        public bool GetData(float[] data, int offsetSamples) { Array.Copy(m_Data, offsetSamples * channels, data, 0, Math.Min(data.Length, m_Data.Length - offsetSamples * channels)); return true; }

        // Reads the format from a WAV or Ogg Vorbis file's headers; the samples themselves are not decoded.
        internal static AudioClip FromEncoded(string name, byte[] d, AudioType type)
        {
            if (d.Length > 44 && d[0] == 'R' && d[1] == 'I' && d[2] == 'F' && d[3] == 'F')
            {
                int ch = 0, rate = 0, bits = 16;
                for (var i = 12; i + 8 <= d.Length;)
                {
                    var size = BitConverter.ToInt32(d, i + 4);
                    var id = System.Text.Encoding.ASCII.GetString(d, i, 4);
                    if (id == "fmt ") { ch = BitConverter.ToInt16(d, i + 10); rate = BitConverter.ToInt32(d, i + 12); bits = BitConverter.ToInt16(d, i + 22); }
                    if (id == "data" && ch > 0 && bits > 0) return Create(name, Math.Min(size, d.Length - i - 8) / (ch * bits / 8), ch, rate, false);
                    i += 8 + size + (size & 1);
                }
                return null;
            }
            if (d.Length > 58 && d[0] == 'O' && d[1] == 'g' && d[2] == 'g' && d[3] == 'S')
            {
                var packet = 27 + d[26];
                if (d[packet] != 1 || d[packet + 1] != 'v') return null;
                int ch = d[packet + 11], rate = BitConverter.ToInt32(d, packet + 12);
                long granule = 0;
                for (var i = d.Length - 14; i >= 0; i--)
                    if (d[i] == 'O' && d[i + 1] == 'g' && d[i + 2] == 'g' && d[i + 3] == 'S') { granule = BitConverter.ToInt64(d, i + 6); break; }
                return Create(name, (int)granule, ch, rate, true);
            }
            return null;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private double m_StartedAt = -1, m_PausedTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float spatialBlend { get; set; }

        private double Elapsed => m_StartedAt < 0 ? m_PausedTime : m_PausedTime + (Time.timeAsDouble - m_StartedAt) * pitch;

        public bool isPlaying => m_StartedAt >= 0 && clip != null && (loop || Elapsed < clip.length);

        public float time
        {
            get { var t = Elapsed; return clip == null || clip.length <= 0f ? 0f : loop ? (float)(t % clip.length) : (float)Math.Min(t, clip.length); }
            set { m_PausedTime = value; if (m_StartedAt >= 0) m_StartedAt = Time.timeAsDouble; }
        }

        public void Play() { m_PausedTime = 0; m_StartedAt = Time.timeAsDouble; }
        public void Pause() { if (m_StartedAt < 0) return; m_PausedTime = Elapsed; m_StartedAt = -1; }
        public void UnPause() { if (m_StartedAt < 0) m_StartedAt = Time.timeAsDouble; }
        public void Stop() { m_StartedAt = -1; m_PausedTime = 0; }
    }

    public static class AudioSettings
    {
        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);
#pragma warning disable CS0067 // raised by an audio device, which this stand-in has not
        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;
#pragma warning restore CS0067
    }
}
