/*
 * A selectable skin entry: Init gives it an icon and a skin type, and clicking its button raises
 * EventItemSelected with that skin type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Элемент кастомизации кожи
/// </summary>
public class SkinCustomizeItem : MonoBehaviour
{
    [SerializeField]
    private Image m_icon;
    [SerializeField]
    private Button  m_button;

    AnimalSkinType m_skinType = AnimalSkinType.Skin1;
    public AnimalSkinType SkinType { get { return m_skinType; } }
    public event Action<AnimalSkinType> EventItemSelected;

    public void Init(Sprite icon, AnimalSkinType skinType)
    {
        m_icon.overrideSprite = icon;
        // Sizes the image to the sprite's rectangle, so icon must not be null.
        m_icon.rectTransform.sizeDelta = icon.rect.size;
        m_skinType = skinType;
    }

    protected void Awake()
    {

    }

    protected void Start ()
    {
        // Added in Start and removed in OnDestroy, so each instance attaches its listener once.
        m_button.onClick.AddListener(OnButtonClicked);
	}
	
	protected void OnDestroy ()
    {
        m_button.onClick.RemoveListener(OnButtonClicked);
	}

    protected void Reset()
    {
        m_icon = null;
        m_button = null;
    }

    private void OnButtonClicked()
    {
        EventItemSelected.SafeInvoke(SkinType);
    }
}
