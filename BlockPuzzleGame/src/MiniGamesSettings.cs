using UnityEngine;

public class MiniGamesSettings
{
    public int BubbleShooterHighScore { get; set; }

    public int BubbleShooterTutorial { get; set; }

    public int TheRingsHighScore { get; set; }

    public int TheRingsTutorial { get; set; }

	public int CosmoDogHighScore { get; set; }

	public int CosmoDogTutorial { get; set; }

	public int CannonBurgerHighScore { get; set; }

	public int CannonBurgerTutorial { get; set; }

	public int DishDefenseHighScore { get; set; }

	public int DishDefenseTutorial { get; set; }

	public int BonusAttackHighScore { get; set; }

	public int BonusAttackTutorial { get; set; }

	public int BlockPuzzleTutorial { get; set; }

	public int BlockPuzzleHighScore { get; set; }

	public int HexPuzzleTutorial { get; set; }

	public int HexPuzzleHighScore { get; set; }

	/// <summary>
	/// Only Load reads these as fallbacks; changing them never alters values already saved.
	/// </summary>
	public int DefaultBubbleHighScore;
    public int DefaultTheRingsHighScore;

	public int DefaultBonusAttackHighScore;
    public int DefaultBonusAttackTutorial;

	public int DefaultDishDefenseHighScore;
    public int DefaultDishDefenseTutorial;

    public int DefaultBubbleTutorial;
    public int DefaultTheRingsTutorial;

	public int DefaultCosmoDogTutorial;

	public int DefaultCosmoDogHighScore;

	public int DefaultCannonBurgerTutorial;

	public int DefaultCannonBurgerHighScore;

	public int DefaultBlockPuzzleTutorial;

	public int DefaultBlockPuzzleHighScore;

    /// <summary>
    /// The key strings identify each stored value; renaming one makes Load miss the old entry and
    /// fall back to the default.
    /// </summary>
    private const string BubbleScoreKey = "HighScoreBubble";
    private const string RingsScoreKey = "HighScoreTheRings";

	private const string DishDefenseScoreKey = "HighScoreDishDefense";
	private const string DishDefenseTutorialKey = "TutorialKeyDishDefense";

	private const string BubbleTutorialKey = "BubbleTutorialKey";
	private const string RingsTutorialKey = "RingsTutorialKey";

	private const string BonusAttackScoreKey = "HighScoreBonusAttack";
	private const string BonusAttackTutorialKey = "BonusAttackTutorialKey";

	private const string CosmoDogScoreKey = "HighScoreCosmoDog";
	private const string CosmoDogTutorialKey = "CosmoDogTutorialKey";

	private const string CannonBurgerScoreKey = "HighScoreCannonBurger";
	private const string CannonBurgerTutorialKey = "CannonBurgerTutorialKey";

	/// <summary>
	/// These two are public, so other code can read or write the block puzzle entries directly.
	/// </summary>
	public const string BlockPuzzleTutorialKey = "BlockPuzzleTutorialKey";
	public const string BlockPuzzleHighScoreKey = "BlockPuzzleHighScoreKey";

	/// <summary>
	/// Each value comes from its key, or from the matching Default field when nothing is saved yet,
	/// so Default fields must be set before Load.
	/// </summary>
	public void Load(PlayerPrefsImpl prefsImpl)
    {
        BubbleShooterHighScore = prefsImpl.GetInt32(BubbleScoreKey, DefaultBubbleHighScore);
        TheRingsHighScore = prefsImpl.GetInt32(RingsScoreKey, DefaultTheRingsHighScore);

        TheRingsTutorial = prefsImpl.GetInt32(RingsTutorialKey, DefaultTheRingsTutorial);
        BubbleShooterTutorial = prefsImpl.GetInt32(BubbleTutorialKey, DefaultBubbleTutorial);

		CosmoDogHighScore = prefsImpl.GetInt32(CosmoDogScoreKey, DefaultCosmoDogHighScore);
		CosmoDogTutorial = prefsImpl.GetInt32(CosmoDogTutorialKey, DefaultCosmoDogTutorial);

		CannonBurgerHighScore = prefsImpl.GetInt32(CannonBurgerScoreKey, DefaultCannonBurgerHighScore);
		CannonBurgerTutorial = prefsImpl.GetInt32(CannonBurgerTutorialKey, DefaultCannonBurgerTutorial);
		DishDefenseHighScore = prefsImpl.GetInt32(DishDefenseScoreKey, DefaultDishDefenseHighScore);
		DishDefenseTutorial = prefsImpl.GetInt32(DishDefenseTutorialKey, DefaultDishDefenseTutorial);
		BonusAttackHighScore = prefsImpl.GetInt32(BonusAttackScoreKey, DefaultBonusAttackHighScore);
		BonusAttackTutorial = prefsImpl.GetInt32(BonusAttackTutorialKey, DefaultBonusAttackTutorial);

		BlockPuzzleTutorial = prefsImpl.GetInt32(BlockPuzzleTutorialKey, DefaultBlockPuzzleTutorial);
		BlockPuzzleHighScore = prefsImpl.GetInt32(BlockPuzzleHighScoreKey, DefaultBlockPuzzleHighScore);


		// The hex puzzle has no preset default field, so a missing key yields 0. These literal
		// keys must match the ones in Save character for character.
		HexPuzzleHighScore = prefsImpl.GetInt32("HexPuzzleHighScoreKey",0);
		HexPuzzleTutorial = prefsImpl.GetInt32("HexPuzzleTutorialKey",0);
	}

	/// <summary>
	/// Writes every value, including defaults Load filled in, so after one Save the defaults no
	/// longer apply to those keys.
	/// </summary>
	public void Save(PlayerPrefsImpl prefsImpl)
    {
		prefsImpl.SetInt32(BubbleScoreKey, BubbleShooterHighScore);
		prefsImpl.SetInt32(RingsScoreKey, TheRingsHighScore);

        prefsImpl.SetInt32(BubbleTutorialKey, BubbleShooterTutorial);
		prefsImpl.SetInt32(RingsTutorialKey, TheRingsTutorial);

		prefsImpl.SetInt32(CosmoDogTutorialKey, CosmoDogTutorial);
		prefsImpl.SetInt32(CosmoDogScoreKey, CosmoDogHighScore);

		prefsImpl.SetInt32(CannonBurgerTutorialKey, CannonBurgerTutorial);
		prefsImpl.SetInt32(CannonBurgerScoreKey, CannonBurgerHighScore);

		prefsImpl.SetInt32(DishDefenseTutorialKey, DishDefenseTutorial);
		prefsImpl.SetInt32(DishDefenseScoreKey, DishDefenseHighScore);

		prefsImpl.SetInt32(BonusAttackTutorialKey, BonusAttackTutorial);
		prefsImpl.SetInt32(BonusAttackScoreKey, BonusAttackHighScore);

		prefsImpl.SetInt32(BlockPuzzleTutorialKey, BlockPuzzleTutorial);
		prefsImpl.SetInt32(BlockPuzzleHighScoreKey, BlockPuzzleHighScore);

		prefsImpl.SetInt32("HexPuzzleHighScoreKey", HexPuzzleHighScore);
		prefsImpl.SetInt32("HexPuzzleTutorialKey" ,HexPuzzleTutorial);

	}
}
