using UnityEngine;

/// <summary>
/// General helpers: hierarchy lookups, object paths, network role checks and editor messages.
/// </summary>
public class Utility
{
	/// <summary>
	/// Set by EditorMessage when a message asks to pause; UpdateEditorPause carries it out.
	/// </summary>
	static bool s_PauseRequested = false;

	/// <summary>
	/// Reports a setup problem of the given object as an error; with pause set, the editor is
	/// paused at the next UpdateEditorPause.
	/// </summary>
	public static void EditorMessage(GameObject go, string title, string message, bool pause = false)
	{
		string path = go != null ? GetGameObjectPath(go) : "(no object)";
		Debug.LogError(title + ": " + message + " [" + path + "]", go);

		if (pause)
		{
			s_PauseRequested = true;
		}
	}

	/// <summary>
	/// Called once a frame in debug builds; pauses the editor once for each requested pause.
	/// </summary>
	public static void UpdateEditorPause()
	{
		if (s_PauseRequested)
		{
			s_PauseRequested = false;
			Debug.Break();
		}
	}

	public static void Log(string message)
	{
		Debug.Log(message);
	}

	/// <summary>
	/// Searches all descendants of root, depth first, for the first one with the given name. With
	/// matchEnd set, a name that only ends with the given text also matches, so "jntBikeMain" finds
	/// "Bike01:jntBikeMain" and ":Root" finds "Bike01:Root".
	/// </summary>
	public static Transform FindChild(Transform root, string name, bool matchEnd = false)
	{
		if (root == null)
		{
			return null;
		}

		for (int i = 0; i < root.childCount; i++)
		{
			Transform child = root.GetChild(i);
			if (child.name == name || (matchEnd && child.name.EndsWith(name)))
			{
				return child;
			}

			Transform found = FindChild(child, name, matchEnd);
			if (found != null)
			{
				return found;
			}
		}

		return null;
	}

	/// <summary>
	/// The component T on the first descendant with the given name that has one; without a name,
	/// the first T on root or below it. Inactive objects are searched too.
	/// </summary>
	public static T FindObject<T>(Transform root, string name = null) where T : Component
	{
		if (root == null)
		{
			return null;
		}

		if (string.IsNullOrEmpty(name))
		{
			return root.GetComponentInChildren<T>(true);
		}

		for (int i = 0; i < root.childCount; i++)
		{
			Transform child = root.GetChild(i);
			if (child.name == name)
			{
				T component = child.GetComponent<T>();
				if (component != null)
				{
					return component;
				}
			}

			T found = FindObject<T>(child, name);
			if (found != null)
			{
				return found;
			}
		}

		return null;
	}

	/// <summary>
	/// The object's place in the hierarchy, e.g. "/Track/Obstacles/Jump01".
	/// </summary>
	public static string GetGameObjectPath(GameObject go)
	{
		string path = "/" + go.name;
		Transform t = go.transform.parent;
		while (t != null)
		{
			path = "/" + t.name + path;
			t = t.parent;
		}

		return path;
	}

	/// <summary>
	/// True on the server and in a game with no network connection.
	/// </summary>
	public static bool isServerOrSingleplayer()
	{
		return Network.isServer || !Network.isClient;
	}

	/// <summary>
	/// True when this peer owns the view. With no connection, or no view at all, everything is
	/// local and so counts as owned.
	/// </summary>
	public static bool isNetworkViewMine(NetworkView view)
	{
		if (view == null || !(Network.isServer || Network.isClient))
		{
			return true;
		}

		return view.isMine;
	}
}
