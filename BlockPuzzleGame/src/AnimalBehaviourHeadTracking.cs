using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// turn head to AR camera
/// </summary>
public class AnimalBehaviourHeadTracking : AnimalBehaviourBase
{
    /// <summary>
    /// enum value
    /// </summary>
    private enum WatchState
    {
        Idle,
        TurningTo,
        Watching,
        TurningFrom,
        Restoring
    }

    /// <summary>
    /// struct with animation helpers
    /// </summary>
    [Serializable]
    protected struct HeadHappyInfo
    {
        [SerializeField]
        private float m_happyValue;

        [SerializeField]
        private float m_idleValue;

        public float HappyValue
        {
            get { return m_happyValue; }
        }

        public float IdleValue
        {
            get { return m_idleValue; }
        }
    }

    /// <summary>
    /// struct with animation helpers
    /// </summary>
    [Serializable]
    protected struct HeadAgeInfo
    {
        [SerializeField]
        private AnimalAge m_age;

        [SerializeField]
        private HeadHappyInfo[] m_happyInfos;

        public AnimalAge Age
        {
            get { return m_age; }
        }

        public HeadHappyInfo[] HappyInfos
        {
            get { return m_happyInfos; }
        }
    }

    /// <summary>
    /// head turn param name
    /// </summary>
    public const string HeadTurnParamName = "HeadTurn";

    /// <summary>
    /// head turn param name hash value
    /// </summary>
    protected readonly int HeadTurnParamNameHash = Animator.StringToHash(HeadTurnParamName);

    /// <summary>
    /// max angle in xz plane
    /// </summary>
    [SerializeField]
    private float m_maxXZAngle = 25f;

    /// <summary>
    /// max angle in yz plane
    /// </summary>
    [SerializeField]
    private float m_maxYZAngle = 45f;

    /// <summary>
    /// array of animations representation
    /// </summary>
    [SerializeField]
    private HeadAgeInfo[] m_ageInfos = new HeadAgeInfo[0];

    /// <summary>
    /// idle behaviour trigger animation
    /// </summary>
    private AnimalBehaviourIdle m_idleBeh;

    /// <summary>
    /// trigger animation hash to compare with current
    /// </summary>
    private int m_animHash;

    /// <summary>
    /// current local direction
    /// </summary>
    private Vector3 m_lookLocDir = Vector3.zero;

    /// <summary>
    /// enum value
    /// </summary>
    private WatchState m_watchState;

    /// <summary>
    /// lerp var
    /// </summary>
    private float m_restoringLerp;

    /// <summary>
    /// logs
    /// </summary>
    /// <param name="msg">msgs</param>
    [System.Diagnostics.Conditional("DEBUG_ANIMAL_BEHAVIOUR_HEAD_TRACKING")]
    private void LogThis(string msg)
    {
    }

    /// <summary>
    /// get current transition animation
    /// </summary>
    /// <returns>animation state info</returns>
    private AnimatorStateInfo GetStateInfo()
    {
        // find current state name
        AnimatorStateInfo animInfo = Animator.GetCurrentAnimatorStateInfo(m_animLayer);
        // The current state matches only mid-transition as the next state, so the next state is
        // read when the current one differs.
        if (animInfo.shortNameHash != m_animHash)
        {
            // find next state name
            animInfo = Animator.GetNextAnimatorStateInfo(m_animLayer);
        }

        return animInfo;
    }

    /// <summary>
    /// check is current animation is trigger animation
    /// </summary>
    /// <returns>current state is trigger animation state</returns>
    private bool IsStateInfo()
    {
        // True while the trigger state is current or being blended into, so tracking survives the
        // animator transition.
        bool curIs = Animator.GetCurrentAnimatorStateInfo(m_animLayer).shortNameHash == m_animHash;
        bool nextIs = Animator.GetNextAnimatorStateInfo(m_animLayer).shortNameHash == m_animHash;

        return curIs || nextIs;
    }

