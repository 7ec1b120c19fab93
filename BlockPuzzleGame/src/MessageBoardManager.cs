/*
 * Shows one modal message board at a time on a canvas that is created on first use, choosing the
 * prefab, button labels and localized text from a MessageBoardType. Each Show overload stores the
 * caller's callbacks and resets the permanent flag. It then hands the type to a Show helper, which
 * fills a view and passes it to SetActiveView, and it records the type last. View getters load a
 * prefab from Resources once, parent it under the canvas and wire its button events to the
 * handlers at the bottom. Those handlers run the stored callbacks and close the board: the normal
 * and check views are hidden and reused, and the other views are destroyed and rebuilt by their
 * getter. The active view, the canvas blocker and the Android back-button listener are shared
 * state that SetActiveView sets up and every closing path undoes.
 */
using UnityEngine;

using WelmeTix;

public class MessageBoardManager : SingletonManual<MessageBoardManager>
{
    private const string MessageBoardsPath = "Scripts/UI/MessageBoards/";

    /// <summary>
    /// Canvas prefab that every board view is instantiated under; MessageCanvas loads it once.
    /// </summary>
    private const string MessageBoardCanvasPath     = "Scripts/UI/MessageBoards/Canvas";

    /// <summary>
    /// Resources paths of the board prefabs, one per view getter below; Resources.Load takes them
    /// relative to a Resources folder and without a file extension.
    /// </summary>
    private const string MessageBoardViewNormalPath = "Scripts/UI/MessageBoards/Normal";
    private const string MessageBoardViewCheckPath  = "Scripts/UI/MessageBoards/Check";
    private const string MessageBoardViewDiseasePath  = "Scripts/UI/MessageBoards/Disease";
    private const string MessageBoardViewRateOnStorePath = "Scripts/UI/MessageBoards/RateOnStore";
    private const string MessageBoardElbyFreeViewPath = "Scripts/UI/MessageBoards/Elby";
    private const string MessageBoardViewExtraItemPath = "Scripts/UI/MessageBoards/ExtraItem";
    private const string MessageBoardViewImagePath  = "Scripts/UI/MessageBoards/Image";
    private const string MessageBoardViewBundleDownloadPath  = "Scripts/UI/MessageBoards/BundleDownload";
    private const string MessageBoardViewFacebookPath  = "Scripts/UI/MessageBoards/Facebook";

    /// <summary>
    /// Pattern for board sprites: {0} receives a MessageBoardImageType name, so Background gives
    /// "Scripts/UI/MessageBoards/Images/Background".
    /// </summary>
    private const string MessageImagesPath          = "Scripts/UI/MessageBoards/Images/{0}";

    /// <summary>
    /// Each member name doubles as a sprite file name under Images, so renaming a member also
    /// changes which asset is loaded.
    /// </summary>
    private enum MessageBoardImageType
    {
        Background = 0
    }

    // LOCALIZATION 
    // Leave these consts here to not modify old translation file
    private const string YesText           = "Yes";
    private const string NoText            = "No";
    private const string OkText            = "Ok";
    private const string LaterText         = "Later";
    private const string CancelText        = "Cancel";
    private const string UpdateText        = "Update";
    private const string OpenSettingsText  = "OpenSettings";
    private const string RecheckText       = "Recheck";
    /// <summary>
    /// These four keys are public, so other classes can look up the same localized button labels.
    /// </summary>
    public  const string RetryText         = "Retry";
    public  const string DownloadText      = "Download";
    public  const string GetText           = "Get";
    public  const string QuitText          = "Quit";


    // LOCALIZATION postfixes for the messageboard's main extra item text keys
    private const string TitleContent      = "Title";
    private const string MessageContent    = "Message";
    private const string ButtonContent     = "Button";

    /// <summary>
    /// Plain callbacks stored by the first Show overload and read by the button handlers; they stay
    /// set until the next Show replaces them.
    /// </summary>
    private System.Action m_confirmCallback = null;
    /// <summary>
    /// Also written by the second Show overload, where it holds the additional-button callback.
    /// </summary>
    private System.Action m_cancelCallback  = null;

    /// <summary>
    /// Set only by the second Show overload; OnCheckOkButtonClicked passes it the check-mark state.
    /// </summary>
    private System.Action<bool>  m_confirmBool  = null;
    
    /// <summary>
    /// Filled on first access by MessageCanvas and kept from then on.
    /// </summary>
    private MessageBoardCanvas m_canvasTransform      = null;

    /// <summary>
    /// Each view field is filled lazily by its getter. After a handler destroys the view, Unity's
    /// overloaded == makes the field compare equal to null, so the getter loads and wires a fresh
    /// copy.
    /// </summary>
    private MessageBoardView m_mbViewNormal           = null;
    private MessageBoardCheckView m_mbViewCheck       = null;
    private MessageBoardDiseaseView m_mbViewDisease   = null;
    /// <summary>
    /// Read by both ElbyFreeView and ImageView: whichever getter first finds it null decides which
    /// prefab and which handlers it holds until it is destroyed.
    /// </summary>
    private MessageBoardImageView m_mbImage           = null;
    private MessageBoardDownloadBundleView m_mbDownloadBundle = null;
    private MessageBoardFacebookView m_mbFacebook = null;
    private MessageBoardExtraItemView m_mbViewExtraView = null;
    private MessageBoardRateUsView m_mbViewRate         = null;

