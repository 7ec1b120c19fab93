/*
 * Exposes two public methods that play the Activate or Deactivate state of the assigned Animator.
 */
using UnityEngine;

public class InstrumentAnimator : MonoBehaviour {
	
    [SerializeField] private Animator InstAnimator; 
	
	public void PlayActivate() {
        InstAnimator.Play("Activate");
    }
	
	public void PlayDeactivate() {
        InstAnimator.Play("Deactivate");
    }
	
}
