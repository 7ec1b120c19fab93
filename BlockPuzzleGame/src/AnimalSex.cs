/*
 * Serializable animal sex choices: Male 0, Female 1 and Unisex 2.
 */
using System;

[Serializable]
public enum AnimalSex
{
	Male,
	Female,
	Unisex
}
