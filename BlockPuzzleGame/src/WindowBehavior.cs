/*
 * Base for windows opened by WindowController. IsSharedCanvas chooses whether the window is
 * parented under the controller. HideWindow only raises OnWindowClosed and leaves destruction to
 * the subscriber.
 */
using System;
using UnityEngine;

public class WindowBehavior : MonoBehaviour {

    [HideInInspector]public WindowName WindowName;
    public event Action<WindowBehavior> OnWindowClosed;

    public virtual bool IsSharedCanvas
    {
        get
        {
            return true;
        }
    }

    public virtual void ShowWindow()
    {
        gameObject.SetActive(true);
    }

    public virtual void HideWindow()
    {
        OnWindowClosed.SafeInvoke(this);
    }

    protected virtual void OnEnable()
    {
        ShowWindow();
    }
}
