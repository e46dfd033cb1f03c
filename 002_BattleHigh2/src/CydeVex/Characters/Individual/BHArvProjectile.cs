/*
 * Drives a thrown card that flies sideways while growing from a tenth of its size to full size. It
 * is removed when it hits an opposing projectile, the opponent or a stage attack, or when it
 * leaves the stage. Activate places and launches it. Each Update moves and resizes it through
 * UpdatePosition, then runs the collision checks in that order. Draw renders a card frame turned
 * to the owner's facing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary;
using BattleHighLibrary.Animation;
using CydeVex.Characters;
namespace CydeVex.Characters.Individual
{
    public class BHArvProjectile : BHProjectile
    {
        #region FIELDS
        /// <summary>
        /// Animation frame index, picked again at random on every update so the card flickers.
        /// </summary>
        int curFrame;
        /// <summary>
        /// Centre of the 66 x 29 card sprite, used both as the draw origin and for the scaled hit
        /// box.
        /// </summary>
        Vector2 origin = new Vector2(33f, 14.5f);
        Color curColor = Color.White;
        /// <summary>
        /// Grows by 0.035 per update up to 1, so starting from 0.1 it reaches full size after 26
        /// updates.
        /// </summary>
        float scale = 0.1f;

        static string ANIM = "rom_projectile_card_form";
        #endregion

        #region CTOR
        public BHArvProjectile(BHFighterBase player) :
            base(player, 6010)
        {
            canDeflect = false;
            easyDestroy = false;
            Speed.X = 0;
            Speed.Y = 0;
            // Parks the hit box far off-stage so it overlaps nothing before the first
            // UpdatePosition.
            Bounds.X = Int32.MinValue;
            Bounds.Y = Int32.MinValue;
            // This second assignment is the one that holds, so opposing projectiles can destroy
            // this card.
            easyDestroy = true;
            particleColor = new Color(16, 48, 48);
        }
        #endregion
        #region METHODS
        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                float curSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
                this.curFrame = BHRoot.random.RandInt(0, 1);
                UpdatePosition();
                //check projectiles
                foreach (BHProjectile p in this.target.Projectiles)
                {
                    // Only the first active overlapping projectile is handled. If it cannot be
                    // easily destroyed, nothing is destroyed, but the rest of this frame's checks
                    // are skipped.
                    if (p.Active && p.Bounds.Intersects(Bounds))
                    {
                        if (p.easyDestroy)
                        {
                            p.Destroy(true);
                            this.Destroy(true);
                        }
                        return;

                    }
                }
                //check player
                if (target.IntersectsRect(this.Bounds) && target.canBeHit)
                {
                    // Damage goes through the owner, using the owner's parameters for this attack
                    // index.
                    this.player.testHit(player.Parameters.GetAttackIndex(this.attackIndex));
                    this.Destroy(true);
                }
                //check stage Attacks
                else if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(this.attackIndex), ref this.Bounds))
                {
                    this.Destroy(true);
                }
            }
        }

        public override void TriggerDestroyParticle()
        {
            this.player.PlaySFX("CardThrowKill", 0f, false);
            BHFighterBase.Match.TriggerParticleInCam("Arvid_Proj", VectorHelper.PointToVector2(Bounds.Center));
        }
        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                int f = spriteSheet.Animations[ANIM][this.curFrame];
                // Rotated by pi when the owner is mirrored, which turns the card about its centre
                // to face the other way.
                spriteBatch.Draw(spriteSheet.GetTexture(f), Location, spriteSheet.GetRectangle(f), Color.White,
                    this.player.Mirror == SpriteEffects.None ? 0 : (float)Math.PI,
                    origin, scale, SpriteEffects.None, this.player.Depth - 0.01f);
            }
        }

        public override void UpdatePosition()
        {
            Location.X += Speed.X;
            Location.Y += Speed.Y;
            scale = Math.Min(1.0f, scale + 0.035f);
            Bounds.Width = (int)(66 * scale);
            Bounds.Height = (int)(29 * scale);
            // Keeps the hit box centred on Location as the card scales.
            Bounds.X = (int)Location.X - (int)(origin.X * scale);
            Bounds.Y = (int)Location.Y - (int)(origin.Y * scale);

            // Leaving the stage sideways removes the card without a destroy particle.
            if (Bounds.Right < 0 || Bounds.Left > BHMatch.STAGE_RECT.Width)
            {
                this.Destroy(false);
            }
        }
        public override void Destroy(bool triggerDestroyParticle)
        {
            // Stores the speed and centre before the base class deactivates, for use by the
            // destroy particle.
            particleSpeed = Speed.X;
            particleLocation = new Vector2(Bounds.Center.X, Bounds.Center.Y);
            base.Destroy(triggerDestroyParticle);
        }

        public void Activate(Vector2 location, float speedX, int attackIndex, int side)
        {
            this.attackIndex = attackIndex;
            this.curColor = Color.White;
            int frame = BHRoot.random.RandInt(0, 3);
            scale = 0.1f;
            Bounds.Width = (int)(66 * scale);
            Bounds.Height = (int)(29 * scale);
            this.curFrame = 0;
            Speed.X = speedX;
            // For side 1 the factor is 0 and the spawn point stays put. For side -1 it is 1, which
            // moves the spawn left by the starting width, (int)(66 * 0.1) = 6 px.
            location.X += (-0.5f *(float)side + 0.5f) * -this.Bounds.Width;
            base.Activate(location, Speed);
        }
        #endregion
    }
}