    /// <summary>
    /// start animation and rotation
    /// </summary>
    /// <param name="animHash">animation computed hash</param>
    private void StartTracking(int animHash)
    {
        Transform arCameraTrans = MainManager.Instance.ARController.ARCamera.transform;
        Transform animalTrans = m_animalController.Animal.transform;
        Transform headTrans = m_animalController.Animal.HeadTransform;

        // find local direction
        Vector3 wrldDir = arCameraTrans.position - headTrans.position;
        Vector3 localDir = animalTrans.InverseTransformDirection(wrldDir);
        // Negative heights are clamped to zero, so the head never tilts below its own level toward
        // the camera.
        localDir.y = Mathf.Clamp(localDir.y, 0f, float.MaxValue);

        Vector3 xzDir = new Vector3(localDir.x, 0f, localDir.z);
        Vector3 yzDir = new Vector3(0f, localDir.y, localDir.z);

        // turn to xz only          
        float xzAngle = Vector3.Angle(Vector3.forward, xzDir);
        // Clamps yaw to m_maxXZAngle: with the default 25, a camera 60 degrees to the side yields
        // a 25 degree turn.
        if (xzAngle > m_maxXZAngle)
        {
            float rad = Mathf.Deg2Rad * m_maxXZAngle;

            xzDir = Vector3.RotateTowards(
                Vector3.forward,
                xzDir,
                rad,
                0f);
        }

        // turn to yz only
        float yzAngle = Vector3.Angle(Vector3.forward, yzDir);
        // Clamps pitch to m_maxYZAngle, default 45, independently of the yaw clamp.
        if (yzAngle > m_maxYZAngle)
        {
            float rad = Mathf.Deg2Rad * m_maxYZAngle;

            yzDir = Vector3.RotateTowards(
                Vector3.forward,
                yzDir,
                rad,
                0f);
        }

        // Yaw and pitch are recombined into one direction, so the result may exceed either limit
        // slightly when both are clamped.
        Vector3 locDir = new Vector3(
            xzDir.x,
            yzDir.y,
            xzDir.z);

        // local dir
        m_isActive = true;
        // The direction is kept in animal-local space so it follows the animal if it moves during
        // the pose.
        m_lookLocDir = locDir;
        m_watchState = WatchState.TurningTo;
        m_animHash = animHash;
    }

    /// <summary>
    /// when idle was started
    /// </summary>
    /// <param name="behType">behaviour type</param>
    private void OnBehaviourStarted(AnimalBehaviourType behType)
    {
    }

    /// <summary>
    /// when idle pose was started
    /// </summary>
    /// <param name="behType">behaviour type</param>
    private void OnBehaviourEnded(AnimalBehaviourType behType)
    {
        // Starts a fade from full look rotation back to the animation pose.
        m_watchState = WatchState.Restoring;
        m_restoringLerp = 1f;
    }

    /// <summary>
    /// when idle animation was started
    /// </summary>
    /// <param name="hash">animation state name hash</param>
    private void OnAnimationStarted(int hash)
    {
        float happVar = Animator.GetFloat(m_animalController.HappyParamNameHash);
        float idleVar = Animator.GetFloat(AnimalBehaviourIdle.IdlePoseParamName);

        AnimalAge age = MainManager.Instance.AnimalInfo.AnimalAge;

        // First throws if no entry matches the current age, so every age must be configured in
        // m_ageInfos.
        HeadAgeInfo ageInfo = m_ageInfos.First(t => t.Age == age);
        foreach (HeadHappyInfo info in ageInfo.HappyInfos)
        {
            // Exact float comparison: the animator values must equal the configured ones exactly,
            // so configure whole pose indices and matching happy values.
            bool hapTail = info.HappyValue == happVar;
            bool idleTail = idleVar == info.IdleValue;
            if (hapTail && idleTail)
            {
                StartTracking(hash);
                return;
            }
        }
    }

    /// <summary>
    /// when idle raise was ended
    /// </summary>
    /// <param name="hash">animation state name hash</param>
    private void OnAnimationEnded(int hash)
    {
    }

