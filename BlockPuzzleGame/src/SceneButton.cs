/*
 * Opens a minigame scene from its button once the animal has reached UnLockLevel. Locked buttons
 * are tinted gray, show a lock icon and get no click listener.
 */
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class SceneButton : MonoBehaviour
{
    public SceneNames SceneName;
    public Button OpenScene;
    public int UnLockLevel;
    public Image Icon;
    public GameObject LockIcon;

    private bool isLock;

	// Use this for initialization
	void Start ()
    {
	    if(Singleton<ExperienceManager>.Instance.AnimalLevel >= UnLockLevel)
	    {
	        OpenScene.onClick.AddListener(OnClickButton);
	    }
	    else
	    {
	        isLock = true;
            Icon.color = new Color(0.8f,0.8f,0.8f);
            LockIcon.SetActive(true);
	    }
	}

	private void OnClickButton()
	{
	    if (isLock)
	    {
	        return;
	    }
        // Only the first click across all scene buttons loads a scene, until MiniGamesUI resets
        // the flag.
        if (MiniGamesUI.SelectMiniGame)
        {
            return;
        }
	    MiniGamesUI.SelectMiniGame = true;
        LoadManager.LoadLevelFromLoader(SceneName, 15f);

	}
}
