/*
 * Shows the title screen behind an intro video and a blinking start prompt, then hands control to
 * the main menu when a player presses Start or Enter. AssignVideo stores the clip and a player in
 * static fields, and the constructor starts playback, so the video must be assigned before this
 * screen is built. Update polls input, fades the video and a black overlay together, and replays
 * the clip after an idle period. PlayerAccepted records which player pressed, prepares saving,
 * releases the video player and swaps this component for a BHMainMenu.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BattleHighLibrary;
using BattleHighLibraryTwo;

namespace CydeVex.Menu
{
    public class BHSplashScreen : DrawableGameComponent
    {
        /// <summary>
        /// Wraps from 255 to 0. Since 256 is a multiple of 64, the prompt blink in Draw keeps a
        /// steady 32-on, 32-off rhythm across the wrap.
        /// </summary>
        byte counter = 0;
        Vector2 PressStartOrigin;
        Vector2 PressStartPosition;
        /// <summary>
        /// Both colors start fully opaque and share one alpha, so the overlay and the video fade
        /// together by one step per update.
        /// </summary>
        Color _videoColor = new Color(1f, 1f, 1f, 1f);
        Color _mainColor = new Color(0f, 0f, 0f, 1f);

        /// <summary>
        /// Game time, in minutes, since the video last stopped.
        /// </summary>
        private float _videoCounter;
        private static Video _video;
        private static VideoPlayer _vP;
        private bool _videoIsPlaying;


        public BHSplashScreen(Game game)
            : base(game)
        {
            PressStartOrigin = new Vector2(0.5f * BHMainMenu.pressStart.Width, 0.5f * BHMainMenu.pressStart.Height);
            PressStartPosition = new Vector2(640f, 550f);

            // Either branch starts playback. A new player is created only when none is left over
            // from AssignVideo or an earlier screen.
            if (_vP != null)
            {
                _vP.Play(_video);
                _videoIsPlaying = true;
            }
            else
            {
                _vP = new VideoPlayer();
                _vP.Play(_video);
                _videoIsPlaying = true;
            }
        }

        public static void AssignVideo(Video video)
        {
            _video = video;
            _vP = new VideoPlayer();
        }

        public override void Initialize()
        {
            base.Initialize();
        }


        public override void Update(GameTime gameTime)
        {
            counter++;

            // The first pad found holding Start wins and ends the update, so the fade logic is
            // skipped on that frame.
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; ++index)
            {
                if (GamePad.GetState(index).Buttons.Start == ButtonState.Pressed)
                {
                    PlayerAccepted(index, null, null);
                    return;
                }
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Enter))
            {
                PlayerAccepted(PlayerIndex.One, false, null);
                return;
            }

            if (_videoIsPlaying)
            {
                if (_videoColor.A < 255)
                {
                    _videoColor.A += 1;
                    _mainColor.A = _videoColor.A;
                }

                // Once the clip ends, the idle timer resets and the next updates fade the video
                // and overlay out.
                if (_vP.State == MediaState.Stopped)
                {
                    _videoCounter = 0f;
                    _videoIsPlaying = false;
                }
            }
            else
            {
                if (_videoColor.A > 0)
                {
                    _videoColor.A -= 1;
                    _mainColor.A = _videoColor.A;
                }

                _videoCounter += (float)gameTime.ElapsedGameTime.TotalMinutes;

                // After more than five minutes of game time without input, the clip plays again
                // and the fade-in resumes.
                if (_videoCounter > 5f)
                {
                    _vP.Play(_video);
                    _videoIsPlaying = true;
                }
            }

            base.Update(gameTime);
        }

        void PlayerAccepted(PlayerIndex pIndex, bool? keyboard, object extendedPlayerVar)
        {
            if (BHRoot.GuideIsInTrial && BHDemoReminder.DemoTexture == null)
            {
                BHDemoReminder.DemoTexture = Game.Content.Load<Texture2D>(@"Interface\DemoReminder");
            }

            // A gamepad maps to 0 through 3 here, or 4 more when extendedPlayerVar is set.
            // Keyboard input overrides this with PlayerIndex.One + 10, which is 10.
            BHRoot.ControllingPlayer = pIndex + ((extendedPlayerVar == null) ? 0 : 4);

            if (keyboard != null)
                BHRoot.ControllingPlayer = pIndex + 10;

            if (BHRoot.GlobalSaveLoad == null)
            {
                BHRoot.GlobalSaveLoad = new BHSaveLoad();
            }

            BHRoot.GlobalSaveLoad.RequestDevice(false);

            MediaPlayer.Volume = (BHSaveLoad.GameData.BGMVol * 0.01f);
            MediaPlayer.Stop();


            // The static player is released and cleared, so the next splash screen's constructor
            // creates a fresh one.
            _vP.Stop();
            _vP.Dispose();
            _vP = null;

            BHRoot.SubPlayer = BHRoot.ControllingPlayer;

            // The splash removes itself before the main menu is added in its place.
            this.Dispose();
            this.Game.Components.Remove(this);
            BHRoot.usingAlternateKeyboard = keyboard;
            BHRoot.extendedPlayerIndex = null;

            BHMainMenu MMenu = new BHMainMenu(this.Game);
            this.Game.Components.Add(MMenu);
        }

        public override void Draw(GameTime gameTime)
        {

            SpriteBatch batch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            this.Game.GraphicsDevice.Clear(Color.Black);

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);

            batch.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.White);
            batch.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.White);

            batch.Draw(BHMainMenu.gameTitle, Vector2.Zero, null, Color.White);


            // The overlay darkens the menu art by the shared alpha, and the video is drawn over it
            // only while it is not stopped.
            batch.Draw(BHRoot.pixel, BHRoot.RECT_GAME_WINDOW, _mainColor);
            if (_vP.State != MediaState.Stopped)
                batch.Draw(_vP.GetTexture(), BHRoot.RECT_GAME_WINDOW, _videoColor);

            if ((this.counter % 64) < 32)
            {
                batch.Draw(BHMainMenu.pressStart, this.PressStartPosition, null, Color.White, 0.0f, this.PressStartOrigin, 1f, SpriteEffects.None, 0.0f); // Position PressStart
            }


            batch.End();


            base.Draw(gameTime);
        }
    }
}
