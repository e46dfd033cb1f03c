/*
 * Runs a fixed-position, non-deflectable hitbox that follows the frames of a follow-up animation
 * for one fighter's attack. Each Update advances the animation and, when the frame changes, moves
 * Bounds to that frame's rectangle, mirrored for the non-1 side. It then checks overlap with enemy
 * projectiles first, then with the target fighter, then with the stage. It lands at most one hit
 * per activation. Activate resets the animation and hit state before each use, and Destroy only
 * takes effect from frame 4 on.
 */
using BattleHighLibrary;
using BattleHighLibrary.Characters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;

namespace CydeVex.Characters.Individual
{
    // see during update: code that causes hit detection.
    public class BHKazuoLeapProjectile : BHProjectile
    {
        private string ANIM = "kaz_forward_smash_followup";
        private float curTime;
        private float frameRate = 1f;
        private Vector2 origin = new Vector2(74, 107);

        int previousFrame;
        int curFrame;

        /// <summary>
        /// 0 means no hit has landed yet. A hit on the fighter or the stage sets it to 2, which
        /// stops later hit checks until Activate resets it.
        /// </summary>
        private byte atkState = 0;
        private float width;
        /// <summary>
        /// Hitbox per animation frame, as offsets from the sprite's top-left corner (Location -
        /// origin). Frames 3 to 5 reuse earlier rectangles.
        /// </summary>
        private Rectangle[] frameBounds;

        private BHAttackParameters attackParameters;

        public BHKazuoLeapProjectile(BHFighterBase player, float width, int attackIndex, float frameRate) : base(player, attackIndex)
        {
            this.width = width;
            canDeflect = false;
            easyDestroy = false;
            Speed = Vector2.Zero;

            this.frameRate = frameRate;

            // Parks the hitbox at int.MinValue so nothing can overlap it before the first frame
            // change places it.
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            Bounds.Width = 133;
            Bounds.Height = 101;

            frameBounds = new Rectangle[6];
            frameBounds[0] = new Rectangle(83, 116, 55, 55);
            frameBounds[1] = new Rectangle(75, 55, 101, 117);
            frameBounds[2] = new Rectangle(75, 55, 131, 123);
            frameBounds[3] = frameBounds[2];
            frameBounds[4] = frameBounds[0];
            frameBounds[5] = frameBounds[0];
            attackParameters = player.Parameters.GetAttackIndex(attackIndex);
        }

        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                // animation
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

                previousFrame = curFrame;

                BHFighterBase.SimpleAnimUpdate(elapsed, false, ref ANIM, ref player, ref curTime, ref frameRate, ref curFrame);
                // ---
                if (previousFrame != curFrame)
                {
                    Vector2 animLoc = Location - origin;
                    // When Side is 1 this shift is zero. Any other side moves the anchor by (1 -
                    // Side) * width / 2.
                    animLoc.X -= (width * 0.5f) * (player.Side - 1);

                    Bounds = frameBounds[curFrame];

                    if (player.Side == 1)
                    {
                        Bounds.Offset((int)animLoc.X, (int)animLoc.Y);
                    }
                    else
                    {
                        // Mirrors the rectangle about animLoc.X. For frame 1 (X 75, width 101),
                        // the box spans animLoc.X - 176 to animLoc.X - 75 instead of animLoc.X +
                        // 75 to animLoc.X + 176.
                        Bounds.Offset((int)animLoc.X - (2 * frameBounds[curFrame].X) - frameBounds[curFrame].Width, (int)animLoc.Y);
                    }
                }
                // end animation

                #region animation reverse, end projectile
                if (previousFrame == curFrame && curFrame >= 4)
                {
                    Destroy(false);
                    return;
                }
                #endregion

                // hit detection
                #region projectile collisions
                // see what projectiles Kazuo hits
                foreach (BHProjectile proj in target.Projectiles)
                {
                    // Overlapping any active enemy projectile ends this update before the fighter
                    // and stage checks. Projectiles flagged easyDestroy are also destroyed.
                    if (proj.Active && proj.Bounds.Intersects(Bounds))
                    {
                        if (proj.easyDestroy)
                        {
                            proj.Destroy(true);
                        }

                        // don't hit a player.
                        return;
                    }
                }
                #endregion

                if (atkState == 0) // attack hasn't hit anything
                {
                    #region player & stage collisions
                    // Fires at most once per activation. Destroy does nothing before frame 4, so
                    // the projectile keeps animating, and atkState = 2 is what prevents repeat
                    // hits.
                    if (target.IntersectsRect(Bounds) && target.canBeHit)
                    {
                        player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                        Destroy(false);
                        atkState = 2;
                    }
                    else if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, attackParameters, ref Bounds))
                    {
                        Destroy(false);
                        atkState = 2;
                    }
                    #endregion
                }
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                int frame = spriteSheet.Animations[ANIM][curFrame];
                // Drawn with the player's mirror flag and at a layer depth 0.01 below the
                // player's.
                spriteBatch.Draw(spriteSheet.GetTexture(frame), Location, spriteSheet.GetRectangle(frame), Color.White,
                        0, origin, 1f, player.Mirror, player.Depth - 0.01f);
            }
        }

        public override void Destroy(bool triggerDestroyParticle)
        {
            // Calls made before frame 4 are ignored, so a hit cannot cut the animation short.
            if (curFrame >= 4)
            {
                Active = false;
                base.Destroy(triggerDestroyParticle);
            }
        }

        public void Activate(Vector2 location, Vector2 origin, float animRate, int attackIndex)
        {
            this.origin = origin;
            this.attackIndex = attackIndex;

            atkState = 0;
            curTime = 0f;
            curFrame = 0;
            frameRate = animRate;

            // Bounds are not reset here. They move to the new location only when the animation
            // next changes frame.
            base.Activate(location, Vector2.Zero);
        }
    }
}
