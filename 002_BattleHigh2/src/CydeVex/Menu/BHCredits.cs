/*
 * Shows a scrolling credits screen over the main menu background, then returns to the screen that
 * opened it. The constructor takes the options menu out of Game.Components and loads the credits
 * text and font once into static fields shared by later instances. Update scrolls the text upward,
 * faster while most buttons are held, and Back or B exits early. Draw lays out the heading and
 * lines from the scroll position, and exits on its own once everything has scrolled past. Either
 * exit removes this component, restores the options menu or adds a new main menu, and disposes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using BattleHighLibrary;
using BattleHighLibrary.Animation;
namespace CydeVex.Menu
{
    public class BHCredits : DrawableGameComponent
    {
        static string[] CreditsList;
        /// <summary>
        /// Half the measured size of each credit line, used as its draw origin so each line is
        /// centred on X 640.
        /// </summary>
        static Vector2[] Middle;
        static SpriteFont font;
        Characters.BHInput input;
        Vector2 position = new Vector2(640f, 750f);
        BHOptionsMenu options;
        float speed = 1f;
        public BHCredits(Game game, BHOptionsMenu options)
            : base(game)
        {
            this.options = options;
            // Removed so the options menu stops updating and drawing until the credits hand it
            // back.
            if (Game.Components.Contains(options))
                Game.Components.Remove(options);

            input = Characters.BHInput.GenerateInput(game, BHRoot.ControllingPlayer);
            if (CreditsList == null)
            {
                font = Game.Content.Load<SpriteFont>("Fonts\\CreditsFontBMP");
                CreditsList = Game.Content.Load<string[]>("Credits");
                Middle = new Vector2[CreditsList.Length];
                for (int i = 0; i < Middle.Length; i++)
                {
                    Middle[i] = font.MeasureString(CreditsList[i]) * 0.5f;
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            // While the system guide is shown, input and scrolling pause.
            if (BHRoot.GuideIsVisible)
            {
                base.Update(gameTime);
                return;
            }
            this.input.Update(gameTime);
            if (input.CheckGamePadPress(Buttons.Back) || input.CheckGamePadPress(Buttons.B))
            {
                Game.Components.Remove(this);
                if (options != null)
                    Game.Components.Add(options);
                else
                {
                    BHMainMenu menu = new BHMainMenu(this.Game);
                    Game.Components.Add(menu);
                }
                Dispose();
                return;
            }
            // Reset on each update, then raised to 5 px while any default-mapped button other than
            // Back or B is held.
            this.speed = 1f;
            foreach (Buttons b in Characters.BHInput.DefaultInputDict.Keys)
            {
                switch (b)
                {
                    case Buttons.Back:
                    case Buttons.B:
                        break;
                    default:
                        if (input.IsGamePadButtonDown(b))
                        {
                            speed = 5;
                        }
                        break;
                }
            }
            position.Y -= speed;



            base.Update(gameTime);
        }
        protected override void Dispose(bool disposing)
        {
            if (this.input != null)
                input.Dispose();
            BHSFXList.CleanSFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList);
            base.Dispose(disposing);
        }
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            Game.GraphicsDevice.Clear(Color.DarkRed);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, 
                BHRoot.defaultSpriteMatrix);
            spriteBatch.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW,
                 Color.DarkGray);
            spriteBatch.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW,
                Color.DarkGray);

            // position.Y serves as a line cursor while drawing and is restored afterwards, so only
            // Update moves the scroll.
            float backupY = position.Y;

            // The heading is centred horizontally on half the width of the whole selections
            // texture.
            spriteBatch.Draw(BHMainMenu.selections, position, BHMainMenu.ModesRects[(int)BHModeType.HonorRoll], Color.White, 0f,
                new Vector2(BHMainMenu.selections.Width * 0.5f, 0),1f,SpriteEffects.None,0);

            position.Y += 100;

            for (int i = 0; i < CreditsList.Length; ++i)
            {
                spriteBatch.DrawString(font, CreditsList[i], position, Color.White, 0f,
                  Middle[i], 1f, SpriteEffects.None, 0);

                position.Y += 40;
            }

            // The cursor ends 40 px below the last line, so this fires once that line has risen
            // above Y -140.
            if (position.Y < -100)
            {
                // The batch is ended here because the return skips the End call further down.
                spriteBatch.End();

                Game.Components.Remove(this);
                if (options != null)
                    Game.Components.Add(options);
                else
                {
                    BHMainMenu menu = new BHMainMenu(this.Game);
                    Game.Components.Add(menu);
                }
                this.Dispose();
                return;
            }
            position.Y = backupY;

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
