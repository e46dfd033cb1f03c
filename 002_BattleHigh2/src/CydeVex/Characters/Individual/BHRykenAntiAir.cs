/*
 * Runs a stationary explosion projectile that flickers through random frames, hits the opponent
 * once on contact, and is destroyed on touching the stage if no hit has landed yet. Activate
 * centres the fixed 65×74 box on the given point. Each Update checks enemy projectiles first, then
 * the opponent, then the stage.
 */
using BattleHighLibrary;
using BattleHighLibrary.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CydeVex.Characters.Individual
{
    public class BHRykenAntiAir : BHProjectile
    {
        
        private int curFrame = 0;
        private byte atkState = 0;
        string ANIM = "ryken_ball_explode";
        Vector2 origin = new Vector2(32.5f, 37f);
        public BHRykenAntiAir(BHFighterBase player) : base(player, 4000)
        {
            this.easyDestroy = false;
            this.canDeflect = false;
            Speed = Vector2.Zero;
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            Bounds.Width = 65;
            Bounds.Height = 74;
        }
            
        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                // A new random frame each tick makes the explosion flicker; the 0 that Activate
                // sets is replaced on the first update.
                curFrame = BHRoot.random.RandInt(1, 6);
                // Any overlapping active target projectile ends this tick, and only easyDestroy
                // ones are removed.
                foreach (BHProjectile entity in target.Projectiles)
                {
                    if (entity.Active)
                    {
                        if (entity.Bounds.Intersects(Bounds))
                        {
                            if (entity.easyDestroy) entity.Destroy(true);
                            return;
                        }
                    }
                }
                if (atkState == 0)
                {
                    if (target.IntersectsRect(Bounds) && target.canBeHit)
                    {
                        player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                        // State 1 skips every later hit and stage test, so the opponent is hit at
                        // most once per activation while the explosion stays on screen.
                        atkState = 1;
                        return;
                    }
                    if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                    {
                        Destroy();
                        return;
                    }
                }

            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                int index = spriteSheet.Animations[ANIM][curFrame];
                spriteBatch.Draw(spriteSheet.GetTexture(index), Location, spriteSheet.GetRectangle(index), Color.White, 0, origin, 1f, player.Mirror, player.Depth - 0.01f);
            }
        }

        public void Activate(Vector2 location, int attackIndex)
        {
            Location = location;
            // The origin (32.5, 37) is half of the 65×74 box, so the box is centred on location;
            // at (200, 300) it starts at (167, 263).
            Bounds.X = (int)(location.X - origin.X);
            Bounds.Y = (int)(location.Y - origin.Y);
            this.attackIndex = attackIndex;
            atkState = 0;
            curFrame = 0;
            base.Activate(location, Speed);
        }
    }
}
