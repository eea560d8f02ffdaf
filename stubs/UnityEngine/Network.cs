// Stand-in for Unity's legacy networking: never connected (neither server nor client), so RPCs
// go nowhere; BitStream really writes and reads values, so state serialisation can run.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }

    public struct NetworkPlayer
    {
        internal int m_Index;
        public override string ToString() { return m_Index.ToString(); }
    }

    public struct NetworkViewID
    {
        internal int m_Id;
        public bool isMine { get { return true; } }
        public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.m_Id == b.m_Id; }
        public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.m_Id != b.m_Id; }
        public override bool Equals(object o) { return o is NetworkViewID v && v.m_Id == m_Id; }
        public override int GetHashCode() { return m_Id; }
    }

    /// <summary>What comes with a serialised state; nothing is connected, so it carries nothing.</summary>
    public struct NetworkMessageInfo { }

    public static class Network
    {
        public static bool isServer { get { return false; } }
        public static bool isClient { get { return false; } }
        public static float sendRate { get; set; } = 15f;
        static int s_LevelPrefix;
        /// <summary>Kept; it would prefix the network ids of the next level's objects.</summary>
        public static void SetLevelPrefix(int prefix) { s_LevelPrefix = prefix; }
    }

    public class NetworkView : Behaviour
    {
        static int s_NextId;
        public NetworkViewID viewID = new NetworkViewID { m_Id = ++s_NextId };
        public int group;
        public bool isMine { get { return viewID.isMine; } }
        /// <summary>RPCs asked for; nothing is connected to receive them.</summary>
        public readonly List<string> sentRPCs = new List<string>();
        public void RPC(string name, RPCMode mode, params object[] args) { sentRPCs.Add(name); }
        public void RPC(string name, NetworkPlayer target, params object[] args) { sentRPCs.Add(name); }
    }

    /// <summary>Values in order: written when not reading, read back in the same order when reading.</summary>
    public class BitStream
    {
        readonly List<object> m_Values;
        int m_Read;
        public BitStream() { m_Values = new List<object>(); }
        public BitStream(BitStream written) { m_Values = written.m_Values; isReading = true; }
        public bool isReading { get; private set; }
        void Serialize<T>(ref T value)
        {
            if (isReading) value = (T)m_Values[m_Read++];
            else m_Values.Add(value);
        }
        public void Serialize(ref float value) { Serialize<float>(ref value); }
        public void Serialize(ref Vector3 value) { Serialize<Vector3>(ref value); }
        public void Serialize(ref Quaternion value) { Serialize<Quaternion>(ref value); }
    }
}
