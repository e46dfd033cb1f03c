namespace CydeVex
{
    #region Using Statements
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using BattleHighLibrary.Animation;
    using BattleHighLibrary.Characters;
    using BattleHighLibrary.Stages;
    using CydeVex.Characters;
    using CydeVex.Menu;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using ProjectMercury;
    using Rectangle = Microsoft.Xna.Framework.Rectangle;
    using Vector2 = Microsoft.Xna.Framework.Vector2;

    #endregion

    public class BHMatchBalls : BHMatch
    {
        #region Declarations

        /// <summary>
        /// A textureName equal to this marks the level's end entry and not a drawable ball.
        /// </summary>
        public const string FINAL = "FINAL";

        public static readonly string[] BALL_LEVEL_NAMES = new string[]
                                                             {"Beginner's Class", "Basketball Curves", "Bowler's Succession", "V.B.T.", "Fast Ball", "Pop & Clicks", "GOAL!!!", "Marathon", "L 4", "L 5"};

        private readonly string[] ScorePrefixes = new[]
                                                    {"HEALTH BONUS:  ", "HIT BONUS:  ", "COMPLETION BONUS:  ", "TOTAL BONUS:  "} ;

		private Dictionary<string, Texture2D> _textureList;
		private Dictionary<string, BHAttackParameters> _atkList;
		private Dictionary<string, SoundEffect> _sfxList = new Dictionary<string, SoundEffect>();

        private BHBallParameters[] _ballOrder;

        private int _ballCount;

        private Vector2 PlayerBounds;

        private int _ballsHit;
        private Color hitParticleColor = new Color(32, 4, 4);

        private Vector2 hitParticlePos = Vector2.Zero;
        private byte ballFlicker;
        private Vector2 ballOrigin;

        public static int level = -1;
        #endregion

        /// <summary>
        /// Constructor for the Balls of Fury mode.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="mT">The mode type (normally balls of fury).</param>
        /// <param name="playerOne">First player character file.</param>
        /// <param name="playerTwo">Second player character file.</param>
        /// <param name="stage">The stage for this match.</param>
        public BHMatchBalls(Microsoft.Xna.Framework.Game game, BHModeType mT, BHFighterBase playerOne, BHFighterBase playerTwo, BHStage stage)
            : base(game, mT, playerOne, playerTwo, stage)
        {
            ContentManager cImage = ((BHRoot)game).contentImage;

            _textureList = new Dictionary<string, Texture2D>
                                {
                                    {"Basketball", cImage.Load<Texture2D>(@"Stages\BallSprites\Basketball")},
                                    {"Volley", cImage.Load<Texture2D>(@"Stages\BallSprites\Volley")},
                                    {"Baseball", cImage.Load<Texture2D>(@"Stages\BallSprites\Baseball")},
                                    {"BasketballSpecial", cImage.Load<Texture2D>(@"Stages\BallSprites\BasketballSpecial")},
                                    {"Tennis", cImage.Load<Texture2D>(@"Stages\BallSprites\Tennis")},
                                    {"Bowling", cImage.Load<Texture2D>(@"Stages\BallSprites\Bowling")},
                                    {"Soccer", cImage.Load<Texture2D>(@"Stages\BallSprites\Soccer")}
                                };

            // Get all SFX
            ContentManager cAudio = ((BHRoot)game).contentAudio;

            _sfxList = new Dictionary<string, SoundEffect>
                               {
                                   {"Basketball", cAudio.Load<SoundEffect>(@"SFX\Mini\BasketballHit2")},
                                   {"Volley", cAudio.Load<SoundEffect>(@"SFX\Mini\SoccerHit2")},
                                   {"Baseball", cAudio.Load<SoundEffect>(@"SFX\Mini\BaseballHit2")},
                                   {"BasketballSpecial", null},
                                   {"Tennis", cAudio.Load<SoundEffect>(@"SFX\Mini\TennisBounce2")},
                                   {"Bowling", cAudio.Load<SoundEffect>(@"SFX\Mini\BowlingHit2")},
                                   {"Soccer", null},
                               };

            // Every texture name needs a sound entry, or PlayBounceSFX would throw on the lookup.
            // The two null slots reuse the basketball and volley sounds.
            _sfxList["BasketballSpecial"] = _sfxList["Basketball"];
            _sfxList["Soccer"] = _sfxList["Volley"];

            // Get all Attack Data
            _atkList = cImage.Load<Dictionary<string, BHAttackParameters>>(@"Stages\BallSprites\BallAttackData");

            SetupLevel(playerOne, stage, cImage);
        }

        /// <summary>
        /// Bases on the stage and current level, setup game variables as necessary.
        /// For example, setting ball order and number with the level and stage middle point.
        /// Also place players in their positions.
        /// </summary>
        /// <param name="playerOne"></param>
        /// <param name="stage"></param>
        /// <param name="cImage"></param>
        private void SetupLevel(BHFighterBase playerOne, BHStage stage, ContentManager cImage)
        {
            const float side = 320f, heightLimit = 324f, minDistance = 270f, pOneEnergy = 300f;

            // The level number is formatted straight into the asset name, so the static level must
            // be set before construction. With its default of -1 the name becomes
            // "BallSetupLvl-1".
            _ballOrder = cImage.Load<BHBallParameters[]>(String.Format(@"Stages\BallOrders\BallSetupLvl{0}", level));

            _ballCount = _ballOrder.Length;

            stageMiddle = stage.parameters.Bounds.Width * 0.5f;

            // Set PlayerBounds
            PlayerBounds.X = stageMiddle - minDistance;
            // X and Y hold the left and right limits, 270 on each side of the middle. With a
            // middle of 640, the player stays within 370 to 910.
            PlayerBounds.Y = stageMiddle + minDistance;

            // Adjust Positions of Player
            playerOne.Energy = pOneEnergy;
            playerOne.SuperToken = true;

            // Adjust Ball Positions, set ball texture name, and texture bounding box
            foreach (var ball in _ballOrder)
            {
                // Ball data stores X as an offset from the stage middle in units of 320 and Y as a
                // fraction of 324. For example, with a middle of 640, X = -0.5 becomes 480, and Y
                // = 0.5 becomes 162. The values are scaled in place on the loaded array, so they
                // must still be unscaled when this runs.
                ball.position.X = stageMiddle + (side * ball.position.X);
                ball.position.Y *= heightLimit;

                // The FINAL entry has no texture, so looking it up would throw. It keeps an empty
                // bounding box.
                if (ball.textureName != FINAL)
                {
                    ball.boundingBox.Width = _textureList[ball.textureName].Width;
                    ball.boundingBox.Height = _textureList[ball.textureName].Height;
                }

                // Activity states used below: 0 waits for its entry time, 1 is live, 2 has been
                // hit and is flying off, and 3 is retired.
                ball.activityState = 0;
            }

            // Give some space for the player to hit balls
            fighters[1].Position.X = 375f;
        }

        /// <summary>
        /// Test if an attack can be meant for the stage instead of the player.
        /// If it were, same rules are like normal.
        /// This only returns true if a ball and a strong attack hitbox intersect.
        /// Changes BHFighterBase's freeze state.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="atk"></param>
        /// <param name="hitBox"></param>
        /// <returns></returns>
        public override bool TestAttackInStage(int index, BHAttackParameters atk, ref Rectangle hitBox)
        {
            const float collideFreeze = 0.065f,
                speedIncreaseNormalMin = -1f,
                speedIncreaseNormalMax = -2f,
                hitYMin = -300f,
                hitYMax = -600f,
                gravityYHitAir = 600f;

            // Cycle through all visible balls
            // If intersected with one, start hit process
            foreach (var ball in _ballOrder)
            {
                // Only live balls can be struck, so each ball scores at most once.
                if (ball.activityState == 1 && ball.boundingBox.Intersects(hitBox))
                {
	                fighters[0].freeze = collideFreeze;

                    ball.activityState = 2;
                    // The random factor lies between -1 and -2, so the hit always reverses the
                    // ball's horizontal direction and can speed it up to double.
                    ball.speed.X *= BHRoot.random.RandFloat(speedIncreaseNormalMin, speedIncreaseNormalMax);
                    // Y grows downward here, since the ground is at 324, so a negative speed
                    // launches the ball upward.
                    ball.speed.Y = BHRoot.random.RandFloat(hitYMin, hitYMax);
                    ball.gravity.Y = gravityYHitAir;

                    // The Nth ball hit scores N × 1000, so the third hit adds 3000.
                    fighters[0].Score += (ulong)((1 + _ballsHit) * 1000);

                    // The combo bonus is read before the counter is incremented. At combo 3 it
                    // adds 100 × 3 × 3 = 900.
                    fighters[0].storedScore += 100ul * (ulong)fighters[0].ComboCounter * (ulong)fighters[0].ComboCounter;
                    fighters[0].ComboCounter += 1;

                    PlayBounceSFX(ball);

                    hitParticlePos = ball.position;
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK3"], BHSaveLoad.GameData.SFXVol * 0.01f, -1.0f, DeterminePanning(ref hitParticlePos));
                    TriggerParticleInCam("Heavy", hitParticlePos);
                    _ballsHit++;

                    // A heavy attack stops at the first ball it hits. Weaker attacks keep looping,
                    // so one swing can hit several balls, but they still return false.
                    if (atk.Strength == BHAttackStrength.Heavy)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Depreciated function, originally used at the hitting of the ball.
        /// </summary>
        private void CreateBallHit()
        {
        }

		/// <summary>
		/// Update the game camera's location at all times.
		/// </summary>
        protected override void UpdateCamera()
        {
            // The camera is pinned horizontally to the stage middle. Only the vertical position is
            // left to the base logic.
            camCenter.X = stageMiddle;

            CamCenter = camCenter;
        }

        /// <summary>
        /// Draws the current match.
        /// </summary>
        /// <param name="gameTime">Time source for drawing timer.</param>
        public override void Draw(GameTime gameTime)
        {
			// The second player's score is cleared every draw, so it never shows.
			fighters[1].Score = 0;

            base.Draw(gameTime);
        }

		#region Update Logic

        /// <summary>
        /// Match updating during the normal match state.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="elapsedSeconds">stored elapsed seconds this frame (being changed by FPS setting)</param>
        protected override void NormalUpdate(GameTime gameTime, float elapsedSeconds)
        {
            base.NormalUpdate(gameTime, elapsedSeconds);

            // Update balls locations
            if (fighters[0].freeze > 0) return;
            ballFlicker++;
            for (int i = 0; i < _ballCount; i++)
            {
                UpdateBall(ref _ballOrder[i], ref elapsedSeconds);
            }
        }

        /// <summary>
        /// Draws two shadows on the ground for both players.
        /// </summary>
        /// <param name="sb"></param>
        protected override void DrawFighterShadows(ref SpriteBatch sb)
        {
	        const float alpha = 0.35f;

            sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, null, camMatrix);

            groundShadowPosition[0].X = fighters[0].Position.X;
            groundShadowPosition[0].Y = fighters[0].landingY;
            groundShadowPosition[1].Y = fighters[1].landingY;

            sb.Draw(textureGroundShadow, groundShadowPosition[0], null, Color.Black, 0, groundShadowOrigin, 1.0f, SpriteEffects.None, 0);

            for (int i = 0; i < _ballCount; ++i)
            {
                // One shadow slot is reused for every ball, so the second player's shadow is never
                // drawn.
                groundShadowPosition[1].X = _ballOrder[i].position.X;
                // The 0.35 goes into the scale argument of SpriteBatch.Draw, so ball shadows are
                // drawn at 35% size at full colour.
                sb.Draw(textureGroundShadow, groundShadowPosition[1], null, Color.Black, 0, groundShadowOrigin, alpha, SpriteEffects.None, 0);
            }

            sb.End();
        }

        public override void enterRoundEnd()
        {
            // The mode has a single round, so round end goes straight to match end.
            fsm.ChangeState(STATE_MATCH_END);
        }

        protected override void DetermineWinner()
        {
            const int allBallBonus = 10, completionBall = 10000000, hitBall = 10000000;

            // Only the first player can win. A knocked-out player leaves the match with no winner.
            winner = (fighters[0].Health > 0) ? fighters[0] : null;
            Game.TargetElapsedTime = timeSpanDefault;

            if (winner != null)
                winner.WinRound();

            timer = (winner != null) ? 1f : -1f; // a knock-out stops the update that counts it down
            curBHTimer.tag = 0;

            Game.Components.Add(_scoreTallier);
            _scoreTallier.finishAction = ScoreTallyDone;

            // The health bonus is ceil(1000 × HealthPercent); at 0.5 it gives 500. Each ball hit
            // is worth 10,000,000. The completion bonus of 1,000,000,000 needs the hit count to
            // equal Length - 1, because the FINAL entry in the array can never be hit.
            _scoreTallier.Start((ulong)Math.Ceiling(100*allBallBonus*fighters[0].HealthPercent), (ulong)(hitBall*_ballsHit),
                                (ulong)(_ballsHit == _ballOrder.Length - 1 ? completionBall*100 : 0),
                                fighters[0].Input.Base, ScorePrefixes);
        }

        /// <summary>
        /// Update and set a BHBallParameter's attributes and due to its state and values.
        /// Updates if the bouncing ball hits the ground or the player.
        /// </summary>
        /// <param name="ball">ball parameter to analyze</param>
        /// <param name="elapsedSeconds">stored elapsed seconds this frame (being changed by FPS setting)</param>
        private void UpdateBall(ref BHBallParameters ball, ref float elapsedSeconds)
        {
	        const float
		        landDistance = 324f, 
		        stopPoint = -10f,
		        halfTurn = 2f;

            // Time check, activate ball
            ball.entryTime -= deltaTime;
            // Once the FINAL entry's time arrives, it retires at once and starts the round outro.
            // This makes the last entry's timing the length of the level.
            if (ball.entryTime < 0f && ball.activityState == 0)
            {
                ball.activityState = 1;
                if (ball.textureName == FINAL)
                {
                    ball.activityState = 3;
                    fsm.ChangeState(STATE_ROUND_OUTRO);
                    fighters[0].ResetComboCounter(false);
                }
            }

            // Inactive ball, don't update further
            if (ball.activityState == 0 || ball.activityState == 3) return;

            // Move physically
            ball.position += deltaTime * ball.speed;
            ball.speed += deltaTime * ball.gravity;
            // Spin follows horizontal speed at 2 degrees per unit of distance travelled.
            ball.angle += MathHelper.ToRadians(ball.speed.X * deltaTime * halfTurn);

            // Check if ball is on ground, if so, bounce appropriately
            if (ball.position.Y > landDistance - ball.boundingBox.Width * 0.5f)
            {
                ball.position.Y = landDistance - ball.boundingBox.Width * 0.5f;
                ball.speed.Y *= ball.bounceStrength;

                // Once the bounced vertical speed is no more upward than 10, gravity and vertical
                // speed are zeroed and the ball only rolls.
                if (ball.speed.Y >= stopPoint)
                {
                    ball.gravity.Y = 0.0f;
                    ball.speed.Y = 0.0f;
                }
                if (fsm.State == BHMatch.STATE_ROUND_INTRO)
                    PlayBounceSFX(ball);
            }
            ball.boundingBox.X = (int)ball.position.X;
            ball.boundingBox.Y = (int)ball.position.Y;

            // A ball that passes X = 100 is retired in any state. The combo resets even if the
            // ball had been hit.
            if (ball.position.X < 100)
            {
                ball.activityState = 3;
                fighters[0].ResetComboCounter(false);
                return;
            }

            // Timer between hits
            ball.hitTime -= elapsedSeconds;

            // Ball hit player
            if (ball.hitTime <= 0 && ball.activityState == 1 && fighters[0].IntersectsRect(ball.boundingBox))
            {
                // The pushback sign is flipped on the shared attack entry itself, so the sign
                // chosen here remains in that entry for later hits.
                if (fighters[0].grounded == 0)
                {
                    if (_atkList[ball.textureName].DamItems.PshBck < 0)
                        _atkList[ball.textureName].DamItems.PshBck *= -1;
                } else if (_atkList[ball.textureName].DamItems.PshBck > 0)
                    _atkList[ball.textureName].DamItems.PshBck *= -1;

                fighters[0].ResetComboCounter(false);
                fighters[0].opponent.testHit(_atkList[ball.textureName]);
                ball.hitTime = 1f;
            }
        }

        private void PlayBounceSFX(BHBallParameters ball)
        {
	        const float maxPanRightPosition = 1f,  maxPanLeftPosition = -1f;

            float panning = DeterminePanning(ref ball.position);

	        // Bounces whose panning falls outside -1 to 1 make no sound.
	        bool withinPanningRange = panning >= maxPanLeftPosition && panning <= maxPanRightPosition;

	        if (!withinPanningRange)
                return;

            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, _sfxList[ball.textureName], BHSaveLoad.GameData.SFXVol * 0.01f, 0f, panning);
        }
		
		#endregion

        #region Drawing

		/// <summary>
		/// Draws all of the visible balls in the mode.
		/// Active balls are drawn solid, balls that were hit flicker.
		/// The end ball is not drawn.
		/// </summary>
		/// <param name="gameTime">The elapsed time since last draw.</param>
		/// <param name="sb">The spritebatch this match displays from.</param>
		protected override void DrawBackground(ref GameTime gameTime, ref SpriteBatch sb)
        {
            base.DrawBackground(ref gameTime, ref sb);

            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, camMatrix);

            for (int i = 0; i < _ballCount; ++i)
            {
                // Waiting balls and the FINAL entry are not drawn. Hit and retired balls blink
                // every other update, and live balls are drawn solid.
                if (_ballOrder[i].textureName != FINAL && _ballOrder[i].activityState != 0)
                {
                    ballOrigin.X = _textureList[_ballOrder[i].textureName].Width * 0.5f;
                    ballOrigin.Y = _textureList[_ballOrder[i].textureName].Height * 0.5f;

                    sb.Draw(_textureList[_ballOrder[i].textureName], _ballOrder[i].position, null,
                            _ballOrder[i].activityState == 1 ? Color.White : ((ballFlicker % 2 == 0) ? Color.Transparent : Color.White),
                            _ballOrder[i].angle, ballOrigin, 1f, SpriteEffects.None, 0);
                }
            }

            sb.End();
        }

        #endregion

        #region Camera and Boundary Tweaks

        /// <summary>
        /// Keep a player in bounds. Player zero stays in bounds. Player one disappears entirely.
        /// </summary>
        public override void KeepInBounds(BHFighterBase fighter)
        {
            // Keep this player fighter in bound
            if (fighter.FighterIndex == 0)
            {
                // Left bound
                if (fighter.Position.X < PlayerBounds.X)
                {
                    fighter.Position.X = PlayerBounds.X;
                    return;
                }

                // Right bound
                if (fighter.Position.X > PlayerBounds.Y)
                    fighter.Position.X = PlayerBounds.Y;
            }
            else // Annihilate all of player one
            {
                // The second player is kept out of play, with no energy and moved to the lowest
                // possible position, on every bounds check.
                fighter.Energy = 0f;
                fighter.Position.Y = float.MaxValue;
            }
        }

        public override void CheckMySide(int index)
        {
            // Both fighters are always forced to side 1.
            if (fighters[index].Side != 1)
                fighters[index].Side = 1;
        }

        #endregion
    }
}
