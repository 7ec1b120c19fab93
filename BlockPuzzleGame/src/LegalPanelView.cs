/*
 * Holds the legal text. Close raises OnLegalClose so the owning window can destroy the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LegalPanelView : MonoBehaviour
{
    public Text LegalText;
    public Action OnLegalClose;

    private void Awake()
    {
    }

    public void Close()
    {
        OnLegalClose.SafeInvoke();
    }    
}
