using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;


public class LoadService : MonoBehaviour
{
    #region Properties



    #endregion 

    #region Fields

    [Header("Loading UI")]
    [SerializeField]
    private Text m_InfoLabel = null;
    [SerializeField]
    private Image m_LoadingProgress = null;

    /// <summary>
    /// These are static, so values set before the loader scene opens reach the new instance.
    /// </summary>
    private static float LoadSpeed = 0;

    AsyncOperation asOp;

    private float loading_progress = 0;
    private int roundLoad;
    #endregion

    #region UnityMethods

    private static SceneNames LoadScene = SceneNames.MainGame;

    private void Start()
    {
        Initialize();
    }

    protected virtual void Initialize()
    {
        if (LoadSpeed == 0)
        {
            SceneManager.LoadScene(LoadScene.ToString());
            return;
        }

        asOp = SceneManager.LoadSceneAsync(LoadScene.ToString());
        if (asOp == null)
        {
            Debug.LogError("Scene " + LoadScene + " don't find");
            Destroy(gameObject);
            return;
        }
        // Activation is held back until the timed progress reaches 100; see OnGUI.
        asOp.allowSceneActivation = false;

        m_InfoLabel.text = GetInfoSting(LoadScene);
    }

    private void OnGUI()
    {
        if (LoadSpeed == 0)
        {
            return;
        }
        if (loading_progress > 100)
        {
            loading_progress = 100;
        }
        else
        {
            // At speed 15, progress reaches 100 after about 6.7 seconds, however fast the real
            // load is.
            loading_progress += Time.deltaTime * LoadSpeed;
            roundLoad = Mathf.RoundToInt(loading_progress);
        }

        // Unity's async progress stops at 0.9 while activation is disallowed, so a value near 0.9
        // means loaded.
        if (Math.Abs(asOp.progress - 0.9) < 0.05f && roundLoad >= 100)
        {
            asOp.allowSceneActivation = true;
        }
        
        if (asOp != null)
        {
            m_LoadingProgress.fillAmount = loading_progress / 100.0f + 0.1f;
        }
    }


    #endregion

    #region Private methods
    private string GetInfoSting(SceneNames sceneName)
    {
        return GetRandomLabel();
    }

    private string GetRandomLabel()
    {
        // The integer Range excludes 16; after remapping, the possible keys are 1-5, 7-11, 14 and
        // 16.
        int val = UnityEngine.Random.Range(1, 16);
        //хардкод для лоадинга
        if (val == 6 || val == 15)
        {
            val++;
        }
        if (val == 12 || val == 13)
        {
            val = 11;
        }
        return WelmeTix.Singleton<LocalizationService>.Instance.GetTextByKey("loadtip_" + val);
    }


    #endregion

    #region Public methods
    public static void SetLoadingParamets(SceneNames sceneName, float loadSpeed = 8f)
    {
        LoadScene = sceneName;
        LoadSpeed = loadSpeed;
    }

    #endregion
}
