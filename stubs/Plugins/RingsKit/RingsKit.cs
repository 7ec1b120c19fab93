// Stand-in for "The Rings" mini-game template (GameManager, SgLib.ScoreManager): the state the game's tutorial and
// menu glue read and write; finishDrop is set when a ring is dropped, OnSwitchRing is raised when rings are switched.
using System;
using UnityEngine;

public class GameManager : MonoBehaviour
{
	public static GameManager instance;

	public bool isStopTimer;
	public bool finishDrop;
	public GameObject CurrentDotTutorial;
	public Action OnSwitchRing;

	private void Awake() { instance = this; }

	/// <summary>Deals the single ring of a tutorial drop step.</summary>
	public void CreateRingTutorial1() { finishDrop = false; }

	/// <summary>Deals the pair of rings of the tutorial switch step.</summary>
	public void CreateRingTutorial2() { finishDrop = false; }
}

namespace SgLib
{
	public class ScoreManager : MonoBehaviour
	{
		public static ScoreManager Instance;

		public int Score { get; set; }
		public int HighScore { get; set; }

		private void Awake() { Instance = this; }
	}
}
