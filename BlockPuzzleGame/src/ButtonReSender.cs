using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class ButtonReSender : MonoBehaviour {
    [SerializeField]
    Button m_TargetButton;

    Button ownButton;
    void Awake() {
        ownButton = GetComponent<Button>();
    }

    /// <summary>
    /// Added on enable and removed on disable, so re-enabling never forwards one click twice.
    /// </summary>
    void OnEnable() {
        ownButton.onClick.AddListener(Resend);
    }

    void OnDisable() {
        ownButton.onClick.RemoveListener(Resend);
    }

    void Resend() {
        m_TargetButton.onClick.Invoke();
    }
}
