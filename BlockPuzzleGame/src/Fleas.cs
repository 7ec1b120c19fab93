/*
 * A flea on the dog whose state the lens sets to viewed and resets to activate; the catcher only
 * takes viewed fleas. Catch and LoseViewed drive its animator.
 */
using UnityEngine;

public class Fleas : MonoBehaviour
{
    public Animator fleasAnimator;

    [SerializeField]
	private FleasType m_FleasType;

	private Color opacityWound;

    void Start()
	{
		m_FleasType = FleasType.activate;
		// Each flea adds one to the controller's count of fleas left, so Instance must already be
		// set by the controller's Awake.
		FleasGameControll.Instance.FleasOnDog (false);
    }

	public void Catch()
	{
		fleasAnimator.Play ("Empty");
	}

	public void LoseViewed()
	{
		m_FleasType = FleasType.activate;
		fleasAnimator.Play ("Idle");
    }

	public void Viewed() {
		m_FleasType = FleasType.viewed;
    }

	public FleasType GetFleasType {
		get {
			return m_FleasType;
		}
	}

	public enum FleasType {
        activate,
        viewed,
        catched
    } 
}
