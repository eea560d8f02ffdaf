using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class: SimplePoolManager
/// Functions: Initialize, Spawn, Despawn
/// </summary>
public class SimplePoolManager : MonoBehaviour {

    static SimplePoolManager s_instance = null;

    public static SimplePoolManager Instance
    {
        get
        {
            return s_instance;
        }
        private set
        {
            s_instance = value;
        }
    }

    Dictionary<string, SimplePool> dSimplePool = new Dictionary<string, SimplePool>();

    void Awake()
    {
        // Only the first manager to wake keeps the registry; any later one destroys its own
        // GameObject, so duplicate copies never register pools.
        if (Instance != null)
            Destroy(gameObject);
        else
        {
            Instance = this;
            Initialize();
        }
    }

    void Start () {
	
	}

    void Initialize()
    {
        // Pools are gathered once, at Awake, so a SimplePool added to the scene afterwards is not
        // reachable through Spawn.
        SimplePool[] array = FindObjectsOfType<SimplePool>();

        foreach (SimplePool sp in array)
        {
            if (sp)
            {
                SimplePool saved = null;
                Instance.dSimplePool.TryGetValue(sp.name, out saved);
                // Pools are keyed by GameObject name; on a clash the first one found stays, and
                // later ones are logged and skipped without Initialize.
                if (saved != null)
                {
                    Utility.Log("Error: SimplePoolManager.Initialize: Pool with id " + sp.name + " already exists, please use unique id!");
                    continue;
                }
                sp.Initialize();
                Instance.dSimplePool.Add(sp.name, sp);
            }
        }
    }

    static public GameObject Spawn(string id, float timer = 0.0f)
    {
        SimplePool sp = null;
        // Instance must already be set by Awake, or this line throws.
        Instance.dSimplePool.TryGetValue(id, out sp);

        if (sp == null)
        {
            Utility.Log("Error: SimplePoolManager.Spawn: Pool with id " + id + " not found!");
            return null;
        }
        
        GameObject go = null;
        // Each call creates a fresh copy of the pool's root rather than reusing an object.
        go = Instantiate(sp.root) as GameObject;

        // A timer of 2.5 schedules destruction 2.5 seconds later; zero or less leaves the object
        // alive.
        if (go && timer > 0.0f)
            Despawn(go, timer);
        return go;
    }

    static public void Despawn(GameObject go, float timer = 0.0f)
    {
        Destroy(go, timer);
    }
}
