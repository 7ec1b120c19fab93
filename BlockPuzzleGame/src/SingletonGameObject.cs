using UnityEngine;

/// <summary>
/// Global component singleton: Instance creates its GameObject (named after the type, kept across
/// scene loads) on first read; TryInstance never creates one.
/// </summary>
public abstract class SingletonGameObject<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                InitInstance();
            }
            return s_instance;
        }
    }

    public static T TryInstance
    {
        get { return s_instance != null ? s_instance : null; }
    }

    public static void InitInstance()
    {
        if (s_instance != null)
        {
            return;
        }

        var gameObject = new GameObject(typeof(T).Name);
        DontDestroyOnLoad(gameObject);
        s_instance = gameObject.AddComponent<T>();
    }
}
