// Stand-in for UnityEngine.AnimationCurve and Keyframe: cubic Hermite evaluation between keys,
// clamped before the first and after the last key, as Unity does by default.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0; outTangent = 0; }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys) { m_Keys = Sorted(keys ?? new Keyframe[0]); }

        public Keyframe[] keys { get { return (Keyframe[])m_Keys.Clone(); } set { m_Keys = Sorted(value); } }
        public int length { get { return m_Keys.Length; } }

        static Keyframe[] Sorted(Keyframe[] k)
        {
            var l = new List<Keyframe>(k);
            l.Sort((a, b) => a.time.CompareTo(b.time));
            return l.ToArray();
        }

        /// <summary>
        /// A key moved onto the time of another key stays there beside it in this stub; Unity's
        /// MoveKey instead keeps the moved key at its old time when another key already sits at the
        /// new time.
        /// </summary>
        public int MoveKey(int index, Keyframe key)
        {
            var l = new List<Keyframe>(m_Keys);
            l.RemoveAt(index);
            l.Add(key);
            m_Keys = Sorted(l.ToArray());
            return Array.IndexOf(m_Keys, key);
        }

        public float Evaluate(float t)
        {
            if (m_Keys.Length == 0) return 0f;
            if (t <= m_Keys[0].time) return m_Keys[0].value;
            Keyframe last = m_Keys[m_Keys.Length - 1];
            if (t >= last.time) return last.value;
            for (int i = 0; i < m_Keys.Length - 1; i++)
            {
                Keyframe a = m_Keys[i], b = m_Keys[i + 1];
                if (t > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                     + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return last.value;
        }
    }
}
