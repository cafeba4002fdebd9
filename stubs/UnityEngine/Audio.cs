// Stand-in for Unity audio (Unity engine): clips with a length, sources that play for that long, mixers; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        readonly float m_Length;

        // Stand-in constructor for the host (Unity imports clips as assets).
        public AudioClip(string name, float length)
        {
            this.name = name;
            m_Length = length;
        }

        public float length { get { return m_Length; } }
    }

    public static class AudioSettings
    {
        // The audio clock runs with the game clock, as sources advance by Time.deltaTime.
        public static double dspTime { get { return Time.time; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        bool m_Playing, m_Paused;
        float m_Time, m_OneShot;
        double m_StartAt;

        // True from Play (or PlayScheduled) until the clip has run out, unless paused.
        public bool isPlaying { get { return (m_Playing || m_OneShot > 0) && !m_Paused; } }

        public float time
        {
            get { return m_Time; }
            set { m_Time = Mathf.Clamp(value, 0, clip != null ? clip.length : 0); }
        }

        public void Play()
        {
            if (clip == null) return;
            if (m_Playing) m_Time = 0;
            m_Playing = true;
            m_Paused = false;
            m_StartAt = 0;
        }

        public void PlayDelayed(float delay) { PlayScheduled(AudioSettings.dspTime + delay); }

        public void PlayScheduled(double time)
        {
            Play();
            m_StartAt = time;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) m_OneShot = Mathf.Max(m_OneShot, clip.length);
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0;
            m_OneShot = 0;
        }

        public void Pause() { if (m_Playing || m_OneShot > 0) m_Paused = true; }
        public void UnPause() { m_Paused = false; }

        internal override void OnEngineEnable()
        {
            m_Playing = false;
            m_Paused = false;
            m_OneShot = 0;
            if (playOnAwake) Play();
        }

        internal override void OnEngineDisable() { Stop(); }

        internal override void EngineUpdate()
        {
            if (m_Paused) return;
            // Playback moves by the scaled Time.deltaTime, so it halts with Time.timeScale and
            // runs forward at negative pitch; Unity's audio keeps its own clock and plays
            // backwards then.
            float dt = Time.deltaTime * Mathf.Abs(pitch);
            m_OneShot = Mathf.Max(0, m_OneShot - dt);
            if (!m_Playing || AudioSettings.dspTime < m_StartAt) return;
            float length = clip != null ? clip.length : 0;
            m_Time += dt;
            if (m_Time < length) return;
            if (loop && length > 0) m_Time %= length;
            else { m_Playing = false; m_Time = 0; }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();

        public AudioMixer(string name) { this.name = name; }

        /// <summary>
        /// Any name is stored and true returned; Unity returns false for a parameter the mixer does
        /// not expose, and reads exposed ones never set from script.
        /// </summary>
        public bool SetFloat(string name, float value) { m_Params[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_Params.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        readonly AudioMixer m_Mixer;

        public AudioMixerGroup(string name, AudioMixer mixer)
        {
            this.name = name;
            m_Mixer = mixer;
        }

        public AudioMixer audioMixer { get { return m_Mixer; } }
    }
}
