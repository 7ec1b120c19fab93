/*
 * Camera controller with a positioning event, a screen-click toggle and forced dog placement.
 */
using System;

public interface IGameCameraController
{
	event Action EventPositionateObject;
	bool IsScreenClickEnabled { get; set; }
	bool ForcePlaceDog();
}
