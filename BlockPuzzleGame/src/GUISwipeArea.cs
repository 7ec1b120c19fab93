/*
 * Turns mouse presses and drags inside a normalized screen area into drag events and one-shot
 * big-swipe events for each axis. Update polls the left mouse button. A press inside m_area arms
 * tracking. On each later frame with movement, the pixel delta is scaled to the reference
 * resolution and passed to OnDrag, and a release after movement calls OnEndDrag. OnDrag raises the
 * start event on the first movement, forwards each sensitivity-scaled delta, and averages the last
 * few deltas to detect a big swipe. Once a big swipe fires on either axis, OnDrag returns at once
 * until OnEndDrag clears the history and flags.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

using UnityEngine;

public class GUISwipeArea : MonoBehaviour
{
    /// <summary>
    /// Carries the raw mouse position in screen pixels at the first movement, not at the press.
    /// </summary>
    public event Action<Vector2> EventDragStarted;
    /// <summary>
    /// Receives each frame's delta in reference pixels multiplied by m_sensivity.
    /// </summary>
    public event Action<Vector2> EventDragged;
    /// <summary>
    /// The bool is true when the averaged delta on that axis is positive, that is rightward for x
    /// and upward for y in screen coordinates.
    /// </summary>
    public event Action<bool> EventBigDraggedX;
    public event Action<bool> EventBigDraggedY;
    public event Action EventDragEnded;

    /// <summary>
    /// Number of recent deltas averaged when testing for a big swipe.
    /// </summary>
    private const int HistoryCount = 3;

    [SerializeField]
    private float m_refScreenWidth = 1440;

    [SerializeField]
    private float m_refScreenHeight = 2560;

    /// <summary>
    /// Area in normalized screen coordinates (0..1 on both axes) where a press must land; the
    /// default covers the whole screen.
    /// </summary>
    [SerializeField]
    private Rect m_area = new Rect(0f, 0f, 1f, 1f);

    [SerializeField]
    private float m_bigDragValueX = 300f;

    [SerializeField]
    private float m_bigDragValueY = 500f;

    /// <summary>
    /// Set once the pointer moves while armed; only then does a release raise the end event.
    /// </summary>
    bool m_isDragging = false;

    /// <summary>
    /// Armed by a press inside m_area; movement is ignored while it is false.
    /// </summary>
    bool m_isCheckingDragging = false;

    float m_bigDragValueXFinal;
    float m_bigDragValueYFinal;

    /// <summary>
    /// Makes EventDragStarted fire once per drag.
    /// </summary>
    bool m_isDragStart = false;
    /// <summary>
    /// Latched when a big swipe fires on its axis; while either flag is set, OnDrag returns at
    /// once.
    /// </summary>
    bool m_isbigXScaleOccured = false;
    bool m_isbigYScaleOccured = false;

    [SerializeField]
    private float m_sensivity = 1.0f;

    private readonly List<Vector2> m_swipeValuesHistory = new List<Vector2>();
    private bool m_isEnable = true;

    private Vector3 m_lastMousePos = Vector3.zero;
    /// <summary>
    /// Multiplier from device pixels to reference pixels, computed in Awake; a 720-pixel-wide
    /// screen gives 1440 / 720 = 2.
    /// </summary>
    private Vector2 m_screenFraction = Vector2.one;

    #region public methods
    public bool IsEnable
    {
        get { return m_isEnable; }
        // Changing the state drops any press or drag in progress without raising EventDragEnded;
        // the delta history and big-swipe flags are not touched here.
        set 
        {
            if (m_isEnable == value)
                return;

            m_isEnable = value;
            m_isDragging = false;
            m_isCheckingDragging = false;
            m_isDragStart = false;
        }
    }

    public Vector2 StartPosition { get; private set; }
    #endregion

    #region main methods
    protected void Awake()
    {
        // Big-swipe thresholds are given in reference pixels, the unit of the scaled deltas they
        // are compared with.
        m_bigDragValueXFinal = m_bigDragValueX;
        m_bigDragValueYFinal = m_bigDragValueY;

        //speed up for emulation
        m_bigDragValueXFinal /= 5;
        // With the defaults this gives 300 / 5 = 60 and 500 / 5 = 100 reference pixels.
        m_bigDragValueYFinal /= 5;

        m_screenFraction.x = m_refScreenWidth / Screen.width;
        // Example: a screen height of 1280 gives 2560 / 1280 = 2, so a 10-pixel move counts as 20
        // reference pixels.
        m_screenFraction.y = m_refScreenHeight / Screen.height;
    }

    protected void Update()
    {
        if(!IsEnable)
            return;

        if(Input.GetMouseButtonDown(0))
        {
            Vector2 pos = Input.mousePosition;
            // Dividing by the screen size puts the press in the same 0..1 space as m_area.
            pos.x = pos.x / Screen.width;
            pos.y = pos.y / Screen.height;
            if(m_area.Contains(pos))
            {
                m_isCheckingDragging = true;
                // Storing the press position makes the first delta measure from the press.
                m_lastMousePos = Input.mousePosition;
            }
            else
            {
                m_isCheckingDragging = false;
            }
        }
        else
        {
            if(Input.GetMouseButton(0))
            {
                if(!m_isCheckingDragging)
                    return;

                // Frames without movement neither mark a drag nor call OnDrag.
                if(m_lastMousePos != Input.mousePosition)
                {
                    m_isDragging = true;

                    Vector2 delta = Input.mousePosition - m_lastMousePos;
                    delta.x *= m_screenFraction.x;
                    delta.y *= m_screenFraction.y;
                    OnDrag(delta);
                }

                m_lastMousePos = Input.mousePosition;
            }
            else
            {
                // A press released without any movement raises nothing.
                if(m_isDragging)
                {
                    OnEndDrag();

                    m_isDragging = false;
                    m_isCheckingDragging = false;
                }
            }
        }
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor; m_area keeps its
    /// value.
    /// </summary>
    protected void Reset()
    {
        m_refScreenHeight = 2560;
        m_refScreenWidth = 1440;
        m_bigDragValueX = 300f;
        m_bigDragValueY = 500f;
        m_sensivity = 1.0f;
    }

    #endregion

    #region private methods
    /// <summary>
    /// Because of the Conditional attribute, calls to Log are compiled out unless
    /// DEBUG_GUI_SWIPE_AREA is defined.
    /// </summary>
    [Conditional("DEBUG_GUI_SWIPE_AREA")]
    private void Log(string msg)
    {
    }

    private void OnDrag(Vector2 delta)
    {
        if (m_isbigXScaleOccured || m_isbigYScaleOccured)
            return;

        if (!m_isDragStart)
        {
            m_isDragStart = true;

            StartPosition = Input.mousePosition;

            EventDragStarted.SafeInvoke(StartPosition);
        }

        Vector2 nrmSwipeValue = m_sensivity * delta;

        EventDragged.SafeInvoke(nrmSwipeValue);

        // The history holds scaled deltas without sensitivity applied, so the thresholds do not
        // depend on m_sensivity.
        m_swipeValuesHistory.Add(delta);
        if (m_swipeValuesHistory.Count > HistoryCount)
            m_swipeValuesHistory.RemoveAt(0);

        Vector2 middleValue = Vector2.zero;

        int cx = 0;
        int cy = 0;
        // Each axis is averaged only over entries whose component is non-zero, so zeroed entries
        // and frames with no motion on that axis do not dilute it. Example with threshold 60: x
        // deltas of 40, 80 and 90 give 210 / 3 = 70, which exceeds 60 and reports a rightward big
        // swipe.
        foreach (Vector2 swipeValue in m_swipeValuesHistory)
        {
            middleValue.x += swipeValue.x;
            middleValue.y += swipeValue.y;

            if (swipeValue.x != 0f)
                cx++;

            if (swipeValue.y != 0f)
                cy++;
        }

        float midValueX = middleValue.x / cx;
        float midValueY = middleValue.y / cy;

        //emulation only. because it's just a big swipe with mouse
        if (Mathf.Abs(midValueX) > m_bigDragValueXFinal)
        {
            // Zeroing the x components keeps this motion out of later averages along that axis.
            for (int i = 0; i < m_swipeValuesHistory.Count; i++)
            {
                Vector3 tempValue = m_swipeValuesHistory[i];
                tempValue.x = 0f;
                m_swipeValuesHistory[i] = tempValue;
            }

            if (!m_isbigXScaleOccured)
            {
                // Both axes are tested in the same call, so one fast diagonal move can raise both
                // events.
                EventBigDraggedX.SafeInvoke(midValueX > 0);
                m_isbigXScaleOccured = true;
            }
        }

        if (Mathf.Abs(midValueY) > m_bigDragValueYFinal)
        {
            for (int i = 0; i < m_swipeValuesHistory.Count; i++)
            {
                Vector3 tempValue = m_swipeValuesHistory[i];
                tempValue.y = 0f;
                m_swipeValuesHistory[i] = tempValue;
            }

            if (!m_isbigYScaleOccured)
            {
                EventBigDraggedY.SafeInvoke(midValueY > 0);
                m_isbigYScaleOccured = true;
            }
        }
    }

    /// <summary>
    /// Clearing the history and flags lets the next drag start fresh and raise big swipes again.
    /// </summary>
    private void OnEndDrag()
    {
        EventDragEnded.SafeInvoke();

        m_isDragStart = false;

        m_swipeValuesHistory.Clear();

        m_isbigXScaleOccured = false;
        m_isbigYScaleOccured = false;
    }
    #endregion
}
