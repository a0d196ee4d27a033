// Stand-in for UnityEngine's legacy Animation: clips and states keep time and fire clip events; nothing is posed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        // Settable here so a host or test can build clips (Unity derives it from the curves).
        public float length { get; set; }
        public float frameRate { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }

        public AnimationClip() { frameRate = 60f; legacy = true; }

        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); }
        }

        public void AddEvent(AnimationEvent evt) { if (evt != null) m_Events.Add(evt); }
    }

    public sealed class AnimationEvent
    {
        public string functionName = "";
        public float time;
        public float floatParameter;
        public int intParameter;
        public string stringParameter = "";
        public Object objectReferenceParameter;
        public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
    }

    public sealed class AnimationState
    {
        internal Animation m_Animation;
        internal bool m_Enabled;
        float m_Time;

        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float speed { get; set; }
        public float weight { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public float normalizedTime { get { return length > 0f ? m_Time / length : 0f; } set { m_Time = value * length; } }
        public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }

        internal AnimationState() { speed = 1f; weight = 1f; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        // Not readonly: Instantiate copies it, and OnAttached gives the copy states of its own.
        List<AnimationState> m_States = new List<AnimationState>();
        readonly List<string> m_Queue = new List<string>();
        AnimationClip m_Clip;
        WrapMode m_WrapMode;
        [NonSerialized] bool m_AutoPlayed;

        public bool playAutomatically = true;
        public bool animatePhysics;

        public AnimationClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); }
        }

        // Setting it changes the wrap mode of every state, as in Unity.
        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; foreach (AnimationState s in m_States) s.wrapMode = value; }
        }

        public AnimationState this[string name] { get { return GetState(name); } }

        // A copy made by Instantiate keeps the original's clips (as Unity serializes them), in states of its own.
        internal override void OnAttached()
        {
            base.OnAttached();
            List<AnimationState> states = new List<AnimationState>();
            foreach (AnimationState s in m_States)
            {
                if (s.m_Animation == this) { states.Add(s); continue; }
                AnimationState copy = new AnimationState();
                copy.m_Animation = this;
                copy.name = s.name;
                copy.clip = s.clip;
                copy.wrapMode = s.wrapMode;
                copy.speed = s.speed;
                copy.weight = s.weight;
                copy.layer = s.layer;
                states.Add(copy);
            }
            m_States = states;
        }

        public bool isPlaying { get { return m_States.Exists(s => s.m_Enabled); } }

        public bool IsPlaying(string name)
        {
            AnimationState s = GetState(name);
            return s != null && s.m_Enabled;
        }

        public int GetClipCount() { return m_States.Count; }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = GetState(name);
            return s != null ? s.clip : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            AnimationState s = GetState(newName);
            if (s == null) { s = new AnimationState(); s.m_Animation = this; m_States.Add(s); }
            s.name = newName;
            s.clip = clip;
            s.wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_WrapMode;
        }

        public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }
        public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => s.clip == clip); }

        AnimationState GetState(string name)
        {
            foreach (AnimationState s in m_States) if (s.name == name) return s;
            return null;
        }

        public bool Play() { return m_Clip != null && Play(m_Clip.name); }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation, PlayMode mode) { return Play(animation); }

        // Stops the other states; a state already playing is not rewound (as in Unity).
        public bool Play(string animation)
        {
            AnimationState s = GetState(animation);
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            // Every other playing state is stopped and rewound whatever its layer, whereas Unity's
            // default StopSameLayer stops only the states on the same layer; layer and weight are
            // stored but never used for playback here.
            foreach (AnimationState o in m_States) if (o != s && o.m_Enabled) { o.m_Enabled = false; o.time = 0f; }
            m_Queue.Clear();
            s.m_Enabled = true;
            return true;
        }

        public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers); }
        public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }
        /// <summary>
        /// Unlike Unity, which plays a queued clip in a new duplicate state, this returns and
        /// reuses the named state itself, and the play mode is ignored.
        /// </summary>
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            AnimationState s = GetState(animation);
            if (s == null) return null;
            if (queue == QueueMode.PlayNow || !isPlaying) { Play(animation); s.time = 0f; }
            else m_Queue.Add(animation);
            return s;
        }

        /// <summary>
        /// Cross-fades here switch at once through Play and ignore fadeLength and the mode, whereas
        /// Unity fades the weights over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
        /// <summary>
        /// Blend also just plays the state and stops the others; in Unity it fades only that
        /// state's weight toward a target and leaves the other states playing.
        /// </summary>
        public void Blend(string animation) { Play(animation); }

        public void Stop()
        {
            m_Queue.Clear();
            foreach (AnimationState s in m_States) { s.m_Enabled = false; s.time = 0f; }
        }

        public void Stop(string name)
        {
            AnimationState s = GetState(name);
            if (s != null) { s.m_Enabled = false; s.time = 0f; }
        }

        public void Rewind() { foreach (AnimationState s in m_States) s.time = 0f; }
        public void Rewind(string name) { AnimationState s = GetState(name); if (s != null) s.time = 0f; }
        /// <summary>
        /// Empty in this stub; in Unity it applies the current state times to the animated objects.
        /// </summary>
        public void Sample() { }

        public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

        internal override void EngineUpdate(float dt)
        {
            if (!m_AutoPlayed)
            {
                m_AutoPlayed = true;
                if (playAutomatically && m_Clip != null && !isPlaying) Play();
            }
            foreach (AnimationState s in m_States.ToArray())
            {
                if (!s.m_Enabled || m_Destroyed) continue;
                float len = s.length, prev = s.time, now = prev + dt * s.speed;
                WrapMode wm = s.wrapMode;
                // PingPong wraps back to the start like Loop here, rather than playing the clip
                // backwards on every other pass as Unity does.
                bool loops = wm == WrapMode.Loop || wm == WrapMode.PingPong;
                if (loops && len > 0f && now >= len)
                {
                    FireEvents(s, prev, len);
                    now %= len;
                    FireEvents(s, 0f, now);
                    s.time = now;
                    continue;
                }
                FireEvents(s, prev, Math.Min(now, len));
                if (len <= 0f || now < len || wm == WrapMode.ClampForever) { s.time = wm == WrapMode.ClampForever ? Math.Min(now, len) : now; continue; }
                // A clip that does not loop stops at its end and rewinds.
                s.m_Enabled = false;
                s.time = 0f;
                if (m_Queue.Count > 0 && !isPlaying)
                {
                    string next = m_Queue[0];
                    m_Queue.RemoveAt(0);
                    AnimationState q = GetState(next);
                    if (q != null) { q.m_Enabled = true; q.time = 0f; }
                }
            }
        }

        // Clip events whose time lies in (from, to] (or at 0 on the first frame) go to the object's scripts.
        void FireEvents(AnimationState s, float from, float to)
        {
            if (s.clip == null) return;
            foreach (AnimationEvent e in s.clip.events)
            {
                bool hit = (e.time > from || (from == 0f && e.time == 0f)) && e.time <= to;
                if (hit && !m_Destroyed && gameObject.activeInHierarchy) SendEvent(e);
            }
        }

        void SendEvent(AnimationEvent e)
        {
            bool any = false;
            foreach (Component c in gameObject.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                MethodInfo m = Scene.FindMethod(c.GetType(), e.functionName, 1);
                object[] args = null;
                if (m != null)
                {
                    Type pt = m.GetParameters()[0].ParameterType;
                    if (pt == typeof(AnimationEvent)) args = new object[] { e };
                    else if (pt == typeof(string)) args = new object[] { e.stringParameter };
                    else if (pt == typeof(float)) args = new object[] { e.floatParameter };
                    else if (pt == typeof(int)) args = new object[] { e.intParameter };
                    else if (typeof(Object).IsAssignableFrom(pt)) args = new object[] { e.objectReferenceParameter };
                    else m = null;
                }
                if (m == null) m = Scene.FindMethod(c.GetType(), e.functionName, 0);
                if (m == null) continue;
                any = true;
                Scene.Call(m, c, args);
            }
            if (!any && e.messageOptions == SendMessageOptions.RequireReceiver)
                Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver!");
        }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }
}
