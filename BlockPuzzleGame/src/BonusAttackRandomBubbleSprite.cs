using UnityEngine;

/// <summary>
/// Start and Update have empty bodies, so this component adds no behaviour.
/// </summary>
public class BonusAttackRandomBubbleSprite : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
