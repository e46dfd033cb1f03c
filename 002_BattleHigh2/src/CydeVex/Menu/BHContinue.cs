/*
 * Shows a continue screen that lets the player pick YES or NO with the gamepad. Each frame, input
 * is read unless the guide is visible. A or Start confirms the highlighted choice, and D-pad or
 * thumbstick movement toggles between the two. YES counts a continue, resets score and extras,
 * lowers difficulty and opens character select. NO resets the continue count and opens game over.
 * Either choice swaps this component for the next screen and disposes it.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CydeVex.Characters;
#endregion

namespace CydeVex.Menu
{
	public class BHContinue : DrawableGameComponent
	{
        //Input this component uses.
        BHInput _input;
        GameObserver _observer;
        /// <summary>
        /// Half of each text's measured size, used in Draw as the origin so the text is centred on
        /// its position.
        /// </summary>
        Vector2 _yesMeasurement;
        Vector2 _noMeasurement;
        Vector2 _contMeasurement;
        bool _choosingYes = true;
        readonly Vector2 _yesPosition = new Vector2(640, 324);
        readonly Vector2 _noPosition = new Vector2(640, 396);
        readonly Vector2 _contPosition = new Vector2(640, 108.00001f);
        const string CONTINUE = "CONTINUE";
        const string CONTINUE_YES = "YES";
        const string CONTINUE_NO = "NO";

		public BHContinue(Game game, GameObserver observer, BHInput input) : base(game)
		{
            _observer = observer;
            _input = input;
            _yesMeasurement = BHRoot.fontLarge.MeasureString(CONTINUE_YES) * 0.5f;
            _noMeasurement = BHRoot.fontLarge.MeasureString(CONTINUE_NO) * 0.5f;
            _contMeasurement = BHRoot.fontLarge.MeasureString(CONTINUE) * 0.5f;
		}

        public override void Update(GameTime gameTime)
		{
            // While the guide is visible, input is neither updated nor read.
            if (BHRoot.GuideIsVisible)
            {
                base.Update(gameTime);
                return;
            }

            _input.Update(gameTime);

            // Confirmation is checked before toggling, so a frame with both acts on the choice
            // shown before the toggle.
            if (_input.CheckGamePadPress(Buttons.A) || _input.CheckGamePadPress(Buttons.Start))
            {
                if (_choosingYes)
                {
                    YesChosen();
                }
                else
                {
                    NoChosen();
                }
            }

            // With only two options, either direction toggles the same flag.
            if (    _input.CheckGamePadPress(Buttons.DPadDown)  ||
                _input.CheckGamePadPress(Buttons.DPadUp) ||
                _input.CheckThumbStickPress(true, true, false, 0.5f) ||
                    _input.CheckThumbStickPress(true, true, true, -0.5f))
            {
                _choosingYes = !_choosingYes;
            }

            base.Update(gameTime);

		}

        void NoChosen()
        {
            // Counts of continues start again from zero after game over.
            _observer.continuesUsed = 0;
            var gameOver = new BHGameOver(Game, _input);
            Game.Components.Add(gameOver);
            Game.Components.Remove(this);
            Dispose(true);
        }

        void YesChosen()
        {
            _observer.continuesUsed++;
            _observer.controllingCharExtras = null;
            _observer.ARCADE_score = 0;

            // Difficulty drops by 0.5 with a floor of 0.5: 2.0 becomes 1.5, and 0.75 becomes 0.5.
            GameObserver.difficulty = Math.Max(0.5f, GameObserver.difficulty - 0.5f);

            // The true argument and the kept ModeType carry the run back into character select.
            var csel = new BHCharSelect(Game, _observer.ModeType, true);
            Game.Components.Add(csel);
            Game.Components.Remove(this);
            Dispose(true);
        }

        public override void Draw(GameTime gameTime)
        {
            // The SpriteBatch comes from the game services, so one must be registered before this
            // component draws.
            SpriteBatch _spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;

            Game.GraphicsDevice.Clear(Color.DarkRed);

            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);

            _spriteBatch.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.DarkGray);
            _spriteBatch.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.DarkGray);

            _spriteBatch.DrawString(BHRoot.fontLarge, CONTINUE, _contPosition, Color.White, 0, _contMeasurement, 1, SpriteEffects.None, 0);

            // The highlighted choice is drawn red and the other gray.
            _spriteBatch.DrawString(BHRoot.fontLarge, CONTINUE_YES, _yesPosition, _choosingYes ? Color.Red : Color.Gray, 0, _yesMeasurement, 1, SpriteEffects.None, 0);
            _spriteBatch.DrawString(BHRoot.fontLarge, CONTINUE_NO, _noPosition, _choosingYes ? Color.Gray : Color.Red, 0, _noMeasurement, 1, SpriteEffects.None, 0);

            _spriteBatch.End();

            base.Draw(gameTime);
        }
	}
}
