/*
 * Defines combinable button flags and a timed record of one input change, the pieces a recorded
 * input sequence is built from.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BattleHighLibraryTwo;

namespace BattleHighLibraryTwo.Input
{
    //Enums
    [Flags]
    public enum BHInputButtons
    {
        None = 0x0,
        /// <summary>
        /// Flags start at bit 1, leaving bit 0 unused, so each button owns one bit and states
        /// combine with OR, e.g. Up | LPunch = 0x2 | 0x20 = 0x22.
        /// </summary>
        Up = 0x1 << 1,
        Down = 0x1 << 2,
        Left = 0x1 << 3,
        Right = 0x1 << 4,
        LPunch = 0x1 << 5,
        LKick = 0x1 << 6,
        HPunch = 0x1 << 7,
        HKick = 0x1 << 8,
        Throw = 0x1 << 9,
        JAttack = 0x1 << 10,
        Back = 0x1 << 11,
        Start = 0x1 << 12,
    }

    public struct BHRecordMoment
    {
        public double time;
        public BHInputButtons button;
        /// <summary>
        /// Tells whether the button in this moment went down or up at the given time.
        /// </summary>
        public bool down;
    }
}
