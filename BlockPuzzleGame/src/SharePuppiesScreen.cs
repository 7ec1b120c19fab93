/*
 * Offers keeping or sharing puppies. Keep raises EventKeepPuppies straight away. Share subscribes
 * to the Facebook controller's invite events and sends an invitation. Each invite outcome
 * unsubscribes again, and only a finished invite raises EventSharePuppies.
 */
using System;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class SharePuppiesScreen : MonoBehaviour
{
    [SerializeField] private Button m_keepButton;
    [SerializeField] private Button m_shareButton;

    public event Action EventKeepPuppies;
    public event Action EventSharePuppies;

    private static void Log(string msg)
    {
    }

    #region Unity_lifecycle
    protected void Awake()
    {
        m_keepButton.onClick.AddListener(OnKeepButtonClicked);
        m_shareButton.onClick.AddListener(OnShareButtonClicked);
    }

    protected void OnDestroy()
    {
        // Unsubscribing here covers a share that is still pending when the screen is destroyed.
        // Removing C# event handlers that were never added has no effect.
        UnsubscribeEvents();
        m_shareButton.onClick.RemoveListener(OnShareButtonClicked);
        m_keepButton.onClick.RemoveListener(OnKeepButtonClicked);
    }

    protected void Reset()
    {
        m_keepButton = null;
        m_shareButton = null;
    }
    #endregion

    #region Events
    private void SubscribeEvents()
    {
        SingletonManual<MainManager>.Instance.FacebookController.EventInviteFinished += OnInviteFinished;
        SingletonManual<MainManager>.Instance.FacebookController.EventInviteCanceled += OnInviteCanceled;
        SingletonManual<MainManager>.Instance.FacebookController.EventInviteFailed += OnInviteFailed;
    }

    private void UnsubscribeEvents()
    {
        SingletonManual<MainManager>.Instance.FacebookController.EventInviteFailed -= OnInviteFailed;
        SingletonManual<MainManager>.Instance.FacebookController.EventInviteCanceled -= OnInviteCanceled;
        SingletonManual<MainManager>.Instance.FacebookController.EventInviteFinished -= OnInviteFinished;
    }

    private void OnKeepButtonClicked()
    {
        EventKeepPuppies.SafeInvoke();
    }

    private void OnShareButtonClicked()
    {
        // The subscription happens per share click. Every outcome handler removes it, so the next
        // click starts from a clean state.
        SubscribeEvents();
        SingletonManual<MainManager>.Instance.FacebookController.SendInvitationMessage();
    }

    private void OnInviteFinished()
    {
        Log("OnInviteFinished");
        UnsubscribeEvents();
        // Only a completed invite counts as sharing. A canceled or failed invite leaves the screen
        // waiting for another choice.
        EventSharePuppies.SafeInvoke();
    }

    private void OnInviteCanceled()
    {
        Log("OnInviteCanceled");
        UnsubscribeEvents();
    }

    private void OnInviteFailed()
    {
        Log("OnInviteFailed");
        UnsubscribeEvents();
    }
    #endregion
}
