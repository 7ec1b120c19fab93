/*
 * Keeps a stack of back-button handlers; pressing Escape, which is the Android back key in Unity,
 * invokes only the most recently added one.
 */
using System;
using System.Collections.Generic;
using WelmeTix;
using UnityEngine;

public class AndroidBackButtonListener : SingletonGameObject<AndroidBackButtonListener>
{
    private List<Action> m_listeners = new List<Action>();

    public void AddListener(Action sub)
    {
        m_listeners.Add(sub);
    }    

    public void PopListener(Action listener)
    {
        // Removes the first entry equal to the given delegate and ignores an unknown one; a
        // handler added twice needs two calls to remove.
        int listenerIdx = m_listeners.IndexOf(listener);
        if (listenerIdx == -1)
        {
            return;
        }

        m_listeners.RemoveAt(listenerIdx);
    }
    
    protected void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (m_listeners.Count > 0)
            {
                var listener = m_listeners[m_listeners.Count - 1];
                listener.SafeInvoke();
            }
        }
    }
}
