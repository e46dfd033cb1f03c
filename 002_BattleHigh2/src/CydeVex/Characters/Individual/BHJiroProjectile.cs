/*
 * Drives a projectile that first plays a forming animation in place, then turns into a rock that
 * slides along the ground each frame. Activate resets the animation state, Update advances it and
 * handles the switch from form to rock, and the rock phase moves the bounds and checks opposing
 * projectiles, the target fighter and the stage in that order. Destroy records where and how fast
 * the rock was moving before handing off to the base class, and TriggerDestroyParticle plays the
 * stomp sound and particle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary;
using BattleHighLibrary.Animation;

namespace CydeVex.Characters.Individual
{
    public class BHJiroProjectile : BHProjectile
    {
        private const string ANIM_FORM = "jiro_projectile_form";
        private const string ANIM_ROCK = "jiro_projectile_rock";
        private string curAnim;
        private float curTime;
        private int curFrame;

        /// <summary>
        /// Time scale passed by reference to the shared animation update; it is set by the
        /// constructor and again by Activate.
        /// </summary>
        private float frameRate = 1f;

        public BHJiroProjectile(BHFighterBase player, int attackIndex, float frameRate, float speed)
            : base(player, attackIndex)
        {
            canDeflect = true;
            easyDestroy = true;
            Speed.X = speed;
            Speed.Y = 0;
            this.frameRate = frameRate;
            curAnim = ANIM_FORM;
            // Parks the bounds far off stage, so collision checks against this projectile miss
            // until the rock phase first sets Bounds from Location.
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            particleColor = new Color(64, 48, 16);
        }

        public override void Destroy(bool triggerDestroyParticle)
        {
            // These are captured before the base call so the particle starts at the rock's last
            // centre and carries its horizontal speed.
            particleLocation = new Vector2(Bounds.Center.X, Bounds.Center.Y);
            particleSpeed = Speed.X;
            base.Destroy(triggerDestroyParticle);
        }

        public override void TriggerDestroyParticle()
        {
            player.PlaySFX("Jiro_Foot_Stomp", 0.13f, false);
            BHFighterBase.Match.TriggerParticleInCam("Jiro_Particle", VectorHelper.PointToVector2(Bounds.Center));
        }

        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                bool form = curAnim == ANIM_FORM;
                BHFighterBase.SimpleAnimUpdate(elapsedTime, form, ref curAnim, ref player, ref curTime, ref frameRate, ref curFrame);
                if (form)
                {
                    // Frame 12 of the form animation is the handoff point where the rock takes
                    // over from frame 0.
                    if (curFrame == 12)
                    {
                        curAnim = ANIM_ROCK;
                        curFrame = 0;
                        // Shifts the spawn point by facing: with Side 1 this is 37 - 0 = +37, and
                        // with Side -1 it is -37 + 40 = +3.
                        Location.X += player.Side * 37 - (0.5f * player.Side - 0.5f) * 40;
                        Location.Y+=3;
                    }
                }
                else
                {//rock
                    UpdatePosition();
                    // Any overlap with an active opposing projectile ends this frame's update, so
                    // the rock cannot also hit the fighter or stage. Both are destroyed only when
                    // the other projectile is easyDestroy.
                    for (int i = 0; i < target.Projectiles.Length; ++i)
                    {
                        if (target.Projectiles[i].Active && target.Projectiles[i].Bounds.Intersects(Bounds))
                        {
                            if (target.Projectiles[i].easyDestroy)
                            {
                                target.Projectiles[i].Destroy(true);
                                Destroy(true);
                            }
                            return;
                        }
                    }
                    // The fighter is checked first, so the stage test runs only when the target is
                    // not hit.
                    if (target.IntersectsRect(Bounds) && target.canBeHit)
                    {
                        BHFighterBase.Match.TriggerParticleInCam("Jiro_Particle", VectorHelper.PointToVector2(Bounds.Center));
                        player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                        player.PlaySFX("Jiro_Foot_Stomp", 0.13f, false);
                        Destroy(true);
                    }
                    else if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                    {
                        BHFighterBase.Match.TriggerParticleInCam("Jiro_Particle", VectorHelper.PointToVector2(Bounds.Center));
                        player.PlaySFX("Jiro_Foot_Stomp", 0.13f, false);
                        Destroy(true);
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                int cellNum = spriteSheet.Animations[curAnim][curFrame];
                // Drawn at a layer depth 0.01 below the owner's, mirrored the same way as the
                // owner.
                spriteBatch.Draw(spriteSheet.GetTexture(cellNum), Location, spriteSheet.GetRectangle(cellNum), Color.White, 0f, Vector2.Zero, 1f, player.Mirror, player.Depth - 0.01f);
            }
        }

        public override void UpdatePosition()
        {
            Location.X += Speed.X;
            Location.Y += Speed.Y;
            Bounds.X = (int)Location.X;
            Bounds.Y = (int)Location.Y;
            // Leaving the stage horizontally on either side ends the projectile without a destroy
            // particle.
            if (Bounds.Right < 0 || Bounds.Left > BHMatch.STAGE_RECT.Width)
                Destroy(false);
        }

        /// <summary>
        /// Resets animation time, name and frame so a reused projectile always restarts from the
        /// forming animation.
        /// </summary>
        public void Activate(Vector2 location, float speed, float animRate, int attackIndex)
        {
            this.attackIndex = attackIndex;
            curTime = 0f;
            curAnim = ANIM_FORM;
            curFrame = 0;
            frameRate = animRate;
            Speed.X = speed;
            base.Activate(location, Speed);
        }
    }
}
