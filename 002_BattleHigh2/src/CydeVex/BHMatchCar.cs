/*
 * Runs a car-smashing bonus round: four destructible cars sit in the middle of the stage, and
 * attacks that reach them lower their health, swap their damage frames, shake them and score
 * points. TestAttackInStage finds the car an attack touches and hands it to CarHit, which applies
 * damage and scoring and starts the KO once every car is down. NormalUpdate then plays the wreck
 * frames, and updateGameplay decays the shake offset that DrawBackground applies. The static
 * playerNumber switches between a solo run for fighter 0 and a two-player score race, which
 * changes bounds, drawing and how the winner is picked.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using BattleHighLibrary;
using BattleHighLibrary.Characters;
using CydeVex.Characters;
using CydeVex.Menu;
#endregion

namespace CydeVex
{
    public class BHMatchCar : BHMatch
    {
        /// <summary>
        /// Round length in seconds; the solo time bonus divides the final time by this.
        /// </summary>
        public const float CAR_TIMER = 45.0f;
        private const float CAR_ANIM_TIME = 0.1f;

        /// <summary>
        /// Frames of the car sprite sheet; each frame holds all four cars, and carDrawRects picks
        /// each car's quarter.
        /// </summary>
        private Texture2D[] _carSprites = new Texture2D[21];

        /// <summary>
        /// Static, so it is shared by every match instance: 1 is the solo run, 2 the versus race.
        /// </summary>
        public static int playerNumber = 1;

        /// <summary>
        /// Car hit areas in stage space: [0] and [1] are the left column (upper and lower row), [2]
        /// and [3] the right column, meeting at stageMiddle.
        /// </summary>
        private Rectangle[] carBounds;
        /// <summary>
        /// The same rectangles starting from the right column, so a scan beginning at index 2 and
        /// wrapping modulo 4 still lines up with carBounds.
        /// </summary>
        private Rectangle[] carBoundsAlt;
        private Rectangle[] carDrawRects;

        private readonly String[] ScorePrefixes = new String[]
        {
            "TIME BONUS:  ",
            "COMBO BONUS:  ",
            "COMPLETION BONUS:  ",
            "TOTAL BONUS:  ",
        };

        /// <summary>
        /// Car health, parallel to carBounds; it can go below zero, since damage is subtracted
        /// without a floor.
        /// </summary>
        private float[] carHealth = new float[]
            {
                750, 750, 750, 750
            };
        private int[] carTextureIndexes;
        /// <summary>
        /// float.MinValue means the wreck animation is idle; a positive value counts down to the
        /// next frame.
        /// </summary>
        private float carDestroyAnimTime = float.MinValue;
        /// <summary>
        /// Per-fighter combo countdown; values at or below zero leave the counter alone.
        /// </summary>
        public float[] comboTime = new float[]
            {
                -1, -1
            };        

        /// <summary>
        /// Maps each car's damage level (0 to 10) to a sprite frame; the left cars and the right
        /// cars step through different frame sequences.
        /// </summary>
        private readonly int[][] _carTextureIndexOrder = new int[][]
            {
                new int[11] { 0, 1, 3, 5, 7, 15, 16, 17, 18, 19, 20 },
                new int[11] { 0, 1, 3, 5, 7, 15, 16, 17, 18, 19, 20 },
                new int[11] { 0, 10, 11, 13, 14, 15, 16, 17, 18, 19, 20 },
                new int[11] { 0, 10, 11, 13, 14, 15, 16, 17, 18, 19, 20 },
            };

        private Vector2 hitParticlePosition;
        private Color hitParticleColor = new Color(32, 4, 4);
        private Color hitFakeParticleColor = new Color(16, 8, 0);

        private SoundEffect sfxCarHit;
        private SoundEffect sfxCarDestroy;

        /// <summary>
        /// Shake state: X is the current offset, Y the decaying amplitude and Z the sine phase.
        /// </summary>
        private Vector3 floatOffset = Vector3.Zero;
        private int rectOffset;

        public BHMatchCar(Game game, BHModeType mT, BHFighterBase playerOne, BHFighterBase playerTwo, BHStage stage)
            : base(game, mT, playerOne, playerTwo, stage)
        {
            _carSprites = new Texture2D[21];
            for (int i = 1; i <= 21; i++)
            {
                // Builds names like "_0000_CarFrame0001.png" for i = 1: the prefix is zero-based
                // and the suffix one-based.
                String s = "Stages\\CarSprites\\_" + ((i - 1).ToString().PadLeft(4, '0') + "_CarFrame" + i.ToString().PadLeft(4, '0') + ".png");
                _carSprites[i - 1] = ((BHRoot)game).contentImage.Load<Texture2D>(s);
            }
            sfxCarHit = ((BHRoot)game).contentAudio.Load<SoundEffect>("SFX\\Mini\\CarHit");
            sfxCarDestroy = ((BHRoot)game).contentAudio.Load<SoundEffect>("SFX\\Mini\\CarDestroy2");

            stageMiddle = stage.parameters.Bounds.Width * 0.5f;

            carBounds = new Rectangle[]
            {
                new Rectangle((int)stageMiddle - 93, 170, 93, 82),
                new Rectangle((int)stageMiddle - 93, 252, 93, 82),
                new Rectangle((int)stageMiddle, 170, 93, 82),
                new Rectangle((int)stageMiddle, 252, 93, 82),
            };

            carBoundsAlt = new Rectangle[4];
            carBoundsAlt[0] = carBounds[2];
            carBoundsAlt[1] = carBounds[3];
            carBoundsAlt[2] = carBounds[0];
            carBoundsAlt[3] = carBounds[1];

            carDrawRects = new Rectangle[]
            {
                new Rectangle(0, 0, 93, 82),
                new Rectangle(0, 82, 93, 82),
                new Rectangle(93, 0, 93, 82),
                new Rectangle(93, 82, 93, 82),
            };
            this.carTextureIndexes = new int[4];
            modeType = BHModeType.ExCar;

            groundShadowPosition = new Vector2[3];
            // Slot 2 holds the big shadow under the cars; slot 0 is reused for fighter 0's shadow
            // in solo play.
            groundShadowPosition[2] = new Vector2(stageMiddle, 324);
        }
        protected override void DetermineWinner()
        {
            winner = null;

            // The timer and tallier changes below run before either branch, so they apply in both
            // modes.
            timer = 1;

            curBHTimer.tag = 0;

            base.Game.TargetElapsedTime = timeSpanDefault;

            if (playerNumber == 1)
            {
                winner = fighters[0];
                // Solo play counts as a win only if no car has health left.
                foreach (float cH in carHealth)
                {
                    if (cH > 0)
                    {
                        winner = null;
                        fighters[0].LoseRound();
                        break;
                    }
                }
                if (winner != null)
                {
                    winner.WinRound();
                }
                // The tally starts even after a loss; only the completion bonus depends on every
                // car being wrecked.
                base.Game.Components.Add(_scoreTallier);
                _scoreTallier.finishAction = base.ScoreTallyDone;
                ulong healthBonus = 10000000000;

                foreach (float cH in carHealth)
                {
                    if (cH > 0)
                    {
                        healthBonus = 0;
                        break;
                    }
                }
                // Time bonus is ceil(1e8 * _finalTime / 45); for example, 22.5 seconds gives
                // 50,000,000. Combo bonus is 1e7 per point of MaxCombo.
                _scoreTallier.Start((ulong)Math.Ceiling(1e+8f * _finalTime / BHMatchCar.CAR_TIMER), (ulong)(Math.Ceiling(1e+7 * fighters[0].MaxCombo)), healthBonus, this.fighters[0].Input.Base, ScorePrefixes);
            }
            else
            {
                // Versus: the higher Score wins; on a tie both fighters lose and no tally runs.
                winner = null;
                if (fighters[0].Score > fighters[1].Score)
                {
                    winner = fighters[0];
                    winner.WinRound();
                    fighters[1].LoseRound();
                }
                else if (fighters[1].Score > fighters[0].Score)
                {
                    winner = fighters[1];
                    winner.WinRound();
                    fighters[0].LoseRound();
                }
                else
                {
                    fighters[0].LoseRound();
                    fighters[1].LoseRound();
                }

                if (winner != null)
                {
                    base.Game.Components.Add(_scoreTallier);
                    _scoreTallier.finishAction = base.ScoreTallyDone;
                    // Versus scales time over 60 seconds rather than CAR_TIMER and always gives
                    // the completion bonus to the winner.
                    _scoreTallier.Start((ulong)Math.Ceiling(1e+8f * _finalTime / 60f), (ulong)(Math.Ceiling(1e+7 * winner.MaxCombo)), 10000000000, winner.Input.Base, ScorePrefixes);
                }
            }
        }
        protected override void DrawBackground(ref GameTime gameTime, ref SpriteBatch sb)
        {
            base.DrawBackground(ref gameTime, ref sb);

            sb.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, null, null, null, null, camMatrix);

            sb.Draw(textureGroundShadow,
                groundShadowPosition[2],
                null,
                Color.Black, 0,
                groundShadowOrigin, 7,
                SpriteEffects.None, 0);

            for (int i = 0; i < 4; i++)
            {
                // Rectangle is a struct, so shifting this copy by the shake offset leaves
                // carBounds unchanged for hit tests.
                Rectangle drawrec = carBounds[i];
                drawrec.X += rectOffset;
                sb.Draw(_carSprites[_carTextureIndexOrder[i][carTextureIndexes[i]]], drawrec, carDrawRects[i], Color.White);
            }

            sb.End();
        }
        protected override void DrawAllFighters(GameTime gameTime, ref SpriteBatch sb)
        {
            // In versus both fighters are drawn normally; solo play draws only fighter 0, since
            // fighter 1 is parked out of play.
            if (playerNumber == 2)
            {
                base.DrawAllFighters(gameTime, ref sb);
                return;
            }

            DrawFighterShadows(ref sb);
            DrawFighter(ref sb, gameTime, fighters[0]);

            if (activateSuper == BYTE_NORMAL)
            {
                DrawFinalEffects(ref sb);
            }
        }
        protected override void DrawFighterShadows(ref SpriteBatch sb)
        {
            if (playerNumber == 2)
            {
                base.DrawFighterShadows(ref sb);
                return;
            }

            sb.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, null, null, null, null, camMatrix);

            groundShadowPosition[0].X = fighters[0].Position.X;
            groundShadowPosition[0].Y = fighters[0].landingY;
            sb.Draw(textureGroundShadow,
                groundShadowPosition[0],
                null,
                Color.Black, 0,
                groundShadowOrigin, 1,
                SpriteEffects.None, 0);

            sb.End();
        }
        protected override void NormalUpdate(GameTime gameTime, float elapsedSeconds)
        {
            base.NormalUpdate(gameTime, elapsedSeconds);

            // When a countdown crosses zero, that fighter's combo counter is reset once; it stays
            // negative until it is set positive again.
            for (int i = 0; i < 2; i++)
            {
                if (comboTime[i] > 0)
                {
                    comboTime[i] -= elapsedSeconds;
                    if (comboTime[i] <= 0)
                    {
                        fighters[i].ResetComboCounter(false);
                    }
                }
            }

            if (carDestroyAnimTime > 0)
            {
                carDestroyAnimTime -= elapsedSeconds;

                if (carDestroyAnimTime < 0)
                {
                    // Advances from car 0's frame and copies it to all four cars, so every car
                    // plays the same wreck sequence. For example, from 4 it steps through 5 to 9
                    // and then stops when it reaches 10.
                    int carTextureIndex = carTextureIndexes[0] + 1;

                    if (carTextureIndex >= 10)
                    {
                        carDestroyAnimTime = float.MinValue;
                        return;
                    }
                    else
                    {
                        carTextureIndexes[0] = carTextureIndex;
                        carTextureIndexes[1] = carTextureIndex;
                        carTextureIndexes[2] = carTextureIndex;
                        carTextureIndexes[3] = carTextureIndex;
                        carDestroyAnimTime = CAR_ANIM_TIME;
                    }
                }
            }
        }
        public override void enterRoundEnd()
        {
            // Goes straight to match end, since this mode has a single round.
            fsm.ChangeState(STATE_MATCH_END);
        }
        public override void Reset()
        {
            carDestroyAnimTime = float.MinValue;
            carTextureIndexes[0] = 0;
            carTextureIndexes[1] = 0;
            carTextureIndexes[2] = 0;
            carTextureIndexes[3] = 0;
            carHealth[0] = 750;
            carHealth[1] = 750;
            carHealth[2] = 750;
            carHealth[3] = 750;
            // Cars are restored before base.Reset so the new round starts with four intact cars at
            // frame 0.
            base.Reset();
        }
        public override void updateGameplay()
        {
            // Damped sine: with an amplitude of 10 the next step gives 9 * sin(0.318), about 2.8
            // pixels. The amplitude shrinks by 0.9 each update, and once it falls under 1 the
            // integer cast yields 0.
            floatOffset.X = floatOffset.Y * (float)Math.Sin(floatOffset.Z);
            floatOffset.Y *= 0.9f;
            floatOffset.Z += 0.318f;
            rectOffset = (int)floatOffset.X;

            base.updateGameplay();
        }
        public override void KeepInBounds(BHFighterBase fighter)
        {
            // Ground height by default; it is raised to 250 below when the fighter stands over the
            // car tops.
            fighter.landingY = 324;

            // Fighter 0 always gets normal bounds; fighter 1 does only in versus.
            if (fighter.FighterIndex == 0 || playerNumber == 2)
            {
                // stage bounds
                if (fighter.Position.X < stageMiddle - 270)
                {
                    fighter.Position.X = stageMiddle - 270;
                    fighter.cornered = true;
                }
                else if (fighter.Position.X > stageMiddle + 270)
                {
                    fighter.Position.X = stageMiddle + 270;
                    fighter.cornered = true;
                }

                // Below the car tops a fighter cannot stand inside the cars: a fighter in the left
                // half is pushed to the left edge, one in the right half to the right edge.
                if (fighter.Position.Y > 250)
                {
                    if (fighter.Position.X > carBounds[0].X && fighter.Position.X < carBounds[2].X)
                    {
                        fighter.Position.X = carBounds[0].X;
                        fighter.cornered = true;
                    }
                    if (fighter.Position.X < carBounds[2].Right && fighter.Position.X > carBounds[0].Right)
                    {
                        fighter.Position.X = carBounds[2].Right;
                        fighter.cornered = true;
                    }
                }
                else if (fighter.Position.X > carBounds[0].X && fighter.Position.X < carBounds[2].Right)
                {
                    // Above the cars and within their width, the fighter lands on the car tops.
                    fighter.landingY = 250;
                }
                else if (fighter.gravity == 0 && fighter.grounded > 0)
                {
                    // Off the car tops while still grounded with no gravity, gravity is restored
                    // so the fighter falls to the floor.
                    fighter.gravity = 1;
                }  
            }
            else
            {                
                // Solo play parks fighter 1 at the center below the floor, where it cannot be hit,
                // clear of the action.
                fighter.landingY = 324 + 93.25f;
                fighter.Position.X = stageMiddle;
                fighter.Position.Y = 324 + 93.25f;
                fighter.canBeHit = false;
                fighter.cornered = true;
            }            

            base.KeepInBounds(fighter);
        }

        public override bool TestAttackInStage(int index, BHAttackParameters atk, ref Rectangle hitBox)
        {
            // Throws never touch the cars.
            if (atk.Strength == BHAttackStrength.Throw)
            {
                return false;
            }

            // The scan starts with the cars on the attacker's side, so when a hitbox overlaps both
            // columns the near car takes the hit.
            int rectIndex = fighters[index].Position.X <= stageMiddle ? 0 : 2;

            Rectangle[] bounds = rectIndex == 0 ? carBounds : carBoundsAlt;
            foreach (Rectangle rect in bounds)
            {
                if (rect.Intersects(hitBox))
                {
                    // A car with no health left still reacts, but CarHit treats it as a blocked
                    // hit with no damage.
                    CarHit(ref atk, index, rectIndex, (carHealth[rectIndex] > 0));

                    if (atk.Strength != BHAttackStrength.Projectile)
                    {
                        fighters[index].attackState = 3;
                        // Projectiles skip the attacker's hit-stop and recoil. Freeze is damage /
                        // 1000; for example, 120 damage freezes for 0.12 s.
                        fighters[index].freeze = atk.DamItems.Damage * 0.001f;
                        if (fighters[index].grounded > 0)
                        {
                            // A grounded attacker is pushed back away from its facing at half the
                            // attack's pushback, with double friction.
                            fighters[index].speed.X = -fighters[index].Side * atk.DamItems.PshBck * 0.5f;
                            fighters[index].friction = atk.DamItems.PFrict * 2f;
                        }
                    }

                    return true;
                }

                // Keeps rectIndex equal to the carBounds index of the next rectangle in the scan.
                rectIndex = (rectIndex + 1) % 4;
            }

            return false;
        }
        public override void changeMessage()
        {
            // Intro sequence: empty, then "Ready?", then "SMASH!" with one second each, then empty
            // again, which starts gameplay if the round intro is still active.
            if (curMessage == String.Empty)
            {
                curMessage = "Ready?";

                curBHTimer.Reinitialize(1, this.changeMessage, true);
            }
            else if (curMessage == "SMASH!")
            {
                curMessage = String.Empty;

                if (fsm.State == STATE_ROUND_INTRO)
                {
                    fsm.ChangeState(STATE_GAMEPLAY);
                }
            }
            else
            {
                curMessage = "SMASH!";

                curBHTimer.Reinitialize(1, this.changeMessage, true);
            }
        }
        protected override void UpdateCamera()
        {
            // The camera stays centred on the cars horizontally.
            camCenter.X = stageMiddle;
        }
        public override void CheckMySide(int index)
        {
            // Fighters face the middle: left of it they face right (Side 1), otherwise left.
            if (fighters[index].Position.X < stageMiddle)
            {
                fighters[index].Side = 1;
            }
            else
            {
                fighters[index].Side = -1;
            }
        }
        private void CarHit(ref BHAttackParameters atk, int index, int rectIndex, Boolean success)
        {
            hitParticlePosition.X = carBounds[rectIndex].Center.X;
            hitParticlePosition.Y = carBounds[rectIndex].Center.Y;

            if (success)
            {
                CreateCarHit();
            }
            else
            {
                CreateFakeCarHit();
            }

            // A real hit passes a random value between -0.25 and 0 as the fourth argument; a
            // blocked hit passes 1.
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, sfxCarHit, BHSaveLoad.GameData.SFXVol * 0.01f, success ? BHRoot.random.RandFloat(-0.25f, 0.0f) : 1f, base.DeterminePanning(ref hitParticlePosition));

            if (success)
            {
                carHealth[rectIndex] -= (atk.DamItems.Damage);
                // Damage level is max(0, 4 - floor(health / 150)). For example, 750 gives 0, 599
                // gives 1, 0 gives 4 and -50 gives 5.
                carTextureIndexes[rectIndex] = Math.Max(0, -1 * (int)Math.Floor(carHealth[rectIndex] / 150) + 4);
                fighters[index].ComboCounter++;
                // Both scores grow with the combo: the third hit in a combo adds 900 to
                // storedScore and 3000 to Score.
                fighters[index].storedScore += 100 * (ulong)fighters[index].ComboCounter * (ulong)fighters[index].ComboCounter;
                fighters[index].Score += (ulong)(1000 * fighters[index].ComboCounter);
                fighters[index].Energy += 10;

                bool allDead = true;

                for (int i = 0; i < 4; i++)
                {
                    if (carHealth[i] > 0)
                    {
                        allDead = false;
                        break;
                    }
                }

                // The last car destroyed triggers the KO for the hitting fighter and starts the
                // shared wreck animation.
                if (allDead)
                {
                    base.InitKO(fighters[index]);

                    carDestroyAnimTime = CAR_ANIM_TIME;
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, sfxCarDestroy, BHSaveLoad.GameData.SFXVol * 0.01f, 0, 0);
                }
            }
        }

        private void CreateCarHit()
        {
            base.TriggerParticleInCam("Heavy", hitParticlePosition);            

            // A positive amplitude is negated for cars right of the stage centre, so the shake
            // starts in the opposite direction; X and Z reset so the sine starts from zero.
            floatOffset.Y = BHRoot.random.RandFloat(9.5f, 17.5f);
            if(hitParticlePosition.X > BHMatch.STAGE_RECT.Center.X)
            {
                floatOffset.Y *= -1;
            }
            floatOffset.X = 0;
            floatOffset.Z = 0;
        }
        private void CreateFakeCarHit()
        {
            base.TriggerParticleInCam("Block", hitParticlePosition);            

            // Blocked hits use a smaller amplitude, 3 to 6 against 9.5 to 17.5 for a real hit.
            floatOffset.Y = BHRoot.random.RandFloat(3.0f, 6.0f);
            if (hitParticlePosition.X > BHMatch.STAGE_RECT.Center.X)
            {
                floatOffset.Y *= -1;
            }
            floatOffset.X = 0;
            floatOffset.Z = 0;
        }
    }
}
