/*
 * Lists the eight elements a fighter can have, with Lightning as 0.
 */
namespace BattleHighLibrary.Characters
{
    public enum BHFighterElement
    {
        Lightning,
        Fire,
        Rock,
        Water,
        Air,
        Psychic,
        Life,
        Metal
    }
}
