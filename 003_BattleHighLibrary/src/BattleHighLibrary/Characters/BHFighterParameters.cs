/*
 * Holds a fighter's name, movement values, element, bounds, attacks and throw offsets, and can
 * look up an attack by ID.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace BattleHighLibrary.Characters
{
    public class BHFighterParameters
    {
        //General parameters.

        public string Name = "undefined";

        //Movement Parameters
        public float
            AdvanceSpeed,
            RetreatSpeed,
            AdvanceDash,
            RetreatDash,
            JumpStr,
            Gravity = 1;

        //Battle
        public BHFighterElement Element = BHFighterElement.Air;
        public Point[] Bounds = new Point[0];
        public BHAttackParameters[] Attacks = new BHAttackParameters[0];
        /// <summary>
        /// Returns the first attack whose ID equals index. If none matches, it falls back to
        /// Attacks[0], which throws IndexOutOfRangeException when Attacks is empty, as it is by
        /// default.
        /// </summary>
        public BHAttackParameters GetAttackIndex(int index)
        {
            foreach (BHAttackParameters a in Attacks)
            {
                if (a.ID == index)
                    return a;
            }
            return Attacks[0];
        }

        public Dictionary<int, Vector2[]> ThrowOffsets
            = new Dictionary<int, Vector2[]>();
    }
}
