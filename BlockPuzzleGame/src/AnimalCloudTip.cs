using System;
using UnityEngine;
using UnityEngine.UI;

public class AnimalCloudTip : MonoBehaviour
{
    [SerializeField]
    public Animator m_Controller;
    [SerializeField]
    private Image m_TipIcons;
    [SerializeField]
    private Sprite[] TipImages;

    public Action CloudTipEnded;

    public void Show(HappinessType happinessType)
    {
        // TipImages needs one sprite per HappinessType, in enum order. A shorter array throws
        // here.
        m_TipIcons.sprite = TipImages[(int)happinessType];
        m_Controller.Play("Show");
        // The tip shows for 3 s and hides over 1.2 s, so it is destroyed about 4.2 s after Show.
        Invoke("Hide", 3f);
    }

    private void Hide()
    {
        m_Controller.Play("Hide");
        Invoke("EndShow", 1.2f);
    }

    private void EndShow()
    {
        // Listeners run before Destroy, so they can still reach this tip.
        CloudTipEnded.SafeInvoke();
        Destroy(gameObject);
    }

    public void Update()
    {
        if (MainManager.Instance.ARController == null || MainManager.Instance.ARController.ARCamera == null)
            return;

        Camera arCamera = MainManager.Instance.ARController.ARCamera;
        transform.LookAt(arCamera.transform.position);
        Vector3 localAngles = transform.localEulerAngles;
        // Only yaw follows the camera, which keeps the cloud upright.
        localAngles.x = localAngles.z = 0;
        transform.localEulerAngles = localAngles;
    }
}
