/*
 * Shows the versus screen while a background thread loads both fighters, the stage and the match
 * assets, then builds the match. The constructor starts that thread straight away. The thread
 * writes loadMessage, _p2Texture, readyToPlay and Ending, and Update and Draw read these on the
 * game thread without locks. Update slides the portraits and the VS symbol into place. Once
 * loading is done and at least 2.5 seconds have passed, it replaces itself with
 * BHFighterBase.Match. When arcade mode has no opponent left, it switches to Ending instead.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

using CydeVex.Characters;
using BattleHighLibrary.Animation;
using BattleHighLibrary.Characters;
using CydeVex.Characters.Individual;
using BattleHighLibraryTwo;
using System.Threading;

namespace CydeVex.Menu
{
    public class BHPreMatchLoader : DrawableGameComponent
    {
        private static Texture2D _vsSymbol;
        private static SoundEffect _vsSound;
        private BHEnding Ending;
        private BHFighterData p1;
        private BHFighterData p2;
        private BHFighterBase p1fb, p2fb;
        private bool readyToPlay;
        private BHModeType modeType;
        private Random random = new Random();
        private Thread loadThread;
        private string loadMessage = "Loading:  ";
        private bool _fromContinue;

        private Texture2D _p1Texture;
        private Texture2D _p2Texture;
        private Vector2 _p1Position;
        private Vector2 _p2Position;

        private Vector2 _p1Origin;
        private Vector2 _p2Origin;

        private Vector2 _p1Goal;
        private Vector2 _p2Goal;

        /// <summary>
        /// The VS symbol starts below the screen and slides up to y 256.
        /// </summary>
        private Vector2 _versusVector = new Vector2(422, 748);
        private Vector2 _versusGoal = new Vector2(422, 256);

        /// <summary>
        /// The minimum time the versus screen stays up, counted down in Update.
        /// </summary>
        private float _timeLeft = 2.5f;
        /// <summary>
        /// Counted up in Draw and shown next to the loading message.
        /// </summary>
        private float totalLoadTime = 0f;

        public static Texture2D VSSymbol
        {
            get { return _vsSymbol; }
            set { _vsSymbol = value; }
        }

        public static SoundEffect VSSound
        {
            get { return _vsSound; }
            set { _vsSound = value; }
        }

        private int nextOpponentIndex;

        private string loading;

        public BHPreMatchLoader(Game game, BHModeType modeType, BHFighterData playerOne, BHFighterData playerTwo, bool fromContinue) : base(game)
        {
            _fromContinue = fromContinue;
            this.p1 = playerOne;
            this.p2 = playerTwo;
            this.modeType = modeType;

            _p1Texture = BHRoot.CharLargePortraits[p1.index];
            _p1Origin = new Vector2(0, 0);
            // The portrait starts fully above the screen and eases down to y 60. Player two's
            // portrait is set on the loader thread, because arcade mode can replace p2 there.
            _p1Position = new Vector2(78, -_p1Texture.Height);
            _p1Goal = new Vector2(78, 60);

            ThreadStart threadDelegate = new ThreadStart(LoadFuncForThread);
            loadThread = new Thread(threadDelegate);
            loadThread.Start();
        }

        public void LoadFuncForThread()
        {
            LoadContentThroughThread();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected void LoadContentThroughThread()
        {
            // The player-one assets load first, because arcade mode needs p1extras before it can
            // choose the opponent.
            ContentManager contentMan = ((BHRoot)Game).contentImage;

            loadMessage = "Loading Player 1 Sprites:  ";
            BHSpriteSheet p1sprite = contentMan.Load<BHSpriteSheet>(p1.spriteString);
            loadMessage = "Loading Player 1 Data:  ";
            BHFighterParameters p1params = contentMan.Load<BHFighterParameters>(p1.parameterString);
            BHFighterExtras p1extras = contentMan.Load<BHFighterExtras>(p1.extraString);
            loadMessage = "Loading Player 1 Palette:  ";
            Texture2D p1palette = contentMan.Load<Texture2D>(p1.paletteString);

            // The arcade observer is static and reused across consecutive arcade matches. Its
            // progress resets only when it has no controlling character.
            if (this.modeType == BHModeType.Arcade)
            {
                if (BHMatch.observer == null)
                {
                    BHMatch.observer = new GameObserver(BHModeType.Arcade, Game, p1extras);
                }
                else if (BHMatch.observer.controllingCharExtras == null)
                {
                    BHMatch.observer.controllingCharExtras = p1extras;
                    BHMatch.observer.resetProgress(_fromContinue);
                }

                nextOpponentIndex = BHMatch.observer.getProgressOpponent();

                // Once a trial game has three arcade wins, content is unloaded and the observer
                // and match are disposed. It then returns to the main menu with a demo reminder.
                // readyToPlay and Ending are both left unset.
                if (BHRoot.GuideIsInTrial && BHMatch.observer.arcadeWins >= 3)
                {
                    contentMan.Unload();
                    new BHMainMenu(Game);

                    if (BHMatch.observer != null)
                        BHMatch.observer.Dispose();
                    BHMatch.observer = null;

                    if (BHFighterBase.Match != null)
                        BHFighterBase.Match.Dispose();

                    Game.Components.Add(new BHMainMenu(Game));
                    new BHDemoReminder(Game, new Vector2(640 - BHDemoReminder.DemoTexture.Width / 2f, 0), new Vector2(640 - BHDemoReminder.DemoTexture.Width / 2f, 400), 7.5f);
                    return;
                }

                // int.MinValue from getProgressOpponent means no opponent remains. The ending is
                // built instead, using the character name with its dots removed, and Update
                // switches to it because readyToPlay stays false.
                if (nextOpponentIndex == int.MinValue)
                {
                    Ending = new BHEnding(Game, BHCharSelect.CharacterNames[BHMatch.observer.controllingCharExtras.CharIndex].Replace(".", ""), false);
                    LoadContent();
                    return;
                }

                // Fills p2 with the progress opponent and a random value from 0 to 7. The stage
                // index reset here is replaced further down by the opponent's own CharIndex.
                BHCharSelect.CreateData(ref p2, nextOpponentIndex, random.Next(0, 8));
                BHStageSelect.chosenIndex = 0;
            }
            else if (modeType == BHModeType.Challenge)
            {
                if (BHMatch.observer == null)
                {
                    BHMatch.observer = new GameObserver(BHModeType.Challenge, Game, p1extras);
                }
                else if (BHMatch.observer.controllingCharExtras == null)
                {
                    BHMatch.observer.controllingCharExtras = p1extras;
                    BHMatch.observer.resetChallengeProgress();
                }
            }
            else if (modeType == BHModeType.Versus)
            {
                // Versus and the Ex modes always start a fresh observer. Training and Challenge
                // keep an existing one.
                BHMatch.observer = new GameObserver(modeType, Game, p1extras);
            }
            else if (modeType == BHModeType.ExCar)
            {
                BHMatch.observer = new GameObserver(modeType, Game, p1extras);
            }
            else if (modeType == BHModeType.ExVolley)
            {
                BHMatch.observer = new GameObserver(modeType, Game, p1extras);
            }
            else if (this.modeType == BHModeType.ExBall)
            {
                BHMatch.observer = new GameObserver(modeType, Game, p1extras);
            }
            else if (modeType == BHModeType.Training)
            {
                if (BHMatch.observer == null)
                {
                    BHMatch.observer = new GameObserver(BHModeType.Training, Game, p1extras);
                }
            }

            // The volume setting is scaled by 0.01, so a value of 100 plays at 1.0.
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, VSSound,BHSaveLoad.GameData.SFXVol * 0.01f, 0.0f, 0.0f);


            loadMessage = "Loading Player 2 Sprites:  ";
            BHSpriteSheet p2sprite = contentMan.Load<BHSpriteSheet>(p2.spriteString);
            loadMessage = "Loading Player 2 Data:  ";
            BHFighterParameters p2params = contentMan.Load<BHFighterParameters>(p2.parameterString);
            BHFighterExtras p2extras = contentMan.Load<BHFighterExtras>(p2.extraString);
            loadMessage = "Loading Player 2 Palette:  ";
            Texture2D p2palette = contentMan.Load<Texture2D>(p2.paletteString);

            // This is indexed by the loaded extras' CharIndex, not by p2.index. Update and Draw
            // skip player two while this is still null.
            _p2Texture = BHRoot.CharLargePortraits[p2extras.CharIndex];
            _p2Origin = new Vector2(0, 0);
            _p2Position = new Vector2(1202 - _p2Texture.Width, -_p2Texture.Height); //1280 - 78 = 1202
            _p2Goal = new Vector2(1202 - _p2Texture.Width, 60);

            if (modeType == BHModeType.Arcade)
            {
                BHStageSelect.chosenIndex = p2extras.CharIndex;
           
            }

            loadMessage = "Loading Stage:  ";
            BHStage stage = new BHStage(Game, BHStageSelect.Stages[BHStageSelect.chosenIndex]);
            BHMatchInput[] inputs = new BHMatchInput[2];
            // Player two gets a second controller's input only when it differs from the
            // controlling one. Otherwise arcade mode uses AI and the other modes use a fake input.
            inputs[0] = new BHMatchInput(Game, BHInput.GenerateInput(Game, BHRoot.ControllingPlayer), -1, 0);

            if (BHRoot.ControllingPlayer != BHRoot.SubPlayer)
            {
                inputs[1] = new BHMatchInput(Game, BHInput.GenerateInput(Game, BHRoot.SubPlayer), 1, 1);
            }
            else 
            {
                if (modeType == BHModeType.Arcade)
                {
                    inputs[1] = new BHAIInput(Game, p2.index, new BHFakeInput(Game), 1, 1);
                }
                else 
                {
                    inputs[1] = new BHMatchInput(Game, new BHFakeInput(Game), 1, 1);
                }
            }
            
            object[] p1Args = { Game, p1params, p1extras, p1sprite, p1palette, p1.paletteID, 0, inputs[0] };
            object[] p2Args = { Game, p2params, p2extras, p2sprite, p2palette, p2.paletteID, 1, inputs[1] };

            //START SETTING UP PLAYERS
            loadMessage = "Creating Player 1:  ";
            // The fighter class is built by reflection from its first constructor with the
            // arguments above. 'as' gives null if the result is not a BHFighterBase.
            p1fb = p1.type.GetConstructors()[0].Invoke(p1Args) as BHFighterBase;
            loadMessage = "Creating Player 2:  ";
            p2fb = p2.type.GetConstructors()[0].Invoke(p2Args) as BHFighterBase;
            loadMessage = "Preparing Match:  ";

            BHMatch match;

            switch (modeType)
            {
                case BHModeType.ExBall:
                    match = new BHMatchBalls(Game, modeType, p1fb, p2fb, stage);
                    break;
                case BHModeType.ExCar:
                    match = new BHMatchCar(Game, modeType, p1fb, p2fb, stage);
                    break;
                case BHModeType.ExVolley:
                    match = new BHMatchVolley(Game, modeType, p1fb, p2fb, stage);
                    break;
                default:
                    match = new BHMatch(Game, modeType, p1fb, p2fb, stage);
                    break;
            }

            //START COMBO COUNTER THINGS
            Texture2D[] comboCounterTextures = new Texture2D[11];
            // PadLeft gives file names ComboElements_01 through ComboElements_11.
            for (int i = 0; i < 11; i++)
            {
                comboCounterTextures[i] = (contentMan.Load<Texture2D>("Interface\\ComboElements\\ComboElements_" + (i + 1).ToString().PadLeft(2, '0')));
            }

            match.comboCounter.addTextures(ref comboCounterTextures);
            //END COMBO COUNTER THINGS

            match.textureGroundShadow = contentMan.Load<Texture2D>("Effects\\GroundShadow");
            // The origin is the shadow's centre. Both shadows start at the stage rectangle's
            // height.
            match.groundShadowOrigin = new Vector2(match.textureGroundShadow.Width * 0.5f, match.textureGroundShadow.Height * 0.5f);
            match.groundShadowPosition[0] = new Vector2(0, BHMatch.STAGE_RECT.Height);
            match.groundShadowPosition[1] = new Vector2(0, BHMatch.STAGE_RECT.Height);

            loadMessage = "Finishing:  ";
            // The small portrait asset name comes from each fighter's Parameters.Name plus "_SML".
            match.CharPortraits[0] = contentMan.Load<Texture2D>("Interface\\SmallPortraits\\" + p1fb.Parameters.Name + "_SML");
            match.CharPortraits[1] = contentMan.Load<Texture2D>("Interface\\SmallPortraits\\" + p2fb.Parameters.Name + "_SML");

            //DEBUG
            loadMessage = "Finished Loading:  ";
            //END DEBUG

            readyToPlay = true;
            // readyToPlay is set only after every asset and the match exist, so Update cannot hand
            // over a half-built match.
            LoadContent();

            return;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float elapsed = (float) gameTime.ElapsedGameTime.TotalSeconds;
            _timeLeft -= elapsed;

            // Each frame moves 2 × elapsed of the remaining distance, which gives an ease-out. At
            // 60 frames a second that is about 3.3% of the gap per frame.
            Vector2.Lerp(ref _p1Position, ref _p1Goal, elapsed * 2, out _p1Position);
            if(_p2Texture!=null)
            Vector2.Lerp(ref _p2Position, ref _p2Goal, elapsed * 2, out _p2Position);
            Vector2.Lerp(ref _versusVector, ref _versusGoal, elapsed * 2, out _versusVector);
            
            if (readyToPlay)
            {
                // Both loading and the 2.5-second minimum have to be done before the match takes
                // over.
                if (_timeLeft <= 0)
                {
                    // The loader is removed and disposed before the match and any dialogue are
                    // added and the song starts.
                    Game.Components.Remove(this);
                    Dispose();
                    Game.Components.Add(BHFighterBase.Match);
                    if(BHMatch.dialogue != null)
                        Game.Components.Add(BHMatch.dialogue);
                    BHFighterBase.Match.PlaySong();
                }
            }
            else if (Ending != null)
            {
                // This branch is reached only after the thread has built an Ending without setting
                // readyToPlay.
                Game.Components.Remove(this);
                Dispose();
                Game.Components.Add(Ending);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // An InvalidOperationException from drawing is written to the console and the frame
            // ends.
            try
            {
                Game.GraphicsDevice.Clear(Color.Black);
                SpriteBatch spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);


                // temp background
                spriteBatch.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.White);
                spriteBatch.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.White);

                // draw characters
                spriteBatch.Draw(BHCharSelect.CharIcons, _p1Position - new Vector2(10, 10), BHCharSelect.CharIconSourceRects[6], Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.01f);
                spriteBatch.Draw(_p1Texture, _p1Position, null, Color.White, 0f, _p1Origin, 1f, SpriteEffects.None, 0);

                // draw black rectangle one over
                spriteBatch.Draw(BHRoot.pixel, new Rectangle(0, -1000, 0, 1000), null, Color.Black, 0f, Vector2.Zero, SpriteEffects.None, 0);

                // The VS side is hidden in ExBall, in ExCar unless two different controllers play,
                // and at the arcade ending.
                bool drawVS = true;

                if (modeType == BHModeType.ExCar)
                {
                    drawVS = BHRoot.ControllingPlayer != BHRoot.SubPlayer;
                }
                else if (modeType == BHModeType.ExBall)
                {
                    drawVS = false;
                }
                else if (modeType == BHModeType.Arcade)
                {
                    if (nextOpponentIndex == int.MinValue)
                        drawVS = false;
                }

                if (drawVS)
                {
                    if(_p2Texture!=null){
                    spriteBatch.Draw(BHCharSelect.CharIcons, _p2Position - new Vector2(10, 10), BHCharSelect.CharIconSourceRects[6], Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.01f);
                    spriteBatch.Draw(_p2Texture, _p2Position, null, Color.White, 0f, _p2Origin, 1f, SpriteEffects.FlipHorizontally, 0);
                    }

                    spriteBatch.Draw(VSSymbol, _versusVector, null, Color.White);
                }

                // The displayed time is the total before this frame's elapsed time is added.
                loading = loadMessage + totalLoadTime.ToString("F2");
                totalLoadTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                spriteBatch.DrawString(BHRoot.fontDebug, loading, new Vector2(80, 670), Color.White);

                spriteBatch.End();

                base.Draw(gameTime);
            }
            catch (InvalidOperationException ex)
            {
                System.Console.WriteLine(ex.Message);
                return;
            }
        }
    }

}
