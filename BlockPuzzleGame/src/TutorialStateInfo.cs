using System.Collections.Generic;
using WelmeTix;

// ----------------------------------------------------------------------------
// Description:
//    This module describes tutorial state for main game
// ----------------------------------------------------------------------------
public class TutorialStateInfo
{
	public TutorialStateInfo()
	{
		// No word until the nursery records one.
		LearntEducationWordType = KeyWordType.None;
	}	
	
	/// <summary>
	/// Persisted through the profile settings, unlike the skipped flag and learnt word, which live
	/// only in this object.
	/// </summary>
	public bool IsNurseryEducationCompleted
	{
		get
		{
			return Profile.Instance.TutorialSettings.IsNurseryEducationCompleted;
		}
		set
		{
			Profile.Instance.TutorialSettings.IsNurseryEducationCompleted = value;
		}
	}

	public bool IsNurseryEducationSkipped { get; set; }

	public KeyWordType LearntEducationWordType { get; set; }
	
	public List<AnimalDressType> NewClothes
	{
		get
		{
			return Profile.Instance.TutorialSettings.NewAnimalDresses;
		}
	}
	
	public bool NeedShowFoodView { get; set; }
	
	public bool NeedShowToyView { get; set; }
}
