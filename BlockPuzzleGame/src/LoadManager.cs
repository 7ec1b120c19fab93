using System;
using UnityEngine;
using UnityEngine.SceneManagement;



public class LoadManager : MonoBehaviour
{
	#region   !!Scene analytics!!

	/// <summary>
	/// Both stay Unknown until SetFirstLevel or one of the load methods assigns them.
	/// </summary>
	static LoadManager()
	{
		CurrentScene = SceneNames.Unknown;
		PreviousScene = SceneNames.Unknown;
	}

	public static SceneNames MainSceneName
	{
		get
		{
			return WelmeTix.SingletonManual<Profile>.Instance.AccountSettings.IsARRoom ? SceneNames.ARRoom : SceneNames.MainGame;
		}
	}

	public static SceneNames CurrentScene
	{
		get
		{
			return _currentScene;
		}
		// Every assignment logs a screen view, so assign it only on real scene changes.
		private set
		{
			WelmeTix.Singleton<AnalyticsManager>.Instance.LogScreen(value);
			_currentScene = value;
		}
	}
	public static SceneNames _currentScene;

	public static SceneNames PreviousScene
	{
		get
		{
			return _previousScene;
		}
		private set
		{
			_previousScene = value;
		}
	}
	public static SceneNames _previousScene;

	public static void SetFirstLevel()
	{
		string sceneName = SceneManager.GetActiveScene().name;
		// Enum.Parse throws if the active scene's name is not a SceneNames member.
		SceneNames currentScene = (SceneNames)Enum.Parse(typeof(SceneNames), sceneName);
		CurrentScene = currentScene;
	}

	public static void LoadFirstLevel(float loadSpeed = 15f)
	{
        #region Загрузка набора возраста
        AnimalAge age = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge;
        bool needLoadAssetBundleAge = ResourceManager.IsNeedLoadAssetBundleForAge(age);
        if (needLoadAssetBundleAge)
		{
			// Age bundles are needed if the teenager, the adult or the old file is missing.
			needLoadAssetBundleAge = AssetBundleDownloader.IsAssetBundleFileNotExist(AssetBundleType.AgeTeenager) ||
				AssetBundleDownloader.IsAssetBundleFileNotExist(AssetBundleType.AgeAdult) ||
				AssetBundleDownloader.IsAssetBundleFileNotExist(AssetBundleType.AgeOld);
		}
        #endregion

        #region Загрузка комнаты
        bool needLoadAssetBundleRoom = ResourceManager.IsNeedLoadAssetBundleRoom();
		if (needLoadAssetBundleRoom)
		{
			// The room bundle is needed only when props or the AR room require it and its file is
			// absent.
			needLoadAssetBundleRoom = WelmeTix.SingletonManual<Profile>.Instance.RoomSettings.IsNeedDownloadRoomProps ||
				WelmeTix.SingletonManual<MainManager>.Instance.AccountInfo.IsARRoomNeedAssetBundle;
			if (needLoadAssetBundleRoom)
			{
				needLoadAssetBundleRoom = AssetBundleDownloader.IsAssetBundleFileNotExist(AssetBundleType.Room);
			}
		}
        #endregion

        if (needLoadAssetBundleAge || needLoadAssetBundleRoom)
		{
			Load(SceneNames.AssetBundleDownloader);
		}
		else
		{
			LoadLevelFromLoader(MainSceneName, loadSpeed);
		}
	}

	public static void LoadLevelFromLoader(SceneNames sceneName, float loadSpeed = 15f)
	{
		// CurrentScene records the target scene, not the loader scene that actually opens.
		PreviousScene = CurrentScene;
		LoadService.SetLoadingParamets(sceneName, loadSpeed);
		SceneManager.LoadScene(SceneNames.SceneLoader.ToString());
		CurrentScene = sceneName;
	}

	public static void LoadFromEmpty(SceneNames sceneName)
	{
		PreviousScene = CurrentScene;
        // Speed 0 makes LoadService load the target at once, with no progress bar.
        LoadService.SetLoadingParamets(sceneName, 0);
        SceneManager.LoadScene(SceneNames.EmptyLoader.ToString());
        CurrentScene = sceneName;
	}

	public static void Load(SceneNames sceneName)
	{
		PreviousScene = CurrentScene;
		
		SceneManager.LoadScene(sceneName.ToString());
		CurrentScene = sceneName;
	}

	public static void ReloadCurrent()
	{
		SceneManager.LoadScene(CurrentScene.ToString());
	}
	#endregion

}
