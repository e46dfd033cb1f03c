/*
 * Draws one player's palette preview on the character select screen. It shows three tinted sprite
 * layers in the colors of the selected palette, the palette's 1-based number, and a padlock when
 * the palette lies beyond the character's unlocked count. The caller sets index, and Draw
 * recomputes Locked from it on every call, so Locked is only current after a draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibraryTwo.Input;
using CydeVex.Characters;
using CydeVex.Menu;
using ProjectMercury;

namespace CydeVex.Menu
{
    class BHPaletteSelector
    {
        public const int PALETTE_TOTAL = 16;

        public bool Locked { get; private set; }

        readonly Vector2 positionOne = new Vector2(222, 260);
        readonly Vector2 positionTwo = new Vector2(898, 260);

        readonly Vector2 nbPosOne = new Vector2(131, 202);
        readonly Vector2 nbPosTwo = new Vector2(813, 202);

        bool _playerOne;
        Color[][] _colorSet;

        public int index;

        public int colorMax = 7;

        /// <summary>
        /// Reads colorSet[i][0] to colorSet[i][2] for each of the 16 palettes. colorSet must
        /// therefore hold at least PALETTE_TOTAL rows of three colors, or the constructor throws.
        /// colorMax then comes from the saved unlock count for charIndex.
        /// </summary>
        public BHPaletteSelector(bool playerOne, Color[][] colorSet, int charIndex)
        {
            _playerOne = playerOne;
            _colorSet = colorSet;
            for (int i = 0; i < PALETTE_TOTAL; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Console.WriteLine(colorSet[i][j]);
                }
            }
            colorMax = BHSaveLoad.GameData.CharacterData[charIndex].GetColorsUnlocked();
        }

        public void Draw(SpriteBatch spritebatch)
        {
            Vector2 pos = _playerOne ? positionOne : positionTwo;
            Vector2 nbPos = _playerOne ? nbPosOne : nbPosTwo;

            // Indices 0 through colorMax are open. With colorMax 7, the palettes shown as 1 to 8
            // are free and index 8, shown as 9, is locked.
            Locked = index > colorMax;

            spritebatch.Draw(BHCharSelect.palettePieces[3], nbPos, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.03f);
            spritebatch.Draw(BHCharSelect.palettePieces[0], nbPos + Vector2.UnitY * 10, null, _colorSet[index][0], 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.001f);
            spritebatch.Draw(BHCharSelect.palettePieces[1], nbPos + Vector2.UnitY * 10, null, _colorSet[index][1], 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.01f);
            spritebatch.Draw(BHCharSelect.palettePieces[2], nbPos + Vector2.UnitY * 10, null, _colorSet[index][2], 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.02f);
            spritebatch.DrawString(BHRoot.fontLarge, (1 + index).ToString(), nbPos + new Vector2(45, 40), Color.White, MathHelper.ToRadians(-10), Vector2.Zero, 1f, SpriteEffects.None, 0.0001f);

            if (Locked)
                spritebatch.Draw(BHRoot.PadlockSystem, pos, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }
    }
}
