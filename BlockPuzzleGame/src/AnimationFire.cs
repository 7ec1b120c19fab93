/*
 * Stores an animation state name and a flag, then plays that state on the object's Animator on
 * each enable, but only when the flag was set.
 */
using UnityEngine;


public class AnimationFire : MonoBehaviour
{
    private bool isFireOnStart;
    private string AnimationName;

    public void SetStartValues(bool isOnStart, string animationName)
    {
        isFireOnStart = isOnStart;
        AnimationName = animationName;
    }
    private void OnEnable()
    {
        if (isFireOnStart)
        {
            gameObject.GetComponent<Animator>().Play(AnimationName);
        }
    }
}
