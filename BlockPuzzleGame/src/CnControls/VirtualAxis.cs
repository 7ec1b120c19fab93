using UnityEngine;

namespace CnControls
{
	/// <summary>
	/// Named input value; nothing here clamps Value to a range.
	/// </summary>
	public class VirtualAxis
	{
		public VirtualAxis(string name)
		{
			Name = name;
		}

		public string Name { get; set; }
		public float Value { get; set; }
	}
}
