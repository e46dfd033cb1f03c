using System.Linq;

namespace CydeVex.Characters
{
    /// <summary>
    /// Values representing the various states that the Rulebook can say the opponent is in.
    /// </summary>
    public enum BHAIOpponentState
    {
        /// <summary>
        /// Your opponent does not exist / is not fighting you.
        /// </summary>
        Null,
        /// <summary>
        /// Your opponent is advancing towards you.
        /// </summary>
        Advancing,
        /// <summary>
        /// Your opponent is retreating from you.
        /// </summary>
        Retreating,
        /// <summary>
        /// Your opponent is doing some sort of attack unknown by the Rulebook.
        /// </summary>
        Attacking,
        /// <summary>
        /// Your opponent is performing an overhead-like move.
        /// </summary>
        AttackO,
        /// <summary>
        /// Your opponent is performing an anti-air move.
        /// </summary>
        AttackAA,
        /// <summary>
        /// Your opponent is performing a high ground move.
        /// </summary>
        AttackHigh,
        /// <summary>
        /// Your opponent is performing a low ground move.
        /// </summary>
        AttackLow,
        /// <summary>
        /// Your opponent is not on the ground.
        /// </summary>
        Falling,
        /// <summary>
        /// Your opponent is in the middle of being hit by an attack (from the last round).
        /// </summary>
        Hit,
        /// <summary>
        /// Your opponent is blocking a high ground move.
        /// </summary>
        BlockHigh,
        /// <summary>
        /// Your opponent is blocking a low ground move.
        /// </summary>
        BlockLow,
        /// <summary>
        /// Your opponent is ascending in the air.
        /// </summary>
        Jumping,
        /// <summary>
        /// Your opponent is on the ground and not moving, blocking, or attacking.
        /// </summary>
        Idle,
        /// <summary>
        /// Your opponent is on the ground and ducked down, and not blocking or attacking.
        /// </summary>
        Crouch,
        /// <summary>
        /// Your opponent is attempting to grab you.
        /// </summary>
        Counter,
        /// <summary>
        /// Your opponent is throwing you.
        /// </summary>
        Throw,
        /// <summary>
        /// Your opponent is creating a projectile using the Projectile command.
        /// </summary>
        CreatingProjectile,
        /// <summary>
        /// Your opponent is using a command with the Energy-Id set to more than 1.
        /// </summary>
        Charging,
        /// <summary>
        /// Your opponent is becoming poisoned, resurrected, or something else that doesn't directly involve what you or he are doing.
        /// </summary>
        /// <remarks>Do NOT change the order.</remarks>
        ChangingStatus
    }
}
