// Stand-in for Unity's animation: Animator keeps its parameters and current state (set by Play,
// with normalised time running on the engine's clock); Animation plays its default clip for the
// clip's length (at its state's speed; on enable when playAutomatically) and keeps a state per
// clip. No controller assets are here: of the bikes' controller, the challenge loop's states run
// (see Animator.Transit), as the game reads them; no other transitions run.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }
    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public enum HumanBodyBones { Hips = 0, LeftFoot = 5, RightFoot = 6, Head = 10 }

    public struct AnimatorStateInfo
    {
        internal int m_NameHash;
        internal string m_Tag;
        internal float m_NormalizedTime;
        /// <summary>The state's name, or its "Layer.State" path.</summary>
        public bool IsName(string name)
        {
            return Animator.StateHash(name) == m_NameHash;
        }
        public bool IsTag(string tag) { return m_Tag == tag; }
        public int nameHash { get { return m_NameHash; } }
        /// <summary>Whole numbers are loops done: a state lasts one second here.</summary>
        public float normalizedTime { get { return m_NormalizedTime; } }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        /// <summary>Parameters by name hash; the current state by name hash, with its tag and start time.</summary>
        public readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        public int m_StateHash;
        public string m_StateTag = "";
        public float m_StateStart;

        public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name) h = h * 31 + c; return h; } }

        public void SetBool(string name, bool value) { m_Parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_Parameters[id] = value; }
        public void SetFloat(int id, float value) { m_Parameters[id] = value; }
        public float GetFloat(int id) { object v; return m_Parameters.TryGetValue(id, out v) && v is float f ? f : 0f; }
        public void SetInteger(int id, int value) { m_Parameters[id] = value; }
        public int GetInteger(int id) { object v; return m_Parameters.TryGetValue(id, out v) && v is int i ? i : 0; }
        /// <summary>Stays set: no transition is here to consume it.</summary>
        public void SetTrigger(int id) { m_Parameters[id] = true; }

        /// <summary>Enters the state (a "Layer.State" path or a state name) from its start, or goes
        /// on if it is the current state already.</summary>
        public void Play(string stateName) { Play(StateHash(stateName)); }
        /// <summary>The hash of a state name, or of the state part of a "Layer.State" path.</summary>
        internal static int StateHash(string name)
        {
            int dot = name.LastIndexOf('.');
            return StringToHash(dot >= 0 ? name.Substring(dot + 1) : name);
        }
        /// <summary>By name hash (a state of no tag); 0 restarts the current state.</summary>
        public void Play(int stateNameHash)
        {
            if (stateNameHash != 0 && stateNameHash == m_StateHash) return;
            if (stateNameHash != 0) Enter(stateNameHash, "");
            else m_StateStart = Time.time;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Transit();
            return new AnimatorStateInfo { m_NameHash = m_StateHash, m_Tag = m_StateTag, m_NormalizedTime = (Time.time - m_StateStart) * speed };
        }
        static readonly int s_LoopType = StringToHash("ChallengeLoopType"), s_LoopFail = StringToHash("ChallengeLoopFail");
        [NonSerialized] int m_StateBeforeLoop;
        /// <summary>The challenge loop of the bikes' controller: a non-zero ChallengeLoopType enters
        /// the state tagged ChallengeLoop; once that has played (normalised time 1), the state tagged
        /// ChallengeLoopFail follows while the ChallengeLoopFail bool is set, else ChallengeLoopEnd;
        /// a zero type goes back to the state the loop began from.</summary>
        void Transit()
        {
            bool inLoop = m_StateTag.StartsWith("ChallengeLoop", StringComparison.Ordinal);
            if (GetInteger(s_LoopType) == 0)
            {
                if (inLoop) Enter(m_StateBeforeLoop, "");
            }
            else if (!inLoop)
            {
                m_StateBeforeLoop = m_StateHash;
                Enter(StringToHash("ChallengeLoop"), "ChallengeLoop");
            }
            else if (m_StateTag == "ChallengeLoop" && (Time.time - m_StateStart) * speed >= 1f)
            {
                object fail;
                string next = m_Parameters.TryGetValue(s_LoopFail, out fail) && (bool)fail ? "ChallengeLoopFail" : "ChallengeLoopEnd";
                Enter(StringToHash(next), next);
            }
        }
        void Enter(int stateHash, string tag)
        {
            m_StateHash = stateHash;
            m_StateTag = tag;
            m_StateStart = Time.time;
        }
        /// <summary>Bones are children named after HumanBodyBones, if the model has them.</summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            foreach (Transform t in GetComponentsInChildren<Transform>(true)) if (t.name == humanBoneId.ToString()) return t;
            return null;
        }
    }

    /// <summary>A clip with a length only (the animation files are not here).</summary>
    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class AnimationState
    {
        internal AnimationClip m_Clip;
        public float speed = 1f;
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        readonly Dictionary<AnimationClip, AnimationState> m_States = new Dictionary<AnimationClip, AnimationState>();
        [NonSerialized] AnimationState m_Playing;
        [NonSerialized] float m_StartedAt;

        AnimationState State(AnimationClip c)
        {
            AnimationState s;
            if (!m_States.TryGetValue(c, out s)) m_States[c] = s = new AnimationState { m_Clip = c };
            return s;
        }
        /// <summary>Until the clip's length has played at its state's speed.</summary>
        public bool isPlaying
        {
            get { return m_Playing != null && m_Playing.m_Clip && (Time.time - m_StartedAt) * Mathf.Abs(m_Playing.speed) < m_Playing.m_Clip.length; }
        }
        /// <summary>Plays the default clip from its start; false when there is none.</summary>
        public bool Play()
        {
            if (clip == null) return false;
            m_Playing = State(clip);
            m_StartedAt = Time.time;
            return true;
        }
        public void Stop() { m_Playing = null; }
        /// <summary>The states of the clips, the default clip's first.</summary>
        public IEnumerator GetEnumerator()
        {
            if (clip != null) State(clip);
            return new List<AnimationState>(m_States.Values).GetEnumerator();
        }
        internal override void OnEngineEnable() { if (playAutomatically && m_Playing == null) Play(); }
    }
}
