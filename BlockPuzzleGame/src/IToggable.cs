/*
 * Toggle with an IsOn state, raising events before and after each change with the sender and a
 * bool.
 */
using System;

public interface IToggable
{
	event Action<IToggable, bool> EventStatePreChanged;
	event Action<IToggable, bool> EventStateChanged;

	bool IsOn { get; set; }
}
