using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The close button is optional here. Awake and OnDestroy skip it when it is unassigned.
/// </summary>
public class MessageBoardImageView : MessageBoardView
{
	#region Fields
	[SerializeField]
	private Button m_closeButton;

	[SerializeField]
	private Image m_image;
	#endregion

	#region Properties
	public Sprite ImageSprite
	{
		set
		{
			// overrideSprite leaves the sprite assigned in the prefab untouched, and SetNativeSize
			// then resizes the image to the new sprite.
			m_image.overrideSprite = value;
			m_image.SetNativeSize();
		}
	}
	#endregion

	#region Unity methods
	protected override void Awake()
	{
		base.Awake();

		if(m_closeButton != null)
		{
			m_closeButton.onClick.AddListener(OnCloseButtonPressed);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if(m_closeButton != null)
		{
			m_closeButton.onClick.RemoveListener(OnCloseButtonPressed);
		}
	}

	protected override void Reset()
	{
		m_closeButton = null;
		m_image = null;
	}
	#endregion
}
