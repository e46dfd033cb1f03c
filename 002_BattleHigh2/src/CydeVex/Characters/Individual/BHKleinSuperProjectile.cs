/*
 * Drives a beam-shaped super projectile that grows out from its starting point and then travels,
 * hitting the opponent repeatedly. Activate sets it to zero width and to the owner's facing. Each
 * Update grows or moves it, cancels it against touching enemy projectiles, and tries a hit on the
 * target or the stage at most once per 0.1 second. Draw shows the part of one sprite frame that
 * matches the current width, and Destroy leaves a particle at its centre and clears the owner's
 * shadow length.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BattleHighLibrary.Animation;

namespace CydeVex.Characters.Individual
{
    public class BHKleinSuperProjectile : BHProjectile
    {
        private static string ANIM = "kle_super_rising_dragon_projectile";
        
        private const float RESET_TIME = 0.1f;

        /// <summary>
        /// For display reasons
        /// </summary>
        private bool display = true;

        private int side = 1;

        public int hits = 0;

        /// <summary>
        /// The time since the last time this hit an enemy.
        /// </summary>
        public float timeSinceLastHit = 0;

        public BHKleinSuperProjectile(BHFighterBase player)
            :
            base(player, 10030)
        {
            canDeflect = false;
            easyDestroy = false;

            Speed.X = 0;
            Speed.Y = 0;

            // Parks the box far off-stage until Activate positions it.
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;


            // These later assignments are the ones in effect after construction.
            easyDestroy = true;
            canDeflect = true;
            particleColor = new Color(8, 12, 48);
        }

        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

                UpdatePosition();

                // Touching an active enemy projectile removes that projectile if it is easily
                // destroyed. This update then ends with no hit attempt and no cooldown tick.
                foreach (BHProjectile i in target.Projectiles)
                {
                    if (i.Active && i.Bounds.Intersects(Bounds))
                    {
                        if (i.easyDestroy)
                            i.Destroy(true);
                        
                        return;
                    }
                    
                }

                // After each hit, RESET_TIME of 0.1 seconds must pass. The return also skips that
                // frame's decrement, so hits land at least 0.1 seconds apart plus one frame.
                if (timeSinceLastHit <= 0)
                {
                    if (target.CurrentState == 147 ||
                        target.CurrentState == 122)
                    {
                        target.canBeHit = true;
                    }


                    if (target.IntersectsRect(Bounds) && target.canBeHit)
                    {
                        player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                        hits++;
                        timeSinceLastHit = RESET_TIME;
                        return;
                    }
                    else
                    {
                        if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                        {
                            hits++;
                            timeSinceLastHit = RESET_TIME;
                            return;
                        }
                    }
                }

                timeSinceLastHit -= elapsed;
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active && display)
            {
                int currentFrame = spriteSheet.Animations[ANIM][0];
                Rectangle sourceRect = spriteSheet.GetRectangle(currentFrame);

                // Keeps the rightmost Bounds.Width pixels of the frame; for example, a 700-wide
                // source with a 200-wide box starts 500 pixels in.
                sourceRect.X += (sourceRect.Width - Bounds.Width);
                sourceRect.Width = Bounds.Width;

                spriteBatch.Draw(spriteSheet.GetTexture(currentFrame), Location, sourceRect, Color.White,
                    0, Vector2.Zero, 1, side == 1 ? 0 : SpriteEffects.FlipHorizontally, player.Depth - 0.01f);
            }
        }

        public override void Destroy(bool triggerDestroyParticle)
        {           
            particleLocation = new Vector2(Bounds.Center.X, Bounds.Center.Y);
            particleSpeed = Speed.X;

            player.ShadowLength = 0;

            base.Destroy(triggerDestroyParticle);
        }

        public override void UpdatePosition()
        {
            // Facing 1, the box widens from a fixed left edge until it is 654 wide, and then the
            // whole beam moves. Otherwise Location also moves each update, so with Speed.X
            // negative the right edge stays put while the beam widens leftward. A step may
            // overshoot 654 once before the next update clamps it; for example, 640 plus 20 gives
            // 660, then 654.
            if (side == 1)
            {
                if (Bounds.Width < 654)
                {
                    Bounds.Width += (int)(Speed.X * side);
                }
                else
                {
                    Bounds.Width = 654;
                    Location.X += Speed.X;
                }
            }
            else
            {
                if (Bounds.Width < 654)
                {
                    Bounds.Width += (int)(Speed.X * side);
                }
                else
                {
                    Bounds.Width = 654;
                }

                Location.X += Speed.X;
            }

            System.Console.WriteLine(Bounds);

            Location.Y += Speed.Y;

            Bounds.X = (int)Location.X;
            Bounds.Y = (int)Location.Y;

            // The projectile is destroyed without a particle only once it lies entirely outside
            // the stage width.
            if (Bounds.Right < 0 || Bounds.Left > BHMatch.STAGE_RECT.Width)
            {
                Destroy(false);
            }
        }

        public override void Activate(Vector2 location, Vector2 speed)
        {
            hits = 0;

            timeSinceLastHit = 0;

            // Width 0 lets UpdatePosition grow the beam from nothing. side is captured once here,
            // so the owner turning later does not change the beam's direction.
            Bounds.Width = 0;
            Bounds.Height = 149;
            side = player.Side;

            base.Activate(location, speed);
        }
    }
}
