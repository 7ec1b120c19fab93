/*
 * Serialized rule that links each animal age to one toy type and rolls a chance for that pairing.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public struct BehaviourPlayFailInfo {
    public bool IsChance(AnimalAge age, ToyType toyType) {
        // First throws if no entry has the given age. The roll happens only when the toy matches,
        // so an m_chance of 0.3 returns true about 30% of the time.
        return m_ageIndexes.First(t => t.Age == age).ToyType == toyType && UnityEngine.Random.Range(0f, 1f) <= m_chance;
    }

    [SerializeField]
    private AgeRandomIndex[] m_ageIndexes;
    [SerializeField]
    private float m_chance;

    [Serializable]
    private struct AgeRandomIndex {
        public AnimalAge Age {
            get { return m_age; }
        }

        public ToyType ToyType {
            get { return m_toyType; }
        }

        #region private

        [SerializeField]
        private AnimalAge m_age;
        [SerializeField]
        private ToyType m_toyType;

        #endregion
    }


}
