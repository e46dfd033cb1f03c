using System;

namespace CydeVex.Characters
{
    /// <summary>
    /// Represents the main state of the AI.
    /// </summary>
    [Flags]
    public enum BHAIState
    {
        /// <summary>
        /// CPU is inactive.
        /// </summary>
        Inactive = 0,

        /// <summary>
        /// CPU has no special status.
        /// </summary>
        Neutral = 1,

        /// <summary>
        /// CPU is defending against incoming attacks.
        /// </summary>
        Defense = 2,

        /// <summary>
        /// CPU is attacking the opponent.
        /// </summary>
        Offense = 3,
    }
}
