using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One pet behaviour, a component next to the AnimalController. The controller sets the animator
/// "Index" to BehaviourIndex and calls StartBehaviour. The behaviour then follows the states of its
/// layer tagged with its type name (e.g. "HappinesPlay"); when the animator starts to leave them
/// the behaviour finishes and hands the pet back to the controller.
/// </summary>
public abstract class AnimalBehaviourBase : MonoBehaviour
{
	public const string IndexParamName = "Index";
	public const string RandomParamName = "Random";
	public const string BreakParamName = "Break";
	public const string StopParamName = "Stop";

	protected readonly int RandomParamNameHash = Animator.StringToHash(RandomParamName);
	protected readonly int BreakParamNameHash = Animator.StringToHash(BreakParamName);

	[SerializeField]
	protected AnimalBehaviourType m_behaviourName;

	/// <summary>
	/// Value of the animator "Index" that leads into this behaviour's states.
	/// </summary>
	[SerializeField]
	protected int m_behaviourIndex;

	[SerializeField]
	protected int m_animLayer;

	/// <summary>
	/// Number of animation variants; the base start picks "Random" in [0, m_maxRandom).
	/// </summary>
	[SerializeField]
	protected int m_maxRandom = 1;

	/// <summary>
	/// May wait in the controller's queue when it can't start at once.
	/// </summary>
	[SerializeField]
	private bool m_isCanQueue = true;

	protected AnimalController m_animalController;
	protected bool m_isActive;
	protected Coroutine m_processCoroutine;

	/// <summary>
	/// Between StartBehaviour and the finished event.
	/// </summary>
	private bool m_isStarted;

	public event Action<AnimalBehaviourType> EventBehaviourStarted;
	public event Action<AnimalBehaviourType> EventBehaviourFinished;
	public event Action<int> EventAnimationStarted;
	public event Action<int> EventAnimationFinished;
	public event Action EventBehaviourUpdated;

	public AnimalBehaviourType BehaviourType
	{
		get { return m_behaviourName; }
	}

	public int BehaviourIndex
	{
		get { return m_behaviourIndex; }
	}

	public bool IsCanQueue
	{
		get { return m_isCanQueue; }
	}

	/// <summary>
	/// Read live: the model, and so the animator, is replaced when the pet content is reloaded.
	/// </summary>
	protected Animator Animator
	{
		get { return m_animalController.AnimalAnimator; }
	}

	public virtual void Init(AnimalController animalController)
	{
		m_animalController = animalController;
	}

	public virtual bool IsDenied()
	{
		return false;
	}

	public void StartBehaviour()
	{
		m_isStarted = true;

		// Started after the inner start, so listeners (the AR room camera) read the animator
		// parameters it has set.
		StartBehaviourInner();
		EventBehaviourStarted.SafeInvoke(BehaviourType);
	}

	/// <summary>
	/// Forced stop: no finish hook and no reset, the controller starts the forcing behaviour itself.
	/// </summary>
	public void Interrupt()
	{
		StopProcess();
		m_isActive = false;
		m_animalController.StopSound();
	}

	/// <summary>
	/// Called by the controller when another behaviour (or this one again) takes over.
	/// </summary>
	public void OnBehaviourSwitched()
	{
		StopProcess();

		if (m_isStarted)
		{
			m_isStarted = false;
			EventBehaviourFinished.SafeInvoke(BehaviourType);
		}
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Reset()
	{
		m_behaviourName = AnimalBehaviourType.Unknown;
		m_behaviourIndex = 0;
		m_animLayer = 0;
		m_maxRandom = 1;
		m_isCanQueue = true;
	}

	protected virtual void StartBehaviourInner()
	{
		m_isActive = true;

		Animator.SetFloat(RandomParamNameHash, UnityEngine.Random.Range(0, m_maxRandom));

		m_processCoroutine = StartCoroutine(BehaviourProcess());
	}

	protected virtual void OnFinishBehaviourInner()
	{
		m_isActive = false;
	}

	protected virtual void OnStartedCurrentAnimation(int oldNameHash, int newNameHash)
	{
		AudioClip clip = GetCurrentAudioClip(newNameHash);
		if (clip != null)
		{
			m_animalController.PlaySound(clip);
		}

		if (oldNameHash != 0)
		{
			EventAnimationFinished.SafeInvoke(oldNameHash);
		}

		EventAnimationStarted.SafeInvoke(newNameHash);
	}

	protected virtual AudioClip GetCurrentAudioClip(int animStateHash)
	{
		return null;
	}

	/// <summary>
	/// The animator is blending from another behaviour's state into one of this behaviour.
	/// </summary>
	protected bool IsThisNextBehaviour()
	{
		return Animator.IsInTransition(m_animLayer) &&
			!IsThisState(Animator.GetCurrentAnimatorStateInfo(m_animLayer)) &&
			IsThisState(Animator.GetNextAnimatorStateInfo(m_animLayer));
	}

	/// <summary>
	/// Waits until the animator has entered this behaviour's states, reports every new state and
	/// every loop of a state, and finishes when the animator starts to leave them.
	/// </summary>
	protected IEnumerator BehaviourProcess()
	{
		bool isEntered = false;
		int stateHash = 0;
		int loop = 0;

		while (true)
		{
			yield return null;

			AnimatorStateInfo state = Animator.GetCurrentAnimatorStateInfo(m_animLayer);
			bool isLeaving = Animator.IsInTransition(m_animLayer) &&
				!IsThisState(Animator.GetNextAnimatorStateInfo(m_animLayer));

			if (!IsThisState(state) || isLeaving)
			{
				if (isEntered)
				{
					break;
				}

				continue;
			}

			isEntered = true;

			int curLoop = (int)state.normalizedTime;
			if (state.shortNameHash != stateHash || curLoop > loop)
			{
				OnStartedCurrentAnimation(stateHash, state.shortNameHash);
				stateHash = state.shortNameHash;
			}
			loop = curLoop;
		}

		m_processCoroutine = null;

		EventAnimationFinished.SafeInvoke(stateHash);
		FinishBehaviour();
	}

	protected void OnBehaviourUpdated()
	{
		EventBehaviourUpdated.SafeInvoke();
	}

	private bool IsThisState(AnimatorStateInfo state)
	{
		return state.IsTag(m_behaviourName.ToString());
	}

	private void FinishBehaviour()
	{
		m_isStarted = false;

		OnFinishBehaviourInner();
		EventBehaviourFinished.SafeInvoke(BehaviourType);

		// Starts the queued behaviour or idle; does nothing if another behaviour took over meanwhile.
		m_animalController.TryResetCurrentBehaviour(BehaviourType);
	}

	private void StopProcess()
	{
		if (m_processCoroutine != null)
		{
			StopCoroutine(m_processCoroutine);
			m_processCoroutine = null;
		}
	}
}
