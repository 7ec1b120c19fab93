/*
 * Flies a copy of a shop sprite in an arc from a start point to a target point, then destroys
 * itself. Init places the image and picks an arc height from the travel distance. Update then
 * advances a 0–1 progress value by the frame time, so the flight takes about one second. When the
 * flight ends it raises EventAnimationFinished once and destroys the object.
 */
#pragma warning disable 067

using UnityEngine;
using UnityEngine.UI;
using System;
using WelmeTix;

public class ShopItemAnimation : MonoBehaviour 
{
    public event Action<ShopItemAnimation> EventAnimationFinished;
    
    private RectTransform m_rectTransform;

    [SerializeField]
    private Image m_image = null;

    private float m_lerpValue = 0.0f;
    private float m_height = 0.0f;
	
    [SerializeField]
    private float m_defaultHeight = 700.0f;
    [SerializeField]
    private float m_nomalDistance = 1000.0f;

	/// <summary>
	/// Start and end anchored positions, each shifted by the anchor value from GetAnchor.
	/// </summary>
	private Vector2 m_srcPosition = Vector3.zero;
	private Vector2 m_destPosition = Vector3.zero;

    public void Init(Vector2 initPos, Vector2 destPos, Sprite sprite)
    {
        // Activating first lets Awake run on an inactive instance, caching m_rectTransform before
        // it is used below.
        gameObject.SetActive(true);
		
        m_image.overrideSprite = sprite;
        m_image.rectTransform.sizeDelta = sprite.rect.size;

		Vector2 anchor = m_rectTransform.GetAnchor();
		m_srcPosition = initPos + anchor;
	    m_destPosition = destPos + anchor;

        m_rectTransform.anchoredPosition = m_srcPosition;
        m_lerpValue = 0.0f;

        float difWorldPos = Mathf.Abs((m_destPosition - m_srcPosition).magnitude);
        float distanceFactor = m_nomalDistance;

        // The arc height scales with distance, clamped to half and one and a half times the
        // default. Example: 500 units over 1000 gives 0.5, so 350; 2000 units gives 2, clamped to
        // 1.5, so 1050.
        float distanceRatio = Mathf.Clamp(difWorldPos / distanceFactor, 0.5f, 1.5f);
        m_height = m_defaultHeight * distanceRatio;
    }

    protected void Awake()
    {
        m_rectTransform = (RectTransform)transform;
    }

	protected void Update()
    {
        Vector3 pos = Vector3.Lerp(m_srcPosition, m_destPosition, m_lerpValue);
        // The sine adds an arc that is zero at both ends and peaks at the midpoint.
        pos.y += m_height * Mathf.Sin(m_lerpValue * Mathf.PI);
        m_rectTransform.anchoredPosition = pos;

        // Progress grows by one per second and is clamped at 1, so the final frame lands exactly
        // on the target before the object is destroyed.
        m_lerpValue = Mathf.Clamp01(m_lerpValue + Time.deltaTime * 1f);
        if (m_lerpValue >= 1.0f)
        {
            EventAnimationFinished.SafeInvoke(this);
            Destroy(gameObject);
        }
	}

    protected void Reset()
    {
        m_image = null;

        m_defaultHeight = 700.0f;
        m_nomalDistance = 1000.0f;
    }
}