    /// <summary>
    /// True from SetActiveView until ResetActiveView, DestroyActiveView or an Elby or rate handler
    /// clears m_activeView.
    /// </summary>
    public bool IsShowing { get { return m_activeView != null; } }

    /// <summary>
    /// The one board currently shown; every closing path and OnAndroidBackButtonPressed compares
    /// against or clears it.
    /// </summary>
    private GameObject m_activeView = null;
    /// <summary>
    /// When true, most handlers run their callback but leave the board open; the download-bundle
    /// handlers ignore it. Each Show call resets it before its switch may set it again.
    /// </summary>
    private bool m_isPermanent = false;

    private MessageBoardType m_currentMsgType = MessageBoardType.Unknown;
    /// <summary>
    /// Reads Unknown while no board is shown, even though the field keeps the last type. Show
    /// writes it after the helper has run, so during a Show helper it still holds the previous
    /// type.
    /// </summary>
    public MessageBoardType CurrentMsgType 
    {
        get
        {
            return IsShowing ? m_currentMsgType : MessageBoardType.Unknown;
        }

        private set
        {
            m_currentMsgType = value;    
        }
    }

    /// <summary>
    /// Loads and instantiates the canvas prefab on first access. Block, Unblock and every view
    /// getter go through this property, so any of them creates the canvas.
    /// </summary>
    private MessageBoardCanvas MessageCanvas
    {
        get
        {
            if (m_canvasTransform == null)
            {
                var ResourceCanvas = Resources.Load<MessageBoardCanvas>(MessageBoardCanvasPath);
                m_canvasTransform = GameObject.Instantiate(ResourceCanvas);
            }
            return m_canvasTransform;
        }
    }

    /// <summary>
    /// Loads the normal prefab, parents it under the canvas, centers it at anchored (0,0) with unit
    /// scale, and subscribes the handlers only when the view is created. Repeat calls therefore
    /// reuse the instance without adding handlers twice. The getters below follow the same steps.
    /// </summary>
    private MessageBoardView NormalView
    {
        get
        {
            if (m_mbViewNormal == null)
            {
                var mbViewNormal = Resources.Load<MessageBoardView>(MessageBoardViewNormalPath);
                m_mbViewNormal = GameObject.Instantiate(mbViewNormal, MessageCanvas.RectTransform);
                (m_mbViewNormal.transform as RectTransform).anchoredPosition = Vector2.zero;
                m_mbViewNormal.transform.localScale = Vector3.one;

                m_mbViewNormal.EventOkButtonPressed += OnNormalOkButtonPressed;
                m_mbViewNormal.EventCancelButtonPressed += OnNormalCancelButtonPressed;
            }
            return m_mbViewNormal;
        }
    }

    /// <summary>
    /// The check view's OK event carries the tick state; its additional button only runs the cancel
    /// callback.
    /// </summary>
    private MessageBoardCheckView CheckView
    {
        get
        {
            if (m_mbViewCheck == null)
            {
                var mbViewCheck = Resources.Load<MessageBoardCheckView>(MessageBoardViewCheckPath);
                m_mbViewCheck = GameObject.Instantiate(mbViewCheck, MessageCanvas.RectTransform);
                (m_mbViewCheck.transform as RectTransform).anchoredPosition = Vector2.zero;
                m_mbViewCheck.transform.localScale = Vector3.one;

                m_mbViewCheck.EventOkButtonPressed += OnCheckOkButtonClicked;
                m_mbViewCheck.EventAdditionalButtonPressed += OnCheckAdditionalButtonClicked; 
            }
            return m_mbViewCheck;
        }
    }

    /// <summary>
    /// Loads the Elby prefab into m_mbImage. ImageView reads the same field, so if that field
    /// already holds a live view, this getter returns that view unchanged.
    /// </summary>
    private MessageBoardImageView ElbyFreeView
    {
        get
        {
            if (m_mbImage == null)
            {
                var mbImage = Resources.Load<MessageBoardImageView>(MessageBoardElbyFreeViewPath);
                m_mbImage = GameObject.Instantiate(mbImage, MessageCanvas.RectTransform);
                (m_mbImage.transform as RectTransform).anchoredPosition = Vector2.zero;
                m_mbImage.transform.localScale = Vector3.one;

                m_mbImage.EventOkButtonPressed     += OnOkElbyButtonPressed;
                m_mbImage.EventCancelButtonPressed += OnCancelElbyButtonPressed;
            }
            return m_mbImage;
        }
    }

    /// <summary>
    /// Its handlers destroy m_mbViewRate directly instead of going through DestroyActiveView.
    /// </summary>
    private MessageBoardRateUsView RateOnStoreView
    {
        get
        {
            if (m_mbViewRate == null)
            {
                var mbViewRate = Resources.Load<MessageBoardRateUsView>(MessageBoardViewRateOnStorePath);
                m_mbViewRate = GameObject.Instantiate(mbViewRate, MessageCanvas.RectTransform);
                (m_mbViewRate.transform as RectTransform).anchoredPosition = Vector2.zero;
                m_mbViewRate.transform.localScale = Vector3.one;

                m_mbViewRate.EventOkButtonPressed     += OnOkRateButtonPressed;
                m_mbViewRate.EventCancelButtonPressed += OnCancelRateButtonPressed; 
            }
            return m_mbViewRate;
        }
    }

