/*
 * Plays a stimulation behaviour that spawns a prop beside the animal. On start, the animator's
 * random float picks one of m_props. The matching animated prop for the animal's age and sex is
 * then loaded and created under the controller root. On finish, EventStimlationFinished reports
 * m_PlusValue and the prop is destroyed.
 */
using System;
using UnityEngine;

public class AnimalBehaviourStimulation : AnimalBehaviourBase
{
    [SerializeField]
    protected AnimalPropType[] m_props = new AnimalPropType[0];

    [SerializeField]
    private float m_PlusValue = 0.05f;

    private GameObject m_additionalObject;

    public event Action<float> EventStimlationFinished;

    protected override void OnFinishBehaviourInner()
    {
        // Raised before the base finish runs and before the prop is destroyed.
        EventStimlationFinished.SafeInvoke(m_PlusValue);

        base.OnFinishBehaviourInner();

        Destroy(m_additionalObject);
        m_additionalObject = null;

        Resources.UnloadUnusedAssets();
    }

    protected void OnDisable()
    {
        if (m_additionalObject != null)
        {
            Destroy(m_additionalObject);
        }

        m_additionalObject = null;
    }

    protected override void Reset()
    {
        base.Reset();

        m_props = new AnimalPropType[0];
    }

    protected override void StartBehaviourInner()
    {
        base.StartBehaviourInner();

        // The float is truncated to an index, so it must stay below m_props.Length; for example,
        // 1.7 picks m_props[1].
        var index = (int)Animator.GetFloat(RandomParamNameHash);

        AnimalPropType propType = m_props[index];

        AnimalAge age = MainManager.Instance.AnimalInfo.AnimalAge;
        AnimalSex sex = MainManager.Instance.AnimalInfo.AnimalSex;
        AnimalAnimatedPropInfo animProp = SingletonGameObjectManual<BalanceManager>.Instance.LoadAnimalPropInfo<AnimalAnimatedPropInfo>(propType, age, sex);

        m_additionalObject = animProp.CreateProp(m_animalController.Root);

        // Copies the animal's local rotation, so the prop faces the same way.
        m_additionalObject.transform.localEulerAngles = m_animalController.Animal.transform.localEulerAngles;
    }

    protected override AudioClip GetCurrentAudioClip(int animStateHash)
    {
        return m_animalController.Sounds.GetRewardByState(animStateHash);
    }
}
