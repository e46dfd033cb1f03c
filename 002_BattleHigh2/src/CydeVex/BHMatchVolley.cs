/*
 * Runs a match in which a barrel hangs on a chain between the two fighters and swings as they hit
 * it. NormalUpdate advances a swing phase each frame and maps it through three curves to the
 * barrel's position and tilt. It then adds a bouncing vertical offset and rebuilds two
 * axis-aligned hit rectangles from the tilted sprite. TestAttackInStage checks attack boxes
 * against those rectangles, redirects the swing and damages the barrel through BarrelHit, while
 * updateGameplay lets a fast-swinging barrel strike a fighter. Breaking the barrel decides the
 * round, and DetermineWinner feeds time, health and barrel-hit bonuses into the score tally.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BattleHighLibrary.Characters;
using CydeVex.Characters;
using CydeVex.Menu;

namespace CydeVex
{
    public class BHMatchVolley : BHMatch
    {
        /// <summary>
        /// _barrelPosition is where the sprite's origin is drawn; _barrelOrigin puts that origin on
        /// the sprite's top edge, so the barrel hangs below the point and tilts about it.
        /// </summary>
        private Vector2
            _barrelPosition = new Vector2(400f, 150f),
            _barrelOrigin = new Vector2(33.5f, 0f);

        /// <summary>
        /// _barrelSpeedRate scales how fast the swing phase moves, and a negative rate runs it
        /// backward; _yOffset and _ySpeed form a falling, bouncing vertical offset pulled by
        /// _yGravity; _xRange is the swing amplitude in curve units, recomputed each frame from the
        /// speed rate.
        /// </summary>
        private float
            _barrelSpeedRate = 1f,
            _yOffset = -150f, 
            _ySpeed = 50f,
            _yGravity = 500f,
            _xRange = 1f;

        private int _currentBarrelFrame = 0;

        /// <summary>
        /// Tilt band in radians: when the barrel's absolute angle lies between 20 and 60 degrees,
        /// BarrelRectManipulation builds narrower hit rectangles.
        /// </summary>
        private readonly float[] _narrowAngles = new float[2] { MathHelper.ToRadians(20f), MathHelper.ToRadians(60f) };
        /// <summary>
        /// Labels for the score tally, in the same order as the time, health and barrel bonuses
        /// passed to _scoreTallier.Start.
        /// </summary>
        private readonly string[] ScorePrefixes = new string[4] { "TIME BONUS:  ", "HEALTH BONUS:  ", "BARREL BONUS:  ", "TOTAL BONUS:  " };
        /// <summary>
        /// Barrel hit points; BarrelHit divides the remainder by this same 1500 to choose the
        /// damage frame, and Reset restores it.
        /// </summary>
        private float _barrelHealth = 1500f;
        /// <summary>
        /// X and Y are the lowest and highest allowed _barrelSpeedRate, and also the divisors that
        /// turn the rate into _xRange, so a rate of 3 or -3 gives full amplitude.
        /// </summary>
        private Point _speedClamp = new Point(-3, 3);

        private Texture2D[] _barrelFrames;
        private Texture2D _chainTexture;

        /// <summary>
        /// Ten outline points of the tilted barrel: 0 to 3 are corners, and 4, 6, 8 and 5, 7, 9 are
        /// quarter points along the two sides that run down the sprite's height.
        /// </summary>
        Vector2[] _rectPoints = new Vector2[10];
        /// <summary>
        /// Barrel hits per fighter index, used for the winner's barrel bonus and cleared in Reset.
        /// </summary>
        int[] _numOfBarrelHits = new int[2];
        Rectangle[] rects = new Rectangle[2];

        /// <summary>
        /// xCurve, yCurve and aCurve map a swing value in [-1, 1] to the barrel's X, Y and angle;
        /// chainXCurve is reshaped each frame to bend the drawn chain.
        /// </summary>
        private Curve xCurve = new Curve(), yCurve = new Curve(), aCurve = new Curve(), chainXCurve = new Curve(), chainYCurve = new Curve();

        /// <summary>
        /// Index of the fighter who broke the barrel, or -1 while it is intact; DetermineWinner
        /// gives that fighter the round.
        /// </summary>
        int
            _breakerInt = -1;

        /// <summary>
        /// _barrelVal is the smoothed swing value fed to the curves, chasing _xRange times the sine
        /// of _barrelTime; _xPrevious keeps last frame's X to detect a change of direction.
        /// </summary>
        float
            _barrelAngle = 0f,
            _xPrevious = 0f,
            _barrelTime = 0f,
            _barrelVal = 0f,
            _barrelPerpAngle;

        byte _barrelFlicker = 0;

        /// <summary>
        /// Attack dealt when the swinging barrel strikes a fighter in updateGameplay.
        /// </summary>
        BHAttackParameters atk;

        Vector2[]
        _chainPoints = new Vector2[4];

        /// <summary>
        /// Cooldown in seconds: the barrel can strike fighters only once this is below zero; a
        /// strike sets it to 1 and a hit on the barrel to 0.3.
        /// </summary>
        private float _hitCharTime = 0f;

        private bool _movingFromLeftToRight = false;

        /// <summary>
        /// X and Y bound the first fighter's position, Z and W the second's, keeping each on its
        /// own side of the barrel.
        /// </summary>
        Vector4 PlayerBounds;

        private SoundEffect
        _sfxBarrelHit,
        _sfxBarrelDestroy,
        _sfxChain;

        Vector2
            hitParticlePosition = Vector2.Zero;

        Color
            hitParticleColor = new Color(32, 8, 8);

        public BHMatchVolley(Game game, BHModeType modeType, BHFighterBase p1, BHFighterBase p2, BHStage stage)
            : base(game, modeType, p1, p2, stage)
        {

            // CurveCreator keys its X curves on stageMiddle, so stageMiddle must be set before it
            // runs.
            stageMiddle = stage.parameters.Bounds.Width * 0.5f;
            PlayerBounds = new Vector4(stageMiddle - 200f, stageMiddle - 50f, stageMiddle + 50f, stageMiddle + 200f);

            CurveCreator();

            atk = new BHAttackParameters();

            atk.ID = 3000;
            atk.Strength = BHAttackStrength.Heavy;
            atk.Target = BHAttackTargets.Middle;
            atk.ID = 9999;
            atk.DamItems = new BHDamageParameters();
            atk.DamItems.Damage = 100f;
            atk.DamItems.DelayT = 1f;
            atk.DamItems.Launch = -10f;
            atk.DamItems.PshBck = 5f;

            stageMiddle = stage.parameters.Bounds.Width * 0.5f;
            PlayerBounds = new Vector4(stageMiddle - 200f, stageMiddle - 50f, stageMiddle + 50f, stageMiddle + 200f);
            fighters[0].Position.X = CamCenter.X - 200f;
            fighters[1].Position.X = camCenter.X + 200f;
            // A random start phase and speed rate vary each round's opening swing; a rate of 0.1
            // to 1 gives an amplitude of about 0.03 to 0.33.
            _barrelTime = BHRoot.random.RandFloat(0f, MathHelper.Pi);
            _barrelSpeedRate = BHRoot.random.RandFloat(0.1f, 1f);

            // Slot 2 holds the barrel's ground shadow, placed in DrawBackground.
            groundShadowPosition = new Vector2[3];

            ContentManager cIMage = ((BHRoot)game).contentImage;

            // Frames BarrelFrame0001 to 0005 land in indices 0 to 4, matching the values BarrelHit
            // gives _currentBarrelFrame.
            _barrelFrames = new Texture2D[5];
            for (int i = 0; i < _barrelFrames.Length; i++)
            {
                _barrelFrames[i] = cIMage.Load<Texture2D>(@"Stages\BarrelSprites\BarrelFrame000" + (i + 1));
            }
            _chainTexture = cIMage.Load<Texture2D>(@"Stages\BarrelSprites\chain_single");

            ContentManager cAudio = ((BHRoot)game).contentAudio;
            _sfxBarrelHit = cAudio.Load<SoundEffect>(@"SFX\Mini\BarrelHit");
            _sfxBarrelDestroy = cAudio.Load<SoundEffect>(@"SFX\Mini\BarrelDestroy");
            _sfxChain = cAudio.Load<SoundEffect>(@"SFX\Mini\ChainFall2");
        }
        #region Init
        /// <summary>
        /// Builds pendulum curves over swing values -1, 0 and 1: X runs from 200 left of the middle
        /// to 200 right, Y is 16 at the ends and 144 in the centre so the barrel hangs lowest
        /// mid-swing, and the angle turns from 80 to -80 degrees. The chain curves start at the
        /// stage middle at height 0; NormalUpdate overwrites their inner and end keys every frame.
        /// </summary>
        private void CurveCreator()
        {
            CurveKey
                x1 = new CurveKey(-1f, stageMiddle - 200f),
                x2 = new CurveKey(0f, stageMiddle),
                x3 = new CurveKey(1f, stageMiddle + 200f),

                y1 = new CurveKey(-1f, 16),
                y2 = new CurveKey(0f, 144),
                y3 = new CurveKey(1f, 16),

                a1 = new CurveKey(-1f, MathHelper.ToRadians(80f)),
                a2 = new CurveKey(0f, 0f),
                a3 = new CurveKey(1f, MathHelper.ToRadians(-80f));

            xCurve.Keys.Add(x1);
            xCurve.Keys.Add(x2);
            xCurve.Keys.Add(x3);
            xCurve.ComputeTangents(CurveTangent.Smooth);

            yCurve.Keys.Add(y1);
            yCurve.Keys.Add(y2);
            yCurve.Keys.Add(y3);
            yCurve.ComputeTangents(CurveTangent.Smooth);

            aCurve.Keys.Add(a1);
            aCurve.Keys.Add(a2);
            aCurve.Keys.Add(a3);
            aCurve.ComputeTangents(CurveTangent.Smooth);

            CurveKey
                hC1 = new CurveKey(0f, stageMiddle),
                hC2 = new CurveKey(0f, 0f),
                hC3 = new CurveKey(1f, stageMiddle),

                hC4 = new CurveKey(1f, 144f);

            chainXCurve.Keys.Add(hC1);
            chainXCurve.Keys.Add(new CurveKey(0.5f, stageMiddle));
            chainXCurve.Keys.Add(hC3);


            chainYCurve.Keys.Add(hC2);
            chainYCurve.Keys.Add(new CurveKey(0.6825f, 72f));
            chainYCurve.Keys.Add(hC4);

            chainXCurve.ComputeTangents(CurveTangent.Smooth);
            chainYCurve.ComputeTangents(CurveTangent.Smooth);
        }
        #endregion
        #region Gameplay
        /// <summary>
        /// The barrel can strike only when the cooldown has expired, it is unbroken and its
        /// amplitude is at least 0.1. The first fighter found inside either rectangle makes testHit
        /// run on that fighter's opponent, earns the opponent 1000 points and restarts a one-second
        /// cooldown. The method then returns without the base update for this frame, as it also
        /// does when a checked fighter has no health.
        /// </summary>
        public override void updateGameplay()
        {
            if (_hitCharTime < 0 && _barrelHealth > 0f && _xRange >= 0.1f)
            {
                foreach (Rectangle rect in rects)
                {
                    foreach (BHFighterBase f in fighters)
                    {
                        if (f.Health <= 0f) return;

                        if (f.IntersectsRect(rect) && f.Health > 0f)
                        {
                            _hitCharTime = 1f;
                            f.opponent.testHit(atk);
                            f.opponent.Score += 1000ul;
                            // If the strike emptied the fighter's health, superBHTimer restarts at
                            // 0.75 with DeactivateSuper as its action.
                            if (f.Health <= 0f)
                            {
                                superBHTimer.Reinitialize(0.75f, DeactivateSuper, true);
                            }
                            return;
                        }
                    }
                }
            }
            base.updateGameplay();
        }

        /// <summary>
        /// A broken barrel gives the round to _breakerInt; otherwise the healthier fighter wins,
        /// and equal health makes both lose with no winner.
        /// </summary>
        protected override void DetermineWinner()
        {
            winner = null;
            Game.TargetElapsedTime = timeSpanDefault;

            if (_breakerInt >= 0)
            {
                winner = fighters[_breakerInt];
                winner.WinRound();
                winner.opponent.LoseRound();
            }
            else
            {
                if (fighters[0].Health > fighters[1].Health)
                {
                    winner = fighters[0];
                    fighters[0].WinRound();
                    fighters[1].LoseRound();
                }
                else if (fighters[0].Health < fighters[1].Health)
                {
                    winner = fighters[1];
                    fighters[1].WinRound();
                    fighters[0].LoseRound();
                }
                else
                {
                    fighters[0].LoseRound();
                    fighters[1].LoseRound();
                }
            }

            timer = 1f;
            curBHTimer.tag = 0;

            if (winner != null)
            {
                Game.Components.Add(_scoreTallier);
                _scoreTallier.finishAction = ScoreTallyDone;
                // Each bonus is scaled by 1e8: the time bonus is the fraction of 99 seconds left,
                // so 49.5 gives 50,000,000 and anything over 99 gives 0; the barrel bonus is 1e8
                // per hit the winner landed. An AI winner passes its opponent's input instead of
                // its own.
                _scoreTallier.Start((ulong)Math.Ceiling(1e8 * (_finalTime <= 99f ? _finalTime / 99f : 0f)), (ulong)Math.Ceiling(1e8f * winner.HealthPercent), (ulong)Math.Ceiling(1e8 * _numOfBarrelHits[winner.FighterIndex]), (winner.isAI ? winner.opponent.Input.Base : winner.Input.Base), ScorePrefixes);
            }

        }

        protected override void NormalUpdate(GameTime gameTime, float elapsedSeconds)
        {
            base.NormalUpdate(gameTime, elapsedSeconds);
            float dT = elapsedSeconds;

            _hitCharTime -= dT;
            // Easing 40% of the way toward the target each frame smooths the jump when a hit
            // changes amplitude or phase, and keeps the curve input within [-1, 1].
            _barrelVal = MathHelper.Lerp(_barrelVal, _xRange * (float)Math.Sin(_barrelTime), 0.4f);
            _xPrevious = _barrelPosition.X;
            _barrelPosition.X = xCurve.Evaluate(_barrelVal);
            _barrelPosition.Y = yCurve.Evaluate(_barrelVal) + _yOffset;
            _barrelAngle = aCurve.Evaluate(_barrelVal);

            // The chain sound plays each time the horizontal direction flips, that is at each end
            // of the swing.
            bool wasLeftToRight = _movingFromLeftToRight;
            _movingFromLeftToRight = _barrelPosition.X > _xPrevious;
            if (_movingFromLeftToRight != wasLeftToRight)
            {
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, _sfxChain, BHSaveLoad.GameData.SFXVol * 0.01f, 0f, DeterminePanning(ref _barrelPosition));
            }

            // The speed rate decays toward zero by about 3.2% of its value per second, so the
            // swing slowly dies out unless the barrel is hit again.
            _barrelTime += dT * _barrelSpeedRate;
            _barrelSpeedRate = MathHelper.Lerp(_barrelSpeedRate, 0f, (dT * 0.032f));

            // Dividing by -3 for negative rates and 3 for positive ones makes the amplitude equal
            // to the rate's size over 3; a rate of -1.5 gives 0.5.
            _xRange = MathHelper.Lerp(0f, 1f, _barrelSpeedRate / (_barrelSpeedRate < 0f ? _speedClamp.X : _speedClamp.Y));

            // The offset starts at -150, so the barrel first drops into place and bounces.
            _yOffset += dT * _ySpeed;

            // Chain points sample the swing curves at a quarter and three quarters of the barrel's
            // swing value and end at the barrel.
            _chainPoints[1].X = xCurve.Evaluate(_barrelVal * 0.25f);
            _chainPoints[1].Y = yCurve.Evaluate(_barrelVal * 0.25f);
            _chainPoints[2].X = xCurve.Evaluate(_barrelVal * 0.75f);
            _chainPoints[2].Y = yCurve.Evaluate(_barrelVal * 0.75f);
            _chainPoints[3] = _barrelPosition;

            // The chain's middle key takes the X curve at the signed square of the swing value, so
            // at 0.5 it sits where the curve is at 0.25 and lags the barrel, bending the chain.
            // The end keys are pinned to the barrel, and the changed keys need their tangents
            // recomputed.
            chainXCurve.Keys[1].Value = xCurve.Evaluate(Math.Sign(_barrelVal) * (_barrelVal * _barrelVal));
            chainXCurve.Keys[2].Value = _barrelPosition.X;
            chainYCurve.Keys[1].Value = yCurve.Evaluate(_barrelVal * 0.15f) + _yOffset;
            chainYCurve.Keys[2].Value = _barrelPosition.Y;

            chainXCurve.ComputeTangents(CurveTangent.Smooth);
            chainYCurve.ComputeTangents(CurveTangent.Smooth);

            // On passing rest height while falling, the offset is clamped and the speed reversed
            // at 0.675 of its size, so falling at 200 becomes rising at 135; the sound plays only
            // while the rebound is faster than 1 unit per second.
            if (_yOffset > 0f && _ySpeed > 0f)
            {
                _yOffset = 0f;
                _ySpeed *= -0.675f;
                if (_ySpeed < -1f)
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, _sfxChain, BHSaveLoad.GameData.SFXVol * 0.01f, 0f, DeterminePanning(ref _barrelPosition));
            }

            // Gravity adds 500 units per second of downward speed, applied after the bounce check.
            _ySpeed += dT * _yGravity;

            BarrelRectManipulation();
        }
        /// <summary>
        /// Points 0 and 2 lie half a sprite width either side of the hang point along the barrel's
        /// angle, and points 1 and 3 are those moved one sprite height along the perpendicular.
        /// Axis-aligned boxes around a tilted shape take in empty corners. So near-level or steep
        /// tilts split the barrel into top and bottom halves, while tilts between 20 and 60 degrees
        /// cover only its middle half, from the 1/4 to the 3/4 points.
        /// </summary>
        private void BarrelRectManipulation()
        {
            _barrelPerpAngle = _barrelAngle + MathHelper.PiOver2;
            float
                sinA = (float)Math.Sin(_barrelAngle),
                cosA = (float)Math.Cos(_barrelAngle),
                sinPA = (float)Math.Sin(_barrelPerpAngle),
                cosPA = (float)Math.Cos(_barrelPerpAngle);

            _rectPoints[0].X = cosA * _barrelFrames[0].Width * 0.5f;
            _rectPoints[0].Y = sinA * _barrelFrames[0].Width * 0.5f;
            _rectPoints[0] += _barrelPosition;
            _rectPoints[1].X = cosPA * _barrelFrames[0].Height;
            _rectPoints[1].Y = sinPA * _barrelFrames[0].Height;
            _rectPoints[1] += _rectPoints[0];

            _rectPoints[2].X = (float)Math.Cos(_barrelAngle) * _barrelFrames[0].Width * -0.5f;
            _rectPoints[2].Y = (float)Math.Sin(_barrelAngle) * _barrelFrames[0].Width * -0.5f;
            _rectPoints[2] += _barrelPosition;
            _rectPoints[3].X = (float)Math.Cos(_barrelPerpAngle) * _barrelFrames[0].Height;
            _rectPoints[3].Y = (float)Math.Sin(_barrelPerpAngle) * _barrelFrames[0].Height;
            _rectPoints[3] += _rectPoints[2];

            Vector2.Lerp(ref _rectPoints[0], ref _rectPoints[1], 0.25f, out _rectPoints[4]);
            Vector2.Lerp(ref _rectPoints[0], ref _rectPoints[1], 0.50f, out _rectPoints[6]);
            Vector2.Lerp(ref _rectPoints[0], ref _rectPoints[1], 0.75f, out _rectPoints[8]);

            Vector2.Lerp(ref _rectPoints[2], ref _rectPoints[3], 0.25f, out _rectPoints[5]);
            Vector2.Lerp(ref _rectPoints[2], ref _rectPoints[3], 0.50f, out _rectPoints[7]);
            Vector2.Lerp(ref _rectPoints[2], ref _rectPoints[3], 0.75f, out _rectPoints[9]);


            float absAngle = Math.Abs(_barrelAngle);

            if (absAngle < _narrowAngles[0] || absAngle > _narrowAngles[1])
            {
                MaxRect(0, 0, 2, 6, 7);
                MaxRect(1, 6, 7, 1, 3);
            }
            else
            {
                MaxRect(0, 4, 5, 6, 7);
                MaxRect(1, 6, 7, 8, 9);
            }
        }
        /// <summary>
        /// Sets the rectangle to the smallest axis-aligned box holding the four given outline
        /// points, with its edges truncated toward zero to ints.
        /// </summary>
        private void MaxRect(int rectInt, int rp1, int rp2, int rp3, int rp4)
        {
            rects[rectInt].X = (int)Math.Min(Math.Min(_rectPoints[rp1].X, _rectPoints[rp2].X), Math.Min(_rectPoints[rp3].X, _rectPoints[rp4].X));
            rects[rectInt].Y = (int)Math.Min(Math.Min(_rectPoints[rp1].Y, _rectPoints[rp2].Y), Math.Min(_rectPoints[rp3].Y, _rectPoints[rp4].Y));
            rects[rectInt].Width = (int)Math.Max(Math.Max(_rectPoints[rp1].X, _rectPoints[rp2].X), Math.Max(_rectPoints[rp3].X, _rectPoints[rp4].X)) - rects[rectInt].X;
            rects[rectInt].Height = (int)Math.Max(Math.Max(_rectPoints[rp1].Y, _rectPoints[rp2].Y), Math.Max(_rectPoints[rp3].Y, _rectPoints[rp4].Y)) - rects[rectInt].Y;
        }
        #endregion
        #region Stage Laws
        /// <summary>
        /// Pins the camera's X to the stage middle every frame, leaving its Y unchanged.
        /// </summary>
        protected override void UpdateCamera()
        {
            camCenter.X = stageMiddle;
            CamCenter = camCenter;
        }

        /// <summary>
        /// Fighter 0 is held between 200 and 50 units left of the middle and fighter 1 between 50
        /// and 200 right, leaving a 100-unit gap under the barrel; the base bounds check runs
        /// afterwards.
        /// </summary>
        public override void KeepInBounds(BHFighterBase fighter)
        {
            if (fighter.FighterIndex == 0)
            {
                if (fighter.Position.X < PlayerBounds.X)
                {
                    fighter.Position.X = PlayerBounds.X;
                }
                else if (fighter.Position.X > PlayerBounds.Y)
                {
                    fighter.Position.X = PlayerBounds.Y;
                }
            }
            else
            {
                if (fighter.Position.X < PlayerBounds.Z)
                {
                    fighter.Position.X = PlayerBounds.Z;
                }
                else if (fighter.Position.X > PlayerBounds.W)
                {
                    fighter.Position.X = PlayerBounds.W;
                }
            }
            base.KeepInBounds(fighter);
        }

        /// <summary>
        /// Throws never touch the barrel. A hitbox overlapping rectangle 0 (checked first) or 1
        /// knocks the barrel upward at 300, redirects its swing and sets the attacker's attackState
        /// to 3. It also holds off barrel strikes for 0.3 seconds and damages the barrel. The
        /// method returns true only when the barrel was hit.
        /// </summary>
        public override bool TestAttackInStage(int index, BHAttackParameters atk, ref Rectangle hitBox)
        {
            if (atk.Strength == BHAttackStrength.Throw) return false;
            int rectInt = -1;

            if (hitBox.Intersects(rects[0]))
            {
                rectInt = 0;
            }
            else if (hitBox.Intersects(rects[1]))
            {
                rectInt = 1;
            }

            if (rectInt != -1)
            {
                _ySpeed = -300f;
                ChangeBarrelDirection(atk.DamItems.Damage, index);
                fighters[index].attackState = 3;
                _hitCharTime = 0.3f;
                BarrelHit(index, rectInt, ref atk);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Multiplies the speed rate by 8% of the damage, signed by the barrel's current direction
        /// and the attacker's Side, then clamps to [-3, 3]. A 100-damage hit on a rate of 0.2 gives
        /// a factor of 8 and a rate of 1.6 or -1.6, while a rate of 0.5 would reach 4 and clamp to
        /// 3.
        /// </summary>
        private void ChangeBarrelDirection(float strength, int index)
        {

            if (_movingFromLeftToRight)
            {
                if (fighters[index].Side == 1)
                {
                    _barrelSpeedRate *= strength * 0.08f;
                }
                else
                {
                    _barrelSpeedRate *= strength * -0.08f;
                }
            }
            else
            {
                if (fighters[index].Side == 1)
                {
                    _barrelSpeedRate *= strength * -0.08f;
                }
                else
                {
                    _barrelSpeedRate *= strength * 0.08f;
                }
            }
            _barrelSpeedRate = MathHelper.Clamp( _barrelSpeedRate, _speedClamp.X, _speedClamp.Y );
        }
        #endregion
        #region Resets
        /// <summary>
        /// Restores barrel health, frame, hit counts and breaker for a new round and moves the
        /// fighters 200 units either side of the camera centre; swing and bounce fields are not
        /// reset here.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            _numOfBarrelHits[0] = 0;
            _numOfBarrelHits[1] = 0;
            _barrelOrigin.Y = 0;
            _breakerInt = -1;
            _barrelHealth = 1500f;
            _barrelFlicker = 0;
            fighters[0].Position.X = CamCenter.X - 200f;
            fighters[1].Position.X = camCenter.X + 200f;
            _currentBarrelFrame = 0;
        }
        #endregion
        #region Barrel Health

        /// <summary>
        /// Does nothing once the barrel is broken. Damage is the attack's damage times the
        /// attacker's atkMultiplier, and the frame steps to 1, 2 and 3 as health falls below 75%,
        /// 50% and 25% of 1500. Three 100-damage hits leave 1200 (80%, frame 0), and a fourth
        /// leaves 1100 (73%, frame 1). The hit that reaches zero or below records the breaker,
        /// shows frame 4, starts the KO and plays the destroy sound.
        /// </summary>
        private void BarrelHit(int fighterInt, int rectIndex, ref BHAttackParameters atk)
        {
            if (_barrelHealth <= 0f) return;
            hitParticlePosition.X = rects[rectIndex].Center.X;
            hitParticlePosition.Y = rects[rectIndex].Center.Y;

            CreateBarrelHit();

            _barrelHealth -= (atk.DamItems.Damage * fighters[fighterInt].modifers.atkMultiplier);

            float healthRatio = (_barrelHealth / 1500f);

            if (healthRatio < 0.75f)
            {
                _currentBarrelFrame = 1;
                if (healthRatio < 0.5f)
                {
                    _currentBarrelFrame = 2;
                    if (healthRatio < 0.25f)
                    {
                        _currentBarrelFrame = 3;
                    }
                }
            }

            // Each barrel hit earns the attacker 2000 points and adds to the count behind the
            // barrel bonus.
            fighters[fighterInt].Score += 2000ul;
            _numOfBarrelHits[fighterInt]++;
            Console.WriteLine(_barrelHealth);
            if (_barrelHealth <= 0)
            {
                _breakerInt = fighterInt;
                _currentBarrelFrame = 4;
                InitKO(fighters[fighterInt]);

                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, _sfxBarrelDestroy, BHSaveLoad.GameData.SFXVol * 0.01f, 0f, DeterminePanning(ref _barrelPosition));
            }
            else
            {
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, _sfxBarrelHit, BHSaveLoad.GameData.SFXVol * 0.01f, 0f, DeterminePanning(ref _barrelPosition));
            }
        }
        #endregion
        #region Particles
        /// <summary>
        /// Spawns the "Heavy" particle at the rectangle centre BarrelHit stored.
        /// </summary>
        private void CreateBarrelHit()
        {
            TriggerParticleInCam("Heavy", hitParticlePosition);
        }
        #endregion
        #region Drawings
        /// <summary>
        /// Draws the chain, barrel and shadow in world space with the camera matrix, on top of the
        /// base background.
        /// </summary>
        protected override void DrawBackground(ref GameTime gameTime, ref SpriteBatch sb)
        {
            base.DrawBackground(ref gameTime, ref sb);
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, camMatrix);

            float curRot = 0f;
            Vector2 vec = Vector2.Zero, prev = Vector2.Zero;
            // About 30 links run from t = 0 to just under 0.95: X follows chainXCurve and Y eases
            // from 0 to the barrel's height. Each link is rotated toward the previous one plus 90
            // degrees, so the sprite lies along the chain.
            for (float i = 0f; i <= 0.95f; i += 0.0325f)
            {
                prev = vec;
                vec.X = chainXCurve.Evaluate(i);
                vec.Y = MathHelper.SmoothStep(0f, _barrelPosition.Y, i);
                curRot = (float)Math.Atan2(prev.Y - vec.Y, prev.X - vec.X) + MathHelper.PiOver2;
                sb.Draw(_chainTexture, vec, null, Color.White, curRot, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }

            // The frame shows barrel damage, and the sprite is tinted red while _barrelFlicker is
            // 128 or more.
            sb.Draw(_barrelFrames[_currentBarrelFrame], _barrelPosition, null, _barrelFlicker < 128 ? Color.White : Color.Red, _barrelAngle, _barrelOrigin, 1f, SpriteEffects.None, 0f);
            // The shadow follows the barrel's X on a fixed ground line at Y 324.
            groundShadowPosition[2].X = _barrelPosition.X;
            groundShadowPosition[2].Y = 324f;
            sb.Draw(textureGroundShadow, groundShadowPosition[2], null, Color.Black, 0f, groundShadowOrigin, 1f, SpriteEffects.None, 0f);

            sb.End();
        }
        #endregion
    }
}