    /// <summary>
    /// Close is wired to the same path as cancel, so both run m_cancelCallback.
    /// </summary>
    private MessageBoardImageView ImageView
    {
        get
        {
            if (m_mbImage == null)
            {
                var mbImage = Resources.Load<MessageBoardImageView>(MessageBoardViewImagePath);
                m_mbImage = GameObject.Instantiate(mbImage, MessageCanvas.RectTransform);
                (m_mbImage.transform as RectTransform).anchoredPosition = Vector2.zero;
                m_mbImage.transform.localScale = Vector3.one;

                m_mbImage.EventOkButtonPressed     += OnImageOkButtonPressed;
                m_mbImage.EventCancelButtonPressed += OnImageCancelButtonPressed; 
                m_mbImage.EventCloseButtonPressed  += OnImageCloseButtonPressed; 
            }
            return m_mbImage;
        }
    }

    /// <summary>
    /// Only OK and close are wired, and both handlers destroy the view whatever m_isPermanent says.
    /// </summary>
    private MessageBoardDownloadBundleView DownloadBundleView
    {
        get
        {
            if (m_mbDownloadBundle == null)
            {
                var mbDownloadBundle = Resources.Load<MessageBoardDownloadBundleView>(MessageBoardViewBundleDownloadPath);
                m_mbDownloadBundle = GameObject.Instantiate(mbDownloadBundle, MessageCanvas.RectTransform);
                (m_mbDownloadBundle.transform as RectTransform).anchoredPosition = Vector2.zero;
                m_mbDownloadBundle.transform.localScale = Vector3.one;

                m_mbDownloadBundle.EventOkButtonPressed     += OnDownloadBundleOkButtonPressed;
                m_mbDownloadBundle.EventCloseButtonPressed  += OnDownloadBundleCloseButtonPressed; 
            }
            return m_mbDownloadBundle;
        }
    }

    /// <summary>
    /// OK and cancel map to the confirm and cancel callbacks, and both destroy the view unless the
    /// board is permanent.
    /// </summary>
    private MessageBoardFacebookView FacebookView
    {
        get
        {
            if (m_mbFacebook == null)
            {
                var mbFacebook = Resources.Load<MessageBoardFacebookView>(MessageBoardViewFacebookPath);
                m_mbFacebook = GameObject.Instantiate(mbFacebook, MessageCanvas.RectTransform);
                (m_mbFacebook.transform as RectTransform).anchoredPosition = Vector2.zero;
                m_mbFacebook.transform.localScale = Vector3.one;

                m_mbFacebook.EventOkButtonPressed      += OnFacebookOkButtonPressed;
                m_mbFacebook.EventCancelButtonPressed  += OnFacebookCancelButtonPressed; 
            }
            return m_mbFacebook;
        }
    }

    /// <summary>
    /// The OK event maps to heal and the cancel event to potion; they run the confirm and cancel
    /// callbacks respectively.
    /// </summary>
    private MessageBoardDiseaseView DiseaseView
    {
        get
        {
            if (m_mbViewDisease == null)
            {
                var mbViewNormal = Resources.Load<MessageBoardDiseaseView>(MessageBoardViewDiseasePath);
                m_mbViewDisease = GameObject.Instantiate(mbViewNormal, MessageCanvas.RectTransform);
                (m_mbViewDisease.transform as RectTransform).anchoredPosition = Vector2.zero;
                m_mbViewDisease.transform.localScale = Vector3.one;

                m_mbViewDisease.EventOkButtonPressed += OnDiseaseHealButtonPressed;
                m_mbViewDisease.EventCancelButtonPressed += OnDiseasePotionButtonPressed; 
            }
            return m_mbViewDisease;
        }
    }

    /// <summary>
    /// Close runs the cancel callback and buy runs the confirm callback, each followed by a
    /// destroy.
    /// </summary>
    private MessageBoardExtraItemView ExtraItemView
    {
        get
        {
            if (m_mbViewExtraView == null)
            {
                var mbViewExtraItem = Resources.Load<MessageBoardExtraItemView>(MessageBoardViewExtraItemPath);
                m_mbViewExtraView = GameObject.Instantiate(mbViewExtraItem, MessageCanvas.RectTransform);
                (m_mbViewExtraView.transform as RectTransform).anchoredPosition = Vector2.zero;
                m_mbViewExtraView.transform.localScale = Vector3.one;

                m_mbViewExtraView.EventCloseButtonPressed += OnExtraItemCloseButtonPressed;
                m_mbViewExtraView.EventBuyButtonPressed += OnExtraItemBuyButtonPressed;
            }
            return m_mbViewExtraView;
        }
    }

    /// <summary>
    /// Turns on the canvas blocker without showing a board; closing any board later sets it false
    /// again.
    /// </summary>
    public void Block()
    {
        MessageCanvas.IsBlockEnable = true;
    }

    /// <summary>
    /// Clears the blocker even while a board is still shown.
    /// </summary>
    public void Unblock()
    {
        MessageCanvas.IsBlockEnable = false;
    }

