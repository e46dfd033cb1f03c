/*
 * A stationary whirlwind attack placed at a point. Each update steps its animation and keeps an 84
 * by 183 box anchored to that point. During frames 5 to 13 it cancels opposing projectiles and
 * hits the opponent or a stage object at most once. Destroy only takes effect from frame 19, so a
 * hit ends the attack state but the effect plays on until frame 20 removes it.
 */
using System;
using BattleHighLibrary.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectMercury;

namespace CydeVex.Characters.Individual
{
    public class BHKhaiProjectile : BHProjectile
    {
        String ANIM = "khai_whirlwind";

        float curTime;
        int curFrame;


        Vector2 origin = new Vector2(42, 183);
        byte atkState; //0 - Startup... 1 - Active Frames... 2 - Recovery

        /// <summary>
        /// 1f = 30fps
        /// </summary>
        private float frameRate = 1f;

        public BHKhaiProjectile(BHFighterBase player, int attackIndex, float frameRate)
            : base(player, attackIndex)
        {
            canDeflect = false;
            easyDestroy = false;

            Speed = Vector2.Zero;
            this.frameRate = frameRate;

            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            Bounds.Width = 84;
            Bounds.Height = 183;

        }
        public override void UpdatePosition()
        {
            // The box spans 44 pixels left and 40 right of Location and 183 above it, so Location
            // is its bottom edge. Calling this each update keeps the box on Location.
            Bounds.X = (int)(Location.X) - 44;
            Bounds.Y = (int)(Location.Y) - 183;
        }
        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

                BHFighterBase.SimpleAnimUpdate(elapsedTime, false, ref ANIM, ref player, ref curTime, ref frameRate, ref curFrame);

                // Removal waits until the attack state has started, and Destroy then succeeds
                // because the frame is past 19.
                if (curFrame >= 20 && atkState > 0)
                {
                    Destroy(false);
                    return;
                }
                // The attack becomes live on frame 5, restoring the full box size.
                if (atkState == 0 && curFrame == 5)
                {
                    Bounds.Width = 84;
                    Bounds.Height = 183;
                    atkState = 1;
                }

                UpdatePosition();

                if (curFrame > 4 && curFrame < 14)
                {
                    // An overlap with any active opposing projectile ends this update before the
                    // hit test, and only easy-to-destroy ones are removed.
                    foreach (BHProjectile projectile in target.Projectiles)
                    {
                        if (projectile.Active)
                        {
                            if (projectile.Bounds.Intersects(Bounds))
                            {
                                if (projectile.easyDestroy)
                                {
                                    projectile.Destroy(true);
                                }

                                return;
                            }
                        }
                    }

                    if (atkState == 1)
                    {
                        // A hit sets atkState to 2, so the fighter and stage tests fire at most
                        // once per activation.
                        if (target.IntersectsRect(Bounds) && target.canBeHit)
                        {
                            player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                            Destroy(false);
                            atkState = 2;
                        }
                        else
                        {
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
                int index = spriteSheet.Animations[ANIM][curFrame];
                spriteBatch.Draw(spriteSheet.GetTexture(index),
                    Location, spriteSheet.GetRectangle(index), Color.White,
                    0f, origin, 1f, player.Mirror,
                    player.Depth - 0.01f);
            }
        }

        public override void Destroy(bool triggerDestroyParticle)
        {
            // Calls before frame 19 do nothing, which keeps the whirlwind drawn after it has hit.
            if (curFrame >= 19 )
            {
                Active = false;
                base.Destroy(triggerDestroyParticle);
            }
        }

        public void Activate(Vector2 location, float animRate, int attackIndex)
        {
            // Resets the frame, timer and attack state for reuse. The speed passed on is the zero
            // speed set in the constructor.
            this.attackIndex = attackIndex;
            atkState = 0;
            curTime = 0;
            curFrame = 0;
            frameRate = animRate;
            base.Activate(location, Speed);
        }
    }
}
