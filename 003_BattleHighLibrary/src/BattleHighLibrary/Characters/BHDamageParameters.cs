/*
 * Holds five float values for an attack, all zero by default.
 */
namespace BattleHighLibrary.Characters
{
    public class BHDamageParameters
    {
        public float Damage;
        public float DelayT;
        public float PshBck;
        public float PFrict;
        public float Launch;
    }
}
