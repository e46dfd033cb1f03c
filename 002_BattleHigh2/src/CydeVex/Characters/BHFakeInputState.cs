using System;

namespace CydeVex.Characters
{
    /// <summary>
    /// A similar state to <see cref="BattleHighLibrary.Input.BHInputState"/> in that you can check for a press, release, and hold.
    /// However, this enumeration is meant specical for the AI in that they can see "Will-Press", and "Will-Release", which means
    /// the key still is not really pressed nor released, but will be during the next Update call.  You can compare this with other
    /// values by using bit-wise 'AND' operator, which can be casted to byte for comparison with the regular <see cref="BattleHighLibrary.Input.BHInputState"/>.
    /// The key's final state will be a <see cref="BattleHighLibrary.Input.BHInputState"/>.  These states are not given to the player
    /// as he will only get a key pressed/released/down/up.
    /// </summary>
    /// <remarks>This enumeration can be compared with BattleHighLibrary_Two's enumeration BHInputState by casting the a value of this enumeration
    /// to byte if the resulting state will be Pressed, Released, Down, or Up.
    /// <code>if((byte)(BHFakeInputState.Pressed) == BHInputState.Pressed)
    /// { /*true*/ }
    /// else
    /// { /*false*/ }</code>
    /// However, you cannot compare it with BattleHighLibrary's enumeration BHInputState.
    /// </remarks>
    [Flags]
    public enum BHFakeInputState
    {
        /// <summary>
        /// Similar to Pressed in that you hold down the key, however, the key isn't really down in the next Update, it just looks that way.
        /// </summary>
        WillPress = 1,

        /// <summary>
        /// Means the key has been pressed.  In the next Update, this state turns into BHInputState.Down.
        /// </summary>
        Pressed = 2,

        /// <summary>
        /// Held Down.
        /// Use <code>(byte)(BHInputButtons.Down) == BHInputState.Down</code>
        /// </summary>
        Down = 4,

        /// <summary>
        /// Similar to Released in that you hold up the key, however, the key isn't really up in the next Update, it just looks that way.
        /// </summary>
        WillRelease = 32,

        /// <summary>
        /// Key has been released.  In the next Update, this state turns into BHInputState.Up.
        /// </summary>
        Released = 8,

        /// <summary>
        /// Held Up.
        /// Use <code>(byte)(BHInputButtons.Up) == BHInputState.Up</code>
        /// </summary>
        Up = 16
    }
}
