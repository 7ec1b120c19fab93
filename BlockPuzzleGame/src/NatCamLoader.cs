/*
 * Asks the permission manager for camera access on Start. If access is granted, it instantiates
 * the serialized prototype and destroys its own object. If access is denied, it shows a message
 * board whose confirm choice loads the first level and whose other choice opens the system
 * settings.
 */
using System;
using WelmeTix;
using UnityEngine;

public class NatCamLoader : MonoBehaviour
{
    [SerializeField]
    private GameObject m_prototype;

    protected void Awake()
    {
    }

    protected void Start()
    {
        Singleton<PermissionManager>.Instance.CheckCamera(new Action<bool>(this.OnCameraChecked));
    }

    private void InitializeNatcam()
    {
        UnityEngine.Object.Instantiate<GameObject>(this.m_prototype);
        // The loader removes itself once the prototype exists, so it runs only once.
        UnityEngine.Object.Destroy(base.gameObject);
    }

    private void OnCameraChecked(bool isGained)
    {
        if (isGained)
        {
            this.InitializeNatcam();
        }
        else
        {
            SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.PermissionNatcamPhotoDenied, new Action(this.OnConfirmPhotoDeny), new Action(this.OnOpenSettings), new object[0]);
        }
    }

    private void OnConfirmPhotoDeny()
    {
        LoadManager.LoadFirstLevel(15f);
    }

    private void OnOpenSettings()
    {
        SingletonGameObject<PermissionChecker>.Instance.GoToSettings();
    }
}