    /// <summary>
    /// Stores both callbacks, then picks button labels and a view from msgType. A type with no case
    /// displays nothing, but CurrentMsgType is still written. args go to string.Format on the
    /// localized text, so they must cover every placeholder in that text.
    /// </summary>
    public void Show(MessageBoardType msgType, System.Action confirmCallback = null, System.Action cancelCallback = null, params object[] args)
    {
        // Reset first so a permanent flag from an earlier board does not carry over; only the
        // cases below set it back to true.
        m_isPermanent = false;
    
        m_confirmCallback = confirmCallback;
        m_cancelCallback  = cancelCallback;
        
        string okStr;
        string cancelStr;

        switch(msgType)
        {
            case MessageBoardType.ExitGame:
                okStr = LocalizationService.Instance.GetTextByKey(YesText);
                cancelStr = LocalizationService.Instance.GetTextByKey(NoText);
                ShowOkCancelMessage(msgType, okStr, cancelStr, args);
                break;

            case MessageBoardType.Elby:
                this.ShowElbyFreeMessage(msgType);
                break;

            case MessageBoardType.AssetBundleConfirmRoom:
                ShowBundleDownloadMessage(msgType);
                break;

            case MessageBoardType.FacebookLogin:
            case MessageBoardType.FacebookJoinComunity:
                okStr = LocalizationService.Instance.GetTextByKey(OkText);
                ShowFacebookMessage(msgType, okStr, args);
                break;

            case MessageBoardType.ExtraItemBuyConfirmation:
            case MessageBoardType.FoodPackBuyConfirmation:
            case MessageBoardType.ClothPackBuyConfirmation:
            // The potion types share the extra-item layout. args must hold the buy-label value,
            // two bools and a PotionType or ExtraItemType, because ShowExtraItemConfirmation reads
            // args[0] to args[3].
            case MessageBoardType.PotionPermanentCancel:
            case MessageBoardType.PotionPermanentActive:
                ShowExtraItemConfirmation(msgType, args);
                break;
            case MessageBoardType.ConfirmAge:
            case MessageBoardType.AssetBundleConfirmAge:
            case MessageBoardType.CloudConfirmApply:
                okStr = LocalizationService.Instance.GetTextByKey(YesText);
                cancelStr = LocalizationService.Instance.GetTextByKey(NoText);
                ShowOkCancelMessage(msgType, okStr, cancelStr, args);
                break;

            case MessageBoardType.RateOnStore:
                ShowRateOnStoreMessage(msgType, args);
                break;

            case MessageBoardType.DiseaseOvereatInfo:
            case MessageBoardType.DiseaseFleasInfo:
            case MessageBoardType.DiseaseLimpInfo:
                ShowDiseaseMessage(msgType, args);
                break;

            case MessageBoardType.EducationNeedLearnSomething:
            case MessageBoardType.EducationNotEnoughLevelSchool:
            case MessageBoardType.EducationNotEnoughLevelCollege:
            case MessageBoardType.EducationNeedLearnPrevious:

            case MessageBoardType.AcceptPermissionNotification:
            case MessageBoardType.AcceptPermissionAudio:
            case MessageBoardType.AcceptPermissionSpeech:
            case MessageBoardType.AcceptPermissionPhoto:
            case MessageBoardType.AcceptPermissionLocation:
            case MessageBoardType.AcceptPermissionCamera:

            case MessageBoardType.InternetNotReachable:
            case MessageBoardType.GpsIsWeak:
            case MessageBoardType.NeedDownloadAssetBundlesLoadScreen:
            case MessageBoardType.CloudNoInternet:
            case MessageBoardType.CloudConfirmSyncTo:
            case MessageBoardType.CloudConfirmSyncFrom:
            case MessageBoardType.CloudNoContent:
            case MessageBoardType.CloudSameDevice:
            case MessageBoardType.GyroNotPresent:

                // Every type above shares this one-button board with an OK label.
                okStr = LocalizationService.Instance.GetTextByKey(OkText);
                ShowOkMessage(msgType, okStr, args);
                break;
                
            // Ignores args; the age text comes from MainManager.
            case MessageBoardType.AssetBundleAnimalNextAgeChanged:
                ShowChangeAgeMessage(msgType);
                break;
            case MessageBoardType.AssetBundleAnimalAgeChanged:
                okStr = LocalizationService.Instance.GetTextByKey(DownloadText);
                ShowOkMessage(msgType, okStr, args);
                break;
            case MessageBoardType.AssetBundleInternetError:
            case MessageBoardType.AssetBundleSavingError:
                okStr = LocalizationService.Instance.GetTextByKey(RetryText);
                ShowOkMessage(msgType, okStr, args);
                break;

            case MessageBoardType.LocationSettingsDenied:
                okStr = LocalizationService.Instance.GetTextByKey(OkText);
                cancelStr = LocalizationService.Instance.GetTextByKey(RetryText);
                ShowOkCancelMessage(msgType, okStr, cancelStr, args);
                break;

            // Permanent board: pressing Update or Cancel runs the callback but leaves the board
            // up. No args are passed, so the localized text gets no values.
            case MessageBoardType.VersionOutOfDate:
                m_isPermanent = true;
                okStr = LocalizationService.Instance.GetTextByKey(UpdateText);
                cancelStr = LocalizationService.Instance.GetTextByKey(CancelText);
                ShowOkCancelMessage(msgType, okStr, cancelStr);
                break;

            case MessageBoardType.PermissionAudioDenied:
            case MessageBoardType.PermissionSpeechDenied:
            case MessageBoardType.CloudNotAuthed:
                okStr = LocalizationService.Instance.GetTextByKey(OkText);
                cancelStr = LocalizationService.Instance.GetTextByKey(OpenSettingsText);
                ShowOkCancelMessage(msgType, okStr, cancelStr, args);
                break;

            case MessageBoardType.PermissionLocationDenied:
            case MessageBoardType.PermissionNatcamPhotoDenied:
                // Permanent board with Quit and Open Settings labels.
                m_isPermanent = true;
                okStr = LocalizationService.Instance.GetTextByKey(QuitText);
                cancelStr = LocalizationService.Instance.GetTextByKey(OpenSettingsText);
                ShowOkCancelMessage(msgType, okStr, cancelStr, args);
                break;

            // args[0] must be a bool. True shows Open Settings and Recheck. False shows only a
            // Recheck button, and pressing it runs m_confirmCallback because it is the OK button
            // of the one-button layout.
            case MessageBoardType.PermissionCameraDenied:
                m_isPermanent = true;
                okStr = LocalizationService.Instance.GetTextByKey(OpenSettingsText);
                cancelStr = LocalizationService.Instance.GetTextByKey(RecheckText);
                if((bool)args[0])
                {
                    ShowOkCancelMessage(msgType, okStr, cancelStr, args);
                }
                else
                {
                    ShowOkMessage(msgType, cancelStr, args);
                }
                break;
        }

        // Written after the helper, so handlers and CurrentMsgType see the new type once the board
        // is up.
        CurrentMsgType = msgType;
    }

