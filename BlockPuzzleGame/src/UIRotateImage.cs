/*
 * Spins its RectTransform about the z axis at m_AngelPerSecond degrees per second, accumulating
 * the angle each frame.
 */
using UnityEngine;

[RequireComponent(typeof (RectTransform))]
public class UIRotateImage : MonoBehaviour {
    [SerializeField]
    private float m_AngelPerSecond = 10;

    private Vector3 rotationEuler;
    private RectTransform rect;

    #region MonoBehaviour
    void Start ()
    {
        rect = GetComponent<RectTransform>();
    }

    void Update ()
    {
        // Scaling by Time.deltaTime keeps the speed independent of frame rate: at 10 degrees per
        // second and 60 frames per second, each frame adds about 0.17 degrees.
        rotationEuler += Vector3.forward * m_AngelPerSecond * Time.deltaTime;

        rect.localRotation = Quaternion.Euler(rotationEuler);
    }
    #endregion
}
