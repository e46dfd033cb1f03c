namespace CydeVex.Characters.Individual
{
    #region Using Statements
    using System.Diagnostics.CodeAnalysis;
    using BattleHighLibrary.Animation;
    using BattleHighLibrary.Stages;
    using CydeVex.Characters;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using ProjectMercury;
    using ProjectMercury.Emitters;
    using ProjectMercury.Renderers;
    #endregion

    /// <summary>
    /// Michelle's projectile that does damage in a straight line.
    /// </summary>
    public class BHMichelleProjectile : BHProjectile
    {
        #region Declarations
        /// <summary>
        /// Base scale factor for the hitbox; Activate sets ReleaseScale to 96, so 96 * (1/96) = 1
        /// gives the full 64x100 box.
        /// </summary>
        private const float defaultSize = (1.0f/96.0f);

        private ParticleEffect effect;

        private string particleDictReference = "";

        private Texture2D normalProjectile;
        private Texture2D mirrorProjectile;
        #endregion

        /// <summary>
        /// Constructor for Michelle's projectile attack.
        /// </summary>
        /// <param name="game">The game in which the effect will be updated in.</param>
        /// <param name="player">The player who shot this projectile.</param>
        /// <param name="particleReference">The effect's reference location.</param>
        public BHMichelleProjectile(Microsoft.Xna.Framework.Game game, BHFighterBase player, string particleReference)
            : base(player, 11030)
        {
            particleDictReference = particleReference;

            // effect[0]'s texture is read as the normal texture just below, so this load must come
            // before any Activate swaps it.
            effect = BHMatch.LoadParticleAndStore(game, particleReference, @"Characters\Michelle\Projectile\MichelleProjectile");
            mirrorProjectile = game.Content.Load<Texture2D>(@"Characters\Michelle\Projectile\Projectile_Reverse");
            normalProjectile = effect[0].ParticleTexture;

            canDeflect = true;
            easyDestroy = true;

            Speed.X = 0;
            Speed.Y = 0;

            // Parks the bounds far off-stage so a projectile that has not been activated overlaps
            // nothing.
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;

            easyDestroy = true;
            canDeflect = true;

            Bounds.Height = 100;
            Bounds.Width = 64;

            particleColor = new Color(8, 12, 48);

            target = player.opponent;
        }

        #region Update

        /// <summary>
        /// Update in the game step. 
        /// </summary>
        /// <param name="gameTime">Elapse time since last update.</param>
        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                UpdatePosition();
                // UpdatePosition can call Destroy(false) once the projectile has shrunk or left
                // the stage, so stop before any collision test.
                if (!Active) return;

                foreach (BHProjectile projectile in target.Projectiles)
                {
                    // The first active enemy projectile that overlaps ends this update, even if
                    // neither is destroyed, so the fighter hit test is skipped that frame.
                    if (projectile.Active == true && projectile.Bounds.Intersects(Bounds))
                    {
                        if (projectile.easyDestroy == true || projectile.easyDestroy == true)
                        {
                            projectile.Destroy();
                            Destroy();
                        }
                        return;
                    }
                }

                // A hit on the fighter takes priority; only on a miss is the stage itself tested
                // for a hit.
                if (target.IntersectsRect(Bounds) && target.canBeHit)
                {
                    player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                    Destroy();
                }
                else if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                {
                    Destroy();
                }
            }
        }
        #endregion

        #region Particle Tweaks

        /// <summary>
        /// Sets which particle for this projectile to destroy.
        /// Also plays a sound effect.
        /// </summary>
        public override void TriggerDestroyParticle()
        {
            player.PlaySFX("MicProjectileDie", 0, false);
            BHFighterBase.Match.TriggerParticleInCam("Michelle_Smoke", VectorHelper.PointToVector2(Bounds.Center));
        }
        #endregion

        #region Activation and Deactivation

        /// <summary>
        /// Sets this projectile to active.
        /// Can start to use this projectile.
        /// </summary>
        /// <param name="location">The location this projectile begins at.</param>
        /// <param name="speed">The speed this projectile should have while moving.</param>
        public override void Activate(Vector2 location, Vector2 speed)
        {
            // The particle effect is shared, so the facing texture has to be chosen again on every
            // activation.
            if (player.Side == 1)
                effect[0].ParticleTexture = normalProjectile;
            else
                effect[0].ParticleTexture = mirrorProjectile;
            // UpdatePosition shrinks this scale every step, so it must be put back to 96 here,
            // matching defaultSize.
            effect[0].ReleaseScale.Value = 96;
            base.Activate(location, speed);
        }

        /// <summary>
        /// Ends this projectile and its effect.
        /// Can set whether to show a particle for this projectile ending.
        /// </summary>
        /// <param name="triggerDestroyParticle">
        /// Can set whether to show a particle for this projectile ending.
        /// </param>
        public override void Destroy(bool triggerDestroyParticle)
        {
            // Both values are set before base.Destroy runs.
            particleLocation = new Vector2(Bounds.Center.X, Bounds.Center.Y);
            particleSpeed = Speed.X;
            base.Destroy(triggerDestroyParticle);
        }
        #endregion

        #region Drawing

        /// <summary>
        /// Draws this projectile to the screen.
        /// Unused for this projectile class.
        /// Handled by particles.
        /// </summary>
        /// <param name="gameTime">Elapse time since last draw.</param>
        /// <param name="spriteBatch">The drawing spritebatch.</param>
        /// <param name="spriteSheet">The sprite sheet for the projectile.</param>
        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {

        }
        #endregion

        #region Update Methods

        /// <summary>
        /// Update the position of this projectile.
        /// Moves the projectile by its speed every timeframe as well
        /// as applying physics to this projectile.
        /// Changes this projectile's particle according to its movement.
        /// </summary>
        public override void UpdatePosition()
        {
            const float sizeDecay = .975f, speedDecay = .9859f, sizeDestroyBeforeFadeLimit = 24f;

            Location.X += Speed.X;
            Location.Y += Speed.Y;

            // The box is sized from the scale before this step's decay. For example, at scale 93.6
            // the width is (int)(64 * 93.6 / 96) = 62.
            Bounds.Width = (int)(64 * effect[0].ReleaseScale.Value * defaultSize);
            Bounds.Height = (int)(100 * effect[0].ReleaseScale.Value * defaultSize);
            Bounds.X = (int)Location.X - Bounds.Width / 2;
            Bounds.Y = (int)Location.Y - Bounds.Height / 2;

			// Scale falls by 2.5% per step: 96 * 0.975^n drops below 24 after 55 steps. Speed has
			// then fallen to about 46% of its start.
			effect[0].ReleaseScale.Value *= sizeDecay;
            Speed.X *= speedDecay;

			BHFighterBase.Match.TriggerParticleInCam(effect, Location);

            // Ends silently when it has shrunk to a quarter of its size or is 128 units past
            // either edge of the stage.
            if (effect[0].ReleaseScale.Value < sizeDestroyBeforeFadeLimit || Bounds.Right < -128 || (Bounds.Left > BHMatch.STAGE_RECT.Width + 128))
                Destroy(false);
        }

        #endregion
    }
}
