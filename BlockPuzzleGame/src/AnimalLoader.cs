/*
 * Spawns the player animal for the stored age and reacts to later age changes. Start reads the
 * age, and LoadAnimalByAge either instantiates the prototype at once or first loads that age's
 * asset bundle and instantiates from the callback. EventAnimalLoaded then fires with the new
 * controller. An age change shows a message board whose callback hides the animal, unloads the
 * bundle this loader recorded and reloads the first level.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using WelmeTix;

public class AnimalLoader : MonoBehaviour
{
    public event Action<BaseAnimalController> EventAnimalLoaded;
    [SerializeField]
    private BaseAnimalController m_animalPrototype;
    [SerializeField]
    private Boolean m_LoadAndTransformToThis;
    [SerializeField]
    private Transform m_parent;

    private BaseAnimalController m_loadedAnimal;
    /// <summary>
    /// Set only when the current age needs a bundle; null means there is nothing to unload on an
    /// age change.
    /// </summary>
    private AssetBundleType? m_ageBundle;

    protected void Awake()
    {

    }

    protected void Start()
    {
        AnimalAge age = MainManager.Instance.AnimalInfo.AnimalAge;

        this.LoadAnimalByAge(age);

        ExperienceManager.Instance.EventAgeChanged += OnAnimalAgeChanged;
        ExperienceManager.Instance.EventAgeForceChanged += OnAnimalAgeForceChanged;
    }

    protected void OnDestroy()
    {
        ExperienceManager.Instance.EventAgeForceChanged -= OnAnimalAgeForceChanged;
        ExperienceManager.Instance.EventAgeChanged -= OnAnimalAgeChanged;
    }

    protected void Reset()
    {
        m_animalPrototype = null;
    }

    private void LoadAnimalByAge(AnimalAge age)
    {
        if (!ResourceManager.IsNeedLoadAssetBundleForAge(age))
        {
            LoadAnimalController();
            return;
        }

        // Recorded before the loaded check, so the bundle is still unloaded later even when it was
        // already loaded elsewhere.
        m_ageBundle = age.ToBundleType();

        if (WelmeTix.SingletonManual<ResourceManager>.Instance.IsAssetBundleLoaded(m_ageBundle.Value))
        {
            LoadAnimalController();
            return;
        }

        WelmeTix.SingletonManual<ResourceManager>.Instance.LoadAssetBundle(m_ageBundle.Value, OnAgeAssetBundleLoaded);
    }

    private void LoadAnimalController()
    {
        // Spawned at the origin; SetActive(true) makes the copy active whatever the prototype's
        // own active state.
        m_loadedAnimal = Instantiate(m_animalPrototype, Vector3.zero, Quaternion.identity);
        m_loadedAnimal.gameObject.SetActive(true);

        // With a parent, the animal sits at the parent's local origin; without one, it moves to
        // this loader's world position only when m_LoadAndTransformToThis is set, otherwise it
        // stays at the world origin.
        if (m_parent == null)
        {
            if (m_LoadAndTransformToThis)
            {
                m_loadedAnimal.transform.position = gameObject.transform.position;
            }
        }
        else
        {
            m_loadedAnimal.transform.SetParent(m_parent);
            m_loadedAnimal.transform.localPosition = Vector3.zero;
            m_loadedAnimal.transform.localRotation = Quaternion.identity;
        }
        // The index comes from this loader's place among its own siblings, e.g. a loader at index
        // 2 puts the animal at 3, even when the animal was reparented under m_parent.
        m_loadedAnimal.transform.SetSiblingIndex(this.transform.GetSiblingIndex() + 1);

        m_loadedAnimal.Init(WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo);

        EventAnimalLoaded.SafeInvoke(m_loadedAnimal);
    }

    private void OnAnimalAgeChanged()
    {
        AnimalAge age = MainManager.Instance.AnimalInfo.AnimalAge;

        // If the bundle file for the new age is missing, the message's accept callback leads to
        // the forced reload; otherwise a different message is shown, unless one is already
        // showing, and its callback forces the reload directly.
        if (ResourceManager.IsNeedLoadAssetBundleForAge(age) && AssetBundleDownloader.IsAssetBundleFileNotExist(age.ToBundleType()))
        {
            WelmeTix.SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.AssetBundleAnimalAgeChanged, OnAnimalAgeChangedAccepted, null);
        }
        else if (!WelmeTix.SingletonManual<MessageBoardManager>.Instance.IsShowing)
        {
            WelmeTix.SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.AssetBundleAnimalNextAgeChanged, OnAnimalAgeForceChanged, null);
        }
    }

    private void OnAnimalAgeForceChanged()
    {
        MainManager.Instance.PlayerAnimal.gameObject.SetActive(false);

        if (m_ageBundle != null)
        {
            WelmeTix.SingletonManual<ResourceManager>.Instance.UnloadAssetBundle(m_ageBundle.Value);
            m_ageBundle = null;
        }

        LoadManager.LoadFirstLevel(15f);
    }

    private void OnAgeAssetBundleLoaded(AssetBundle bundle)
    {
        this.LoadAnimalController();
    }

    private void OnAgeAssetBundleReloaded(AssetBundle bundle)
    {
        m_loadedAnimal.ReloadAnimalContent();
    }


    private void OnAnimalAgeChangedAccepted()
    {
        this.OnAnimalAgeForceChanged();
    }
}
