// Stand-in for the Unity engine: UnityEngine.UI controls (values stored, events fire; nothing is drawn) and Canvas types.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[Serializable]
	public struct UIVertex
	{
		public Vector3 position, normal;
		public Color32 color;
		public Vector2 uv0, uv1;
	}

	public sealed class Canvas : Behaviour { public static void ForceUpdateCanvases() { } }

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public sealed class CanvasRenderer : Component
	{
		float m_Alpha = 1; Color m_Color = Color.white;
		public void SetAlpha(float alpha) => m_Alpha = alpha;
		public float GetAlpha() => m_Alpha;
		public void SetColor(Color color) => m_Color = color;
		public Color GetColor() => m_Color;
	}
}

namespace UnityEngine.UI
{
	public interface IMeshModifier { void ModifyMesh(Mesh mesh); void ModifyMesh(VertexHelper verts); }

	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> verts = new List<UIVertex>();
		readonly List<int> indices = new List<int>();
		public VertexHelper() { }
		/// <summary>
		/// The mesh argument is ignored, so the helper starts empty, while Unity's
		/// VertexHelper(Mesh) starts from that mesh's vertices and indices.
		/// </summary>
		public VertexHelper(Mesh m) { }
		public int currentVertCount => verts.Count;
		public void Clear() { verts.Clear(); indices.Clear(); }
		public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = verts[i];
		public void SetUIVertex(UIVertex vertex, int i) => verts[i] = vertex;
		public void AddUIVertexTriangleStream(List<UIVertex> v) { int s = verts.Count; verts.AddRange(v); for (int i = 0; i < v.Count; i++) indices.Add(s + i); }
		public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); foreach (var i in indices) stream.Add(verts[i]); }
		/// <summary>
		/// Leaves the mesh unchanged, while Unity writes the helper's vertices and indices into it.
		/// </summary>
		public void FillMesh(Mesh mesh) { }
		public void Dispose() => Clear();
	}

	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] protected Material m_Material;
		public virtual Color color { get => m_Color; set { m_Color = value; SetVerticesDirty(); } }
		public virtual bool raycastTarget { get; set; } = true;
		public virtual Material material { get => m_Material; set => m_Material = value; }
		public virtual Texture mainTexture => null;
		public RectTransform rectTransform => transform as RectTransform;
		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
		public virtual void SetAllDirty() { SetVerticesDirty(); }
		/// <summary>
		/// Does nothing here, so nothing is rebuilt. Unity marks the graphic to have its geometry
		/// rebuilt.
		/// </summary>
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }
		public virtual void SetNativeSize() { }
		protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
		/// <summary>
		/// Sets the color at once and ignores the duration and the flags, while Unity fades toward
		/// the target color over the given duration.
		/// </summary>
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => canvasRenderer.SetColor(targetColor);
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		[SerializeField] Sprite m_Sprite;
		[NonSerialized] Sprite m_OverrideSprite;
		[SerializeField] float m_FillAmount = 1;
		public Sprite sprite { get => m_Sprite; set { m_Sprite = value; SetAllDirty(); } }
		public Sprite overrideSprite { get => m_OverrideSprite ?? m_Sprite; set => m_OverrideSprite = value; }
		public Type type { get; set; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
		public bool fillClockwise { get; set; } = true;
		public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;
		/// <summary>
		/// Divides by a fixed 100, while Unity divides by the canvas's reference pixels per unit.
		/// </summary>
		public float pixelsPerUnit => overrideSprite != null ? overrideSprite.pixelsPerUnit / 100f : 1f;
		public virtual float preferredWidth => overrideSprite != null ? overrideSprite.rect.width / pixelsPerUnit : 0;
		public virtual float preferredHeight => overrideSprite != null ? overrideSprite.rect.height / pixelsPerUnit : 0;
		public override void SetNativeSize() { if (overrideSprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight); }
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		public Texture texture { get => m_Texture; set { m_Texture = value; SetAllDirty(); } }
		public override Texture mainTexture => m_Texture;
	}

	// Text layout is estimated: half the font size per character, 1.2 font sizes per line.
	public class TextGenerator
	{
		internal int bestFitSize;
		public int fontSizeUsedForBestFit => bestFitSize;
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";
		[NonSerialized] TextGenerator m_Gen;
		public virtual string text { get => m_Text; set { m_Text = value ?? ""; SetVerticesDirty(); } }
		public int fontSize { get; set; } = 14;
		public bool resizeTextForBestFit { get; set; }
		public int resizeTextMaxSize { get; set; } = 40;
		public virtual float preferredWidth => text.Split('\n').Max(l => l.Length) * fontSize * 0.5f;
		public virtual float preferredHeight => fontSize * 1.2f * text.Split('\n').Length;
		/// <summary>
		/// Reports resizeTextMaxSize whenever best fit is on, while Unity reports the size that
		/// best fit actually chose for the text.
		/// </summary>
		public TextGenerator cachedTextGenerator { get { m_Gen = m_Gen ?? new TextGenerator(); m_Gen.bestFitSize = resizeTextForBestFit ? resizeTextMaxSize : fontSize; return m_Gen; } }
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, disabledColor;
		public float colorMultiplier, fadeDuration;
		public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1, fadeDuration = 0.1f };
	}
	[Serializable] public struct SpriteState { public Sprite highlightedSprite, pressedSprite, disabledSprite; }

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;
		public bool interactable { get => m_Interactable; set { if (m_Interactable == value) return; m_Interactable = value; DoStateTransition(currentSelectionState, false); } }
		public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
		public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
		public Transition transition { get; set; } = Transition.ColorTint;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		public SpriteState spriteState { get; set; }
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (var t = transform; t != null; t = t.parent)
			{
				var g = t.GetComponent<CanvasGroup>();
				if (g != null && g.enabled) { if (!g.interactable) return false; if (g.ignoreParentGroups) break; }
			}
			return true;
		}
		public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
		protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }
		protected SelectionState currentSelectionState => IsInteractable() ? m_State : SelectionState.Disabled;
		[NonSerialized] SelectionState m_State;
		void SetState(SelectionState s) { m_State = s; DoStateTransition(currentSelectionState, false); }
		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			if (transition == Transition.SpriteSwap && image != null)
				image.overrideSprite = state == SelectionState.Pressed ? spriteState.pressedSprite : state == SelectionState.Highlighted ? spriteState.highlightedSprite : state == SelectionState.Disabled ? spriteState.disabledSprite : null;
			else if (transition == Transition.ColorTint && m_TargetGraphic != null)
			{
				var c = colors;
				m_TargetGraphic.CrossFadeColor((state == SelectionState.Pressed ? c.pressedColor : state == SelectionState.Highlighted ? c.highlightedColor : state == SelectionState.Disabled ? c.disabledColor : c.normalColor) * c.colorMultiplier, instant ? 0 : c.fadeDuration, true, true);
			}
		}
		protected override void OnEnable() => DoStateTransition(currentSelectionState, true);
		public virtual void OnPointerDown(PointerEventData eventData) => SetState(SelectionState.Pressed);
		public virtual void OnPointerUp(PointerEventData eventData) => SetState(SelectionState.Normal);
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
		void Press() { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Press(); }
		public virtual void OnSubmit(BaseEventData eventData) => Press();
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		[SerializeField] bool m_IsOn;
		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; if (graphic != null) graphic.canvasRenderer.SetAlpha(value ? 1 : 0); onValueChanged.Invoke(value); } }
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
		public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		[SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
		[SerializeField] bool m_WholeNumbers;
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
		public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
		public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }
		public float normalizedValue { get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0 : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		protected virtual void Set(float v, bool send)
		{
			v = Mathf.Clamp(v, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			if (m_WholeNumbers) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
			if (send) onValueChanged.Invoke(v);
		}
	}

	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		[SerializeField] RectTransform m_Content, m_Viewport;
		[SerializeField] Vector2 m_Normalized = new Vector2(0, 1);
		public RectTransform content { get => m_Content; set => m_Content = value; }
		public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public Vector2 normalizedPosition { get => m_Normalized; set { if (m_Normalized == value) return; m_Normalized = value; onValueChanged.Invoke(value); } }
		public float horizontalNormalizedPosition { get => m_Normalized.x; set => normalizedPosition = new Vector2(value, m_Normalized.y); }
		public float verticalNormalizedPosition { get => m_Normalized.y; set => normalizedPosition = new Vector2(m_Normalized.x, value); }
		public void StopMovement() => velocity = Vector2.zero;
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (m_Content == null) return;
			var d = eventData.delta; if (!horizontal) d.x = 0; if (!vertical) d.y = 0;
			// Moves only the content. The stored normalized position stays as it was and is sent
			// unchanged, while in Unity that position follows the content's place within its
			// bounds.
			m_Content.anchoredPosition += d;
			onValueChanged.Invoke(m_Normalized);
		}
		public virtual void OnEndDrag(PointerEventData eventData) { }
	}

	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[SerializeField] protected string m_Text = "";
		[SerializeField] int m_CharacterLimit;
		public Text textComponent;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public bool isFocused { get; private set; }
		public int caretPosition { get; set; }
		public int selectionAnchorPosition { get; set; }
		public int selectionFocusPosition { get; set; }
		public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = value; text = m_Text; } }
		public string text
		{
			get => m_Text;
			set
			{
				value = value ?? "";
				if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
				if (m_Text == value) return;
				m_Text = value;
				if (textComponent != null) textComponent.text = value;
				onValueChanged.Invoke(value);
			}
		}
		public void ActivateInputField() => isFocused = true;
		// Ending the edit (submit or deactivation) raises onEndEdit, as the on-screen keyboard closing does.
		public void DeactivateInputField() { if (!isFocused) return; isFocused = false; onEndEdit.Invoke(m_Text); }
		public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
		public virtual void OnSubmit(BaseEventData eventData) => DeactivateInputField();
	}

	public class GraphicRaycaster : BaseRaycaster { }
	public class LayoutElement : UIBehaviour
	{
		public float preferredWidth { get; set; } = -1;
		public float preferredHeight { get; set; } = -1;
	}

	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		public Graphic graphic => GetComponent<Graphic>();
		public virtual void ModifyMesh(Mesh mesh) { }
		public abstract void ModifyMesh(VertexHelper vh);
	}
	public class Shadow : BaseMeshEffect
	{
		public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
		public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
		public bool useGraphicAlpha { get; set; } = true;
		protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			for (int i = start; i < end; i++)
			{
				var v = verts[i];
				verts.Add(v);
				var c = color;
				if (useGraphicAlpha) c.a = (byte)(c.a * v.color.a / 255);
				v.position = v.position + new Vector3(x, y, 0);
				v.color = c;
				verts[i] = v;
			}
		}
		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive()) return;
			var verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			ApplyShadowZeroAlloc(verts, effectColor, 0, verts.Count, effectDistance.x, effectDistance.y);
			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
