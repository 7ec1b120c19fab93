/*
 * Checks every frame whether the AR camera sits close to the idle player animal and at the right
 * angles to it. If so, it starts the CameraLick behaviour and blocks further checks for a
 * cooldown. OnEnable starts a coroutine that waits for the player animal to exist and then
 * subscribes to its behaviour start and end events. Those handlers show the animator object and
 * the lick camera only while CameraLick runs. OnDisable removes the subscriptions.
 */
using System.Collections;

using WelmeTix;

using UnityEngine;


public class CameraLickingController : MonoBehaviour
{
    [SerializeField]
    private GameObject m_animatorObject = null;
    [SerializeField]
    private GameObject m_lickCamera = null;
    [Tooltip("Cooldown in seconds")]
    [SerializeField]
    private float m_lickCooldown = 60;
    [SerializeField]
    private float m_lickDistance = 50;
    /// <summary>
    /// Used as the limit for both the facing check and the camera-direction check.
    /// </summary>
    [SerializeField]
    private float m_maxXZAngle = 15;
    /// <summary>
    /// Together with m_maxYZAngle, this forms the inclusive range that the third angle must fall
    /// in.
    /// </summary>
    [SerializeField]
    private float m_minYZAngle = 40;
    [SerializeField]
    private float m_maxYZAngle = 60;


