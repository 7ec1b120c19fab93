/*
 * Flags for movement axes, where Both (3) is Horizontal (1) combined with Vertical (2).
 */
using System;

namespace CnControls
{
    [FlagsAttribute]
    public enum ControlMovementDirection
    {
        Horizontal = 0x1,
        Vertical = 0x2,
        Both = 0x3
    }
}
