/*
 * EducationThing subtype that adds no behaviour of its own.
 */
using UnityEngine;

public class EducationSticker : EducationThing
{
}
