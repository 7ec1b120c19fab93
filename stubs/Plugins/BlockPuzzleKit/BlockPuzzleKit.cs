// Stand-in for the block-puzzle template kit that BlockPuzzleController and the BlockPuzzleGame screens drive: the
// screen stack (GameController, WindowTransition), input debounce (InputManager), the board, tray and score
// (BlockManager, BlockTrayManager, GamePlay, GameDataManager), the tutorial hook (ClassicHelp_Gameplay) and the
// toggle-button base. The score is handed to BlockPuzzleController, which keeps the game's own score and rewards.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BlockPuzzleGame
{
	/// <summary>A board cell.</summary>
	public class BlockData
	{
		public int rowId;
		public int columnId;
		public GameObject block;
	}

	/// <summary>Screen stack: screens are spawned by name from Resources/Prefabs/UIScreens and closed from the top.</summary>
	public class GameController : MonoBehaviour
	{
		public static GameController instance;
		public Stack<GameObject> WindowStack = new Stack<GameObject>();

		private void Awake() { instance = this; }

		public void SpawnUIScreen(string name, bool doAddToStack)
		{
			GameObject prefab = Resources.Load<GameObject>("Prefabs/UIScreens/" + name);
			GameObject screen = prefab != null ? Instantiate(prefab) : new GameObject();
			screen.name = name;
			screen.transform.SetParent(transform, false);
			if (doAddToStack)
			{
				WindowStack.Push(screen);
			}
			screen.OnWindowLoad();
		}

		public void OnCloseButtonPressed()
		{
			if (WindowStack.Count == 0)
			{
				return;
			}
			GameObject top = WindowStack.Pop();
			if (!top.OnWindowRemove())
			{
				Destroy(top);
			}
		}
	}

	/// <summary>Open/close hook of a screen; closing destroys it.</summary>
	public class WindowTransition : MonoBehaviour
	{
		public void OnWindowAdded() { gameObject.SetActive(true); }
		public void OnWindowRemove() { Destroy(gameObject); }
	}

	/// <summary>Debounces taps: after an accepted tap further taps are refused for the given delay.</summary>
	public class InputManager : MonoBehaviour
	{
		public static InputManager instance;
		private float m_blockedUntil;

		private void Awake() { instance = this; }

		public bool canInput(float delay, bool disableOnAvailable)
		{
			if (Time.time < m_blockedUntil)
			{
				return false;
			}
			if (disableOnAvailable)
			{
				m_blockedUntil = Time.time + delay;
			}
			return true;
		}

		public void AddButtonTouchEffect() { }
	}

	public class GameDataManager : MonoBehaviour
	{
		public static GameDataManager instance;
		public int isHelpRunning;

		private void Awake() { instance = this; }

		/// <summary>Clears the help flag; the stand-in keeps no saved board.</summary>
		public void ResetGameData() { isHelpRunning = 0; }
	}

	/// <summary>The board's cells.</summary>
	public class BlockManager : MonoBehaviour
	{
		public static BlockManager instance;
		public List<BlockData> BlockList = new List<BlockData>();

		private void Awake() { instance = this; }
	}

	/// <summary>The tray: three slots under blockContainer, dealt from the piece prefabs in blockList.</summary>
	public class BlockTrayManager : MonoBehaviour
	{
		public static BlockTrayManager instance;
		public Transform blockContainer;
		public List<Transform> blockList = new List<Transform>();

		private void Awake() { instance = this; }

		/// <summary>Empties the tray slots for a new round (the score is restarted by BlockPuzzleController).</summary>
		public void ResetGame()
		{
			foreach (Transform slot in blockContainer)
			{
				for (int i = slot.childCount - 1; i >= 0; i--)
				{
					Destroy(slot.GetChild(i).gameObject);
				}
			}
		}
	}

	/// <summary>The running game: its score (reported to BlockPuzzleController) and pause state.</summary>
	public class GamePlay : MonoBehaviour
	{
		public static GamePlay instance;
		public static GameMode GamePlayMode;

		private int m_score;

		public bool IsPaused { get; private set; }

		public int Score
		{
			get { return m_score; }
			set
			{
				m_score = value;
				if (BlockPuzzleController.runtime != null)
				{
					BlockPuzzleController.runtime.SetCurrentScore(value);
				}
			}
		}

		private void Awake() { instance = this; }

		public void TogglePauseGame(bool isPause) { IsPaused = isPause; }
	}

	/// <summary>Classic-board tutorial; raises OnTutorialComplete when done (the hex tutorial raises it too).</summary>
	public class ClassicHelp_Gameplay : MonoBehaviour
	{
		public static Action OnTutorialComplete;
	}

	/// <summary>Base of the music and sound toggles.</summary>
	public class ToggleButton : MonoBehaviour
	{
		public Image btnToggleGraphics;
		protected Vector2 btnToggleGraphicsPosition;

		public virtual void OnToggleStatusChanged(bool status) { }
	}
}
