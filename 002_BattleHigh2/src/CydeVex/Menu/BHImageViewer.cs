/*
 * Shows one texture over a dimmed screen, grows it from a tiny scale to full size, and lets the
 * player pan it. Update scales the image up each call, moves it with the pad inside the title-safe
 * area, and removes the component on A or B. Draw centres the texture on position with the current
 * scale.
 */
using System.Collections.Generic;
using CydeVex.Characters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary;
using Microsoft.Xna.Framework.Input;

namespace CydeVex.Menu
{
    public class BHImageViewer : DrawableGameComponent
    {
        const string PATH = "Characters\\_Backstories\\";
        private BHInput input;
        private Texture2D image;
        private SpriteBatch sb;

        private Vector2 position = new Vector2(640, 360);
        /// <summary>
        /// Multiplied by 1.32 in each Update: from 0.0005 it passes 1 after 28 updates and is then
        /// clamped to 1.
        /// </summary>
        private float scale = 0.0005f;
        private readonly Color bgColor = new Color(0, 0, 0, 224);

        private Vector2 imageSize, imageOrigin;
        private float rotation;

        public BHImageViewer(SpriteBatch sb, Game game, BHInput input, string fileToLoad)
            : base(game)
        {
            this.sb = sb;
            this.input = input;
            image = ((BHRoot)game).contentImage.Load<Texture2D>(fileToLoad);
            imageSize = new Vector2(image.Width, image.Height);
            // The origin is the image centre, so position marks the centre and scaling grows
            // outward from it.
            imageOrigin = imageSize*0.5f;
        }

        public override void Draw(GameTime gameTime)
        {
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);
            sb.Draw(BHRoot.pixel, BHRoot.RECT_GAME_WINDOW, bgColor);
            sb.Draw(image, position, null, Color.White, rotation, imageOrigin, scale, SpriteEffects.None, 0f);
            sb.End();

            base.Draw(gameTime);
        }

        public override void Update(GameTime gameTime)
        {
            // Growth stops at exactly 1 because of the clamp below.
            if (scale < 1f)
            {
                scale *= 1.32f;
                if (scale >= 1f) scale = 1f;
            }

            if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.B))
            {
                Game.Components.Remove(this);
                Dispose();
            }

            if (input.IsGamePadButtonDown(Buttons.DPadUp) || input.IsGamePadButtonDown(Buttons.LeftThumbstickUp))
            {
                // Limits use the full-size half height, so at scale 1 the top edge stays inside
                // the title-safe area. Each step of 3 can overshoot by a little.
                if(position.Y > BHRoot.RECT_TITLE_SAFE.Y+imageSize.Y*0.5f)
                 position.Y -= 3;
            }
            if (input.IsGamePadButtonDown(Buttons.DPadDown) || input.IsGamePadButtonDown(Buttons.LeftThumbstickDown))
            {
                 if(position.Y  < BHRoot.RECT_TITLE_SAFE.Bottom-imageSize.Y*0.5f)
                position.Y += 3;
            }
            // The same clamp horizontally, using half the width.
            if (input.IsGamePadButtonDown(Buttons.DPadLeft) || input.IsGamePadButtonDown(Buttons.LeftThumbstickLeft))
            {
                 if(position.X > BHRoot.RECT_TITLE_SAFE.X + imageSize.X * 0.5f)
                position.X -= 3;
            }
            if (input.IsGamePadButtonDown(Buttons.DPadRight) || input.IsGamePadButtonDown(Buttons.LeftThumbstickRight))
            {
                if (position.X < BHRoot.RECT_TITLE_SAFE.Right - imageSize.X * 0.5f)
                    position.X += 3;
            }

            base.Update(gameTime);
        }
    }
}
