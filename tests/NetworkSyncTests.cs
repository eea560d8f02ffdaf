// Network sync: unconnected, the game's objects are all its own: net audio plays here,
// pooled objects send no replication, synced transforms are not smoothed; the interpolators,
// extrapolators and sync modes that smooth received values.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class NetworkSyncTests : GameTest
{
    /// <summary>
    /// Builds an object with AudioEventData and an AudioSource whose first sound definition uses
    /// the named clip asset; the test tells which sound played by its clip name.
    /// </summary>
    void Clip(string path, string clip)
    {
        Run("new " + path + " AudioEventData AudioSource", "add " + path + " AudioEventData SoundDefinitions {}",
            "set " + path + " AudioEventData SoundDefinitions[0].AudioClipDef asset:" + clip);
    }

    [Fact]
    public void UnconnectedNetAudioPlaysHereAndNothingIsSent()
    {
        Boot();
        Clip("Test/HornSoft", "soft");
        Clip("Test/HornLoud", "loud");
        // The Horn group maps Default to the soft clip and Loud to the loud one; the truck carries
        // NetworkView, AudioNetEventData and NetSyncObject, has a Cab child at (5,1,0), and has a
        // Horn entry that points at the group.
        Run("new Test/Horn AudioEventDataGroup",
            "add Test/Horn AudioEventDataGroup DataArray {\"Name\":\"Default\"}", "set Test/Horn AudioEventDataGroup DataArray[0].Data @Test/HornSoft",
            "add Test/Horn AudioEventDataGroup DataArray {\"Name\":\"Loud\"}", "set Test/Horn AudioEventDataGroup DataArray[1].Data @Test/HornLoud",
            "new Test/Truck NetworkView AudioNetEventData NetSyncObject", "new Test/Truck/Cab",
            "set Test/Truck/Cab GameObject transform.position 5,1,0",
            "add Test/Truck AudioNetEventData DataArray {\"Name\":\"Horn\"}", "set Test/Truck AudioNetEventData DataArray[0].Data @Test/Horn");
        GameObject truck = Obj("Test/Truck");

        // Unconnected, NetPlay with key Loud at the cab's transform is expected to play here: one
        // auto-delete event with the loud clip, volume 1f, at (5,1,0).
        truck.GetComponent<AudioNetEventData>().NetPlay(truck, RPCMode.All, Obj("Test/Truck/Cab").transform, "Horn", 0.3f, "Loud");
        Run("wait 0.1");
        AudioEvent horn = AudioManager.Instance.aAutoDeleteAudioEvent.Single();
        Assert.Equal("loud", horn.GetComponent<AudioSource>().clip.name);
        Assert.Equal(1f, horn.GetComponent<AudioSource>().volume);
        Assert.Equal(new Vector3(5, 1, 0), horn.transform.position);
        // An unknown key falls back to the group's Default entry, which is the soft clip.
        truck.GetComponent<AudioNetEventData>().NetPlay(truck, RPCMode.All, null, "Horn", 1f, "NoSuchKey");
        Assert.Equal("soft", AudioManager.Instance.aAutoDeleteAudioEvent.Last().GetComponent<AudioSource>().clip.name);
        // A name with no entry plays nothing, so the count stays at 2; none of the three calls
        // sent an RPC.
        truck.GetComponent<AudioNetEventData>().NetPlay(truck, RPCMode.All, null, "Siren", 1f);
        Assert.Equal(2, AudioManager.Instance.aAutoDeleteAudioEvent.Count);
        Assert.Empty(truck.GetComponent<NetworkView>().sentRPCs);

        // A pooled object spawned for everyone is listed as networked, but only a server replicates.
        GameObject pooled = PoolManager.Spawn("AudioEvent", true, new RPCDestination(RPCMode.All));
        pooled.AddComponent<NetworkView>();
        PoolManager.Instance.NetReplicateAll(new RPCDestination(new NetworkPlayer()));
        Assert.Contains(pooled, PoolManager.NetActiveObjects);
        Assert.Empty(pooled.GetComponent<NetworkView>().sentRPCs);

        // A received state is taken in, but the object is this player's own, so it is not moved.
        Run("add Test/Truck NetSyncObject SyncTransformList {}", "set Test/Truck NetSyncObject SyncTransformList[0].transform @Test/Truck/Cab");
        NetSyncObject sync = truck.GetComponent<NetSyncObject>();
        // The first Serialize writes the cab's (9,0,0) into written; the cab is then moved back,
        // and the second call gets a stream built from written, standing for a received state.
        var written = new BitStream();
        Obj("Test/Truck/Cab").transform.position = new Vector3(9, 0, 0);
        Serialize(sync, written);
        Obj("Test/Truck/Cab").transform.position = new Vector3(5, 1, 0);
        Serialize(sync, new BitStream(written));
        Run("wait 0.1");
        // The entry is marked valid, yet the cab stays at (5,1,0) because the truck is this
        // player's own.
        Assert.True(sync.SyncTransformList[0].valid);
        Assert.Equal(new Vector3(5, 1, 0), Obj("Test/Truck/Cab").transform.position);
    }

    /// <summary>
    /// Calls the non-public OnSerializeNetworkView by reflection, with a default
    /// NetworkMessageInfo, the way the network layer would.
    /// </summary>
    static void Serialize(NetSyncObject sync, BitStream stream)
    {
        typeof(NetSyncObject).GetMethod("OnSerializeNetworkView", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(sync, new object[] { stream, new NetworkMessageInfo() });
    }

    [Fact]
    public void InterpolatorsEaseFromWhereTheyAreAndStopAtTheTarget()
    {
        var f = new FloatLinearInterpolator();
        f.Set(4);
        // Going from 0 toward 4, two steps of 0.25 reach halfway, giving 2; Set(0) starts a new
        // segment from 2, so a step of 0.5 gives 1; a step of 5 stops at the target 0; Reset jumps
        // straight to the target 8.
        f.Update(0.25f);
        Assert.Equal(2f, f.Update(0.25f));
        f.Set(0);
        Assert.Equal(1f, f.Update(0.5f));
        Assert.Equal(0f, f.Update(5f));
        f.Set(8);
        f.Reset();
        Assert.Equal(8f, f.Update(0));

        var v = new Vector3LinearInterpolator();
        v.Set(new Vector3(4, 0, 0));
        // 0.75 of the way from zero to (4,0,0) is (3,0,0); the quaternion reaches 45 degrees at
        // 0.5, then goes from 45 halfway back to identity, giving 22.5.
        Assert.Equal(new Vector3(3, 0, 0), v.Update(0.75f));

        var q = new QuaternionLinearInterpolator();
        q.Set(Quaternion.Euler(0, 90, 0));
        Assert.Equal(45f, q.Update(0.5f).eulerAngles.y, 2);
        q.Set(Quaternion.identity);
        Assert.Equal(22.5f, q.Update(0.5f).eulerAngles.y, 2);
    }

    [Fact]
    public void ExtrapolatorsGiveTheLastRateTimesTheStep()
    {
        var f = new FloatLinearExtrapolator();
        var v = new Vector3LinearExtrapolator();
        var q = new QuaternionLinearExtrapolator();
        f.Set(1);
        v.Set(Vector3.one);
        q.Set(Quaternion.identity);
        // The two samples are 0.5 s of game time apart, so the rates are 2/0.5 = 4 per second for
        // the float and for y, and 90/0.5 = 180 degrees per second; Update returns rate times
        // step: 1, 1 and 45.
        Engine.RunSeconds(0.5f);
        f.Set(3);
        v.Set(new Vector3(1, 3, 1));
        q.Set(Quaternion.Euler(0, 90, 0));
        Assert.Equal(4f * 0.25f, f.Update(0.25f), 3);
        Assert.Equal(1f, v.Update(0.25f).y, 3);
        Assert.Equal(45f, q.Update(0.25f).eulerAngles.y, 1);
        // Reset clears the rate, so Update(1) gives 0.
        f.Reset();
        Assert.Equal(0f, f.Update(1));
    }

    [Fact]
    public void SyncModesHoldSmoothOrExtrapolateTheReceivedValue()
    {
        Boot();
        // Static returns the set value whatever Update is given.
        var hold = new Vector3NetSyncObject { SyncMode = ENetSyncMode.Static };
        hold.Set(new Vector3(2, 0, 0));
        Assert.Equal(new Vector3(2, 0, 0), hold.Update(1, 1, Vector3.zero));

        var smooth = new FloatNetSyncObject();
        smooth.Set(10);
        // The default mode eases and is expected to give 7, which is 0.7 of the way from 0 to 10.
        Assert.Equal(7f, smooth.Update(0, 1, 0), 3);

        var ahead = new FloatNetSyncObject { SyncMode = ENetSyncMode.Extrapolate };
        ahead.Set(0);
        ahead.Reset();
        Engine.RunSeconds(0.5f);
        ahead.Set(1);
        // In Extrapolate mode, 0 followed by 1 after 0.5 s is a rate of 2 per second; the result
        // is the last argument, 5, plus 2 × 0.1.
        Assert.Equal(5f + 0.2f, ahead.Update(0.1f, 0, 5f), 3);

        // A transform's first sample is taken at once; later ones are eased toward.
        Run("new Test/Wheel");
        var wheel = new NetSyncObject.SyncTransform { transform = Obj("Test/Wheel").transform };
        // The first Set places the wheel at (4,0,0) at once; after a Set to (8,0,0), one Update
        // moves it 0.35 of the 4-unit gap, to x = 5.4.
        wheel.Set(new Vector3(4, 0, 0), Quaternion.identity);
        wheel.Update(0.1f, 0.1f);
        Assert.Equal(new Vector3(4, 0, 0), wheel.transform.position);
        wheel.Set(new Vector3(8, 0, 0), Quaternion.identity);
        wheel.Update(0.1f, 0.5f);
        Assert.Equal(4f + 4f * 0.35f, wheel.transform.position.x, 3);
        // After Invalidate, Update leaves the wheel where it was, at 5.4.
        wheel.Invalidate();
        wheel.Update(0.1f, 0.5f);
        Assert.Equal(4f + 4f * 0.35f, wheel.transform.position.x, 3);
    }
}
