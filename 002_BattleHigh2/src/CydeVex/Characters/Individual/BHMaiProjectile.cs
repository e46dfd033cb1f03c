/*
 * Runs a projectile owned by a fighter. Activate sets its speed, hit box and start point. While it
 * is active, Update moves the animation and position on each frame, then checks three things in
 * order: clashes with the opponent's projectiles, a hit on the opponent, and a collision with the
 * stage. Destroy records where the burst particle should appear, and Draw renders the current
 * frame only while the projectile is active.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;

namespace CydeVex.Characters.Individual
{
    public class BHMaiProjectile : BHProjectile
    {
        private int curFrame = 0;
        private float curTime = 0;
        /// <summary>
        /// An alpha of 192 draws the sprite partly transparent.
        /// </summary>
        private Color curColor = new Color(255, 255, 255, 192);
        private static string ANIM = "crys_projectile_water";
        private float animRate = 2f;

        public BHMaiProjectile(BHFighterBase player)
            : base(player, 6010)
        {
            canDeflect = true;
            easyDestroy = true;
            Speed.X = 0f;
            Speed.Y = 0f;
            Bounds.X = int.MinValue; /// a little trick for the deflect magic
            Bounds.Y = int.MinValue;
            easyDestroy = true;
            canDeflect = true;
            particleColor = new Color(8, 12, 48);
        }
        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                float elaspedGameTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                BHFighterBase.SimpleAnimUpdate(elaspedGameTime, true, ref ANIM, ref player, ref curTime, ref animRate, ref curFrame);
                UpdatePosition();
                // Any active enemy projectile that overlaps this one ends the checks for this
                // frame, so the opponent can't be hit through it. Both projectiles are destroyed
                // only when the other one is easyDestroy.
                foreach (BHProjectile p in target.Projectiles)
                {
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
                // A hit needs an overlap and canBeHit. Without canBeHit the projectile passes on
                // to the stage test.
                if (target.IntersectsRect(Bounds) && target.canBeHit)
                {
                    player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                    this.Destroy(true);
                    return;
                }

                if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                {
                    this.Destroy(true);
                }
            }
        }
        public override void TriggerDestroyParticle()
        {
            player.PlaySFX("Crystal", -0.1f, false);
            BHFighterBase.Match.TriggerParticleInCam("Mai_Proj", VectorHelper.PointToVector2(Bounds.Center));
        }
        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                int frameIndex = spriteSheet.Animations[ANIM][curFrame];
                spriteBatch.Draw(spriteSheet.GetTexture(frameIndex), Location, spriteSheet.GetRectangle(frameIndex), curColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, player.Depth - 0.01f);
            }
            
        }
        public override void Destroy(bool triggerDestroyParticle)
        {
            // This is captured from the current Bounds before base.Destroy runs.
            particleLocation = new Vector2(Bounds.Center.X, Bounds.Center.Y);
            particleSpeed = Speed.X;
            base.Destroy(triggerDestroyParticle);
        }
        public override void UpdatePosition()
        {
            Location.X += Speed.X;
            Location.Y += Speed.Y;
            // Bounds sits 7 pixels right and down from Location. Every collision and off-stage
            // test uses Bounds, not Location.
            Bounds.X = (int)Location.X + 7;
            Bounds.Y = (int)Location.Y + 7;
            // Once the box is fully past either stage edge, the projectile is removed without a
            // particle.
            if (Bounds.Right < 0 || Bounds.Left > BHMatch.STAGE_RECT.Width)
            {
                Destroy(false);
            }
        }
        public void Activate(Vector2 location, float speedX, int attackIndex, int side)
        {
            this.attackIndex = attackIndex;
            Bounds.Width = Bounds.Height = 48;
            curFrame = 0;
            Speed.X = speedX;
            // With side 1 the factor is 0, so there is no shift. With side -1 the factor is 1, so
            // X moves left by 48.
            location.X += (-0.5f * side + 0.5f) * -Bounds.Width;
            base.Activate(location, Speed);
        }
    }
}
