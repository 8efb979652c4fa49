using System;

namespace Solvino.Extensions
{
    [Flags]
    public enum PlayAudioFlags
    {
        /// <summary> Don't talk over a colleague: skip if another source is already playing the same clip. </summary>
        ChatterColleague = 1
    }
}
