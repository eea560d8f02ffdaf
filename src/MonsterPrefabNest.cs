/*
 * Builds a prefab as a child of this object at zero local position and unit scale. Any nests found
 * inside the new instance build recursively. The context menu commands rebuild or remove every
 * nest in this hierarchy, and Start builds only when no instance exists yet.
 */
using UnityEngine;

public class MonsterPrefabNest : MonoBehaviour {

	public GameObject prefab;
    
	[HideInInspector]
	public GameObject prefabInstance;

	[ContextMenu("Import All Prefabs")]
	public void ReimportAll()
	{
		CleanupAll();

		// Also returns this nest, so it rebuilds too. Nests created inside new instances are not
		// in this array and are built by Instantiate's own recursion.
		MonsterPrefabNest[] p = this.GetComponentsInChildren<MonsterPrefabNest>();

		for(int i = 0; i < p.Length; i++)
		{
			p[i].Instantiate();
		}
	}

	[ContextMenu("Remove All Prefabs")]
	public void CleanupAll()
	{
		MonsterPrefabNest[] p = this.GetComponentsInChildren<MonsterPrefabNest>();

		for(int i = 0; i < p.Length; i++)
		{
			// GetComponentsInChildren includes this object, so skipping it avoids endless
			// recursion.
			if(p[i] == this || p[i] == null)
				continue;
			
			p[i].CleanupAll();
		}

		this.Cleanup();
	}

	public void Cleanup()
	{
		if(prefabInstance)
		{
			// DestroyImmediate lets the context menu commands remove instances in the editor as
			// well as at runtime.
			DestroyImmediate(prefabInstance);
		}
	}

	public void Instantiate()
	{
		// Removes any earlier instance first, so repeated calls never stack copies.
		this.Cleanup();
		
		if(prefab)
		{
			prefabInstance = Instantiate(prefab) as GameObject;
			
       	 	prefabInstance.transform.parent = this.transform;
			prefabInstance.transform.localPosition = Vector3.zero;
			prefabInstance.transform.localScale = Vector3.one;

			MonsterPrefabNest[] p = prefabInstance.GetComponentsInChildren<MonsterPrefabNest>();
			for(int i = 0; i < p.Length; i++)
			{
				p[i].Instantiate();
			}
		}
	}

	// Use this for initialization
	void Start () {

		// An instance already built through the context menu is kept rather than rebuilt.
		if(prefabInstance == null)
		{
			Instantiate();
		}

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
