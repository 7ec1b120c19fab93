using UnityEngine;
using UnityEngine.UI;

namespace BlockPuzzleGame {
	/// <summary>
	/// Unity adds an Image to this GameObject if one is not already present.
	/// </summary>
	[RequireComponent (typeof(Image))]
	public class ThemeSpriteHandler : MonoBehaviour {
		
		
		
	}
	
}
