// Stand-in for UnityEngine.Animator and ParticleSystem (Unity engine): parameters, states and play flags, nothing animates.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public bool applyRootMotion;
        Dictionary<string, float> m_Params = new Dictionary<string, float>();
        HashSet<string> m_Triggers = new HashSet<string>();
        string m_State = "";
        float m_StateTime;

        // The state last started with Play/CrossFade (stand-in: there is no controller graph).
        public string currentState { get { return m_State; } }

        /// <summary>
        /// A trigger stays set until ResetTrigger or Rebind, because no transition consumes it as
        /// one does in Unity.
        /// </summary>
        public void SetTrigger(string name) { m_Triggers.Add(name); }
        public void ResetTrigger(string name) { m_Triggers.Remove(name); }
        public bool GetTrigger(string name) { return m_Triggers.Contains(name); }
        /// <summary>
        /// Any name is accepted and all parameter types share one float store, unlike Unity, which
        /// warns about parameters the controller lacks.
        /// </summary>
        public void SetBool(string name, bool value) { m_Params[name] = value ? 1 : 0; }
        public bool GetBool(string name) { return GetFloat(name) != 0; }
        public void SetFloat(string name, float value) { m_Params[name] = value; }
        public float GetFloat(string name) { float f; return m_Params.TryGetValue(name, out f) ? f : 0f; }
        public void SetInteger(string name, int value) { m_Params[name] = value; }
        public int GetInteger(string name) { return (int)GetFloat(name); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_State = stateName;
            m_StateTime = float.IsInfinity(normalizedTime) ? 0 : normalizedTime;
        }

        // Back to the default pose: parameters, triggers and state cleared.
        public void Rebind()
        {
            m_Params.Clear();
            m_Triggers.Clear();
            m_State = "";
            m_StateTime = 0;
        }

        internal override void EngineUpdate() { m_StateTime += Time.deltaTime * speed; }

        // A copy starts from the defaults, as a fresh Animator does.
        internal override void CopyFrom(Component source, Func<object, object> remap)
        {
            base.CopyFrom(source, remap);
            m_Params = new Dictionary<string, float>();
            m_Triggers = new HashSet<string>();
            m_State = "";
            m_StateTime = 0;
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        bool m_Playing, m_Paused;
        float m_Time;

        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !m_Playing; } }
        public float time { get { return m_Time; } set { m_Time = value; } }

        ParticleSystem[] Targets(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Targets(withChildren))
            {
                if (!p.m_Playing) p.m_Time = 0;
                p.m_Playing = true;
                p.m_Paused = false;
            }
        }

        public void Stop(bool withChildren = true) { foreach (ParticleSystem p in Targets(withChildren)) { p.m_Playing = false; p.m_Paused = false; } }
        public void Pause(bool withChildren = true) { foreach (ParticleSystem p in Targets(withChildren)) if (p.m_Playing) p.m_Paused = true; }
        public void Clear(bool withChildren = true) { foreach (ParticleSystem p in Targets(withChildren)) p.m_Time = p.m_Playing ? p.m_Time : 0; }

        internal override bool EngineEnabled { get { return true; } }

        internal override void OnEngineEnable()
        {
            m_Playing = false;
            m_Paused = false;
            if (playOnAwake) Play(false);
        }

        internal override void OnEngineDisable() { m_Playing = false; m_Paused = false; }

        // A non-looping system stops once its duration has passed.
        internal override void EngineUpdate()
        {
            if (!m_Playing || m_Paused) return;
            m_Time += Time.deltaTime;
            if (!loop && m_Time >= duration) m_Playing = false;
        }
    }
}
