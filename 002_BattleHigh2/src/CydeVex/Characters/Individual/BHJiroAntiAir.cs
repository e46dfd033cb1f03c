/*
 * Plays a stationary spike projectile through its animation, lets it hit only during frames 3 to
 * 6, and retires it after frame 8. Update advances the frame with the shared SimpleAnimUpdate
 * helper, arms the hitbox on frame 3, then tests opposing projectiles, the target fighter and the
 * stage. atkState moves from 0 (not yet armed) to 1 (armed) to 2 (has hit). Destroy only takes
 * effect from frame 8 on. Activate resets every per-use field so the same instance can be fired
 * again.
 */
using CydeVex.Characters;
using BattleHighLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;

namespace CydeVex.Characters.Individual
{
    public class BHJiroAntiAir : BHProjectile
    {
        /// <summary>
        /// Animation key handed by ref to the shared helper, which uses it to look up frames.
        /// </summary>
        private string ANIM = "jiro_anti_air_spike";
        private float curTime, frameRate = 1f;
        private int curFrame = 0;
        private byte atkState = 0;

        public BHJiroAntiAir(BHFighterBase player, int attackIndex, float frameRate)
            : base(player, attackIndex)
        {
            canDeflect = false;
            easyDestroy = false;
            Speed = Vector2.Zero;
            this.frameRate = frameRate;

            // Parks the box at int.MinValue so it overlaps nothing until the projectile is placed.
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            Bounds.Width = 90;
            Bounds.Height = 167;
        }

        public override void Update(GameTime gameTime)
        {
            if (!Active) return;

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            BHFighterBase.SimpleAnimUpdate(elapsed, false, ref ANIM, ref player, ref curTime, ref frameRate, ref curFrame);

            // Ends the projectile on frame 8 once it has been armed; the guard in Destroy passes
            // because curFrame is now 8.
            if (curFrame == 8 && atkState > 0)
            {
                Destroy(false);
                return;
            }
            else if (atkState == 0 && curFrame == 3)
            {
                Bounds.Width = 90;
                Bounds.Height = 167;
                atkState = 1;
                BHFighterBase.Match.TriggerParticleInCam("Jiro_AA_Particle", new Vector2(Bounds.Center.X, Bounds.Bottom));
            }

            UpdatePosition();

            // Active window is frames 3 through 6.
            if (curFrame > 2 && curFrame < 7)
            {
                //find if it's anything with easyDestroy
                foreach (BHProjectile proj in target.Projectiles)
                {
                    // The first overlapping active enemy projectile ends this frame's checks. Only
                    // easyDestroy projectiles are destroyed; any other one just blocks the hit
                    // test for this frame.
                    if (proj.Active && proj.Bounds.Intersects(Bounds))
                    {
                        if (proj.easyDestroy)
                        {
                            proj.Destroy(true);
                        }
                        return;
                    }
                }

                if (atkState == 1)
                {
                    if (target.IntersectsRect(Bounds) && target.canBeHit)
                    {
                        // Destroy is a no-op before frame 8, so setting atkState to 2 is what
                        // stops a second hit.
                        player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                        Destroy(false);
                        atkState = 2;
                    }
                    else if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                    {
                        Destroy(false);
                        atkState = 2;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                // Maps the animation frame to an index in the sprite sheet.
                int spriteIndex = spriteSheet.Animations[ANIM][curFrame];
                // Drawn at a layer depth 0.01 below the player's depth and flipped the same way as
                // the player.
                spriteBatch.Draw(spriteSheet.GetTexture(spriteIndex), this.Location, spriteSheet.GetRectangle(spriteIndex),
                            Color.White, 0f, Vector2.Zero, 1f, player.Mirror, player.Depth - 0.01f);
            }
        }

        public override void Destroy(bool triggerDestroyParticle)
        {
            // Calls from the hit checks arrive before frame 8 and are ignored, so the spike always
            // finishes its animation.
            if (curFrame >= 8)
            {
                Active = false;
                base.Destroy(triggerDestroyParticle);
            }
        }

        /// <summary>
        /// Resets the frame, timer and state before activating, so a reused spike starts unarmed at
        /// frame 0.
        /// </summary>
        public void Activate(Vector2 location, float animRate, int attackIndex)
        {
            this.attackIndex = attackIndex;
            atkState = 0;
            curTime = 0f;
            curFrame = 0;
            frameRate = animRate;
            this.Activate(location, Speed);
        }
    }
}
