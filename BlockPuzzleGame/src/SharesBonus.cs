/*
 * A serializable reward bundle edited in the Inspector. It holds coin and bone counts plus arrays
 * of food, clothes, potions, toys and room props, exposed through read-only properties. The arrays
 * default to empty rather than null. The getters return the stored arrays themselves, so a caller
 * that changes an element changes the bundle.
 */
using System;
using UnityEngine;

[Serializable]
public class SharesBonus
{
    #region editor
    [SerializeField]
    private int m_coinCount;
    [SerializeField]
    private int m_boneCount;
    [SerializeField]
    private SharesFood[] m_food = new SharesFood[0];
    [SerializeField]
    private AnimalDressType[] m_cloth = new AnimalDressType[0];
    [SerializeField]
    private SharesPotion[] m_potion = new SharesPotion[0];
    [SerializeField]
    private SharesToy[] m_toys = new SharesToy[0];
    [SerializeField]
    private SharesRoomProp[] m_roomProp = new SharesRoomProp[0];
    #endregion

    public int CoinsCount
    {
        get
        {
            return m_coinCount;
        }
    }

    public int BonesCount
    {
        get
        {
            return m_boneCount;
        }
    }

    public SharesFood[] Food
    {
        get
        {
            return m_food;
        }
    }

    public AnimalDressType[] Cloth
    {
        get
        {
            return m_cloth;
        }
    }

    public SharesPotion[] Potions
    {
        get
        {
            return m_potion;
        }
    }

    public SharesToy[] Toys
    {
        get
        {
            return m_toys;
        }
    }

    public SharesRoomProp[] RoomProps
    {
        get
        {
            return m_roomProp;
        }
    }
}
