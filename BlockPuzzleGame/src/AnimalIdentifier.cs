/*
 * Holds the serialized references of one animal model (animator, bones, meshes, shadow plane)
 * together with its sex and age. Awake attaches an AnimalEventListener to the same object, so
 * AnimalEvents exists once Awake has run. Start fetches the player controller from MainManager, so
 * AnimalControl stays null until then.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimalIdentifier : MonoBehaviour
{
    [SerializeField]
    private Animator m_animator;
    
    [SerializeField]
    private GameObject m_ShadowPlane;

    [SerializeField]
    private Transform m_HeadTransform;

    [SerializeField]
    private List<GameObject> m_SkinedMeshes = new List<GameObject>();

    [SerializeField]
    private Transform m_RootBone;

    [SerializeField]
    private GameObject m_BodyMesh;

    [SerializeField]
    private AnimalSex m_animalSex;

    [SerializeField]
    private AnimalAge m_animalAge;

    private BaseAnimalController m_animalControll;
    
    public BaseAnimalController AnimalControl
    {
        get { return m_animalControll; }
    }

    public Transform HeadTransform
    {
        get { return m_HeadTransform; }
    }

    public List<GameObject> SkinedMeshes
    {
        get { return m_SkinedMeshes; }
        set  {m_SkinedMeshes = value;}
    }

    public Transform RootBone
    {
        get { return m_RootBone; }
    }

    public GameObject BodyMesh
    {
        get { return m_BodyMesh; }
        set { m_BodyMesh = value;}
    }

    public AnimalSex AnimalSex
    {
        get { return m_animalSex; }
    }

    public AnimalAge AnimalAge
    {
        get { return m_animalAge; }
    }

    public Animator Animator
    {
        get { return m_animator; }
    }

    public AnimalEventListener AnimalEvents { get; private set; }

    protected void Awake()
    {
        AnimalEvents = gameObject.AddComponent<AnimalEventListener>();
    }

    // Use this for initialization
    protected void Start ()
    {
        m_animalControll = MainManager.Instance.PlayerAnimal;
    }

    /// <summary>
    /// Editor reset clears the animator and restores the Male and Puppy defaults.
    /// </summary>
    protected void Reset()
    {
        m_animator = null;
        // The global:: prefix is needed because this class's AnimalSex and AnimalAge properties
        // hide the enum type names.
        m_animalSex = global::AnimalSex.Male;
        m_animalAge = global::AnimalAge.Puppy;
    }

    public void SetAvtiveShadowPlane(bool isActive)
    {
        m_ShadowPlane.SetActive(isActive);
    }

}
