/*
 * Shows a fading game-over screen, plays its sound once, and returns to the main menu when Back,
 * A, B or Start is pressed or when its timer fires. Leaving removes this component, adds a new
 * main menu component and disposes this one. Disposal also disposes the input and clears the
 * global sound instance list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using CydeVex.Characters;

namespace CydeVex.Menu
{
    public class BHGameOver : DrawableGameComponent
    {
        const String GAME_OVER_STR = "GAME OVER";

        bool playedSFX = false;

        /// <summary>
        /// This is the centre of a 1280 by 720 screen, (640, 360). The text's origin is half its
        /// measured size, so the string is centred there.
        /// </summary>
        Vector2 _gameOverPos = new Vector2(1280, 720) * 0.5f;
        Vector2 _gameOverMeas;

        Color _currentColor = Color.DarkGray;
        /// <summary>
        /// Starts as transparent white, so the text fades in.
        /// </summary>
        Color _stringColor = new Color(1f, 1f, 1f, 0f);

        BHTimer _timer;

        BHInput _input;

        SpriteBatch sb;

        public BHGameOver(Game game, BHInput input) : base(game)
        {
            _input = input;
            _gameOverMeas = BHRoot.fontLarge.MeasureString(GAME_OVER_STR)  * 0.5f;
            // A BHTimer is given 7.5 and ExitGameOver, and it is advanced only in Update.
            _timer = new BHTimer(7.50f, ExitGameOver, true);

            sb = game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
        }

        void ExitGameOver()
        {
            this.Game.Components.Remove(this);
            BHMainMenu _mainMenu = new BHMainMenu(Game);
            Game.Components.Add(_mainMenu);
            
            this.Dispose();
        }

        public override void Update(GameTime gameTime)
        {
            // While the system guide is open, input, sound and the timer all wait.
            if (BHRoot.GuideIsVisible)
            {
                base.Update(gameTime);
                return;
            }
            
            if (!playedSFX)
            {
                // The volume setting is scaled by 0.01, so a stored 80 plays at 0.8.
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["GAMEOVER"], BHSaveLoad.GameData.SFXVol*0.01f, 0f, 0f);
                playedSFX = true;
            }
            
            _input.Update(gameTime);
            if (_input.CheckGamePadPress(Buttons.Back) || 
                _input.CheckGamePadPress(Buttons.A) || 
                _input.CheckGamePadPress(Buttons.B) ||
                _input.CheckGamePadPress(Buttons.Start))
            {
                ExitGameOver();
            }

            _timer.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            if (_input != null)
            {
                _input.Dispose();
            }
            
            BHSFXList.CleanSFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList);
            base.Dispose(disposing);
        }

        public override void Draw(GameTime gameTime)
        {
            Game.GraphicsDevice.Clear(Color.DarkRed);
            // Each frame moves both colours toward their targets by the frame's elapsed seconds,
            // an easing that slows as they near the target. At 60 frames a second, each frame
            // closes about one sixtieth of the remaining gap.
            _currentColor = Color.Lerp(_currentColor, Color.Black, (float)gameTime.ElapsedGameTime.TotalSeconds);
            _stringColor = Color.Lerp(_stringColor, Color.White, (float)gameTime.ElapsedGameTime.TotalSeconds);
            // NonPremultiplied blending lets the string's rising alpha show as a fade.
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);
            sb.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, _currentColor);
            sb.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, _currentColor);
            sb.DrawString(BHRoot.fontLarge, GAME_OVER_STR, _gameOverPos, _stringColor, 0, _gameOverMeas, 1.0f, 0, 0.0f);
            sb.End();
            base.Draw(gameTime);
        }
    }
}
