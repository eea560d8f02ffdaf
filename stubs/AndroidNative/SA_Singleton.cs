// Stand-in for the Android native plugin's singleton base (SA_Singleton<T>): the one instance of a
// plugin service, a component on its own object that is kept across level loads, made on first use.
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T s_Instance;

    public static T instance
    {
        get
        {
            if (s_Instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<T>();
            }
            return s_Instance;
        }
    }
}
