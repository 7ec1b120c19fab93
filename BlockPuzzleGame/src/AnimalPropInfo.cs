/*
 * Abstract asset base for animal props. It stores the age, sex and prop type set in the inspector
 * and leaves creating the prop under a given root to subclasses.
 */
using UnityEngine;

public abstract class AnimalPropInfo : ScriptableObject{
    public AnimalAge Age {
        get { return m_age; }
    }

    public AnimalSex Sex {
        get { return m_sex; }
    }

    public AnimalPropType PropType {
        get { return m_propType; }
    }

    public abstract GameObject CreateProp(Transform root);

    protected AnimalPropInfo() {
        
    }

    [SerializeField]
    private AnimalAge m_age;
    [SerializeField]
    private AnimalSex m_sex;
    [SerializeField]
    private AnimalPropType m_propType;
}
