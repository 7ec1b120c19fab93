/*
 * Serializable holder of four sprites set in the inspector and exposed through read-only
 * properties that return each field unchanged, so an unassigned slot reads as null.
 */
using System;
using UnityEngine;

[Serializable]
public class PreferContent
{
	[SerializeField]
	private Sprite m_firstChoice		= null;
	[SerializeField]
	private Sprite m_secondChoice		= null;
	[SerializeField]
	private Sprite m_thirdChoice		= null;
	[SerializeField]
	private Sprite m_fourthChoice		= null;

	public Sprite FirstChoice
	{
		get { return m_firstChoice; }
	}
	
	public Sprite SecondtChoice
	{
		get { return m_secondChoice; }
	}
	
	public Sprite ThirdChoice
	{
		get { return m_thirdChoice; }
	}
	
	public Sprite FourthChoice
	{
		get { return m_fourthChoice; }
	}
}
