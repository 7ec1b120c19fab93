/*
 * Caches its RectTransform in Awake for callers and lets them show or hide the block image through
 * the write-only IsBlockEnable.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageBoardCanvas : MonoBehaviour {
	#region Fields
	[SerializeField]
	private Image m_blockImage;

	private RectTransform m_rectTransform;
	#endregion

	#region Properties
	public RectTransform RectTransform {
		get { return m_rectTransform; }
	}

	public bool IsBlockEnable {
		set { m_blockImage.gameObject.SetActive(value); }
	}
	#endregion

	#region Methods
	protected void Awake() {
		m_rectTransform = (RectTransform)transform;
	}
	protected void Reset() {
		m_blockImage = null;
	}
	#endregion
}