    /// <summary>
    /// Overload for check-box boards: confirmCallback receives whether the box was ticked, and
    /// additionalCallback goes into m_cancelCallback for the second button. m_confirmCallback is
    /// left as it was.
    /// </summary>
    public void Show(MessageBoardType msgType, System.Action<bool> confirmCallback, System.Action additionalCallback = null, params object[] args)
    {
        m_isPermanent = false;

        m_confirmBool       = confirmCallback;
        m_cancelCallback    = additionalCallback;

        string okStr;
        switch (msgType)
        {   
            case MessageBoardType.EducationDenial:
            case MessageBoardType.PlayDenial:
            case MessageBoardType.PhoneRotationIsTooHigh:
                okStr   = LocalizationService.Instance.GetTextByKey(OkText);
                // With three strings and the args array, the call binds to the one-button
                // ShowCheckMessage, so the check-mark label is the localized "mesboard" text.
                ShowCheckMessage(msgType, okStr, MessageTypeArgumentToText(msgType), args);
                break;

            case MessageBoardType.PermissionNotificationDenied:
            case MessageBoardType.PermissionPhotoDenied:
                okStr = LocalizationService.Instance.GetTextByKey(LaterText);
                string settingsStr = LocalizationService.Instance.GetTextByKey(OpenSettingsText);
                // Five arguments select the two-button overload: Later labels OK, Open Settings
                // labels the additional button, and "mesboard" labels the check mark.
                ShowCheckMessage(msgType, okStr, settingsStr, MessageTypeArgumentToText(msgType), args);
                break;
        }

        CurrentMsgType = msgType;
    }

    /// <summary>
    /// onClosed is passed to SafeInvoke whether or not a board was open.
    /// </summary>
    public void TryCloseMessage(System.Action onClosed)
    {
        TryCloseMessage();
        onClosed.SafeInvoke();
    }

    /// <summary>
    /// Hides rather than destroys, so the view object stays for reuse; with no active board it
    /// returns at once.
    /// </summary>
    public void TryCloseMessage()
    {
        if (m_activeView == null)
        {
            return;
        }

        ResetActiveView();
    }

    // UI Visual
    private void ShowOkMessage(MessageBoardType msgType, string okText, params object[] args)
    {
        var mbViewNormal = NormalView;
        mbViewNormal.Mode = MessageBoardMode.OneButton;
        mbViewNormal.Message = MessageTypeToText(msgType, args);
        mbViewNormal.OkButtonText = okText;

        SetActiveView(mbViewNormal.gameObject);
    }

    private void ShowOkCancelMessage(MessageBoardType msgType, string okText, string cancelText, params object[] args)
    {
        var mbViewNormal = NormalView;
        mbViewNormal.Mode = MessageBoardMode.TwoButton;
        mbViewNormal.Message = MessageTypeToText(msgType, args);
        mbViewNormal.OkButtonText = okText;
        mbViewNormal.CancelButtonText = cancelText;

        SetActiveView(mbViewNormal.gameObject);
    }
    

    /// <summary>
    /// Check view with only OK; the OK event carries the tick state to m_confirmBool.
    /// </summary>
    private void ShowCheckMessage(MessageBoardType msgType, string okText, string checkText, params object[] args)
    {
        var mbViewCheck = CheckView;
        mbViewCheck.Mode = MessageBoardMode.OneButton;
        mbViewCheck.Message = MessageTypeToText(msgType, args);
        mbViewCheck.OkButtonText = okText;
        mbViewCheck.CheckMarkText = checkText;
        // The reused board starts unticked, not with the tick given to an earlier notice.
        mbViewCheck.IsCheckMarkChecked = false;

        SetActiveView(mbViewCheck.gameObject);
    }

    /// <summary>
    /// Check view with OK plus an additional button; the additional button runs m_cancelCallback
    /// and does not close the board.
    /// </summary>
    private void ShowCheckMessage(MessageBoardType msgType, string okText, string additionalText, string checkText, params object[] args)
    {
        var mbViewCheck = CheckView;
        mbViewCheck.Mode = MessageBoardMode.TwoButton;
        mbViewCheck.Message = MessageTypeToText(msgType, args);
        mbViewCheck.OkButtonText = okText;
        mbViewCheck.AdditionalButtonText = additionalText;
        mbViewCheck.CheckMarkText = checkText;
        mbViewCheck.IsCheckMarkChecked = false;

        SetActiveView(mbViewCheck.gameObject);
    }

