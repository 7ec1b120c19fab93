using System;
using System.Collections;
using System.Collections.Generic;
using WelmeTix;
using UnityEngine;

public class AnimalBehaviourHappines : AnimalBehaviourBase {
	// -------------------------------------
	// Constants
	// -------------------------------------

	public const string HappyParamName = "Happiness";

	// -------------------------------------
	// Editor Variables
	// -------------------------------------

	/// <summary>
	/// Количество заряда счастья, которое будет заряжено при окончании поведения
	/// </summary>
	[SerializeField]
	private float m_happinessCharge = 0.25f;

	/// <summary>
	/// Создаваемые объекты для поведения
	/// </summary>
	[SerializeField]
	protected AnimalPropType[] m_props = new AnimalPropType[] { };

	/// <summary>
	/// Время полной разрядки в минутах
	/// </summary>
	[SerializeField]
	protected float m_fullDischargeMinutes = 8 * 60;

	// -------------------------------------
	// Private Variables
	// -------------------------------------

	/// <summary>
	/// Additional game object
	/// </summary>
	protected GameObject m_additionalObject;

	/// <summary>
	/// Попадание в "ловушку"
	/// </summary>
	private bool m_isReject;

	// -------------------------------------
	// Events
	// -------------------------------------

	public event Action<HappinessType, float> EventHappinessFinished;

	// -------------------------------------
	// Properties
	// -------------------------------------

	public float HappinesLevel { get { return MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType); } }

	public HappinessType HappinessType { get { return m_behaviourName.ToHappinessType(); } }

	protected virtual float HappinessCharge { get { return m_happinessCharge; } }

	// -------------------------------------
	// Public methods
	// -------------------------------------

	public override bool IsDenied() {
		switch (m_behaviourName) {
			case AnimalBehaviourType.HappinesToilet:
				// The toilet behaviour is blocked while this need is above 0.95.
				return IsHappy();

			case AnimalBehaviourType.HappinesFeed:
				// Feeding is never denied. A happy pet still runs the behaviour as a refusal: the
				// break trigger fires and the reject flag changes the sound, the prop and the
				// finish event.
				m_isReject = IsHappy();
				if (m_isReject) {
					Animator.SetTrigger(BreakParamNameHash);
				}
				return false;

			default:
				return false;
		}
	}

	/// <summary>
	/// Проверка счастья животного
	/// </summary>
	/// <returns>Значение "true", если животное счастливо</returns>
	public bool IsHappy() {
		var level = MainManager.Instance.AnimalInfo.GetHappinessValue(m_behaviourName.ToHappinessType());
		// Any level above 0.95 counts as happy.
		return level > 0.95f;
	}

	// -------------------------------------
	// Coroutines
	// -------------------------------------

	public virtual IEnumerator CheckHappinesLevel() {
		while (true) {
			UpdateHappinessValue();
			yield return new WaitForSeconds(60.1f);
		}
	}

	// -------------------------------------
	// Life Cycle
	// -------------------------------------

	protected void OnEnable() {
		StartCoroutine(CheckHappinesLevel());
		MainManager.Instance.EventApplicationPaused += OnApplicationPaused;
	}

	protected void OnDisable() {
		MainManager.Instance.EventApplicationPaused -= OnApplicationPaused;
		// Removes any prop left when the behaviour is cut off.
		DestroyAdditionalObject();
	}

	protected override void Reset() {
		base.Reset();

		m_props = new AnimalPropType[] { };
	}

	protected override AudioClip GetCurrentAudioClip(int animStateHash) {
		switch (HappinessType) {
			case HappinessType.Play: {
				int randValue = (int)Animator.GetFloat(RandomParamName);
				return m_animalController.Sounds.GetPlayByIndex(randValue);
			}

			case HappinessType.Feed: {
				if (m_isReject) {
					return m_animalController.Sounds.RefusingEat;
				} else {
					return m_animalController.Sounds.GetFeedByIndex(2);
				}
			}

			case HappinessType.Sleep: {
				int randValue = (int)Animator.GetFloat(RandomParamName);
				return m_animalController.Sounds.GetSleepByIndexState(randValue, animStateHash);
			}

			case HappinessType.Toilet: {
				return m_animalController.Sounds.Pee;
			}

			default: {
				throw new System.Exception("Unknown Happiness Type '" + HappinessType + "'");
			}
		}
	}

	protected void CallEventHappinessFinished(float happinessCharge) {
	}

	protected override void OnFinishBehaviourInner() {
		// Happiness is reported before the base finish runs and before the prop is removed.
		OnHappinessFinished();
		base.OnFinishBehaviourInner();
		DestroyAdditionalObject();
		Resources.UnloadUnusedAssets();
	}

	protected virtual void OnHappinessFinished() {
		// A refused meal adds no happiness.
		if (!m_isReject) {
			EventHappinessFinished.SafeInvoke(HappinessType, HappinessCharge);
		}
	}

	protected override void OnStartedCurrentAnimation(int oldNameHash, int newNameHash) {
		base.OnStartedCurrentAnimation(oldNameHash, newNameHash);

		TryCreateProp();
	}

	protected void TryCreateProp() {
		if (m_props.Length > 0) {
			// The float is truncated toward zero to give an index.
			int randValue = (int)Animator.GetFloat(RandomParamName);
			// On refusal the index moves forward by half the prop count, so with 4 props a random
			// value of 1 picks index 3.
			if (m_isReject) {
				int plainOffset = m_props.Length;
				randValue += plainOffset / 2;
			}
			AnimalPropType propType = m_props[randValue];
			var info = new {
				AnimalAge = MainManager.Instance.AnimalInfo.AnimalAge,
				AnimalSex = MainManager.Instance.AnimalInfo.AnimalSex,
			};
			var propInfo = SingletonGameObjectManual<BalanceManager>.Instance.LoadAnimalPropInfo<AnimalPropInfo>(propType, info.AnimalAge, info.AnimalSex);
			m_additionalObject = CreateProp(propInfo);
		}
	}

	protected virtual GameObject CreateProp(AnimalPropInfo propInfo) {
		return propInfo.CreateProp(m_animalController.Root);
	}

	protected virtual void UpdateHappinessValue() {
		var lastUpdateHapnnesDate = MainManager.Instance.AnimalInfo.GetHappinessDateTime(HappinessType);
		float dischargeValue;
		// The stored time is read before SetHappinessDateTime resets it, so each elapsed span is
		// drained only once. With 480 full-discharge minutes, 120 minutes away drains 0.25, taking
		// 0.6 down to 0.35.
		dischargeValue = (float)((DateTime.Now - lastUpdateHapnnesDate).TotalMinutes / m_fullDischargeMinutes);
		MainManager.Instance.AnimalInfo.SetHappinessDateTime(HappinessType);

		float happiness = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType);
		if (HappinessType == HappinessType.Feed) {
			// Feed alone may go above 1, up to 2, so a fed pet can hold extra reserve; other needs
			// stay within 0 to 1.
			dischargeValue = Mathf.Clamp(happiness - dischargeValue, 0.0f, 2.0f);
		} else {
			dischargeValue = Mathf.Clamp01(happiness - dischargeValue);
		}
		MainManager.Instance.AnimalInfo.ChangeHappiness(HappinessType, dischargeValue);
	}

	private void DestroyAdditionalObject() {
		if (m_additionalObject != null) {
			Destroy(m_additionalObject);
		}
		m_additionalObject = null;
	}

	private void OnApplicationPaused(bool isPause) {
		// The pause flag is ignored, so both pausing and resuming apply the elapsed drain.
		UpdateHappinessValue();
	}
}
