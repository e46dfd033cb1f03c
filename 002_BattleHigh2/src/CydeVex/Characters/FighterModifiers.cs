/*
 * Bundles the per-fighter tuning values (movement and animation speed, attack and defense
 * multipliers and their chip variants, super armor, pull, charge level and blocking) into one
 * value type, with a neutral preset.
 */
using BattleHighLibraryTwo;

namespace CydeVex.Characters
{
    public struct FighterModifiers {
        /// <summary>
        /// Builds a fresh struct on every read, with all multipliers at 1, speed (1,1), no armor,
        /// charge or pull, and blocking allowed. A plain new FighterModifiers() would instead leave
        /// every multiplier at 0 and canBlock false.
        /// </summary>
        public static FighterModifiers Default
        {
            get { return new FighterModifiers() { speed = Microsoft.Xna.Framework.Vector2.One, animSpeed = 1, atkMultiplier = 1, atkChipMultiplier = 1, defMultiplier = 1, defChipMultiplier = 1, superArmorOn = false, chargeLevel = 0, pullStrength = 0, canBlock = true }; }
        }

        public Microsoft.Xna.Framework.Vector2 speed;
        public float animSpeed;
        public float atkMultiplier;
        public float atkChipMultiplier;
        public float defMultiplier;
        public float defChipMultiplier;
        public bool superArmorOn;
        public float pullStrength;
        public int chargeLevel;
        public bool canBlock;
    }
}
