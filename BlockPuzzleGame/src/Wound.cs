/*
 * A wound on the paw, either a splinter or mud. It reports an open wound on Start. Each wipe
 * multiplies its alpha by 0.8, and once alpha falls below 0.2 the wound is destroyed and reported
 * as healed.
 */
using UnityEngine;

public class Wound : MonoBehaviour {

    [SerializeField]    Wounds m_IsWound;

    public Wounds IsWound
    {
        get { return m_IsWound; }
    }

    public enum Wounds
    {
        splinter, mud
    }
    Color opacityWound;
	void Start () {
        GameControll.Instance.WoundsInPaw(false);
	}

    public void WipeOff() 
    {
        opacityWound = GetComponent<SpriteRenderer>().color;
        opacityWound.a *=  0.8f ;
        GetComponent<SpriteRenderer>().color = opacityWound;
        // From alpha 1, seven wipes give 0.21, and the eighth gives 0.17, which removes the wound.
        if(opacityWound.a < 0.2f)
        {
            Destroy(this.gameObject);
            GameControll.Instance.WoundsInPaw(true);
        }
    }

	
}
