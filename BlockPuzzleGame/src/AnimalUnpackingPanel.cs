/*
 * Shows the animal creation screen. While it exists, AR, the game menu and the scene light are
 * switched off. When the skin view exits with a choice, the sex, skin and name go to the animal
 * data and the profile is saved. The window then closes itself, and OnDestroy restores what Awake
 * switched off and reactivates the player animal.
 */
using System.Linq;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Основная панель 
/// </summary>
public class AnimalUnpackingPanel : WindowBehavior
{
    [SerializeField]
    private Transform m_root;
    [SerializeField]
    private AnimalCustomisingSexSkinView m_skinView;

    public override bool IsSharedCanvas
    {
        get { return false; }
    }

    AnimalSkinType m_skinType = AnimalSkinType.Skin1;
    AnimalSex m_animalSex = AnimalSex.Male;
    private GameObject SceneLight;
    protected void Awake()
    {
        // Detached to the scene root, so it is not destroyed with the panel; OnDestroy destroys it
        // explicitly.
        m_root.SetParent(null);
        m_root.localPosition = Vector3.zero;
        m_root.localRotation = Quaternion.identity;
        m_root.localScale = Vector3.one;

        MainManager.Instance.ARController.IsAREnabled = false;
        GameMenuUI.Instance.gameObject.SetActive(false);

        m_skinView.EventExited += OnSkinClosed;
        SceneLight = GameObject.FindGameObjectsWithTag("light").FirstOrDefault();
        if (SceneLight)
        {
            SceneLight.SetActive(false);
        }
    }

    protected void OnDestroy()
    {
        if (m_root != null)
        {
            Destroy(m_root.gameObject);
        }
        m_skinView.EventExited -= OnSkinClosed;

        if (GameMenuUI.Instance != null)
        {
            GameMenuUI.Instance.gameObject.SetActive(true);
        }
        if (MainManager.Instance.ARController != null)
        {
            MainManager.Instance.ARController.IsAREnabled = true;
        }
        if (SceneLight)
        {
            SceneLight.SetActive(true);
        }
        MainManager.Instance.AnimalManager.SetPlayerActive(true);
    }

    protected void Reset()
    {
        m_root = null;
        m_skinView = null;
    }

    private void  OnSkinClosed(AnimalSex animalSex, AnimalSkinType skinType, string animalName)
    {
        m_animalSex = animalSex;
        m_skinType = skinType;
        m_skinView.gameObject.SetActive(false);

        // First throws if no keyword has the Name type.
        var nameWord = MainManager.Instance.AnimalInfo.KeyWords.First(t => t.WordType == KeyWordType.Name);
        nameWord.UserWord = animalName;

        MainManager.Instance.AnimalInfo.AnimalSex = m_animalSex;
        MainManager.Instance.AnimalInfo.AnimalSkinType = m_skinType;

        SingletonManual<Profile>.Instance.TutorialSettings.IsAnimalCreated = true;
        SingletonManual<Profile>.Instance.Save();

        MainManager.Instance.AnimalManager.ReloadPlayerAnimal();
        // Raises the close event, which lets WindowController destroy this panel and so run
        // OnDestroy.
        HideWindow();
    }
}
