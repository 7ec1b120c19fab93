/*
 * Builds an animated prop by instantiating the configured Animator under a root and giving it the
 * configured controller. It then zeroes the prop's local transform and moves the whole hierarchy
 * onto the root's layer.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AnimatedProp", menuName = "Configs/Animal/AnimatedProp")]
public class AnimalAnimatedPropInfo : AnimalPropInfo {
    public AnimalAnimatedPropInfo() {
    }

    public override GameObject CreateProp(Transform root) {
        var animator = Instantiate(m_animator, root);
        // AlwaysAnimate keeps the animation running even when the prop is off screen.
        animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        animator.runtimeAnimatorController = m_controller;
        animator.transform.localPosition = Vector3.zero;
        animator.transform.localRotation = Quaternion.identity;
        animator.transform.localScale = Vector3.one;
        SetLayerRecursively(animator.gameObject, root.gameObject.layer);
        return animator.gameObject;
    }

    [SerializeField]
    private Animator m_animator;
    [SerializeField]
    private RuntimeAnimatorController m_controller;

    /// <summary>
    /// Walks the child transforms depth-first; a null object is ignored.
    /// </summary>
    protected void SetLayerRecursively(GameObject obj, int newLayer) {
        if(obj == null)
            return;

        obj.layer = newLayer;

        foreach(Transform child in obj.transform)
            SetLayerRecursively(child.gameObject, newLayer);
    }
}
