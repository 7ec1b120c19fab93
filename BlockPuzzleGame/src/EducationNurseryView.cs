using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Меню детского сада.
/// </summary>
public class EducationNurseryView : EducationInstitutionView
{
}
