using System;
using UnityEngine;

/// <summary>
/// The pet falls ill: when the animation has played, its disease becomes active.
/// </summary>
public class AnimalBehaviourDisease : AnimalBehaviourBase
{
	[SerializeField]
	private DiseaseType m_diseaseType = DiseaseType.Overeating;

	public event Action<DiseaseType> EventDiseaseActivated;

	protected override void OnFinishBehaviourInner()
	{
		EventDiseaseActivated.SafeInvoke(m_diseaseType);

		base.OnFinishBehaviourInner();
	}
}
