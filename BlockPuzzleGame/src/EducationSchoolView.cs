/*
 * Education institution view that supplies the school's not-enough-level message board type.
 */
using UnityEngine;

public class EducationSchoolView : EducationInstitutionView
{
    protected override MessageBoardType NotEnoughLevelMessage { get { return MessageBoardType.EducationNotEnoughLevelSchool; } }
}
