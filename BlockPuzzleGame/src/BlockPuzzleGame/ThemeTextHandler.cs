using UnityEngine;
using UnityEngine.UI;

namespace BlockPuzzleGame {
	/// <summary>
	/// Unity adds a Text to this GameObject if one is not already present.
	/// </summary>
	[RequireComponent (typeof(Text))]
	public class ThemeTextHandler : MonoBehaviour {
		

	}
	
}
