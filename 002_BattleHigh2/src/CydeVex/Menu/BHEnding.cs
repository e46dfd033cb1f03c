using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CydeVex.Characters;

namespace CydeVex.Menu
{
    /// <summary>
    /// Plays a character's ending video. When fromJournal is false it moves on to the credits,
    /// passing null options so the credits return to a new main menu.
    /// </summary>
    public class BHEnding : DrawableGameComponent
    {
        private Video _video;
        private VideoPlayer _videoPlayer;
        private Texture2D _videoTexture;

        private bool _fromJournal;
        private string _characterName;

        private BHInput _input;

        private static Effect invertEffect;

        public BHEnding(Game game, string characterName, bool fromJournal)
            : base(game)
        {
            // Loaded once and shared by every ending.
            if (invertEffect == null)
            {
                invertEffect = game.Content.Load<Effect>("Effects\\Invert");
            }

            _characterName = characterName;
            _fromJournal = fromJournal;

            _input = BHInput.GenerateInput(game, BHRoot.ControllingPlayer);

            //Add Video
            string videoFileName = @"Characters\" + characterName + @"\E\" + characterName + @" Final";
            try
            {
                _video = game.Content.Load<Video>(videoFileName);
            }
            catch (ContentLoadException)
            {
                return; // no video yet: Draw shows the placeholder text
            }

            _videoPlayer = new VideoPlayer();
            // BGMVol is scaled by 0.01, so 80 gives a player volume of 0.8.
            _videoPlayer.Volume = (float)(BHSaveLoad.GameData.BGMVol) * 0.01f;
            _videoPlayer.Play(_video);
        }

        protected override void Dispose(bool disposing)
        {
            _input.Dispose();
            if (_videoPlayer != null && !_videoPlayer.IsDisposed)
            {
                _videoPlayer.Stop();
                _videoPlayer.Dispose();
            }
            base.Dispose(disposing);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;

            try
            {
                // If the shared batch is still begun, Begin throws; the handler ends it and begins
                // again with the same settings.
                sb.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, invertEffect, BHRoot.defaultSpriteMatrix);
            }
            catch (InvalidOperationException e)
            {
                System.Console.WriteLine(e.Message);
                sb.End();
                sb.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, invertEffect, BHRoot.defaultSpriteMatrix);
            }

            // The texture is kept once the player stops, so the last fetched frame keeps being
            // drawn.
            if (_videoPlayer != null && _videoPlayer.State != MediaState.Stopped)
                _videoTexture = _videoPlayer.GetTexture();

            if (_videoTexture != null)
            {
                sb.Draw(_videoTexture, new Rectangle(0, 0,
                    1280, 720),
                    null, Color.White, 0f, Vector2.Zero,
                    SpriteEffects.FlipHorizontally, 0f);
            }
            else if (_video == null)
            {
                // Only reached when the video failed to load; _videoPlayer is then null too, so
                // only a button press leaves this screen.
                sb.Draw(BHRoot.pixel, new Rectangle(0, 0, 1280, 720), Color.Black);

                string creditsText = "Ending for " + _characterName + " will go here.\nArt is currently being worked on.\nThanks for playing!";
                Vector2 displacement = BHRoot.CommandListFont.MeasureString(creditsText);
                displacement *= 0.5f;

                sb.DrawString(BHRoot.CommandListFont, creditsText, new Vector2(640f, 360f),
                                Color.White, 0.0f, displacement, 1f, SpriteEffects.None, 0f);
            }

            sb.End();

            base.Draw(gameTime);
        }

        public override void Update(GameTime gameTime)
        {
            _input.Update(gameTime);
            if (_input.CheckGamePadPress(Buttons.Start) ||
                _input.CheckGamePadPress(Buttons.Back) ||
                _input.CheckGamePadPress(Buttons.A) ||
                _input.CheckGamePadPress(Buttons.B))
            {
                LeaveEnding();
            }

            // The IsDisposed check stops a second LeaveEnding in the same update after a button
            // press has already disposed the player.
            if (_videoPlayer != null && !_videoPlayer.IsDisposed && _videoPlayer.State == MediaState.Stopped)
            {
                LeaveEnding();
            }

            base.Update(gameTime);
        }

        private void LeaveEnding()
        {
            Dispose(true);
            if (_videoTexture != null)
            {
                _videoTexture.Dispose();
            }

            Game.Components.Remove(this);

            // From the journal, nothing is added; the journal resumes input once this component is
            // no longer in Game.Components.
            if (!_fromJournal)
            {
                Game.Components.Add(new BHCredits(Game, null));
            }
        }
    }
}
