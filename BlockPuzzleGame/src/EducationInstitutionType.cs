/*
 * Serializable education institution kinds, with Unknown at 0 and Academy last at 4.
 */
using System;

[Serializable]
public enum EducationInstitutionType
{
	Unknown,
	Nursery,
	School,
	College,
	Academy
}
