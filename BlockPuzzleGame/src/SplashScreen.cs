using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour {
    public static string LoadScene = "MainScene";
    public static float LoadSpeed = 8f;
    public static string InfoText = string.Empty;

    public Text InfoLabel;
    public Text LoadingProgress;
    public Image LoadingImage;

    public string StartLoadScene;

    private AsyncOperation AsOp;
    float loading_progress = 0f;
    int Round_load;

    void Start()
    {
        var load_scene = LoadScene;
        // A non-empty StartLoadScene on this instance overrides the static LoadScene.
        if(!string.IsNullOrEmpty(StartLoadScene))
        {
            load_scene = StartLoadScene;
        }
        AsOp = SceneManager.LoadSceneAsync(load_scene);
        // The scene loads in the background but is held until the fill completes.
        AsOp.allowSceneActivation = false;
        if (!string.IsNullOrEmpty(InfoText))
            InfoLabel.text = InfoText;
    }
    //Watches for when the Async Op is done.  Then ends the Loading Screen.
   void OnGUI()
    {
        if (loading_progress <= 100)
        {
            // Advances by LoadSpeed times deltaTime; at 8, reaching 100 takes 12.5 seconds of
            // deltaTime.
            loading_progress += (Time.deltaTime * LoadSpeed);
            Round_load = Mathf.RoundToInt(loading_progress);
        }
        else
        {
            loading_progress = 100f;
        }

        // With activation held, Unity stops progress at 0.9, so both the real load and the bar
        // must finish.
        if (Math.Abs(AsOp.progress - 0.9) < 0.05 && Round_load >= 100)
        {
            AsOp.allowSceneActivation = true;
        }

        if (AsOp != null)
        {
            // The fill shrinks from 1 to 0 as progress goes from 0 to 100.
            LoadingImage.fillAmount = 1 - (loading_progress) / 100;
        }
    }
}
