/*
 * Shows one character's backstory text over the screen as a translucent overlay. The constructor
 * loads the text and measures it once. Update scrolls the text vertically within limits set by
 * that size and removes the component on A or B. Draw dims the whole window, then draws the text
 * and an exit hint.
 */
using System;
using System.Collections.Generic;
using CydeVex.Characters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BattleHighLibrary;

namespace CydeVex.Menu
{
    public class BHBackstory : DrawableGameComponent
    {
        const string PATH = "Characters\\_Backstories\\";
        private BHInput input;
        private string bio;
        private SpriteBatch sb;

        /// <summary>
        /// Starting point, 30 right of and 10 below the title-safe corner; scrolling up stops back
        /// at this Y.
        /// </summary>
        private Vector2 position = new Vector2(BHRoot.RECT_TITLE_SAFE.X+30,BHRoot.RECT_TITLE_SAFE.Y+10);
        private Vector2 bioSize;
        /// <summary>
        /// Alpha 224 lets the screen behind show through faintly.
        /// </summary>
        private readonly Color bgColor = new Color(0, 0, 0, 224);

        public BHBackstory(SpriteBatch sb, Game game, BHInput input, string charName)
            : base(game)
        {
            this.sb = sb;
            this.input = input;
            // Dots are removed before the name joins the asset path, so a name such as "A.B" loads
            // "AB".
            charName = charName.Replace(".","");
            bio = ((BHRoot)game).contentImage.Load<string>(PATH + charName);
            // The measured height sets the lower scroll limit in Update.
            bioSize = GameObserver.ChallengeFont.MeasureString(bio);
        }

        public override void Update(GameTime gameTime)
        {
            if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.B))
            {
                Game.Components.Remove(this);
                Dispose();
            }

            if (input.IsGamePadButtonDown(Buttons.DPadDown) || input.IsGamePadButtonDown(Buttons.LeftThumbstickDown))
            {
                // Scrolls until the text's bottom edge sits 50 above the title-safe bottom. With a
                // text height of 900 and a Bottom of 680, scrolling stops near Y = -270,
                // overshooting by up to 3.
                if(position.Y > -bioSize.Y + BHRoot.RECT_TITLE_SAFE.Bottom - 50)
                position.Y -= 3;
            }
            if (input.IsGamePadButtonDown(Buttons.DPadUp) || input.IsGamePadButtonDown(Buttons.LeftThumbstickUp))
            {
                // Scrolling up stops at the starting Y.
                if(position.Y < BHRoot.RECT_TITLE_SAFE.Y+10)
                position.Y += 3;
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Opens its own batch, so it draws independently of whoever created it.
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);
            sb.Draw(BHRoot.pixel, BHRoot.RECT_GAME_WINDOW, bgColor);

            sb.DrawString(GameObserver.ChallengeFont, bio, position, Color.White);
            sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("CmdList_Exit", input.UsingAlternateKeyboard), new Vector2(925, 580), Color.White);
            sb.End();

            base.Draw(gameTime);
        }
    }
}
