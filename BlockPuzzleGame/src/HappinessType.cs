/*
 * Serializable happiness sources: Play, Toilet, Feed and Sleep, valued 0 to 3.
 */
using System;

[Serializable]
public enum HappinessType
{
	Play,
	Toilet,
	Feed,
	Sleep
}
