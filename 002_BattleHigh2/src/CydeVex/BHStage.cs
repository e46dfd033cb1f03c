/*
 * Holds one fighting stage's background, music and optional looping animation layers, all loaded
 * from the parameters object as soon as the component is built. The constructor counts the
 * animation files and then calls LoadContent, which loads the background, song and animation
 * textures. DrawSelf draws the background and the current animation frame into one rectangle under
 * the camera matrix, and it advances the frame clock.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using BattleHighLibrary.Stages;

namespace CydeVex
{
    public class BHStage : DrawableGameComponent
    {
        public BHStageParameters parameters;
        public bool loaded;

        //Visual Elements
        public Texture2D background;

        //Audio Elements
        public Song song;

        //Animation Elements
        public int frameCount, currentFrame;
        public Texture2D[] animations;
        /// <summary>
        /// frameTime counts down from 1 at frameRate units per second, so at 8 each animation frame
        /// shows for about 0.125 seconds.
        /// </summary>
        public float frameTime, frameRate = 8;
        
        public BHStage(Game game, BHStageParameters parameters)
            : base(game)
        {
            this.parameters = parameters;
            // This must be set before LoadContent runs, because LoadContent sizes the animation
            // array from it. A count of zero leaves animations null, and every animation step is
            // then skipped.
            frameCount = this.parameters.AnimationFiles.Length;
            LoadContent();
        }

        protected override void LoadContent()
        {
            background = ((BHRoot)Game).contentImage.Load<Texture2D>(parameters.BackgroundFile);
            song = ((BHRoot)Game).contentAudio.Load<Song>(parameters.SongFile);

            if (frameCount > 0)
            {
                animations = new Texture2D[frameCount];
                for (int i = 0; i < frameCount; i++)
                { animations[i] = ((BHRoot)Game).contentImage.Load<Texture2D>(parameters.AnimationFiles[i]); }
            }

            base.LoadContent();
            loaded = true;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public void DrawSelf(ref GameTime gameTime, ref SpriteBatch sb, ref Matrix camMatrix, ref Rectangle stageDrawRect)
        {
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, camMatrix);
            sb.Draw(background, stageDrawRect, parameters.Color);

            if (frameCount > 0)
            {
                sb.Draw(animations[currentFrame], stageDrawRect, parameters.Color);

                // The frame advances only after the current one is drawn, so a new frame first
                // appears on the next call.
                if (frameTime <= 0)
                {
                    frameTime = 1;
                    currentFrame++;
                    if (currentFrame >= frameCount)
                    {
                        currentFrame = 0;
                    }
                }
                frameTime -= (float)gameTime.ElapsedGameTime.TotalSeconds * frameRate;
            }
            sb.End();
        }
    }

}
