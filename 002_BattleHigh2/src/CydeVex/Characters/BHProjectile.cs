/*
 * Runs a fighter's projectile: it moves it, checks it against the opponent's projectiles, the
 * opponent and the stage, and draws it. Each object is reused: Activate turns it on at a place and
 * speed, Update steps it once per call while Active, and Destroy parks it and turns it off. Bounds
 * is the shared hit box that every collision test reads. UpdatePosition moves it along with
 * Location, and Destroy moves it far off-stage.
 */
namespace CydeVex.Characters 
{ 
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using BattleHighLibrary.Animation;

    public class BHProjectile
    {
        protected Rectangle drawRect = Rectangle.Empty;
        protected float particleSpeed = 0f;
        protected Color particleColor = Color.Transparent;
        protected Vector2 particleLocation = Vector2.Zero;

        private const string DEFAULT_ANIM = "jiro_projectile_rock";

        public BHFighterBase target; //Target will always be the opposite original caster's opponent
        public BHFighterBase player;
        public Vector2 Location;
        public Vector2 Speed;
        public Rectangle Bounds;
        public bool Active;
        public bool canDeflect = true;
        public bool easyDestroy = true;
        public int attackIndex;

        public BHProjectile(BHFighterBase player, int attackIndex)
        {
            this.player = player;
            target = player.opponent;
            this.attackIndex = attackIndex;

            // The hit box takes its size from the first rectangle of the attack's bounds. Later
            // code only moves its X and Y.
            Bounds = player.Parameters.GetAttackIndex(attackIndex).Bounds[0];
        }

        public virtual void CreateDestroyParticle() { }


        public virtual void Update(GameTime gameTime)
        {
            if (Active)
            {
                UpdatePosition();
                // Only the opponent's projectiles are tested, so projectiles thrown by the same
                // fighter never collide with each other.
                foreach (BHProjectile p in target.Projectiles)
                {
                    if (p.Active && p.Bounds.Intersects(Bounds))
                    {
                        if (p.easyDestroy)
                        {
                            p.Destroy(true);
                            Destroy(true);
                        }
                        // The return also runs when the other projectile is not easyDestroy. This
                        // projectile then skips the fighter and stage checks for this frame and
                        // keeps moving.
                        return; //Break every conditional when a rock is deflected
                    }
                }

                if (target.IntersectsRect(Bounds) && target.canBeHit)
                {
                    // The owner resolves the hit with this projectile's attack data. The
                    // projectile is then destroyed so it can land only once.
                    player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                    Destroy(true);
                    return;
                }

                // Bounds is passed by ref to the match's stage test, and the projectile is
                // destroyed whenever that test returns true.
                if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                    Destroy(true);
            }
        }

        public virtual void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                //Active
                int curFrame = 0;
                // Only frame 0 of the default animation is drawn. Drawing at the owner's depth
                // minus 0.01 layers the sprite relative to its owner.
                int anim = spriteSheet.Animations[DEFAULT_ANIM][curFrame];
                spriteBatch.Draw(spriteSheet.GetTexture(anim), Location, spriteSheet.GetRectangle(anim), Color.White, 0f, Vector2.Zero, 1f, player.Mirror, player.Depth - 0.01f);
            }
        }

        public virtual void UpdatePosition()
        {
            // Speed is added once per Update call and is not scaled by elapsed time, so it is in
            // pixels per update.
            Location.X += Speed.X;
            Location.Y += Speed.Y;

            // The casts truncate, so a Location of (10.7, 3.2) gives a hit box at (10, 3).
            Bounds.X = (int)Location.X;
            Bounds.Y = (int)Location.Y;
        }

        public virtual void Activate()
        {
            Active = true;
            target = player.opponent;
        }

        public virtual void Activate(Vector2 location, Vector2 speed)
        {
            // Bounds is not moved here. It catches up with Location on the next UpdatePosition.
            Active = true;
            Location = location;
            Speed = speed;
            target = player.opponent;
        }

        public virtual void Destroy(bool triggerDestroyParticle)
        {
            
            if (triggerDestroyParticle)
                TriggerDestroyParticle();
            // Moving the box to int.MinValue keeps a spent projectile out of the Intersects
            // checks.
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            Location = Vector2.Zero;
            Speed = Vector2.Zero;
            
            Active = false;
            
        }

        public void Destroy() { Destroy(true); }

        public virtual void TriggerDestroyParticle()
        {
        }
    }
}
