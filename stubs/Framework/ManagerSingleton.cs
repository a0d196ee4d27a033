// Stand-in helper for the studio framework's managers: the Instance / IsInstanceNull pattern (a MonoBehaviour on its own GameObject, made on first use).
using UnityEngine;

public abstract class ManagerSingleton<T> : MonoBehaviour where T : ManagerSingleton<T>
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return s_Instance;
        }
    }

    // True until the manager exists (and again once it is destroyed).
    public static bool IsInstanceNull
    {
        get { return s_Instance == null; }
    }

    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = (T)this;
        }
    }
}
