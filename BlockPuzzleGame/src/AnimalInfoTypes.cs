/*
 * Serializable list of animal info fields: name, gender and age, numbered 0 to 2.
 */
using System;

[Serializable]
public enum AnimalInfoTypes
{
	AnimalName,
	AnimalGender,
	AnimalAge
}