    /// <summary>
    /// The disease kind comes from msgType through ToDiseaseType; Show routes only the three
    /// disease types here.
    /// </summary>
    private void ShowDiseaseMessage(MessageBoardType msgType, params object[] args)
    {
        var mbViewDisease = DiseaseView;
        mbViewDisease.DiseaseType = msgType.ToDiseaseType();
        mbViewDisease.Message = MessageTypeToText(msgType, args);

        SetActiveView(mbViewDisease.gameObject);
    }

    /// <summary>
    /// Formats the localized msgType text with the localized name of the animal's current age,
    /// which fills the pattern's {0}. args are not read.
    /// </summary>
    private void ShowChangeAgeMessage(MessageBoardType msgType, params object[] args)
    {
        var mbViewNormal = NormalView;
        mbViewNormal.Mode = MessageBoardMode.OneButton;
        mbViewNormal.Message = string.Format(LocalizationService.Instance.GetTextByKey(msgType.ToString()), 
        LocalizationService.Instance.GetTextByKey(MainManager.Instance.AnimalInfo.AnimalAge.ToString()));
        mbViewNormal.OkButtonText = LocalizationService.Instance.GetTextByKey(OkText);

        SetActiveView(mbViewNormal.gameObject);
    }

    /// <summary>
    /// Keys are built by suffixing the type name: FoodPackBuyConfirmation gives
    /// FoodPackBuyConfirmationTitle, FoodPackBuyConfirmationMessage and
    /// FoodPackBuyConfirmationButton. args[0] fills the button pattern, args[1] and args[2] must be
    /// bools, and args[3] picks the icon; a value of any other type there sets no icon.
    /// </summary>
    private void ShowExtraItemConfirmation(MessageBoardType msgType, params object[] args)
    {
        var mbViewExtraItem = ExtraItemView;
        mbViewExtraItem.Title = LocalizationService.Instance.GetTextByKey(msgType.ToString() + TitleContent);
        mbViewExtraItem.Message = LocalizationService.Instance.GetTextByKey(msgType.ToString() + MessageContent);
        mbViewExtraItem.BuyText = string.Format(LocalizationService.Instance.GetTextByKey(msgType.ToString() + ButtonContent), args[0]);

        mbViewExtraItem.IsBuyEnabled = (bool)args[1];
        mbViewExtraItem.IsBuyActive = (bool)args[2];

        object type = args[3];
        if (type is PotionType)
        {
            mbViewExtraItem.SetItemIcon((PotionType)type);
        }
        else if (type is ExtraItemType)
        {
            mbViewExtraItem.SetItemIcon((ExtraItemType)type);
        }

        SetActiveView(mbViewExtraItem.gameObject);
    }

    /// <summary>
    /// Ignores msgType and args: the text always uses the RateOnStore key, with Yes and No labels.
    /// </summary>
    private void ShowRateOnStoreMessage(MessageBoardType msgType, params object[] args)
    {
        var mbViewRate = RateOnStoreView;
        mbViewRate.Message = LocalizationService.Instance.GetTextByKey(MessageBoardType.RateOnStore.ToString());
        mbViewRate.OkButtonText = LocalizationService.Instance.GetTextByKey(YesText);
        mbViewRate.CancelButtonText = LocalizationService.Instance.GetTextByKey(NoText);
        SetActiveView(mbViewRate.gameObject);
    }

    /// <summary>
    /// Two-button image board whose sprite comes from the Images folder, named after the image enum
    /// member.
    /// </summary>
    private void ShowImageMessage(MessageBoardType msgType, string okText, string cancelText, MessageBoardImageType image, params object[] args)
    {
        var mbViewImage = ImageView;
        mbViewImage.Mode = MessageBoardMode.TwoButton;
        mbViewImage.Message = MessageTypeToText(msgType, args);
        mbViewImage.OkButtonText = okText;
        mbViewImage.CancelButtonText = cancelText;

        // With Background this loads Scripts/UI/MessageBoards/Images/Background; if no sprite is
        // found, Resources.Load returns null.
        string path = string.Format(MessageImagesPath, image.ToString());
        mbViewImage.ImageSprite = Resources.Load<Sprite>(path);

        SetActiveView(mbViewImage.gameObject);
    }

    /// <summary>
    /// Sets no text; the prefab's own content is shown.
    /// </summary>
    private void ShowBundleDownloadMessage(MessageBoardType msgType, params object[] args)
    {
        var mbViewDownload = DownloadBundleView;

        SetActiveView(mbViewDownload.gameObject);
    }

    /// <summary>
    /// The OK label is the localized Collect text with an exclamation mark appended.
    /// </summary>
    private void ShowElbyFreeMessage(MessageBoardType msgType)
    {
        var mbViewImage       = ElbyFreeView;
        mbViewImage.Mode      = MessageBoardMode.OneButton;
        mbViewImage.OkButtonText = LocalizationService.Instance.GetTextByKey("Collect") + "!";

        SetActiveView(mbViewImage.gameObject);
    }

