using System;
using System.Collections;
using System.Collections.Generic;
using WelmeTix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Runs the instruments in array order; each finished instrument adds a quarter to the progress
/// bar.
/// </summary>
public class ShowerGameController : MonoBehaviour
{
    public static ShowerGameController runtime;

    [SerializeField] private SoundObject m_Sound;

    [SerializeField] private ShowerAnimalController m_Animal;
    [SerializeField] private Instrument2D[] m_Instruments;
    [SerializeField] private Image m_Progress;
    [SerializeField] private RectTransform m_Marker;
    [SerializeField] private RectTransform[] m_StepIcons;

    /// <summary>
    /// Static, so it is reset to 0 in Start for every new session.
    /// </summary>
    public static int currentStep { get; private set; }
    private float startPosition;
    private Coroutine stepCoroutine;

    private float progressStep;
    private float progressView;
    private bool isStartView;

    public InstumentEvent OnInstumentAction;
    
    private float animSpeed = 50;
    private Vector2 rangeSize = new Vector2(80, 120);
    
    private void Start()
    {
        runtime = this;
        currentStep = 0;
        // Captured before SetProgress so that marker offsets are measured from the marker's layout
        // position.
        startPosition = m_Marker.localPosition.y;
        SetProgress(0);
        m_Instruments[0].StartInstrument();
        // OnStepEnded removes these three subscriptions, so each instrument reports to this
        // controller for one step only.
        m_Instruments[0].OnComplete.AddListener(OnStepEnded);
        m_Instruments[0].OnStartAction.AddListener(SendInstumentAction);
        m_Instruments[0].OnMakeAction += ChangeCurrentProgress;
        SetStepIcon(currentStep);

        if (SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge == AnimalAge.Adult)
        {
            m_Animal.transform.localPosition = new Vector3(0.025f, m_Animal.transform.localPosition.y, -0.237f);
            m_Animal.transform.localScale = new Vector3(0.85f,0.85f,0.85f);
        }
        else if (SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge == AnimalAge.Teenager)
        {
            m_Animal.transform.localPosition = new Vector3(m_Animal.transform.localPosition.x, m_Animal.transform.localPosition.y, -0.15f);
        }
        m_Sound.PlayMusic(2);
        
        ResetTutorial();
    }

    private void SetStepIcon(int index)
    {
        foreach (var t in m_StepIcons)
        {
            t.gameObject.SetActive(false);
        }

        m_StepIcons[index].gameObject.SetActive(true);

        if (stepCoroutine != null)
        {
            StopCoroutine(stepCoroutine);
        }

        stepCoroutine = StartCoroutine(StepIconAnim(m_StepIcons[index]));
    }

    IEnumerator StepIconAnim(RectTransform rect)
    {
        while (true)
        {
            // Exact float comparison ends only through the clamp-and-break below; a swing from 80
            // to 120 at 50 units/s takes 0.8 s.
            while (rect.sizeDelta.x != rangeSize.y)
            {
                float delta = rect.sizeDelta.x + Time.deltaTime * animSpeed;
                rect.sizeDelta = new Vector2(delta, delta);
                if (rect.sizeDelta.x >= rangeSize.y)
                {
                    rect.sizeDelta = new Vector2(rangeSize.y, rangeSize.y);
                    break;
                }
                
                yield return null;
            }

            while (rect.sizeDelta.x != rangeSize.x)
            {
                float delta = rect.sizeDelta.x - Time.deltaTime * animSpeed;
                rect.sizeDelta = new Vector2(delta, delta);
                if (rect.sizeDelta.x <= rangeSize.x)
                {
                    rect.sizeDelta = new Vector2(rangeSize.x, rangeSize.x);
                    break;
                }
                
                yield return null;
            }

            yield return null;
        }
    }

    private void ChangeCurrentProgress(float obj)
    {
        // Each step spans 0.25 of the bar, e.g. step 1 with obj 0.5 gives 0.25 + 0.125 = 0.375.
        SetProgressAnim(currentStep * .25f + 0.25f * obj);
    }

    private void SetProgressAnim(float value)
    {
        progressView = value;
        // Filling runs at progressStep * 2 per second, so the gap closes in about 1.5 s.
        progressStep = (progressView - m_Progress.fillAmount) / 3;
        // Only one ChangeProgress runs at a time; later calls just retarget it through the fields.
        if (!isStartView)
        {
            StartCoroutine(ChangeProgress());
        }
    }

