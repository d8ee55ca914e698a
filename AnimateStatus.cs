using System;

namespace TeltaTia
{
    /// <summary>
    /// ControlAnimator keeps its current status (DirMask bits) and its previous status
    /// (StatusMask bits) in one field; AnimatingNone is no bit of either.
    /// </summary>
    [Flags]
    public enum AnimateStatus
    {
        AnimatingNone = 0,
        AnimatingForward = 0x1,
        AnimatingBackward = 0x2,
        DirMask = 0x3,
        AnimatedForward = 0x4,
        AnimatedBackward = 0x8,
        StatusMask = 0xC
    }
}
