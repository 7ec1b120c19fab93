using UnityEngine;

/// <summary>
/// SingletonGameObjectManual built from the prefab Resources/&lt;type name&gt;, so its serialized data
/// comes with it. Awake runs while it is instantiated, Init after.
/// </summary>
public abstract class SingletonGameObjectManualLoader<T> : SingletonGameObjectManual<T> where T : SingletonGameObjectManualLoader<T>
{
    public new static void InitInstance()
    {
        var prefab = Resources.Load<T>(typeof(T).Name);
        SetInstance(Instantiate(prefab));
    }
}
