using System;

namespace Solvino.Extensions
{
    [Flags]
    public enum PlayAudioFlags
    {
        None = 0,
        /// <summary> Don't talk over a colleague: skip if another source is already playing the same clip. </summary>
        ChatterColleague = 1
    }
}
