using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelmeTix;

/// <summary>
/// Runs the first-run ring tutorial: two guided drops, a ring switch, then a last drop, then marks
/// it done.
/// </summary>
public class TutorialTheRings : MonoBehaviour
{
	public static TutorialTheRings instance;
	public TargetTip TargetTip;

	public static bool isActive;

	public static bool isWaitSwitch;

	public GameObject RingPosition;
	public GameObject DotPosition1;
	public GameObject DotPosition2;
	public GameObject DotPosition3;

	public GameObject ChangeRingsFinger;

	private bool isShowFinger;

	public GameObject tutorialFinger;

	private bool switchEnded;


	private Vector3 startPosition;
	private Vector3 stopPosition;
	private float speed = 5.0f;

	void Awake()
	{
		isActive = false;
		// Zero means not yet finished; otherwise only this component is removed.
		if (SingletonManual<Profile>.Instance.MiniGamesSettings.TheRingsTutorial == 0)
		{
			instance = this;
			isActive = true;
			TargetTip.OnCloseTargetTip += OnCloseTip;
		}
		else
		{
			isActive = false;
			Destroy(this);

		}
	
	}

	void OnCloseTip()
	{
		// Unsubscribe first so a later tip close can't start a second run.
		TargetTip.OnCloseTargetTip -= OnCloseTip;
		StartCoroutine(TutorialProcess());
	}

	void OnDestroy()
	{
		instance = null;
	}

	IEnumerator TutorialProcess()
	{
		isShowFinger = true;
		isWaitSwitch = false;
		startPosition = RingPosition.transform.localPosition;
		stopPosition = DotPosition1.transform.localPosition;
		speed = 4.0f;


		GameManager.instance.isStopTimer = true;
		GameManager.instance.CreateRingTutorial1();
		tutorialFinger.transform.localPosition = RingPosition.transform.localPosition;
		tutorialFinger.SetActive(true);
		GameManager.instance.CurrentDotTutorial = DotPosition1;

		// Polled every frame; the next step waits until GameManager reports the drop finished.
		while (!GameManager.instance.finishDrop)
		{
			yield return new WaitForEndOfFrame();
		}
			

		yield return new WaitForSeconds(1.0f);
		speed = 2.0f;
		startPosition = RingPosition.transform.localPosition;
		stopPosition = DotPosition3.transform.localPosition;
		tutorialFinger.transform.localPosition = RingPosition.transform.localPosition;
		tutorialFinger.SetActive(true);
		GameManager.instance.CreateRingTutorial1();
		GameManager.instance.CurrentDotTutorial = DotPosition3;
		while (!GameManager.instance.finishDrop)
		{
			yield return new WaitForEndOfFrame();
		}

		isShowFinger = false;
		ChangeRingsFinger.SetActive(true);
		tutorialFinger.SetActive(false);
		GameManager.instance.CreateRingTutorial2();
		// OnSwitchEnded clears switchEnded, which ends the wait below.
		GameManager.instance.OnSwitchRing += OnSwitchEnded;
		switchEnded = true;
		isWaitSwitch = true;
		while (switchEnded)
		{
			yield return new WaitForEndOfFrame();
		}
		isWaitSwitch = false;

		ChangeRingsFinger.SetActive(false);
		isShowFinger = true;
		speed = 3.0f;
		startPosition = RingPosition.transform.localPosition;
		stopPosition = DotPosition2.transform.localPosition;
		tutorialFinger.transform.localPosition = RingPosition.transform.localPosition;
		tutorialFinger.SetActive(true);
		GameManager.instance.CurrentDotTutorial = DotPosition2;
		while (!GameManager.instance.finishDrop)
		{
			yield return new WaitForEndOfFrame();
		}
		tutorialFinger.SetActive(false);
		FinishTutorial();
	}

	void OnSwitchEnded()
	{
		switchEnded = false;
		GameManager.instance.OnSwitchRing -= OnSwitchEnded;
	}

	void FinishTutorial()
	{
		isActive = false;
		GameManager.instance.isStopTimer = false;
		// A non-zero value makes Awake skip the tutorial on later loads.
		SingletonManual<Profile>.Instance.MiniGamesSettings.TheRingsTutorial =  1;
		Destroy(this);

	}

	void Update()
	{
		if(isShowFinger)
		{
			// Speed is local units per second: at 4 and 60 fps that is about 0.067 per frame.
			tutorialFinger.transform.localPosition = Vector3.MoveTowards(tutorialFinger.transform.localPosition,stopPosition,speed * Time.deltaTime);
			// MoveTowards lands exactly on the target, so exact comparison works; the finger then
			// loops from the start.
			if(tutorialFinger.transform.localPosition.x == stopPosition.x)
			{
				if(tutorialFinger.transform.localPosition.y == stopPosition.y)
				{
					tutorialFinger.transform.localPosition = startPosition;
				}
			}
		}
	}
}
