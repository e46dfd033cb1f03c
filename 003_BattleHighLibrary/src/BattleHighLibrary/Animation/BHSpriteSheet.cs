/*
 * Stores a sprite sheet as parallel lists that the XNA content pipeline serializes, and exposes
 * read-only accessors that take a sprite index. One sprite index selects the same entry in the
 * rectangle, origin and hit-box lists. Through the texture-ID list, that index also picks one of
 * the shared textures. Animations map a name to an int array.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace BattleHighLibrary.Animation
{
    [Serializable]
    public class BHSpriteSheet
    {

        #region Fields

        /// <summary>
        /// These fields are private, so ContentSerializer is what lets the pipeline write and read
        /// them.
        /// </summary>
        [ContentSerializer]
        private List<Texture2D> texture;

        /// <summary>
        /// Maps each sprite index to a position in the texture list, so several sprites can share
        /// one texture.
        /// </summary>
        [ContentSerializer]
        private List<int> spriteTextureID;

        [ContentSerializer]
        private List<Rectangle> spriteRectangles;

        [ContentSerializer]
        private List<Vector2> spriteOrigins;

        [ContentSerializer]
        private List<Color> palette;

        [ContentSerializer]
        private List<Rectangle[]> spriteHitBoxes;

        [ContentSerializer]
        private Dictionary<string, int[]> animations;

        #endregion

        #region Properties

        /// <summary>
        /// Marked ignored because the backing field is already serialized. The dictionary itself is
        /// returned, so callers can change it.
        /// </summary>
        [ContentSerializerIgnore]
        public Dictionary<string, int[]> Animations
        {
            get { return animations; }
        }

        [ContentSerializerIgnore]
        public List<Texture2D> Texture
        {
            get { return texture; }
        }

        #endregion


        public Texture2D GetTexture(int id)
        {
            // Does two lookups: if spriteTextureID[5] is 1, sprite 5 draws from texture[1]. An
            // index out of range in either list throws.
            return texture[spriteTextureID[id]];
        }

        public Rectangle GetRectangle(int spriteIndex)
        {
            return spriteRectangles[spriteIndex];
        }

        public Rectangle[] GetHitBoxes(int spriteIndex)
        {
            return spriteHitBoxes[spriteIndex];
        }

        public Vector2 GetOrigin(int spriteIndex)
        {
            return spriteOrigins[spriteIndex];
        }

        [ContentSerializerIgnore]
        public List<Color> SourcePalette
        {
            get { return palette; }
        }
    }
}
