/*
 * Holds everything needed to draw one shadow sprite: sprite and texture IDs, position, tint,
 * source rectangle, origin, mirroring and layer depth. It is packed as a value type, so each copy
 * is independent.
 */
using BattleHighLibraryTwo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CydeVex.Characters
{
    public struct ShadowParameters
    {
        public int spriteID;
        public int textureID;
        public Vector2 position;
        public Color color;
        public Rectangle drawRect;
        public Vector2 origin;
        public SpriteEffects mirror;
        public float depth;

        /// <summary>
        /// Copies each argument into its field unchanged; the rect argument is stored as drawRect.
        /// </summary>
        public ShadowParameters(int spriteID, int textureID, Vector2 position, Color color, Rectangle rect, Vector2 origin, SpriteEffects mirror, float depth)
        {
            this.spriteID = spriteID;
            this.textureID = textureID;
            this.position = position;
            this.color = color;
            this.drawRect = rect;
            this.origin = origin;
            this.mirror = mirror;
            this.depth = depth;
        }
    }
}
