using System;
using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// play behaviour
/// </summary>
public class AnimalBehaviourPlay : AnimalBehaviourHappines
{
    /// <summary>
    /// event triggers when play is done
    /// </summary>
    public event Action<ToyType, float> EventPlayFinished = delegate { };

    /// <summary>
    /// animation failling info
    /// </summary>
    [SerializeField]
    private BehaviourPlayFailInfo m_failInfo;

    /// <summary>
    /// current toy
    /// </summary>
    private ToyType m_toyType;

    /// <summary>
    /// get toy type
    /// </summary>
    /// <returns>toy type</returns>
    public ToyType GetToyType()
    {
        return m_toyType;
    }

    /// <summary>
    /// happiness charge
    /// </summary>
    protected override float HappinessCharge
    {
        get { return BalanceManager.Instance.ToyBalance.GetPlayIncrease(m_toyType); }
    }

    /// <summary>
    /// run process
    /// </summary>
    /// <param name="type">toy type to play</param>
    /// <returns>a run result</returns>
    public bool RunPlayAnimation(ToyType type)
    {
        m_toyType = type;

        return m_animalController.StartNewBehaviour(AnimalBehaviourType.HappinesPlay);
    }

    /// <summary>
    /// include denied conditions
    /// </summary>
    /// <returns>result</returns>
    public override bool IsDenied()
    {
        // The sleep need is read for the toy set before the call, which may differ from the toy
        // substituted below.
        float needSleepVal = BalanceManager.Instance.ToyBalance.GetSleepDecrease(m_toyType);
        float sleepVar = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);

        // check if animal has not enough sleep value for current toy
        if (sleepVar < needSleepVal)
        {
            return true;
        }

        // check if current toy is not bought will chose other toy
        if (!MainManager.Instance.AnimalInfo.IsToySelected(m_toyType))
        {
            bool haveToy = false;

            // cycle all toys and get first bought type
            BalanceManager mgr = BalanceManager.Instance;
            // Falls back to the first owned toy in balance order; m_toyType is changed as a side
            // effect.
            foreach (ToyType current in mgr.ToyTypes)
            {
                // check for buyed toy
                if (MainManager.Instance.AnimalInfo.IsToySelected(current))
                {
                    m_toyType = current;
                    haveToy = true;
                    break;
                }
            }

            // no one toys is bought
            if (!haveToy)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// do awake
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // set in random state current toy
        SetRandomToy();
    }

    /// <summary>
    /// initialization
    /// </summary>
    protected override void Reset()
    {
        base.Reset();
        m_failInfo = new BehaviourPlayFailInfo();
    }

    /// <summary>
    /// overrides to skip toy type
    /// </summary>
    /// <param name="propInfo">props</param>
    /// <returns>created prop</returns>
    protected override GameObject CreateProp(AnimalPropInfo propInfo)
    {
        if (AnimalPropTypeExtentions.IsToyBreakable(propInfo.PropType))
        {
            // Breakable toy props are built using the owned level of the current toy.
            int level = MainManager.Instance.AnimalInfo[m_toyType];
            AnimalBreakAnimatedPropInfo brk = (AnimalBreakAnimatedPropInfo)propInfo;
            
            return brk.CreateProp(m_animalController.Root, level);
        }

        return base.CreateProp(propInfo);
    }

    /// <summary>
    /// call when animal behaviour is started
    /// </summary>
    protected override void StartBehaviourInner()
    {
        m_isActive = true;

        AnimalAge age = MainManager.Instance.AnimalInfo.AnimalAge;
        // Toy types start at 1, mapping to animation index 0; the index equal to the toy count
        // selects the fail animation.
        int inRange = (int)m_toyType - 1;
        if (m_failInfo.IsChance(age, m_toyType))
        {
            inRange = BalanceManager.Instance.ToyTypes.Length;
            Animator.SetFloat(RandomParamNameHash, inRange);
        }
        else
        {
            Animator.SetFloat(RandomParamNameHash, inRange);
        }

        m_processCoroutine = StartCoroutine(BehaviourProcess());
    }

    /// <summary>
    /// on happiness beh done
    /// </summary>
    protected override void OnHappinessFinished()
    {
        base.OnHappinessFinished();

        float toySleepValue = BalanceManager.Instance.ToyBalance.GetSleepDecrease(m_toyType);
        EventPlayFinished(m_toyType, toySleepValue);
        
        // change current toy type
        SetRandomToy();
    }

    /// <summary>
    /// set in random way current toy type
    /// </summary>
    private void SetRandomToy()
    {
        // Assumed exclusive of the upper bound so the index stays within ToyTypes.
        int num = WelmeTix.RandomUtils.GetRangeEx(0, BalanceManager.Instance.ToyTypes.Length);
        m_toyType = BalanceManager.Instance.ToyTypes[num];
    }
}
