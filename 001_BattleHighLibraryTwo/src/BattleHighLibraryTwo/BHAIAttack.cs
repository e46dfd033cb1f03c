/*
 * Plain data for an attack: an ID, a distance, a minimum energy and a sequence of delayed input
 * steps.
 */
using Microsoft.Xna.Framework;

namespace BattleHighLibraryTwo
{
    public class BHAIAttack
    {
        public int ID;
        public Vector2 Distance;
        public float MinEnergy;
        public BHAIAttackInput[] AttackProgress;
    }

    public class BHAIAttackInput
    {
        public float Delay;
        public int BHInputAttack;
        public int BHInputState;
    }
}
