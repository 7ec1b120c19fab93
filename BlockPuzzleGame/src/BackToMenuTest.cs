using SgLib;
using WelmeTix;
using UnityEngine;

public class BackToMenuTest : MonoBehaviour
{
    public SoundObject sound;
    private void OnDestroy()
    {
        sound.StopMusic();
    }
    private void Start()
    {
        sound.PlayMusic(0);
    }

    public void BackToMenu()
    {
        // The profile is written only when this run's score equals the high score.
        if (ScoreManager.Instance.Score == ScoreManager.Instance.HighScore)
        {
            ScoreManager.Instance.HighScore = ScoreManager.Instance.Score;
            SingletonManual<Profile>.Instance.MiniGamesSettings.TheRingsHighScore = ScoreManager.Instance.HighScore;
        }
        LoadManager.LoadLevelFromLoader(SceneNames.MiniGames, 30f);
    }
}
