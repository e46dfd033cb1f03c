/*
 * A travelling projectile for a super attack. Each update moves it by its speed, rebuilds a 140 by
 * 110 box around it, and removes it once it leaves the stage. It stops against opposing
 * projectiles. On hitting a fighter without super armour it applies the hit, records where, and
 * calls SuccessFunction, which must be set before a hit can land. Its facing is captured at launch
 * and used for drawing.
 */
using System;
using BattleHighLibrary.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectMercury;

namespace CydeVex.Characters.Individual
{
    public class BHPrincipalSuperProjectile : BHProjectile
    {
        private const string ANIM = "pri_psionic_projection_projectile";
        private string curAnim;
        private int curFrame;
        public Action SuccessFunction;

        /// <summary>
        /// 1f = 30fps
        /// </summary>
        private float frameRate = 1f;

        private SpriteEffects mirror;
        public Vector2 HitPos;

        public BHPrincipalSuperProjectile(BHFighterBase player, int attackIndex, float frameRate, float speed)
            : base(player, attackIndex)
        {
            easyDestroy = false;
            canDeflect = false;
            Speed.X = speed;
            Speed.Y = 0;
            this.frameRate = frameRate;

            curAnim = ANIM;
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;

            particleColor = new Color(24, 8, 36);
        }

        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                UpdatePosition();

                // Any overlapping active opposing projectile halts this projectile's update for
                // the frame. This one is never removed by such a clash; only easy-to-destroy
                // opponents are.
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

                if (target.IntersectsRect(Bounds) && target.canBeHit)
                {
                    // Against super armour the projectile does nothing and stays alive, so it
                    // keeps flying and is tested again next update.
                    if (player.opponent.modifers.superArmorOn)
                    {
                        return;
                    }

                    player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                    // HitPos is recorded before SuccessFunction runs, so the callback can read
                    // where the hit landed.
                    HitPos = Location;
                    SuccessFunction();
                    Destroy(false);
                }
                else
                {
                    if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                    {
                        Destroy(false);
                    }
                }
            }
        }

        public override void Destroy(bool triggerDestroyParticle)
        {
            // Particle data is taken from the box centre and horizontal speed before the base
            // class handles the destroy.
            particleLocation = new Vector2(Bounds.Center.X, Bounds.Center.Y);
            particleSpeed = Speed.X;
            base.Destroy(triggerDestroyParticle);
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                int index = spriteSheet.Animations[curAnim][curFrame];
                Rectangle rect = spriteSheet.GetRectangle(index);
                Vector2 origin = spriteSheet.GetOrigin(index);
                // When flipped, the origin is mirrored inside the source rectangle so the sprite
                // pivots on the same visual point. With a 200-wide frame, an origin x of 60
                // becomes 140.
                if (mirror == SpriteEffects.FlipHorizontally)
                {
                    origin.X = rect.Width - origin.X;
                }

                spriteBatch.Draw(spriteSheet.GetTexture(index),
                    Location, rect, Color.White,
                    0f, origin, 1f, mirror,
                    player.Depth - 0.01f);
            }
        }

        public override void UpdatePosition()
        {
            Location.X += Speed.X;
            Location.Y += Speed.Y;
            // Centres the box on Location, from −70 to +70 in x and −55 to +55 in y.
            Bounds.X = (int)(Location.X) - 70;
            Bounds.Y = (int)(Location.Y) - 55;
            Bounds.Width = 140;
            Bounds.Height = 110;

            // The projectile is removed once it is wholly past the left edge or starts beyond the
            // stage width.
            if (Bounds.Right < 0 || Bounds.Left > BHMatch.STAGE_RECT.Width)
            {
                Destroy(false);
            }
        }

        public override void Activate(Vector2 location, Vector2 speed)
        {
            // Facing is captured here so the projectile keeps its direction if the player later
            // turns.
            mirror = player.Mirror;
            base.Activate(location, speed);
        }

        //Alternative
        public void RealActivate(Vector2 location, float speed)
        {
            // Sets a fixed attack index, restarts at frame 0 and takes only the horizontal speed.
            // The vertical speed stays as set by the constructor.
            attackIndex = 12030;
            curFrame = 0;
            mirror = player.Mirror;
            this.Speed.X = speed;
            base.Activate(location, Speed);
        }
    }
}
