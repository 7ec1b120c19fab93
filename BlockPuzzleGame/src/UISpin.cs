/*
 * Drives a progress-style image that repeatedly fills and empties while enabled, shown either as a
 * fill amount or as a z rotation. Enabling shows the image and the optional extra root, and
 * restarts the fill and the timeout. Update then moves a 0..1 fill value toward the current end,
 * raises EventFilled each time it reaches 0 or 1, and reverses direction. An optional timeout
 * raises EventTimeout periodically. Subclasses can change the speed and react to enabling through
 * the virtual members.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UISpin : MonoBehaviour
{
    public enum SpinType
    {
        FillingPingPong,
        FillingInverse,
        Rotating
    }

    /// <summary>
    /// Raised at both ends of each pass, on reaching full and on reaching empty.
    /// </summary>
    public event Action EventFilled;
    public event Action EventTimeout;

    [SerializeField]
    private SpinType m_spinType;

    /// <summary>
    /// Period in seconds for EventTimeout; zero turns the timer off, and any nonzero value turns it
    /// on.
    /// </summary>
    [SerializeField]
    private float m_timeout = 0.0f;

    [SerializeField]
    protected Image m_image;

    /// <summary>
    /// Chooses whether each enable starts full and drains, or starts empty and fills.
    /// </summary>
    [SerializeField]
    bool m_isFromFull;

    [SerializeField]
    private GameObject m_extraRoot;    

    /// <summary>
    /// Direction of the current pass; true while filling.
    /// </summary>
    protected bool m_toFull;
    private bool m_isEnable;

    private float m_fillValue;
    private float m_timeLeft;
    
    [SerializeField]
    protected float m_fillSpeed = 3f;

    #region public methods
    public bool IsEnable
    {
        get { return m_isEnable; }
        set 
        {
            if (m_isEnable == value)
                return;

            m_isEnable = value;
            // m_image must be assigned, since it is shown or hidden with every state change.
            m_image.gameObject.SetActive(value);
            
            if(m_extraRoot != null)
                m_extraRoot.SetActive(value);

            if(value)
            {
                m_fillValue = m_isFromFull ? 1f : 0f;
                m_toFull = m_isFromFull ? false : true;
                m_timeLeft = m_timeout;
            }

            // Every change of state also clears a pause.
            IsPause = false;

            OnSetEnable(value);
        }
    }

    public bool IsPause { get; set; }

    public bool IsClockwise
    {
        get { return m_image.fillClockwise; }
        set { m_image.fillClockwise = value; }
    }

    #region properties
    protected virtual float FillSpeed
    {
        get { return m_fillSpeed; }
    }

    private bool IsWithTimeout
    {
        get{ return m_timeout != 0f; }
    }
    #endregion

    #endregion

    #region MonoBehaviour
    protected virtual void Awake()
    {
        m_image.gameObject.SetActive(false);

        if(m_extraRoot != null)
            m_extraRoot.SetActive(false);
    }

    protected void Update()
    {
        if(!IsEnable)
            return;
        
        // A pause freezes both the fill and the timeout countdown.
        if(IsPause)
            return;

        if (IsWithTimeout)
        {
            m_timeLeft -= Time.deltaTime;
            if (m_timeLeft < 0f)
            {
                EventTimeout.SafeInvoke();
                // The countdown restarts from the full period rather than carrying over the
                // overshoot.
                m_timeLeft = m_timeout;
            }
        }

        // The value moves FillSpeed / 10 per second; with the default of 3 that is 0.3 per second,
        // about 3.3 seconds per pass.
        float fillDeltaValue = Time.deltaTime * FillSpeed / 10;
        if (!m_toFull)
            fillDeltaValue *= -1f;

        m_fillValue += fillDeltaValue;
        // Clamping pins the value to exactly 0 or 1 at the ends, which lets the exact comparisons
        // below detect them.
        m_fillValue = Mathf.Clamp01(m_fillValue);

        switch (m_spinType)
        {
            case SpinType.FillingPingPong:
            case SpinType.FillingInverse:
                m_image.fillAmount = m_fillValue;
                break;

            case SpinType.Rotating:

                Vector3 rotationEuler = m_image.transform.localRotation.eulerAngles;
                // A full pass maps to one turn, 0 to 360 degrees; x and y keep their current
                // angles.
                rotationEuler.z = m_fillValue * 360;
            
                m_image.transform.localRotation = Quaternion.Euler(rotationEuler);
                break;

             default:
                break;
        }

        if (m_toFull)
        {
            if (m_fillValue == 1f)
            {
                EventFilled.SafeInvoke();

                m_toFull = false;

                // FillingInverse flips the fill direction at each end, so emptying runs the other
                // way round from filling.
                if(m_spinType == SpinType.FillingInverse)
                {
                    m_image.fillClockwise = !m_image.fillClockwise;
                }
            }
        }
        else
        {
            if (m_fillValue == 0f)
            {
                EventFilled.SafeInvoke();

                m_toFull = true;

                if (m_spinType == SpinType.FillingInverse)
                {
                    m_image.fillClockwise = !m_image.fillClockwise;
                }

            }
        }
    }

    /// <summary>
    /// Unity calls Reset from the editor; m_fillSpeed keeps its value.
    /// </summary>
    protected virtual void Reset()
    {
        m_spinType = SpinType.FillingPingPong;
        m_timeout = 0f;
        m_image = null;
        m_isFromFull = true;
        m_extraRoot = null;
    }
    #endregion

    #region protected
    /// <summary>
    /// Called at the end of every IsEnable change, after the image, fill and timer have been
    /// updated.
    /// </summary>
    protected virtual void OnSetEnable(bool newValue)
    { }
    #endregion
}