    /// <summary>
    /// Only the OK label is set. The background sprite is the same Images/Background asset that
    /// ShowImageMessage can load.
    /// </summary>
    private void ShowFacebookMessage(MessageBoardType msgType, string okText, params object[] args)
    {
        var mbViewFacebook = FacebookView;
        mbViewFacebook.Mode = MessageBoardMode.TwoButton;
        mbViewFacebook.Message = MessageTypeToText(msgType, args);
        mbViewFacebook.OkButtonText = okText;

        string path = string.Format(MessageImagesPath, MessageBoardImageType.Background.ToString());
        mbViewFacebook.ImageSprite = Resources.Load<Sprite>(path);

        SetActiveView(mbViewFacebook.gameObject);
    }

    /// <summary>
    /// Records and activates the view, turns on the blocker and registers the back-button handler.
    /// Each closing path undoes all three.
    /// </summary>
    private void SetActiveView(GameObject go)
    {
        m_activeView = go;
        m_activeView.SetActive(true);

        MessageCanvas.IsBlockEnable = true;

        SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnAndroidBackButtonPressed);
    }

    /// <summary>
    /// Hides the view for reuse. m_activeView is dereferenced, so a view must be active;
    /// TryCloseMessage checks this before calling.
    /// </summary>
    private void ResetActiveView()
    {
        m_activeView.SetActive(false);
        m_activeView = null;

        MessageCanvas.IsBlockEnable = false;

        SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnAndroidBackButtonPressed);
    }

    /// <summary>
    /// Destroys the active view. The field holding it then compares equal to null, so its getter
    /// rebuilds it on the next Show.
    /// </summary>
    private void DestroyActiveView()
    {
        GameObject.Destroy(m_activeView);
        m_activeView = null;

        MessageCanvas.IsBlockEnable = false;

        SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnAndroidBackButtonPressed);
    }

    /// <summary>
    /// The msgType name is the localization key. For example, a text "Level {0}" with args {3}
    /// gives "Level 3"; with no args, the text must contain no placeholders, or string.Format
    /// throws a FormatException.
    /// </summary>
    private string MessageTypeToText(MessageBoardType msgType, params object[] args)
    {
        // Get string
        var msg = LocalizationService.Instance.GetTextByKey(msgType.ToString());
        return string.Format(msg, args);
    }

    /// <summary>
    /// Returns the check-mark label. The listed types share the "mesboard" key, and any other type
    /// gets "Untranslated_" plus its name, for example "Untranslated_GpsIsWeak". argNum is not
    /// read.
    /// </summary>
    private string MessageTypeArgumentToText(MessageBoardType msgType, int argNum = 0)
    {
        switch(msgType)
        {
            case MessageBoardType.EducationDenial:
            case MessageBoardType.PlayDenial:
            case MessageBoardType.PhoneRotationIsTooHigh:
            case MessageBoardType.PermissionNotificationDenied:
            case MessageBoardType.PermissionAudioDenied:
            case MessageBoardType.PermissionSpeechDenied:
            case MessageBoardType.PermissionPhotoDenied:
            case MessageBoardType.PermissionLocationDenied:
            case MessageBoardType.PermissionCameraDenied:
                return LocalizationService.Instance.GetTextByKey("mesboard");
            default:
                return "Untranslated_" + msgType.ToString();
        }
    }

    // Message response
    private void OnNormalOkButtonPressed()
    {
        // The board closes before the callback runs, so a board that the callback opens stays
        // shown. Permanent boards stay shown, so only a later TryCloseMessage or another handler
        // closes them.
        if(!m_isPermanent)
        {
            TryCloseMessage();
        }
        m_confirmCallback.SafeInvoke();
    }

    private void OnNormalCancelButtonPressed()
    {
        if(!m_isPermanent)
        {
            TryCloseMessage();
        }
        m_cancelCallback.SafeInvoke();
    }

    /// <summary>
    /// The callback runs before the board closes, so during it IsShowing is still true and
    /// CurrentMsgType still names this board.
    /// </summary>
    private void OnCheckOkButtonClicked(bool checkValue)
    {
        m_confirmBool.SafeInvoke(checkValue);
        if(!m_isPermanent)
        {
            TryCloseMessage();
        }
    }

    /// <summary>
    /// Runs the additional-button callback without closing the board; checkValue is not passed on.
    /// </summary>
    private void OnCheckAdditionalButtonClicked(bool checkValue)
    {
        m_cancelCallback.SafeInvoke();
    }

    /// <summary>
    /// Callback first, then destroy unless permanent; the getter rebuilds the disease view next
    /// time.
    /// </summary>
    private void OnDiseaseHealButtonPressed()
    {
        m_confirmCallback.SafeInvoke();
        if(!m_isPermanent)
        {
            DestroyActiveView();
        }
    }

    /// <summary>
    /// Potion button runs the cancel callback, then destroys the view unless permanent.
    /// </summary>
    private void OnDiseasePotionButtonPressed()
    {
        m_cancelCallback.SafeInvoke();
        if(!m_isPermanent)
        {
            DestroyActiveView();
        }
    }

    /// <summary>
    /// Close also serves as the back-button action for this view.
    /// </summary>
    private void OnExtraItemCloseButtonPressed()
    {
        m_cancelCallback.SafeInvoke();
        if (!m_isPermanent)
        {
            DestroyActiveView();
        }
    }

    /// <summary>
    /// Buy runs the confirm callback before the view is destroyed.
    /// </summary>
    private void OnExtraItemBuyButtonPressed()
    {
        m_confirmCallback.SafeInvoke();
        if(!m_isPermanent)
        {
            DestroyActiveView();
        }  
    }

    /// <summary>
    /// Image OK: confirm callback, then destroy unless permanent.
    /// </summary>
    private void OnImageOkButtonPressed()
    {
        m_confirmCallback.SafeInvoke();
        if(!m_isPermanent)
        {
            DestroyActiveView();
        }
    }

    /// <summary>
    /// Also reached from the close button and from the back button for non-Elby image boards.
    /// </summary>
    private void OnImageCancelButtonPressed()
    {
        m_cancelCallback.SafeInvoke();
        if(!m_isPermanent)
        {
            DestroyActiveView();
        }
    }

    /// <summary>
    /// Close behaves exactly like cancel.
    /// </summary>
    private void OnImageCloseButtonPressed()
    {
        OnImageCancelButtonPressed();
    }

    /// <summary>
    /// Closes even when the board is permanent.
    /// </summary>
    private void OnDownloadBundleOkButtonPressed()
    {
        m_confirmCallback.SafeInvoke();
        DestroyActiveView();
    }

    /// <summary>
    /// Also the back-button action for this view.
    /// </summary>
    private void OnDownloadBundleCloseButtonPressed()
    {
        m_cancelCallback.SafeInvoke();
        DestroyActiveView();
    }

    /// <summary>
    /// Confirm callback, then destroy unless permanent.
    /// </summary>
    private void OnFacebookOkButtonPressed()
    {
        m_confirmCallback.SafeInvoke();
        if(!m_isPermanent)
        {
            DestroyActiveView();
        }
    }

    /// <summary>
    /// Also the back-button action for this view.
    /// </summary>
    private void OnFacebookCancelButtonPressed()
    {
        m_cancelCallback.SafeInvoke();
        if(!m_isPermanent)
        {
            DestroyActiveView();
        }
    }

    /// <summary>
    /// Destroys m_mbImage itself and clears the shared state inline, repeating DestroyActiveView's
    /// steps.
    /// </summary>
    private void OnOkElbyButtonPressed()
    {
        m_confirmCallback.SafeInvoke();
        if(!m_isPermanent)
        {
            GameObject.Destroy(m_mbImage.gameObject);
            m_activeView = null;
            MessageCanvas.IsBlockEnable = false;
            SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnAndroidBackButtonPressed);
        }
    }

    /// <summary>
    /// Same inline teardown as the Elby OK handler, after the cancel callback.
    /// </summary>
    private void OnCancelElbyButtonPressed()
    {
        m_cancelCallback.SafeInvoke();
        if (!m_isPermanent)
        {
            GameObject.Destroy(m_mbImage.gameObject);
            m_activeView = null;
            MessageCanvas.IsBlockEnable = false;
            SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnAndroidBackButtonPressed);
        }
    }

    /// <summary>
    /// Destroys m_mbViewRate itself and clears the shared state inline, repeating
    /// DestroyActiveView's steps.
    /// </summary>
    private void OnOkRateButtonPressed()
    {
        m_confirmCallback.SafeInvoke();
        if(!m_isPermanent)
        {
            GameObject.Destroy(m_mbViewRate.gameObject);
            m_activeView = null;
            MessageCanvas.IsBlockEnable = false;
            SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnAndroidBackButtonPressed);
        }
    }

    /// <summary>
    /// Cancel callback, then the same inline teardown unless permanent.
    /// </summary>
    private void OnCancelRateButtonPressed()
    {
        m_cancelCallback.SafeInvoke();
        if (!m_isPermanent)
        {
            GameObject.Destroy(m_mbViewRate.gameObject);
            m_activeView = null;
            MessageCanvas.IsBlockEnable = false;
            SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnAndroidBackButtonPressed);
        }
    }

    /// <summary>
    /// Sends the back button to the active view's cancel or close handler. A one-button normal
    /// board ignores it, and the check and disease views have no branch, so back does nothing while
    /// they are shown. Elby and image boards share m_mbImage, so the stored type tells them apart.
    /// </summary>
    private void OnAndroidBackButtonPressed()
    {
        if(m_mbViewNormal != null && m_activeView == m_mbViewNormal.gameObject)
        {
            if(m_mbViewNormal.Mode == MessageBoardMode.TwoButton)
            {
                OnNormalCancelButtonPressed();
            }
        }
        else if(m_mbImage != null && m_activeView == m_mbImage.gameObject)
        {
            if(m_currentMsgType == MessageBoardType.Elby)
            {
                OnCancelElbyButtonPressed();
            }
            else
            {
                OnImageCancelButtonPressed();
            }
        }
        else if(m_mbViewRate != null && m_activeView == m_mbViewRate.gameObject)
        {
            OnCancelRateButtonPressed();
        }
        else if(m_mbDownloadBundle != null && m_activeView == m_mbDownloadBundle.gameObject)
        {
            OnDownloadBundleCloseButtonPressed();
        }
        else if(m_mbFacebook != null && m_activeView == m_mbFacebook.gameObject)
        {
            OnFacebookCancelButtonPressed();
        }
        else if(m_mbViewExtraView != null && m_activeView == m_mbViewExtraView.gameObject)
        {
            OnExtraItemCloseButtonPressed();
        }
    }
}
