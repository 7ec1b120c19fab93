using UnityEngine;



public class DogSplashLoadService : LoadService
{
	public DogSplashLoadService()
	{
	}

	/// <summary>
	/// Keeps the base loading behaviour; this is the hook for splash-specific setup.
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize();
	}
}
