/*
 * Asset that pairs an age and a sex with the AnimalIdentifier prefab to spawn;
 * BaseAnimalController instantiates that prefab after BalanceManager looks up the config by age
 * and sex.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AnimalIdentifierConfig", menuName = "Configs/Animal/Identifier")]
public class AnimalIdentifierConfig : ScriptableObject
{
    [SerializeField]
    private AnimalAge m_age;

    [SerializeField]
    private AnimalSex m_sex;

    [SerializeField]
    private AnimalIdentifier m_animalIndentifier;

    public AnimalAge Age
    {
        get { return m_age; }
    }

    public AnimalSex Sex
    {
        get { return m_sex; }
    }

    public AnimalIdentifier AnimalIdentifier
    {
        get { return m_animalIndentifier; }
    }
}
