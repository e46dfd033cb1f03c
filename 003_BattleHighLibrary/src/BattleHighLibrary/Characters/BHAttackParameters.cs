/*
 * Defines the data for one attack: bit-valued strength and target enums, per-frame sound cues, and
 * a class that bundles the attack's frame range, bounds, two damage sets and sounds.
 */
using Microsoft.Xna.Framework;

namespace BattleHighLibrary.Characters
{
    /// <summary>
    /// Each value is its own bit starting at bit 1, so no member equals 0 or 1 and values can be
    /// combined without clashing.
    /// </summary>
    public enum BHAttackStrength
    {
        Light       = 1 << 1, //2   
        Heavy       = 1 << 2, //4
        Launch      = 1 << 3, //8
        Special     = 1 << 4, //16
        Super       = 1 << 5, //32
        Trip        = 1 << 6, //64
        Throw       = 1 << 7, //128
        Projectile  = 1 << 8, //256
    }

    public enum BHAttackTargets
    {
        /// <summary>
        /// None is 0, the value an unset field of this type holds.
        /// </summary>
        None            = 0,
        Low             = 1 << 1, //2
        Overhead        = 1 << 2, //4
        Middle          = 1 << 3, //8
        High            = 1 << 4, //16
        Unblockable     = 1 << 5, //32
        Air             = 1 << 6, //64
    }

    public struct BHAtkSoundParameter
    {
        public int Frame;
        public string ID;
        public float Pitch;
        public bool IsVO;
        public bool PlayAlways;
    }

    public class BHAttackParameters
    {
        /// <summary>
        /// -1 marks the ID and frame range as unset. GetAttackIndex in BHFighterParameters matches
        /// attacks on ID.
        /// </summary>
        public int ID = -1;
        public int StartFrame = -1;
        public int EndFrame = -1;
        public BHAttackStrength Strength = BHAttackStrength.Light;
        public BHAttackTargets Target = BHAttackTargets.Low;
        /// <summary>
        /// Starts as an empty array so it can be looped over before it is assigned. DamItems,
        /// BlkItems and Sounds stay null until set.
        /// </summary>
        public Rectangle[] Bounds = new Rectangle[0];
        public BHDamageParameters DamItems;
        public BHDamageParameters BlkItems;
        public BHAtkSoundParameter[] Sounds;
    }
}
