/*
 * Provides a short-lived absorb field for Ryken that plays a fixed animation next to him. It
 * cancels the first deflectable opposing projectile it touches, and each absorption adds 50 energy
 * to the owner. Activate positions it for the given side. Update advances the animation and runs
 * the checks, then destroys the field once the frame passes 5. In ExBall mode, a hit on a stage
 * attack also grants energy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary;
using BattleHighLibrary.Animation;
using CydeVex.Characters;
namespace CydeVex.Characters.Individual
{
    /// <summary>
    /// Used by Ryken for EX attacks.
    /// </summary>
    public class BHRykenAbsorb : BHProjectile
    {
        #region FIELDS
        int curFrame;
        float curTime;
        string ANIM = "ryken_projectile_absorb_fx";
        float frameRate = 2f;
        Vector2 origin = Vector2.Zero;
        #endregion

        #region CTOR
        public BHRykenAbsorb(BHFighterBase player)
            : base(player, 4000)
        { 
            easyDestroy = false;
            canDeflect = false;
            Speed = Vector2.Zero;
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            Bounds.Width = 45;
            Bounds.Height = 50;
        }
        #endregion

        #region METHODS
        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                float curSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
                // The shared helper advances curTime and curFrame by reference at frameRate.
                BHFighterBase.SimpleAnimUpdate(curSeconds, false, ref this.ANIM, ref this.player, ref this.curTime, ref this.frameRate, ref this.curFrame);
                foreach (BHProjectile p in this.target.Projectiles)
                {
                    // Only projectiles flagged canDeflect are absorbed, and the return limits this
                    // to one per update.
                    if (p.Active && p.Bounds.Intersects(Bounds) && p.canDeflect)
                    {
                        (player as BHRyken).AddAchAbsorption();
                        player.PlaySFX(4, false);
                        this.player.Energy += 50.0f;
                        p.Destroy(true);
                        return;
                    }
                }
                if (BHFighterBase.Match.modeType == Menu.BHModeType.ExBall &&
                    BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                {
                    player.PlaySFX(4, false);
                    this.player.Energy += 50.0f;
                    BHFighterBase.Match.TriggerParticleInCam("Heavy", VectorHelper.PointToVector2(Bounds.Center));
                    // Returning here skips the frame check, so the field is not destroyed on any
                    // update where this test succeeds.
                    return;
                }
                if (this.curFrame > 5)
                    this.Destroy(false);
            }
        }
        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                int f = spriteSheet.Animations[this.ANIM][this.curFrame];
                spriteBatch.Draw(spriteSheet.GetTexture(f), Location, spriteSheet.GetRectangle(f), Color.White, 0f,
                    origin, 1.0f, this.player.Mirror, this.player.Depth - 0.01f);
            }
        }
        
        /// <summary>
        /// Activate the Absorb for Ryken's EX Attack
        /// </summary>
        /// <param name="location">Vector2 representing location of Activation</param>
        /// <param name="attackIndex">AttackIndex as specified in the parms file. ie: EXAttackIndex + Level</param>
        public void Activate(Vector2 location, int attackIndex, int Side)
        {
            this.Location = location;
            // Side -1 moves the drawn location 135 px left.
            this.Location.X = Side == 1 ? location.X : location.X - 135.0f;
            // Uses the unshifted location. For Side 1 the cast term is 0 and the box starts 70 px
            // to the right. For Side -1 it is -1, which puts the box 70 + 45 = 115 px to the left.
            this.Bounds.X = (int)(location.X - this.origin.X) + (70 * Side) + (int)(((float)Side*0.5f) -0.5f) * this.Bounds.Width;
            this.Bounds.Y = (int)(location.Y - this.origin.Y);
            this.attackIndex = attackIndex;
            this.curFrame = 0;
            base.Activate(this.Location, Speed);
        }
        #endregion
    }
}
