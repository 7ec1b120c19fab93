/*
 * A red mark that the wadding tool fades. It reports an open wound on Start. Once it is the only
 * child under its parent, each wipe multiplies its alpha by 0.8, and below 0.4 it is destroyed and
 * reported as healed.
 */
using UnityEngine;

public class RedPoint : MonoBehaviour {

    Color opacityWound;

	void Start () {
        GameControll.Instance.WoundsInPaw(false);
    }

    public void WipeOff()
    {

        if (transform.parent.childCount <= 1) 
        {
            opacityWound = GetComponent<SpriteRenderer>().color;
            opacityWound.a *= 0.8f;
            GetComponent<SpriteRenderer>().color = opacityWound;
            // From alpha 1, four wipes give 0.41, and the fifth gives 0.33, which destroys the
            // mark.
            if (opacityWound.a < 0.4f)
            {
                Destroy(this.gameObject);
                GameControll.Instance.WoundsInPaw(true);
            }
        }
    }

}
