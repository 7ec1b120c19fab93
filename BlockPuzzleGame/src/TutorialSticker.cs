using System;
using System.Collections.Generic;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

// ----------------------------------------------------------------------------
// Description:
//    This class simple sticker which can be used for tutorial of game
// ----------------------------------------------------------------------------
public class TutorialSticker : MonoBehaviour
{
	// --- Types & Enums ---
	// Active Info
	private struct ActiveObjectInfo
	{
		public Vector3 Position { get; set; }
		public RectTransform Object { get; set; }
		public Transform OriginalParent { get; set; }
		public int SiblingIndex { get; set; }
	}
	// --- Variables ---
	[SerializeField]
	private Text m_stickerText;
	[SerializeField]
	private Button m_clickBackground;
	[SerializeField]
	private RectTransform m_activeObjectRoot;
	private readonly List<ActiveObjectInfo> m_actives = new List<ActiveObjectInfo>();
	private Color m_backColor = Color.white;
	// --- Properties ---
	public event Action EventStickerAccepted = delegate { };
	
	public bool IsBlockingEnable
	{
		get
		{
			return m_clickBackground.image.enabled;
		}
		set
		{
			m_clickBackground.image.enabled = value;
		}
	}
	
	public bool IsShadingEnable
	{
		set
		{
			if (value)
			{
				var color = m_backColor;
				color.a = 0.5f;
				m_clickBackground.image.color = color;
			}
			else
			{
				// Fully transparent but still enabled, so clicks are still caught while blocking
				// is on.
				m_clickBackground.image.color = new Color(0, 0, 0, 0);
			}
		}
	}
	
	public string StickerText
	{
		set
		{
			m_stickerText.text = value;
		}
	}
	// --- Methods ---
	public void AddActiveObject(RectTransform rect, Vector3 offsetPos = default(Vector3))
	{
		// Parent, index and local position are recorded before reparenting so removal can put the
		// object back.
		ActiveObjectInfo info = new ActiveObjectInfo
		{
			Position = rect.localPosition,
			Object = rect,
			OriginalParent = rect.parent,
			SiblingIndex = rect.GetSiblingIndex()
		};
		m_actives.Add(info);
		
		rect.SetParent(m_activeObjectRoot);
		// The offset applies under the new parent; the stored Position is local to the old one.
		rect.localPosition += offsetPos;
	}
	
	public void RemoveActiveObject(RectTransform rect)
	{
		// The rect must have been added: FindIndex returns -1 otherwise and the indexer throws.
		// With duplicates the first entry is used.
		int idx = m_actives.FindIndex(t => t.Object == rect);
		// Parent restored first, since sibling index and local position are relative to it.
		rect.SetParent(m_actives[idx].OriginalParent);
		rect.SetSiblingIndex(m_actives[idx].SiblingIndex);
		rect.localPosition = m_actives[idx].Position;
		m_actives.RemoveAt(idx);
	}
	
	public void RemoveAllActiveObjects()
	{
		foreach (var obj in m_actives)
		{
			obj.Object.SetParent(obj.OriginalParent);
			obj.Object.SetSiblingIndex(obj.SiblingIndex);
			obj.Object.localPosition = obj.Position;
		}
		m_actives.Clear();
	}
	// System
	protected void Awake()
	{
		m_clickBackground.onClick.AddListener(OnBackgroundClicked);
	}
	
	protected void OnEnable()
	{
		// Every activation starts blocking; callers turning it off must do so after
		// SetActive(true).
		IsBlockingEnable = true;
	}
	
	protected void OnDisable()
	{
		IsBlockingEnable = true;
	}
	
	protected void OnDestroy()
	{
		m_clickBackground.onClick.RemoveListener(OnBackgroundClicked);
	}
	
	protected void Reset()
	{
		m_stickerText = null;
		m_clickBackground = null;
		m_activeObjectRoot = null;
	}
	// Logic -----------------------
	private void OnBackgroundClicked()
	{
		EventStickerAccepted.SafeInvoke();
	}
}
