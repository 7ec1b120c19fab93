/*
 * Reads pointer input each frame and turns it into static events for clicks, drags, pet touches
 * and the Escape key. Update records where and when a press began and whether it landed on UI or a
 * 3D collider. While the button is held it measures movement with GetCursorDelta, and on release
 * it treats small movement as a click. The raycast result is cached per frame in
 * m_curClickedGameObject so both touch checks share one hit, and the object survives scene loads.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using WelmeTix;

public class GameInput : SingletonGameObjectManual<GameInput>
{
    public static event Action<Vector2> EventScreenCursorDeltaAction;
    public static event Action<Vector2> EventCursorDeltaActionStarted;
    public static event Action<Vector2> EventCursorDeltaAction;
    public static event Action<Vector2> EventCursorDeltaActionEnded;
    public static event Action<Vector2> EventCursorDeltaAnimalTouch;
    public static event Action<Vector2> EventClick;
    public static event Action<Vector2> EventScreenClick;
    public static event Action EventEscape;

    public GameObject ClickedGameObject { get; private set; }
    public Vector2 ClickedPosition { get; private set; }

    /// <summary>
    /// Set once the pointer travels past the threshold from the press point; the next small release
    /// clears it instead of reporting a click.
    /// </summary>
    private bool  m_isEvent;
    private float m_firstClickTime;
	private Vector2 m_prevCursorPosition;
    private bool  m_isFirstClickObject;
    private GameObject m_curClickedGameObject;

    /// <summary>
    /// True if the pointer is over UI, a UI element is selected, or a ray from the main camera hits
    /// any collider.
    /// </summary>
    private bool IsObjectClickedNow
    {
        get
        {
            if (EventSystem.current == null)
            {
                return false;
            }
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return true;
            }
            if (EventSystem.current.currentSelectedGameObject != null)
            {
                return true;
            }
            if (CheckIsObjectTouch())
            {
                return true;
            }
            return false;
        }
    }

    protected void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

	protected void Update () 
    {
        // Clears the per-frame raycast cache so the touch checks cast again this frame.
        m_curClickedGameObject = null;
        if (Input.GetKeyDown(KeyCode.Escape) && EventEscape != null)
        {
            EventEscape();
        }

		if (Input.GetMouseButtonDown (0))
        {
			m_firstClickTime = Time.time;
            ClickedPosition = Input.mousePosition;
			m_prevCursorPosition = Input.mousePosition;
            // A press that starts on UI or an object gets no drag start, move or end events.
            m_isFirstClickObject = IsObjectClickedNow;

            if (!m_isFirstClickObject)
            {
                EventCursorDeltaActionStarted.SafeInvoke(ClickedPosition);
            }
        }

		Vector2 curCursorDelta = GetCursorDelta ();

		// The threshold scales with screen width and frame time: width 1080 at 30 fps gives 1080 ×
		// 0.02 × (1/30) × 30 = 21.6 pixels, compared squared (about 467) to avoid a square root.
		float sensitivity = Screen.width * 0.02f;						// 2'/100 part of width '%)
		sensitivity = sensitivity * Time.deltaTime * 30;
		float sqrSensitivity = sensitivity * sensitivity;

		if (Input.GetMouseButtonUp (0)) 
        {
            // Only the last frame's delta is checked here; movement over the whole press is
            // tracked through m_isEvent.
            if (curCursorDelta.sqrMagnitude < sqrSensitivity)
            {
                if (m_isEvent)
                {
                    m_isEvent = false;
                }
                else
                {
                    EventScreenClick.SafeInvoke(Input.mousePosition);
                    if (!IsObjectClickedNow)
                    {
                        EventClick.SafeInvoke(Input.mousePosition);
                    }
                }
            }

			ClickedPosition = Vector2.zero;
            ClickedGameObject = null;
            m_prevCursorPosition = Vector2.zero;

            if (!m_isFirstClickObject)
            {
                EventCursorDeltaActionEnded.SafeInvoke(Input.mousePosition);
            }
		} 
        else if (Input.GetMouseButton (0) && curCursorDelta.sqrMagnitude > 0)
        {
            // Touching the pet takes priority; otherwise drag events begin only after the press
            // has been held for 0.3 seconds.
            if (CheckIsAnimalTouch())
            {
                EventCursorDeltaAnimalTouch.SafeInvoke(curCursorDelta);
            }
            else if (Time.time - m_firstClickTime > 0.3f)
            {
                
                EventScreenCursorDeltaAction.SafeInvoke(curCursorDelta);
                if (!m_isFirstClickObject)
                {
                    EventCursorDeltaAction.SafeInvoke(curCursorDelta);
                }
			}
            
            if (((Vector2)Input.mousePosition - ClickedPosition).sqrMagnitude > sqrSensitivity)
            {
                m_isEvent = true;
            }
		}
	}

	private bool CheckIsAnimalTouch() 
    {
        if (m_curClickedGameObject == null)
        {
            if (Camera.main == null)
            {
                return false;
            }
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (!Physics.Raycast(ray, out hit))
            {
                return false;
            }
            m_curClickedGameObject = hit.transform.gameObject;
            ClickedGameObject = m_curClickedGameObject;
        }

        // Only the hit object itself is checked, not its parents.
        return (ClickedGameObject.GetComponent<AnimalIdentifier>() != null);
    }

    private bool CheckIsObjectTouch()
    {
        if(m_curClickedGameObject == null)
        {
            if (Camera.main == null)
            {
                return false;
            }
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (!Physics.Raycast(ray, out hit))
            {
                return false;
            }
            m_curClickedGameObject = hit.transform.gameObject;
            ClickedGameObject = m_curClickedGameObject;
        }

        return true;
    }

	/// <summary>
	/// Delta comes only from the first touch in its Moved phase, so plain mouse input yields zero
	/// and drag events need touches. Because the press stores the mouse position as the previous
	/// point, the first move is measured from there.
	/// </summary>
	private Vector2 GetCursorDelta() 
    {
		Vector2 curCursorDelta = Vector3.zero;
		if (Input.touchCount > 0) 
        {
			Touch curTouch = Input.touches[0];
			switch (curTouch.phase) 
			{
				case TouchPhase.Moved:
					curCursorDelta = curTouch.position - m_prevCursorPosition;
					m_prevCursorPosition = curTouch.position;
					break;
				}
			}
		return curCursorDelta;
	}
}
