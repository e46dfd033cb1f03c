/*
 * Runs a card projectile with one of four suit behaviours, chosen in Activate from the card type
 * packed into its speed argument. Each update moves the card along its suit's path in
 * UpdateKleinProjectileLocation and syncs the 32 x 32 hit box. It also emits the suit's particle
 * effect at the card, which is how the card is seen, since Draw renders nothing. Hitting opposing
 * projectiles, the opponent or stage attacks destroys the card and plays the suit's sound at a
 * lowered pitch. The diamond speed curve is static: the first instance builds it and all instances
 * share it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury;
using ProjectMercury.Emitters;
using BattleHighLibrary;
using BattleHighLibrary.Animation;
using CydeVex.Characters;


namespace CydeVex.Characters.Individual
{
    public class BHKleinProjectile : BHProjectile
    {
        #region FIELDS
        /// <summary>
        /// One of the BHKlein suit states. It must be a key of particleDictionary or the lookup in
        /// UpdatePosition throws, even though the sound and movement switches treat unknown values
        /// as spade.
        /// </summary>
        public int cardType;
        public bool IsMainProjectile = true;

        /// <summary>
        /// Facing sign, +1 or -1, taken from speed.X in Activate.
        /// </summary>
        private int side = 1;
        private float _activeTime = 0;
        private float _angle = 0;
        /// <summary>
        /// Diamond's sideways speed over active time: 7 at launch, easing to 0 by 0.5 s, holding
        /// there until 0.95 s, then rising sharply to 25 at 1 s.
        /// </summary>
        private static Curve diamondCurve;
        /// <summary>
        /// Added to Speed.Y after each move, so it bends the path on the next frame.
        /// </summary>
        private float _gravity = 0;

        private Dictionary<int, string> particleDictionary;
        #endregion
        #region CTOR
        public BHKleinProjectile(BHFighterBase player, string heartRef, string spadeRef, string clubRef, string diamondRef)
            : base(player, 10040)
        {
            // Maps each suit state to the name of its entry in BHMatch.particleEffectDict.
            particleDictionary = new Dictionary<int, string>()
            {
                {BHKlein.STATE_MAGIC_CHANGE_SPADE, spadeRef},
                {BHKlein.STATE_MAGIC_CHANGE_HEART, heartRef},
                {BHKlein.STATE_MAGIC_CHANGE_DIAMOND, diamondRef},
                {BHKlein.STATE_MAGIC_CHANGE_CLUB, clubRef}
            };

            if (diamondCurve == null)
            {
                diamondCurve = new Curve();
                diamondCurve.Keys.Add(new CurveKey(0.0f, 7));
                diamondCurve.Keys.Add(new CurveKey(0.5f, 0));
                diamondCurve.Keys.Add(new CurveKey(0.95f, 0));
                diamondCurve.Keys.Add(new CurveKey(1.00f, 25));
                diamondCurve.ComputeTangents(CurveTangent.Smooth);
            }
            canDeflect = true;
            easyDestroy = true;
            Speed.X = 0;
            Speed.Y = 0;
            Bounds.X = Int32.MinValue;
            Bounds.Y = Int32.MinValue;
            easyDestroy = true;
            canDeflect = true;

            this.Bounds.Width = Bounds.Height = 32;
            this.attackIndex = 10040;
            particleColor = new Color(8, 12, 48);

            // Collisions are tested against the opponent and that fighter's projectiles.
            target = player.opponent;
        }
        #endregion
        #region METHODS
        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                float curSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
                _activeTime += curSeconds;
                UpdatePosition();
                // UpdatePosition can destroy the card (off stage, or at the end of its suit path),
                // so the collision checks are skipped once it is inactive.
                if (!Active) return;

                //check projectiles
                foreach (BHProjectile proj in this.target.Projectiles)
                {
                    if (proj.Active && proj.Bounds.Intersects(Bounds))
                    {
                        if (proj.easyDestroy)
                        {
                            proj.Destroy(true);
                            this.Destroy(true);
                            PlaySFX(-0.5f);
                        }
                        return;
                    }
                }
                if (target.IntersectsRect(this.Bounds) && target.canBeHit)
                {
                    this.player.testHit(player.Parameters.GetAttackIndex(this.attackIndex));
                    this.Destroy(true);
                    PlaySFX(-0.5f);
                }
                //check stage Attacks
                else if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(this.attackIndex), ref this.Bounds))
                {
                    this.Destroy(true);
                    PlaySFX(-0.5f);
                }
            }
        }

        private void PlaySFX(float pitch)
        {
            switch (cardType)
            {
                case BHKlein.STATE_MAGIC_CHANGE_CLUB:
                    player.PlaySFX("KleinClub", pitch, false);
                    break;
                case BHKlein.STATE_MAGIC_CHANGE_DIAMOND:
                    this.player.PlaySFX("KleinDiamond", pitch, false);
                    break;
                case BHKlein.STATE_MAGIC_CHANGE_HEART:
                    this.player.PlaySFX("KleinHeart", pitch, false);
                    break;
                case BHKlein.STATE_MAGIC_CHANGE_SPADE:
                default:
                    this.player.PlaySFX("KleinSpade", pitch, false);
                    break;
            }
        }


        /// <summary>
        /// The speed argument carries data, not velocity: X is the facing side and Y is the card
        /// type. For example, (-1, club) gives side -1, an X speed of -3.75 and a downward gravity
        /// of 0.5.
        /// </summary>
        public override void Activate(Vector2 location, Vector2 speed)
        {
            cardType = (int)speed.Y;
            side = (int)speed.X;
            speed.Y = 0;
            _activeTime = 0;
            // Called after cardType is set so the launch sound matches the suit.
            this.PlaySFX(0.0f);
            switch (cardType)
            {
                case BHKlein.STATE_MAGIC_CHANGE_CLUB:
                    _gravity = 0.5f;
                    speed.X = speed.X * 3.75f;
                    break;
                case BHKlein.STATE_MAGIC_CHANGE_DIAMOND:
                    speed.X = 0f;
                    _gravity = 0;
                    break;
                case BHKlein.STATE_MAGIC_CHANGE_HEART:
                    // Heart ignores side and heads toward the opponent's position at 5 px per
                    // update.
                    Vector2 contactLocation = Vector2.Subtract(player.opponent.Position, player.Position);
                    contactLocation.Normalize();
                    speed = contactLocation * 5.0f;
                    _gravity = 0f;
                    break;
                case BHKlein.STATE_MAGIC_CHANGE_SPADE:
                default:
                    // Spade starts moving down at 2.5 with upward gravity, so it turns and rises;
                    // its gravity flips once it climbs above Y 150.
                    speed.Y = 2.5f;
                    _gravity = -0.3575f;
                    speed.X = speed.X * 5f;
                    break;
            }
            base.Activate(location, speed);
        }

        public override void Destroy(bool triggerDestroyParticle)
        {
            particleLocation = new Vector2(Bounds.Center.X, Bounds.Center.Y);
            particleSpeed = Speed.X;
            base.Destroy(triggerDestroyParticle);
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            //do Nothing
            //within the match, I use the particle effects for this.
        }

        public override void UpdatePosition()
        {
            UpdateKleinProjectileLocation();
            Bounds.X = (int)Location.X;
            Bounds.Y = (int)Location.Y;
            // Spade and club turn emitter 1 to the travel angle, so their effects need at least
            // two emitters.
            ParticleEffect pe = BHMatch.particleEffectDict[this.particleDictionary[cardType]];
            if (cardType == BHKlein.STATE_MAGIC_CHANGE_SPADE ||
                cardType == BHKlein.STATE_MAGIC_CHANGE_CLUB)
            {
                pe[1].ReleaseRotation.Value = _angle;
            }

            // Emits 16 px down and 16 px toward the facing side from Location.
            BHFighterBase.Match.TriggerParticleInCam(pe, (Location + 16f*new Vector2(side, 1)));
            

            if (Bounds.Right < 0 || Bounds.Left > BHMatch.STAGE_RECT.Width)
            {
                this.Destroy(false);
            }
        }
        protected virtual void UpdateKleinProjectileLocation()
        {
            Console.WriteLine(cardType);
            switch (cardType)
             {
                 case BHKlein.STATE_MAGIC_CHANGE_SPADE:
                     if (Location.Y < 150)
                         _gravity = 0.3575f;

                     // Spade is destroyed with a particle once it falls back to Y 324.
                     if (Location.Y >= 324)
                     {
                         this.Destroy(true);
                         return;
                     }
                     break;

                 case BHKlein.STATE_MAGIC_CHANGE_HEART:
                     // Heart loses 2% of its speed each update and expires after 2 seconds active.
                     Speed = Speed * 0.98f;
                     if (_activeTime >= 2)
                     {
                         this.Destroy(true);
                         return;
                     }
                     break;

                case BHKlein.STATE_MAGIC_CHANGE_CLUB:
                     // Club bounces when its bottom edge passes 324 and rebounds at 80% speed.
                     // Falling at 5, it rebounds at -4 and carries on. Falling at 1, it rebounds
                     // at -0.8, weaker than -1, and is destroyed.
                     if (Location.Y + 32 > 324)
                     {
                         Speed.Y *= -0.8f;
                         if (Speed.Y > -1.0f)
                         {
                             this.Destroy(true);
                             return;
                         }
                     }
                     break;

                 case BHKlein.STATE_MAGIC_CHANGE_DIAMOND:
                 default:
                     // Negative values from the smooth tangents are clamped to 0, then signed by
                     // side.
                     Speed.X = Math.Max(0, diamondCurve.Evaluate(_activeTime)) * side;
                     break;
             }
            Vector2 prevLoc = this.Location;
            Location.X += Speed.X;
            Location.Y += Speed.Y;

            // The angle comes from this update's actual displacement, so it follows arcs bent by
            // gravity.
            Vector2 dir = Location - prevLoc;
            dir.Normalize();
            _angle = (float)Math.Atan2((double)dir.Y, (double)dir.X);

            Speed.Y += _gravity;
        }
        #endregion
    }
}
