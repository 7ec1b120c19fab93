/*
 * Shows a progress value as an image fill and swaps among three sprites by range.
 */
using UnityEngine;


public class Indicator : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Image Progress;
	[SerializeField]
	private Sprite[] ProgressImages;

    void Awake()
    {
        Progress.fillAmount = 0;
    }

    public float GetCurrent()
    {
        return Progress.fillAmount;
    }

    public void SetProgress (float progress)
    {
        Progress.fillAmount = progress;

		Progress.sprite = GetSpriteByProgress(Progress.fillAmount);
    }

	/// <summary>
	/// Needs at least three sprites: 0.75 and up uses index 2, 0.35 up to 0.75 uses index 1, and
	/// anything lower uses index 0. For example, 0.5 picks index 1.
	/// </summary>
	private Sprite GetSpriteByProgress(float progress)
	{
		if( progress >= 0.75f ) { return ProgressImages[2]; }
		
		if( progress >= 0.35f ) { return ProgressImages[1]; }
		
		return ProgressImages[0];
	}
}