    /// <summary>
    /// Starting at float.MinValue means the first frame is never held back by the cooldown.
    /// </summary>
    private float m_canLickTime = float.MinValue;


//-------------------------------------------------------------------------------------------------------
    protected void Awake()
    {
        // Both objects stay hidden until a CameraLick behaviour starts.
        m_animatorObject.gameObject.SetActive(false);
        m_lickCamera.SetActive(false);
    }

//-------------------------------------------------------------------------------------------------------
    protected void OnEnable()
    {
        // A coroutine is used because PlayerAnimal may still be null when this component is
        // enabled.
        StartCoroutine(SubscribeToPlayerAnimalEvents());
    }

//-------------------------------------------------------------------------------------------------------
    protected void OnDisable()
    {
        if (MainManager.Instance.PlayerAnimal != null)
        {
            MainManager.Instance.PlayerAnimal.EventBehaviourEnded -= OnAnimalBehaviourEnded;
            MainManager.Instance.PlayerAnimal.EventBehaviourStarted -= OnAnimalBehaviourStarted;
        }
    }

//-------------------------------------------------------------------------------------------------------
    protected void Update()
    {
        // Nothing can be measured until the AR controller exists.
        if (MainManager.Instance.ARController == null)
        {
            return;
        }

        // self dog is in cooldown
        if (Time.time < m_canLickTime)
        {
            return;
        }

        // player dog is in active mood
        if (MainManager.Instance.AnimalManager.PlayerCurrentBehType != AnimalBehaviourType.Idle)
        {
            return;
        }

        var dogHead = MainManager.Instance.PlayerAnimal.Animal.HeadTransform;
        var dogBody = MainManager.Instance.PlayerAnimal.Animal.transform;
        var cameraBody = MainManager.Instance.ARController.ARCamera.transform;

        Vector3 cameraPosition = cameraBody.position;
        Vector3 dogBodyPosition = dogBody.position;
        Vector3 dogHeadPosition = dogHead.position;


    //-------------------------------------------------------------------------------------------------------
        // too far
        var cameraToModelDir = cameraPosition - dogBodyPosition;
        // Both this vector and the threshold below are multiplied by 100, so the factor cancels
        // and the test is really head-to-camera distance > m_lickDistance * modelScale. Comparing
        // squared lengths avoids a square root.
        Vector3 headToCameraVector = (dogHeadPosition - cameraPosition) * 100;

        float lenSqr = headToCameraVector.sqrMagnitude;
        float modelScale;
        {
            Vector3 s = MainManager.Instance.ARController.ModelScale;
            // Only the x component of the model scale is used.
            modelScale = s.x;
        }
        // Example: m_lickDistance 50 and scale 0.01 give a reach of 0.5 units, compared as 50
        // squared after the ×100 factor.
        float finalLickDistance = m_lickDistance * 100 * modelScale;
        float finalLickDistanceSqr = finalLickDistance * finalLickDistance;
        if (lenSqr > finalLickDistanceSqr)
        {
            return;
        }

        bool isPortraitOrientation = MainManager.Instance.ARController.IsPortraitOrientation;

    //-------------------------------------------------------------------------------------------------------
        Vector3 dogCameraDir1, dogHeadDir1;
        dogCameraDir1 = cameraToModelDir;
        dogHeadDir1 = dogBody.forward;

        // reset needful axis for computation purposes
        if (isPortraitOrientation)
        {
            dogCameraDir1.y = 0;
            dogHeadDir1.y = 0;
        }
        else
        {
            dogCameraDir1.x = 0;
            dogHeadDir1.x = 0;
        }

        // The camera must lie within m_maxXZAngle of the dog's forward direction, meaning it is in
        // front of the dog.
        var dogCameraAngleX = Vector3.Angle(dogHeadDir1, dogCameraDir1);

        if (Mathf.Abs(dogCameraAngleX) > m_maxXZAngle)
        {
            return;
        }
    //-------------------------------------------------------------------------------------------------------
        Vector3 dogCameraDir2, dogHeadDir2;
        dogCameraDir2 = cameraBody.forward;
        dogHeadDir2 = dogHeadDir1;

        // reset needful axis for computation purposes
        if (isPortraitOrientation)
        {
            dogCameraDir2.y = 0;
        }
        else
        {
            dogCameraDir2.x = 0;
        }

        var dogCameraAngleZ = Vector3.Angle(dogHeadDir2, dogCameraDir2);
        // This maps Angle's 0..180 result so that a camera looking straight back at the dog gives
        // 0. Traced: 180 → 0, 170 → 10, 90 → 90, 10 → 170, and exactly 0 → 0.
        dogCameraAngleZ = Mathf.Abs((dogCameraAngleZ - 180) % 180);

        if (dogCameraAngleZ > m_maxXZAngle)
        {
            return;
        }
    //-------------------------------------------------------------------------------------------------------
        Vector3 headCameraDir, dogBodyDir;
        // The third check uses the opposite plane from the first one: portrait zeroes x here,
        // landscape zeroes y.
        headCameraDir = cameraToModelDir;
        dogBodyDir = dogBody.forward;

        // reset needful axis for computation purposes
        if (isPortraitOrientation)
        {
            headCameraDir.x = 0;
            dogBodyDir.x = 0;
        }
        else
        {
            headCameraDir.y = 0;
            dogBodyDir.y = 0;
        }

        var headCameraAngle = Vector3.Angle(headCameraDir, dogBodyDir);

        // With the Reset defaults, the angle must lie between 40 and 60 degrees inclusive.
        if ((Mathf.Abs(headCameraAngle) > m_maxYZAngle) || 
            (Mathf.Abs(headCameraAngle) < m_minYZAngle))
        {
            return;
        }

    //-------------------------------------------------------------------------------------------------------
        MainManager.Instance.PlayerAnimal.StartNewBehaviour(AnimalBehaviourType.CameraLick);
        // Example: a lick at Time.time 100 with a cooldown of 60 skips every check until time 160.
        m_canLickTime = Time.time + m_lickCooldown;
    }

//-------------------------------------------------------------------------------------------------------
    protected void Reset()
    {
        // Unity calls Reset in the editor; it restores the same defaults as the field initializers
        // and clears the animator reference.
        m_lickCooldown = 60;
        m_lickDistance = 50;
        m_maxXZAngle = 15;
        m_minYZAngle = 40;
        m_maxYZAngle = 60;

        m_animatorObject = null;
    }

//-------------------------------------------------------------------------------------------------------
    private IEnumerator SubscribeToPlayerAnimalEvents()
    {
        // Polls once per frame until PlayerAnimal is assigned, then subscribes a single time for
        // this enable.
        while (MainManager.Instance.PlayerAnimal == null)
        {
            yield return new WaitForEndOfFrame();
        }

        MainManager.Instance.PlayerAnimal.EventBehaviourStarted += OnAnimalBehaviourStarted;
        MainManager.Instance.PlayerAnimal.EventBehaviourEnded += OnAnimalBehaviourEnded;
    }

//-------------------------------------------------------------------------------------------------------
    private void OnAnimalBehaviourStarted(AnimalBehaviourType behType)
    {
        // Other behaviour types are ignored, so only CameraLick shows the lick visuals.
        if (behType == AnimalBehaviourType.CameraLick)
        {
            m_animatorObject.SetActive(true);
            m_lickCamera.SetActive(true);
        }
    }

//-------------------------------------------------------------------------------------------------------
    private void OnAnimalBehaviourEnded(AnimalBehaviourType behType)
    {
        if (behType == AnimalBehaviourType.CameraLick)
        {
            m_animatorObject.SetActive(false);
            m_lickCamera.SetActive(false);
        }
    }
}
