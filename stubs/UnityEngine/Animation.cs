// Stand-in for Unity's animation: Animator keeps its parameters and current state (set by Play,
// with normalised time running on the engine's clock); Animation keeps which clip plays. No
// controller assets are here, so no transitions run.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }
    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public enum HumanBodyBones { Hips = 0, LeftFoot = 5, RightFoot = 6, Head = 10 }

    public struct AnimatorStateInfo
    {
        internal string m_Name, m_Tag;
        internal float m_NormalizedTime;
        public bool IsName(string name) { return m_Name == name; }
        public bool IsTag(string tag) { return m_Tag == tag; }
        public int nameHash { get { return Animator.StringToHash(m_Name ?? ""); } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return 1f; } }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public bool applyRootMotion;
        public readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        public string m_State = "";
        public string m_StateTag = "";
        public float m_StateStart;

        public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name) h = h * 31 + c; return h; } }

        public void SetBool(string name, bool v) { m_Parameters[StringToHash(name)] = v; }
        public void SetBool(int id, bool v) { m_Parameters[id] = v; }
        public bool GetBool(string name) { object v; return m_Parameters.TryGetValue(StringToHash(name), out v) && (bool)v; }
        public bool GetBool(int id) { object v; return m_Parameters.TryGetValue(id, out v) && (bool)v; }
        public void SetFloat(string name, float v) { m_Parameters[StringToHash(name)] = v; }
        public void SetFloat(int id, float v) { m_Parameters[id] = v; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { object v; return m_Parameters.TryGetValue(id, out v) ? (float)v : 0f; }
        public void SetInteger(string name, int v) { m_Parameters[StringToHash(name)] = v; }
        public void SetInteger(int id, int v) { m_Parameters[id] = v; }
        public int GetInteger(string name) { object v; return m_Parameters.TryGetValue(StringToHash(name), out v) ? (int)v : 0; }
        public void SetTrigger(string name) { m_Parameters[StringToHash(name)] = true; }
        public void SetTrigger(int id) { m_Parameters[id] = true; }
        public void ResetTrigger(string name) { m_Parameters.Remove(StringToHash(name)); }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            int dot = stateName.LastIndexOf('.');
            m_State = dot >= 0 ? stateName.Substring(dot + 1) : stateName;
            m_StateStart = Time.time - normalizedTime;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return new AnimatorStateInfo { m_Name = m_State, m_Tag = m_StateTag, m_NormalizedTime = (Time.time - m_StateStart) * speed };
        }
        /// <summary>Bones are children named after HumanBodyBones, if the model has them.</summary>
        public Transform GetBoneTransform(HumanBodyBones bone)
        {
            foreach (Transform t in GetComponentsInChildren<Transform>(true)) if (t.name == bone.ToString()) return t;
            return null;
        }
        public void Update(float deltaTime) { }
        public void Rebind() { }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object { public float length = 1f; }
    public class AnimationState
    {
        public string name;
        public float time, speed = 1f, normalizedTime;
        public WrapMode wrapMode;
        public bool enabled;
        public float length = 1f;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public string m_Playing;
        public float m_StartedAt;
        public readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        public bool isPlaying { get { return m_Playing != null && (wrapMode == WrapMode.Loop || Time.time - m_StartedAt < 1f); } }
        public bool IsPlaying(string name) { return isPlaying && m_Playing == name; }
        public bool Play() { return Play(clip != null ? clip.name : ""); }
        public bool Play(string animation) { m_Playing = animation; m_StartedAt = Time.time; return true; }
        public void Stop() { m_Playing = null; }
        public void Stop(string name) { if (m_Playing == name) m_Playing = null; }
        public void CrossFade(string animation) { Play(animation); }
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!m_States.TryGetValue(name, out s)) m_States[name] = s = new AnimationState { name = name };
                return s;
            }
        }
    }
}
