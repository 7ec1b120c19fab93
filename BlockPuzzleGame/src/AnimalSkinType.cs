/*
 * Numbers animal skins from 1 through 6, so no skin has value 0.
 */
using UnityEngine;

public enum AnimalSkinType
{
	Skin1 = 1,
	Skin2,
	Skin3,
	Skin4,
	Skin5,
	Skin6
}
