/*
 * Serializable experience kinds: Action at 0 and Bones at 1.
 */
using System;

[Serializable]
public enum ExperienceType
{
	Action,
	Bones
}
