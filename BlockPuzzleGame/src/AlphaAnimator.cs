/*
 * Fades the alpha of this object's renderer material to 0 or 1 over about one second, using a
 * coroutine. Each frame it writes a white colour that carries the interpolated alpha.
 */
using UnityEngine;
using System.Collections;

public class AlphaAnimator : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void AnimateView(bool isShow) {
        if (!isShow)
        {
            StartCoroutine(FadeTo(0.0f, 1.0f));
        }
        else
        {
            StartCoroutine(FadeTo(1.0f, 1.0f));
        }
    }
    
    IEnumerator FadeTo(float aValue, float aTime) {
        
        Renderer cub_color = ((Renderer)transform.GetComponent("Renderer"));
        float alpha = cub_color.material.color.a;
        
        // t grows by deltaTime / aTime. With aTime 1 at 60 fps, each step adds about 0.0167.
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / aTime) {
            Color newColor = new Color(1, 1, 1, Mathf.Lerp(alpha, aValue, t));
            cub_color.material.color = newColor;
            yield return null;
        }
        
    }
}
