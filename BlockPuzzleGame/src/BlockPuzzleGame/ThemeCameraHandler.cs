using UnityEngine;

namespace BlockPuzzleGame {
	/// <summary>
	/// Unity adds a Camera to this GameObject if one is not already present.
	/// </summary>
	[RequireComponent (typeof(Camera))]
	public class ThemeCameraHandler : MonoBehaviour {		
		
	}
	
}
