using System.Collections.Generic;
using UnityEngine;

namespace BlockPuzzleGame {
	[System.Serializable]
	public class colorData {
		public BlockColorName blockColorName;
		public Color color;
	}
	

	public class GameBlockColors : MonoBehaviour {
		public static GameBlockColors instance;

		public List<colorData> DarkThemeBlockColorData = new  List<colorData>();
		public List<colorData> LightThemeBlockColorData = new List<colorData>();
		

		/// <summary>
		/// The first instance is kept as the shared one; any later duplicate destroys its whole
		/// GameObject.
		/// </summary>
		private void Awake()
		{
			if(instance == null)
			{
				instance = this;
			}else
			{
				Destroy(this.gameObject);
			}
		}
		
	}
	
	
}
