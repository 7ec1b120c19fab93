/*
 * Holds an inspector-assigned skin texture, exposed read-only through SkinTexture.
 */
using UnityEngine;

public class SkinTextureInterface : MonoBehaviour
{
    [SerializeField]
    private Texture2D m_SkinTexture;

    public Texture2D SkinTexture
    {
        get
        {
            return m_SkinTexture;
        }
    }
}
