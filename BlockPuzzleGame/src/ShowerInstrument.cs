/*
 * A shower tool that is toggled by clicks rather than dragged. Each click turns the spray objects
 * and their looping sound on or off. While the shower is on, Update counts down m_showerTime and
 * reports the elapsed fraction through OnMakeAction. After the time runs out, the next click fires
 * OnComplete and turns the shower off for good. Drag and release are overridden to do nothing, so
 * the tool stays in place.
 */
using UnityEngine;

public class ShowerInstrument : Instrument2D
{
    [SerializeField] private SoundObject m_Sound;
    [SerializeField] private GameObject[] m_ShowerPoints;
    [SerializeField] private ShowerDog m_ShowerDog;
    [SerializeField] private float m_showerTime = 4f;
    public float showerLeftTime = 0;

    private bool isActive = false;
    private bool isWorkComplete = false;
    private bool isComplete = false;


    /// <summary>
    /// Does not call the base, so startPosition stays unset and OnComplete keeps its listeners.
    /// </summary>
    protected override void Initialize()
    {
        isActive = false;
        ShowerSetActive(isActive);
    }

	public override void StartInstrument () 
    {
        
        isActive = false;
        isWorkComplete = false;
        isComplete = false;
        
        showerLeftTime = m_showerTime;
	}

    private void ShowerSetActive(bool isActivate)
    {
        for (int i = 0; i < m_ShowerPoints.Length; i++) 
        {
            m_ShowerPoints[i].SetActive(isActivate);
        }
    }

    protected override void OnMouseDown()
    {
        // Once the work is complete, further clicks do nothing.
        if (isWorkComplete) 
            return;
        SendStartAction();

        // After the timer has run out, the next click completes the tool instead of toggling it.
        if (isComplete)
        {
            SetComplete();
            isWorkComplete = true;
            isActive = false;
            m_Sound.StopCurrent();
            ShowerSetActive(isActive);
            return;
        }

        isActive = !isActive;

        if (!isActive)
        {
            m_Sound.StopCurrent();
            ShowerSetActive(isActive);
        }
        else
        {
            m_Sound.PlayAudioClip(0, true);
            // Fills the timer only while it still holds its starting 0. Later clicks keep the time
            // left, so turning the shower off and on again resumes the countdown.
            if (showerLeftTime <= 0)
            {
                showerLeftTime = m_showerTime;
            }
            ShowerSetActive(isActive);
            m_ShowerDog.ClearDog();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!isActive || isComplete)
        {
            return;
        }

        showerLeftTime -= Time.deltaTime;

        // With a 4 s shower and 1 s left, this reports (4 - 1) / 4 = 0.75.
        OnMakeAction((m_showerTime - showerLeftTime)/ m_showerTime);
        
        if (showerLeftTime <= 0)
        {
            // Counting stops after this, but the water keeps running until the next click
            // completes the tool.
            isComplete = true;
        }
    }

    protected override void SetComplete()
    {
        isComplete = true;
        base.SetComplete();
    }

    /// <summary>
    /// These empty overrides stop the base from moving the tool or snapping it back.
    /// </summary>
    protected override void OnMouseDrag() 
    {
    }

    protected override void OnMouseUp()
    {
    }

}
