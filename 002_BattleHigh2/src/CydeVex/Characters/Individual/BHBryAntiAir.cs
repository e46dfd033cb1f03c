/*
 * A stationary projectile that grows around a fixed anchor while its animation runs, cancels
 * opposing projectiles, and hits the opponent or a stage object once. Activate resets the scale
 * curve, frame and state, and parks the hit box off-stage. Update then steps the animation,
 * resizes the box from frame 3, tests collisions during frames 3 to 12, and ends the effect at
 * frame 17. Destroy is ignored before frame 8, so an early hit only stops further hits through
 * atkState while the sphere keeps playing.
 */
using System;
using BattleHighLibrary.Animation;
using ProjectMercury;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace CydeVex.Characters.Individual
{
    public class BHBryAntiAir : BHProjectile
    {
        String ANIM = "bry_sphere";

        float curTime;
        int curFrame;


        Vector2 origin = new Vector2(74,107);
        byte atkState; //0 - Startup... 1 - Active Frames... 2 - Recovery

        /// <summary>
        /// 1f = 30fps
        /// </summary>
        float frameRate = 1f;
        float scale = 1f;
        float scaleFactor = 0.5f;

        public BHBryAntiAir(BHFighterBase player, int attackIndex, float frameRate)
            : base(player, attackIndex)
        {
            canDeflect = false;
            easyDestroy = false;

            Speed = Vector2.Zero;
            this.frameRate = frameRate;

            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            Bounds.Width = 90;
            Bounds.Height = 167;
            scale = 1f;
        }
        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

                // The timer and frame are passed by reference, so every frame check below reads
                // the frame this call leaves.
                BHFighterBase.SimpleAnimUpdate(elapsedTime, false, ref ANIM, ref player, ref curTime, ref frameRate, ref curFrame);

                if (curFrame >= 17)
                {
                    Destroy(false);
                    return;
                }
                // Each update from frame 3 grows the scale by a step that itself shrinks by 0.005.
                // From Activate's 0.075 the steps run 0.075, 0.070 and so on down to 0.0, so after
                // 16 updates the scale peaks at 1.6 and then falls.
                if (curFrame > 2)
                {
                    scale += scaleFactor;
                    scaleFactor -= 0.005f;

                    // The box is centred on Location horizontally and sits above it. At scale 1 it
                    // spans x −74 to +74 and y −107 to 0 relative to Location.
                    Bounds.X = (int)(Location.X) - (int)(origin.X * scale);
                    Bounds.Y = (int)(Location.Y) - (int)(origin.Y * scale);
                    Bounds.Width = (int)(2 * origin.X * scale);
                    Bounds.Height = (int)(origin.Y * scale);
                    if (atkState == 0)
                    {
                        atkState = 1;
                    }
                }
                if (curFrame > 2 && curFrame < 13)
                {
                    // The first active opposing projectile that overlaps ends this update, so no
                    // hit test runs that frame. Only easy-to-destroy ones are removed, and each
                    // removal gives the owner 15.25 energy.
                    foreach (BHProjectile projectile in target.Projectiles)
                    {
                        if (projectile.Active)
                        {
                            if (projectile.Bounds.Intersects(Bounds))
                            {
                                if (projectile.easyDestroy)
                                {
                                    player.Energy += 15.25f;
                                    projectile.Destroy(true);
                                }

                                return;
                            }
                        }
                    }

                    if (atkState == 1)
                    {
                        // Setting atkState to 2 blocks any second hit, even though Destroy may not
                        // deactivate the sphere yet.
                        if (target.IntersectsRect(Bounds) && target.canBeHit)
                        {
                            player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                            Destroy(false);
                            atkState = 2;

                        }
                        else
                        {
                            // When no fighter is hit, the same box is tested against the stage,
                            // and a stage hit also ends the attack state.
                            if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                            {
                                Destroy(false);
                                atkState = 2;
                            }
                        }
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if(Active)
            {
                // Draws at the current growth scale, with the player's facing and a depth 0.01
                // below the player's.
                int index = spriteSheet.Animations[ANIM][curFrame];

                spriteBatch.Draw(spriteSheet.GetTexture(index),
                    Location, spriteSheet.GetRectangle(index), Color.White,
                    0f, origin, scale, player.Mirror,
                    player.Depth - 0.01f);
            }
        }

        public override void Destroy(bool triggerDestroyParticle)
        {
            if (curFrame >= 8 )
            {
                Active = false;
                base.Destroy(triggerDestroyParticle);
            }
        }

        public void Activate(Vector2 location, float animRate, int attackIndex)
        {
            // Resets the growth curve to scale 1 with step 0.075. It parks the box far off-stage
            // so nothing collides before frame 3 rebuilds it.
            scale = 1f;
            scaleFactor = 0.075f;
            Bounds.X = -100000;
            Bounds.Y = -100000;
            this.attackIndex = attackIndex;
            atkState = 0;
            curTime = 0;
            curFrame = 0;
            frameRate = animRate;
            base.Activate(location, Vector2.Zero);
        }
    }
}