    private void SetProgress(float value)
    {
        m_Progress.fillAmount = value;
        // A full bar moves the marker 1770 units, e.g. fill 0.5 puts it 885 above startPosition.
        m_Marker.localPosition = new Vector3(m_Marker.localPosition.x, startPosition + m_Progress.fillAmount * 1770,
            m_Marker.localPosition.z);
    }

    private void ResetTutorial()
    {
        // T_20_6 is set only in DoneHealing, so until one shower is finished the tutorial restarts
        // from T_20_1.
        if (!Profile.Instance.TutorialSettings[TutorialStateType.T_20_6])
        {
            TutorialManager.SetTutorialUnComplete(TutorialGroupType.Shower);
            Profile.Instance.TutorialSettings[TutorialStateType.T_20_2] = false;
            Profile.Instance.TutorialSettings[TutorialStateType.T_20_4] = false;
            Profile.Instance.TutorialSettings[TutorialStateType.T_20_5] = false;
            TutorialManager.LoadTutorialState(TutorialStateType.T_20_1);
        }
    }

    private void CheckTutorial()
    {
        if (TutorialManager.CheckStateComplete(TutorialStateType.T_20_2) || TutorialManager.CheckStateComplete(TutorialStateType.T_20_1))
        {
            TutorialManager.LoadTutorialState(TutorialStateType.T_20_3);
        }

        if (TutorialManager.CheckStateComplete(TutorialStateType.T_20_4) ||
            TutorialManager.CheckStateComplete(TutorialStateType.T_20_5))
        {
            TutorialManager.LoadTutorialState(TutorialStateType.T_20_6);
        }
    }

    private void OnStepEnded(Instrument2D instr)
    {
        CheckTutorial();
        instr.OnStartAction.RemoveListener(SendInstumentAction);
        instr.OnComplete.RemoveListener(OnStepEnded);
        instr.OnMakeAction -= ChangeCurrentProgress;
        currentStep++;


        
        SetProgressAnim(currentStep*0.25f);

        // Fixed at the third step, regardless of how many instruments there are.
        if (currentStep == 3)
        {
            m_Animal.SetComplete();
        }
        
        // After the last instrument, DoneHealing runs once the fill animation above reaches its
        // target.
        if (currentStep == m_Instruments.Length)
        {
            return;
        }

        SetStepIcon(currentStep);
        m_Instruments[currentStep].StartInstrument();
        m_Instruments[currentStep].OnComplete.AddListener(OnStepEnded);
        m_Instruments[currentStep].OnStartAction.AddListener(SendInstumentAction);
        m_Instruments[currentStep].OnMakeAction += ChangeCurrentProgress;
    }

    public void DoneHealing()
    {
        Profile.Instance.TutorialSettings[TutorialStateType.T_20_6] = true;
        m_Sound.StopMusic();
        Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.LastShowerDateTime = DateTime.UtcNow;
        Instantiate(Resources.Load("MiniGames/HealingPaw/Congratulations"));
    }

    IEnumerator ChangeProgress()
    {
        isStartView = true;
        // The loop ends once the clamp sets the fill exactly to the target.
        while (m_Progress.fillAmount != progressView)
        {
            SetProgress(m_Progress.fillAmount + progressStep * Time.deltaTime * 2);
            if (m_Progress.fillAmount >= progressView)
            {
                SetProgress(progressView);
            }

            yield return null;
        }

        isStartView = false;
        // For example, the end of the second step targets exactly 0.5, which plays the sound and
        // the next tutorial hint.
        if (0.25 + currentStep * 0.25f < m_Progress.fillAmount || m_Progress.fillAmount == 0.5f)
        {
            
            if (!TutorialManager.CheckStateComplete(TutorialStateType.T_20_2))
            {
                TutorialManager.LoadTutorialState(TutorialStateType.T_20_2);
            }
            else if (TutorialManager.CheckStateComplete(TutorialStateType.T_20_3) && !TutorialManager.CheckStateComplete(TutorialStateType.T_20_4))
            {
                TutorialManager.LoadTutorialState(TutorialStateType.T_20_4);
            }
            else if (!TutorialManager.CheckStateComplete(TutorialStateType.T_20_5))
            {
                TutorialManager.LoadTutorialState(TutorialStateType.T_20_5);
            }
            
            m_Sound.PlaySound(1);
        }
        
        if (currentStep == m_Instruments.Length)
        {
            DoneHealing();
        }
    }
    
    private void SendInstumentAction(Instrument2D arg0)
    {
        OnInstumentAction.Invoke(arg0);
    }
    
    private void OnDestroy()
    {
        OnInstumentAction.RemoveAllListeners();
        runtime = null;
        m_Sound.StopMusic();
    }
}
