/*
 * Every frame, copies GameManagerCosmoDog's static current score and high score into the HUD,
 * pause and game-over texts. The panel texts are prefixed with the localized "CurScore" and
 * "HighScore" labels.
 */
using WelmeTix;
using UnityEngine;

public class UIManagerCosmoDog : MonoBehaviour
{
    public UnityEngine.UI.Text currentScoreCanvas;

    public UnityEngine.UI.Text currentScorePauseCanvas;

    public UnityEngine.UI.Text highScorePauseCanvas;

    public UnityEngine.UI.Text currentScoreGameOverCanvas;

    public UnityEngine.UI.Text highScoreGameoOverCanvas;

    void Update()
    {
        currentScoreCanvas.text = GameManagerCosmoDog.currentScore.ToString();

        // Texts on hidden canvases are refreshed as well, so they are already correct when those
        // canvases are shown.
        currentScorePauseCanvas.text = string.Format("{0}: {1}", Singleton<LocalizationService>.Instance.GetTextByKey("CurScore"), GameManagerCosmoDog.currentScore);

        currentScoreGameOverCanvas.text = string.Format("{0}: {1}", Singleton<LocalizationService>.Instance.GetTextByKey("CurScore"), GameManagerCosmoDog.currentScore);

        highScorePauseCanvas.text = string.Format("{0}: {1}", Singleton<LocalizationService>.Instance.GetTextByKey("HighScore"), GameManagerCosmoDog.highScore);

        highScoreGameoOverCanvas.text = string.Format("{0}: {1}", Singleton<LocalizationService>.Instance.GetTextByKey("HighScore"), GameManagerCosmoDog.highScore);
    }
}
