/*
 * Serializable kinds of shared content: Selfie, Photo or Video.
 */
using System;

[Serializable]
public enum ShareTarget
{
	Selfie,
	Photo,
	Video
}
