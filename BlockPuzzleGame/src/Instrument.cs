/*
 * The base class for draggable tools. Pressing records the offset between the object and the
 * cursor, dragging keeps the object under the cursor at its own z, and releasing snaps it back to
 * where it started. UnityEvents fire at each of these stages. Subclasses override Activate and
 * Deactivate, which Instrument2D's triggers call, and override the mouse handlers too. They
 * usually call the base handler to keep the drag and return behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class Instrument : MonoBehaviour {

    [SerializeField] private GameObject m_Shadow;
    /// <summary>
    /// The shadow's position is captured at press time so that release can restore it after
    /// ProcessingShadow moves it.
    /// </summary>
    private Vector3 shadowStartPos;

    //Event for drag
    public UnityEvent OnDragEvent;
    public UnityEvent OnDeactivate;
    public UnityEvent OnActivate;

    private Vector3 startPosition;
    private Vector3 downDeltaPosition;
    private bool isMouseDown = false;
    private Vector3 mousePos;
    /// <summary>
    /// When false, OnMouseUp leaves the tool where it was dropped. MouseUp can still be called
    /// directly to return it.
    /// </summary>
    [SerializeField] private bool m_isBackInstrument = true;

    /// <summary>
    /// Зхваченный объект при активации инструмента
    /// </summary>
    protected GameObject pullObject { get; set; }

    void Start() {
        Initialize();
    }

    protected virtual void Initialize() {
        startPosition = transform.position;
    }

    protected virtual void Deactivate(GameObject other) {

    }

    protected virtual void Activate(GameObject other) {

    }
    protected virtual void OnMouseDown() {

        // With a perspective main camera the press is ignored, and isMouseDown stays false.
        if (!Camera.main.orthographic)
        {
            return;
        }
        
        isMouseDown = true;
        if (m_Shadow) {
            shadowStartPos = m_Shadow.transform.position;
            ProcessingShadow();
        }
        mousePos = Input.mousePosition;
        Vector2 mousevectorWorldPoint = Camera.main.ScreenToWorldPoint(mousePos);
        // This offset stops the pivot from jumping onto the cursor. For example, pressing 0.3
        // units right of the pivot keeps the pivot 0.3 units left of the cursor while dragging.
        downDeltaPosition = transform.position - new Vector3(mousevectorWorldPoint.x, mousevectorWorldPoint.y, transform.position.z);
        
        if (OnActivate != null) {
            OnActivate.Invoke();
        }
    }

    protected virtual void OnMouseDrag() {

        if (!isMouseDown) {
            return;
        }


        // OnDragEvent fires only when the cursor has moved since the last drag frame, not on every
        // frame.
        if (OnDragEvent != null && mousePos != Input.mousePosition) {
            mousePos = Input.mousePosition;
            OnDragEvent.Invoke();
        }

        if (Camera.main.orthographic)
        {
            var mousePosMove = Input.mousePosition;
            var mousevectorWorldPointMove = Camera.main.ScreenToWorldPoint(mousePosMove);

            transform.position = new Vector3(mousevectorWorldPointMove.x, mousevectorWorldPointMove.y, transform.position.z) + downDeltaPosition;
        }
        else
        {
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                // Only the x and y of the hit are used; the tool keeps its own z.
                transform.position = new Vector3(hit.point.x, hit.point.y, transform.position.z);
            }
        }
    }

    protected virtual void OnMouseUp() {
        if (!m_isBackInstrument) {
            return;
        }
        MouseUp();
    }

    public void MouseUp() {
        isMouseDown = false;
        transform.position = startPosition;
        if (m_Shadow) {
            m_Shadow.transform.position = shadowStartPos;
        }

        if (OnDeactivate != null) {
            OnDeactivate.Invoke();
        }

    }

    void ProcessingShadow() {
        // The shadow shifts only when the press starts from the rest position. Translate moves it
        // along the shadow's local axes.
        if (transform.position == startPosition) {
            m_Shadow.transform.Translate(1, 0, 1);
        }
    }
}
