/*
 * Runs the screen where the player picks the animal's sex, skin and name. Start loads six skin
 * entries from the balance data into the skin items and subscribes to the items, swipe area, tab
 * buttons, confirm button and name field. It then moves the player animal under this view's root
 * and starts its market pose. Tab changes, item taps and big horizontal swipes update the shared
 * m_animalSex and m_skinType fields and redress the animal at once, while small drags rotate it.
 * Confirm puts the animal back under its earlier parent and position, raises EventExited with the
 * choices and saves the profile. OnDestroy removes every subscription Start made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class AnimalCustomisingSexSkinView : MonoBehaviour
{
	/// <summary>
	/// Raised only from OnConfirmButtonClicked, with the sex, skin type and name held in this
	/// view's fields at that moment.
	/// </summary>
	public event Action<AnimalSex, AnimalSkinType, string> EventExited;
    [SerializeField]
    private Transform m_animalRoot;
    [SerializeField]
    private TabButton m_maleButton;
    [SerializeField]
    private TabButton m_femaleButton;
    [SerializeField]
    private InputField m_nameInput;
    [SerializeField]
    private float m_rotateSensitivity = 0.5f;
    [SerializeField]
    private GUISwipeArea m_swipeArea;
    [SerializeField]
    private SkinCustomizeItem m_skin1;
	[SerializeField]
	private SkinCustomizeItem m_skin2;
	[SerializeField]
	private SkinCustomizeItem m_skin3;
	[SerializeField]
	private SkinCustomizeItem m_skin4;
	[SerializeField]
	private SkinCustomizeItem m_skin5;
	[SerializeField]
	private SkinCustomizeItem m_skin6;
	[SerializeField]
	private Button m_confirmButton;
	/// <summary>
	/// Starts at the enum's default value; the tab handlers compare against it, so selecting the
	/// sex that is already current does nothing.
	/// </summary>
	private AnimalSex m_animalSex;
	/// <summary>
	/// Filled in Start in skin1 to skin6 order, so OnDestroy can unsubscribe exactly the items that
	/// were subscribed.
	/// </summary>
	private readonly List<SkinCustomizeItem> m_items = new List<SkinCustomizeItem>();
	/// <summary>
	/// Starts as Skin1, so picking Skin1 before any other skin returns early in OnItemSelected
	/// without redressing.
	/// </summary>
	private AnimalSkinType m_skinType = AnimalSkinType.Skin1;
    /// <summary>
    /// Together with m_oldPosition, captured in Start so OnConfirmButtonClicked can return the
    /// player animal to where it was before this screen.
    /// </summary>
    private Transform m_oldRoot;
	/// <summary>
	/// Seeded from the input field in Start and then kept in step by OnNameInputValueChanged.
	/// </summary>
	private string m_animalName = string.Empty;
    private Vector3 m_oldPosition = Vector3.zero;
	
	protected void Awake()
	{
		
	}

    protected void Start()
    {
        // Indexes 0 to 5 are read directly and mapped by position onto m_skin1 to m_skin6, so the
        // collection needs at least six skin items.
        SkinItemCollection skinItemCollection = BalanceManager.Instance.LoadCustomizeItemsBalance();

        m_skin1.Init(skinItemCollection.SkinItems[0].Icon, skinItemCollection.SkinItems[0].AnimalSkinType);
        m_skin2.Init(skinItemCollection.SkinItems[1].Icon, skinItemCollection.SkinItems[1].AnimalSkinType);
        m_skin3.Init(skinItemCollection.SkinItems[2].Icon, skinItemCollection.SkinItems[2].AnimalSkinType);
        m_skin4.Init(skinItemCollection.SkinItems[3].Icon, skinItemCollection.SkinItems[3].AnimalSkinType);
        m_skin5.Init(skinItemCollection.SkinItems[4].Icon, skinItemCollection.SkinItems[4].AnimalSkinType);
        m_skin6.Init(skinItemCollection.SkinItems[5].Icon, skinItemCollection.SkinItems[5].AnimalSkinType);

        m_items.Add(m_skin1);
        m_items.Add(m_skin2);
        m_items.Add(m_skin3);
        m_items.Add(m_skin4);
        m_items.Add(m_skin5);
        m_items.Add(m_skin6);

        foreach (var item in m_items)
        {
            item.EventItemSelected += OnItemSelected;
        }

        m_swipeArea.EventDragged += OnSwipeAreSwipe;
        m_swipeArea.EventBigDraggedX += OnSwipeAreaBigSwipe;

        m_maleButton.EventStateChanged += OnMaleSelectionChanged;
        m_femaleButton.EventStateChanged += OnFemaleSelectionChanged;
		
		m_confirmButton.onClick.AddListener(OnConfirmButtonClicked);

        // Read before the change listener is added, so a name already in the field counts even if
        // the user never edits it.
        m_animalName = m_nameInput.text;
		m_nameInput.onValueChanged.AddListener(OnNameInputValueChanged);

        // The coroutine focuses the name field and, one frame later, moves the caret to the end of
        // the text.
        StartCoroutine(SetCursor());

        // Parent and position are captured before PlayerParent is overwritten below; reversing
        // this order would save this view's root instead of the original parent.
        m_oldRoot = SingletonManual<MainManager>.Instance.AnimalManager.PlayerParent;
        m_oldPosition = SingletonManual<MainManager>.Instance.AnimalManager.LocalPlayerPosition;
        SingletonManual<MainManager>.Instance.AnimalManager.SetPlayerActive(true);
        SingletonManual<MainManager>.Instance.AnimalManager.PlayerParent = m_animalRoot;
        SingletonManual<MainManager>.Instance.AnimalManager.ResetPlayerTransform();
        SingletonManual<MainManager>.Instance.AnimalManager.ForceStartPlayerBehaviour(AnimalBehaviourType.MarketPose);   

        // Paired with PopListener in OnDestroy; the registered handler has an empty body.
        AndroidBackButtonListener.Instance.AddListener(OnEscapeButtonPressed);
    }

	protected void OnDestroy()
	{
        AndroidBackButtonListener.Instance.PopListener(OnEscapeButtonPressed);

		m_nameInput.onValueChanged.RemoveListener(OnNameInputValueChanged);
		m_confirmButton.onClick.RemoveListener(OnConfirmButtonClicked);

        m_femaleButton.EventStateChanged -= OnFemaleSelectionChanged;
        m_maleButton.EventStateChanged -= OnMaleSelectionChanged;

        m_swipeArea.EventDragged -= OnSwipeAreSwipe;
        m_swipeArea.EventBigDraggedX -= OnSwipeAreaBigSwipe;

        foreach (SkinCustomizeItem item in m_items)
        {
            item.EventItemSelected -= OnItemSelected;
        }
		m_items.Clear();

        // Asks Unity to unload assets that nothing references once this view is being destroyed.
        Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Called by the Unity editor when the component is added or reset; clears the serialized
	/// references and restores the default sensitivity.
	/// </summary>
	protected void Reset()
	{
		m_animalRoot = null;
        m_maleButton = null;
        m_femaleButton = null;
		m_nameInput = null;
        m_rotateSensitivity = 0.5f;
        m_swipeArea = null;
        m_skin1 = null;
		m_skin2 = null;
		m_skin3 = null;
		m_skin4 = null;
		m_skin5 = null;
		m_skin6 = null;
		m_confirmButton = null;
	}

    /// <summary>
    /// Activates the field, waits until the end of the frame, then sets the caret, anchor and focus
    /// all to the text length, leaving an empty selection at the end so typing appends to the name.
    /// </summary>
    private IEnumerator SetCursor()
    {
	    m_nameInput.ActivateInputField();
	    yield return new WaitForEndOfFrame();

	    m_nameInput.caretPosition = m_nameInput.text.Length;
	    m_nameInput.selectionAnchorPosition = m_nameInput.text.Length;
		m_nameInput.selectionFocusPosition = m_nameInput.text.Length;
    }

    private void OnNameInputValueChanged(string newValue)
	{
		// The confirm button is usable only while the name is non-empty, e.g. clearing the field
		// disables it.
		m_confirmButton.interactable = !string.IsNullOrEmpty(newValue);

		m_animalName = newValue;
	}

    /// <summary>
    /// TabButton reports both on and off changes; only the on change acts, and the animal gets the
    /// base dress for its current age and the new sex.
    /// </summary>
    private void OnMaleSelectionChanged(IToggable toggablee, bool newValue)
    {
		if (!newValue)
		{
			return;
		}

		if (m_animalSex == AnimalSex.Male)
		{
			return;
		}

		m_animalSex = AnimalSex.Male;

	    AnimalAge animalAge = SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge;
        DressingController.ChangeDress(animalAge, m_animalSex, AnimalDressType.Base, SingletonManual<MainManager>.Instance.PlayerAnimal.Animal);
    }

    /// <summary>
    /// Mirrors the male handler: acts only when the toggle turns on and the sex actually changes.
    /// </summary>
    private void OnFemaleSelectionChanged(IToggable toggablee, bool newValue)
    {
		if (!newValue)
		{
			return;
		}

	    if (m_animalSex == AnimalSex.Female)
	    {
		    return;
	    }

	    m_animalSex = AnimalSex.Female;

	    AnimalAge animalAge = SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge;
        DressingController.ChangeDress(animalAge, m_animalSex, AnimalDressType.Base, SingletonManual<MainManager>.Instance.PlayerAnimal.Animal);
    }

    private void OnSwipeAreSwipe(Vector2 delta)
    {
        // Rotates about the world up axis; the minus sign turns a rightward drag (positive x) into
        // a negative angle.
        SingletonManual<MainManager>.Instance.PlayerAnimal.transform.Rotate(Vector3.up, -delta.x * m_rotateSensitivity, Space.World);
    }

    /// <summary>
    /// Steps to the neighbouring skin in BalanceManager.SkinTypes with wrap-around: with six types
    /// and the current skin at index 5, a positive swipe gives 6 and wraps to 0; a negative swipe
    /// from 0 gives -1 and wraps to 5.
    /// </summary>
    private void OnSwipeAreaBigSwipe(bool isPositive)
    {
        // Clears any rotation left by small drags before the skin changes.
        SingletonManual<MainManager>.Instance.PlayerAnimal.transform.localRotation = Quaternion.identity;

        // If the current skin is not in SkinTypes the index stays 0, so a positive swipe lands on
        // index 1 and a negative one on the last entry.
        int skindIndex = 0;
        for (int i = 0; i < BalanceManager.Instance.SkinTypes.Length; ++i)
        {
            AnimalSkinType skinType = BalanceManager.Instance.SkinTypes[i];
            if (skinType == m_skinType)
            {
                skindIndex = i;
                break;
            }
        }

        if (isPositive)
        {
            ++skindIndex;
            if (skindIndex == BalanceManager.Instance.SkinTypes.Length)
            {
                skindIndex = 0;
            }
        }
        else
        {
            --skindIndex;
            if (skindIndex < 0)
            {
                skindIndex = BalanceManager.Instance.SkinTypes.Length - 1;
            }
        }

        OnItemSelected(BalanceManager.Instance.SkinTypes[skindIndex]);
    }

    /// <summary>
    /// Shared by skin item taps and big swipes; redresses only when the skin differs from the
    /// current one, using the animal's current age.
    /// </summary>
    private void OnItemSelected(AnimalSkinType skinType)
    {
	    if (m_skinType == skinType)
	    {
		    return;
	    }

	    m_skinType = skinType;

        AnimalInfo animalInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
	    DressingController.ChangeSkin(animalInfo.AnimalAge, m_skinType, SingletonManual<MainManager>.Instance.PlayerAnimal.Animal);
    }

    private void OnConfirmButtonClicked()
    {
        // The saved position came from LocalPlayerPosition, so the original parent is restored
        // before that position is applied again.
        SingletonManual<MainManager>.Instance.AnimalManager.PlayerParent = m_oldRoot;
        SingletonManual<MainManager>.Instance.AnimalManager.SetPlayerTransform(m_oldPosition);
        SingletonManual<MainManager>.Instance.AnimalManager.SetPlayerActive(false);

	    // Listeners receive the choices before the profile flag is set and saved.
	    EventExited.SafeInvoke(m_animalSex, m_skinType, m_animalName);

        // Records in the profile that the player has made this choice, then saves it.
        SingletonManual<Profile>.Instance.AnimalInfoSettings.IsPlayerChooseDog = true;

        SingletonManual<Profile>.Instance.Save();
    }

    private void OnEscapeButtonPressed()
    {
    }
}
