/*
 * Serializable share destinations: Facebook, Twitter, Instagram, or Other.
 */
using System;

[Serializable]
public enum ShareSource
{
	Facebook,
	Twitter,
	Instagram,
	Other
}
