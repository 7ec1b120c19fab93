using UnityEngine;

/// <summary>
/// Global component singleton that is null until InitInstance creates it; InitInstance runs once.
/// </summary>
public abstract class SingletonGameObjectManual<T> : MonoBehaviour where T : SingletonGameObjectManual<T>
{
    private static T s_instance;

    public static T Instance
    {
        get { return s_instance != null ? s_instance : null; }
    }

    public static void InitInstance()
    {
        SetInstance(new GameObject(typeof(T).Name).AddComponent<T>());
    }

    /// <summary>
    /// Keeps the object across scene loads, stores it, then runs Init.
    /// </summary>
    protected static void SetInstance(T instance)
    {
        WelmeTix.Assert.TestStrong(Instance == null, typeof(T).Name + " is already inited");
        DontDestroyOnLoad(instance.gameObject);
        s_instance = instance;
        instance.Init();
    }

    protected virtual void Init()
    {
    }
}
