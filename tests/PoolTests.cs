// Pools: PoolManager's prefab pools (the audio events' pool) spawn, recycle and grow;
// SimplePool hands out its fixed set, SimplePoolManager copies a pool's root.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PoolTests : GameTest
{
    [Fact]
    public void OneShotsSpawnFromThePoolWhichGrowsAndTakesThemBack()
    {
        Boot();
        // Builds a test audio event out of a single sound definition whose clip is the asset
        // "shot", using the test command language.
        Run("new Test/Shot AudioEventData AudioSource", "add Test/Shot AudioEventData SoundDefinitions {}",
            "set Test/Shot AudioEventData SoundDefinitions[0].AudioClipDef asset:shot");
        AudioEventData shot = Obj("Test/Shot").GetComponent<AudioEventData>();
        // All ten plays start before any of them ends, so each one needs its own pooled object,
        // and the pool must grow to at least ten.
        for (int i = 0; i < 10; i++) AudioManager.PlayAudioEvent(shot, null);
        List<GameObject> first = AudioManager.Instance.aAutoDeleteAudioEvent.Select(e => e.gameObject).ToList();
        Assert.Equal(10, first.Distinct().Count());
        Assert.All(first, go => Assert.True(go.activeSelf));

        // After 1.2 seconds every one of the ten objects has been taken back and made inactive.
        Run("wait 1.2");
        Assert.All(first, go => Assert.False(go.activeSelf));
        AudioManager.PlayAudioEvent(shot, null);
        // The next play reuses one of the ten recycled objects instead of creating an eleventh.
        // Single also shows that the auto-delete list now holds only that play.
        Assert.Contains(AudioManager.Instance.aAutoDeleteAudioEvent.Single().gameObject, first);
    }

    [Fact]
    public void SpawnAndDespawnKeepToTheirPoolAndMasks()
    {
        Boot();
        GameObject prefab = PoolManager.Instance.PrefabPoolCollection[0].Prefab.gameObject;
        // A pool name that does not exist and an object that is not a pool's prefab both spawn
        // nothing.
        Assert.Null(PoolManager.Spawn("NoSuchPool", true, null));
        Run("new Test/Loose");
        Assert.Null(PoolManager.Spawn(Obj("Test/Loose"), true, null));
        // Despawning an object that belongs to no pool leaves it untouched and active.
        PoolManager.Despawn(Obj("Test/Loose"));
        Assert.True(Obj("Test/Loose").activeSelf);

        // A copy spawned inactive still counts as spawned, so ActiveObjects tracks spawns and not
        // activeSelf.
        GameObject hidden = PoolManager.Spawn(prefab, false, null);
        Assert.False(hidden.activeSelf);
        Assert.Contains(hidden, PoolManager.ActiveObjects);

        GameObject kept = PoolManager.Spawn("AudioEvent", true, null);
        // This copy's mask of 2 keeps it alive through DespawnAll(1), while the hidden copy, which
        // has no such setting, is despawned.
        kept.GetComponent<PoolObject>().DespawnAllMask = 2;
        PoolManager.DespawnAll(1);
        Assert.DoesNotContain(hidden, PoolManager.ActiveObjects);
        Assert.Contains(kept, PoolManager.ActiveObjects);

        // A copy destroyed from outside is forgotten, not handed out again.
        Object.Destroy(kept);
        // Object.Destroy takes effect only at the end of the frame, so the wait lets the copy
        // really go before the pool is checked.
        Run("wait 0.1");
        Assert.DoesNotContain(kept, PoolManager.ActiveObjects);
        Assert.True(PoolManager.Spawn(prefab, true, null) != null);
    }

    [Fact]
    public void SimplePoolHandsOutItsFixedSetAndTheManagerCopiesTheRoot()
    {
        Boot();
        Run("new Test/Sparks SimplePool", "new Test/Spark", "set Test/Sparks SimplePool root @Test/Spark",
            "set Test/Sparks SimplePool count 2", "new Test/Manager SimplePoolManager");
        SimplePool pool = Obj("Test/Sparks").GetComponent<SimplePool>();
        Assert.Equal(2, pool.Free.Count);

        // The set is fixed at two: a third Pop gives null rather than growing the pool, and a
        // pushed object is the next one handed out.
        GameObject a = pool.Pop(), b = pool.Pop();
        Assert.NotSame(a, b);
        Assert.True(a.activeSelf && b.activeSelf);
        Assert.Null(pool.Pop());
        pool.Push(a);
        Assert.Same(a, pool.Pop());

        Assert.Null(SimplePoolManager.Spawn("Nothing"));
        // The number after the pool name acts as a lifetime: 0.6 seconds later the copy compares
        // equal to null, Unity's test for a destroyed object.
        Run("call SimplePoolManager Spawn Sparks 0.5");
        GameObject copy = Obj("Sparks(Clone)");
        // Used still holds the two popped objects, a and b; the manager's copy does not add to it.
        Assert.Equal(2, pool.Used.Count);
        Run("wait 0.6");
        Assert.True(copy == null);
    }
}
