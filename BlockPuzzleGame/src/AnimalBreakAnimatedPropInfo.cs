/*
 * Creates an animated toy prop and attaches a break listener that decides whether this prop
 * breaks.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BreakAnimatedProp", menuName = "Configs/Animal/BreakAnimatedProp")]
public class AnimalBreakAnimatedPropInfo : AnimalAnimatedPropInfo {
    public AnimalBreakAnimatedPropInfo() {
    }

    public GameObject CreateProp(Transform root, int count) {
        // The prop breaks when count is 1, or on every call when m_breakEveryHit is set.
        var isBroken = (count == 1 || m_breakEveryHit);
        var prop = CreateProp(root);
        var breaker = prop.AddComponent<AnimalBreakAnimPropListener>();
        breaker.SetBreakValue(PropType.ToToyType(), isBroken);
        return prop;
    }

    [SerializeField]
    private bool m_breakEveryHit;
}
