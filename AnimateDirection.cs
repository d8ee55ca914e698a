using System;

namespace TeltaTia
{
    /// <summary>
    /// Direction of a ControlAnimator slide: one horizontal and one vertical part, each read
    /// through its own mask.
    /// </summary>
    [Flags]
    public enum AnimateDirection
    {
        None = 0,
        HorzLeftToRight = 0x1,
        HorzRightToLeft = 0x2,
        HorzMask = 0x3,
        VertUpToDown = 0x4,
        VertDownToUp = 0x8,
        VertMask = 0xC
    }
}
