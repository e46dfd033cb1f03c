/*
 * Holds a named animation, its origin point and its ordered sprites.
 */
namespace BattleHighLibrary.Animation
{
    public class BHAnimation
    {
        public string Name;
        public float OriginX;
        public float OriginY;
        public BHSprite[] Sprites;
    }
}