    /// <summary>
    /// awake initialization
    /// </summary>
    protected override void Awake()
    {
        m_idleBeh = m_animalController.GetBehaviour<AnimalBehaviourIdle>(AnimalBehaviourType.Idle);
        m_idleBeh.EventBehaviourStarted += OnBehaviourStarted;
        m_idleBeh.EventBehaviourFinished += OnBehaviourEnded;
        m_idleBeh.EventAnimationStarted += OnAnimationStarted;
        m_idleBeh.EventAnimationFinished += OnAnimationEnded;
    }

    /// <summary>
    /// lerp update
    /// </summary>
    protected void LateUpdate()
    {
        if (!m_isActive)
        {
            return;
        }

        if (!IsStateInfo())
        {
            // When the trigger state is left early, the restore starts from the current HeadTurn
            // weight so the head does not snap.
            if (m_watchState != WatchState.Restoring && m_watchState != WatchState.Idle)
            {
                m_watchState = WatchState.Restoring;
                m_restoringLerp = Animator.GetFloat(HeadTurnParamNameHash);
            }
        }

        Transform headTrans = m_animalController.Animal.HeadTransform;
        Transform animalTrans = m_animalController.Animal.transform;
        Vector3 dirWorld = animalTrans.TransformDirection(m_lookLocDir);

        Quaternion rot = Quaternion.LookRotation(dirWorld);

        Vector3 angles1 = rot.eulerAngles;
        Vector3 angles2 = animalTrans.eulerAngles;
        // Keeps the animal's roll so the head does not level itself against a tilted body.
        angles1.z = angles2.z;
        rot.eulerAngles = angles1;

        // The animated head rotation of this frame; running in LateUpdate lets the look rotation
        // be blended over it after the animator writes.
        Quaternion headRot = headTrans.rotation;

        float lerp;
        switch (m_watchState)
        {
            case WatchState.TurningTo:
                // The HeadTurn curve from the animation drives the blend weight from 0 to 1.
                lerp = Animator.GetFloat(HeadTurnParamNameHash);
                headTrans.rotation = Quaternion.Slerp(headRot, rot, lerp);

                if (lerp >= 1f)
                {
                    m_watchState = WatchState.Watching;
                }

                break;
            case WatchState.Watching:
                lerp = Animator.GetFloat(HeadTurnParamNameHash);
                headTrans.rotation = rot;

                if (lerp < 1f)
                {
                    m_watchState = WatchState.TurningFrom;
                }

                break;
            case WatchState.TurningFrom:
                lerp = Animator.GetFloat(HeadTurnParamNameHash);
                headTrans.rotation = Quaternion.Slerp(headRot, rot, lerp);

                if (lerp <= 0f)
                {
                    m_watchState = WatchState.Idle;
                    m_isActive = false;
                }

                break;
            case WatchState.Restoring:
                headTrans.rotation = Quaternion.Slerp(headRot, rot, m_restoringLerp);
                // Restoring lasts at most about a third of a second from full weight.
                m_restoringLerp -= Time.deltaTime * 3f;
                m_restoringLerp = Mathf.Clamp01(m_restoringLerp);

                if (m_restoringLerp <= 0f)
                {
                    m_watchState = WatchState.Idle;
                    m_isActive = false;
                }

                break;
        }
    }

    /// <summary>
    /// destroy method
    /// </summary>
    protected void OnDestroy()
    {
        // Unsubscribes in reverse order of Awake so the idle behaviour holds no reference to a
        // destroyed object.
        m_idleBeh.EventAnimationFinished -= OnAnimationEnded;
        m_idleBeh.EventAnimationStarted -= OnAnimationStarted;
        m_idleBeh.EventBehaviourFinished -= OnBehaviourEnded;
        m_idleBeh.EventBehaviourStarted -= OnBehaviourStarted;
    }

    /// <summary>
    /// initiliazation
    /// </summary>
    protected override void Reset()
    {
        base.Reset();

        m_maxXZAngle = 25f;
        m_maxYZAngle = 45f;
        m_ageInfos = new HeadAgeInfo[0];
    }

    /// <summary>
    /// call when animal behaviour is started
    /// </summary>
    protected override void StartBehaviourInner()
    {
        m_isActive = true;
    }
}
