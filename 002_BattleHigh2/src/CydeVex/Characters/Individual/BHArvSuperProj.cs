/*
 * A stationary beam with a ring effect that stays attached to its owner. Activate places it and
 * rewinds both animations. Update advances the animations, keeps the beam beside the player and,
 * while checkAttack is set, tests the beam against opposing projectiles, then the opponent, then
 * the match's block test. A contact in any of these clears checkAttack. Draw renders the beam and
 * the ring at depths just below the owner's.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using BattleHighLibrary.Animation;
using BattleHighLibrary.Characters;
using CydeVex.Characters;

namespace CydeVex.Characters.Individual
{
    public class BHArvSuperProj : BHProjectile
    {
        private static string ANIM_BEAM = "rom_beam";
        private int beamFrame;
        private float frameRate = 2f;
        private float beamTime;
        private static string ANIM_RING = "rom_ring";
        private int ringFrame;
        private float ringRate = 4f;
        private float ringTime;
        private Vector2 ringLocation = Vector2.Zero;

        public bool checkAttack;

        /// <summary>
        /// Speed stays zero, so the beam only moves through UpdatePosition. Its bounds are parked
        /// at int.MinValue until Activate gives them a real position.
        /// </summary>
        public BHArvSuperProj(BHFighterBase player) : base(player, 6010)
        {
            canDeflect = false;
            easyDestroy = false;
            Speed.X = 0;
            Speed.Y = 0;
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
        }
        public override void Update(GameTime gameTime)
        {
            if (this.Active)
            {
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

                // The beam and the ring keep separate timers and frame indices, at rates 2 and 4,
                // so they animate independently.
                BHFighterBase.SimpleAnimUpdate(elapsed, false, ref ANIM_BEAM, ref player, ref beamTime, ref frameRate, ref beamFrame);
                BHFighterBase.SimpleAnimUpdate(elapsed, true, ref ANIM_RING, ref player, ref ringTime, ref ringRate, ref ringFrame);
                UpdatePosition();

                if (checkAttack)
                {
                    #region Handle Deflects
                    // Any active opposing projectile that overlaps the beam ends attack checks for
                    // this activation. Only projectiles marked easyDestroy are destroyed. The
                    // return skips the hit and block tests for this frame.
                    foreach (BHProjectile projA in target.Projectiles)
                    {
                        if (projA.Active)
                        {
                            if (projA.Bounds.Intersects(this.Bounds))
                            {
                                if (projA.easyDestroy)
                                {
                                    projA.Destroy(true);
                                }
                                checkAttack = false;
                                return;
                            }
                        }
                    }
                    #endregion
                    #region Handle Attacks
                    // The hit needs both an overlap and target.canBeHit. Clearing checkAttack
                    // limits this to one hit until something sets the public field again.
                    if (this.target.IntersectsRect(this.Bounds) && target.canBeHit)
                    {
                        player.testHit(player.Parameters.GetAttackIndex(attackIndex));
                        checkAttack = false;
                    }
                    #endregion
                    #region Handle Blocks and Guard Break
                    // This still runs in the frame where a hit was just registered.
                    if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref this.Bounds))
                    {
                        checkAttack = false;
                    }
                    #endregion
                }
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                int indexA = spriteSheet.Animations[ANIM_BEAM][beamFrame];
                // Both sprites take the owner's mirroring. The ring is offset slightly further
                // from the player depth than the beam.
                spriteBatch.Draw(spriteSheet.GetTexture(indexA), Location, spriteSheet.GetRectangle(indexA), Color.White, 0f, Vector2.Zero, 1f, this.player.Mirror, player.Depth - 0.01f);

                int indexB = spriteSheet.Animations[ANIM_RING][ringFrame];
                spriteBatch.Draw(spriteSheet.GetTexture(indexB), ringLocation, spriteSheet.GetRectangle(indexB), Color.White, 0f, Vector2.Zero, 1f, player.Mirror, player.Depth - 0.015f);
            }
        }
        public override void UpdatePosition()
        {
            // The size is fixed at 356 by 107. Activate zeroes it, so the beam has no area until
            // this first runs.
            Bounds.Width = 356;
            Bounds.Height = 107;
            Location.X = (player.topLeft.X + (120 * player.Side));
            // For Side 1 the shift is 0. For Side -1 it is -356, so the beam extends to the left.
            // For example, topLeft.X 500 with Side -1 gives 500 - 120 - 356 = 24.
            Location.X += (-0.5f * player.Side + 0.5f) * -356;
        }

        public void Activate(Vector2 location, int attackIndex, int side)
        {
            this.attackIndex = attackIndex;
            Bounds.Width = 0;
            Bounds.Height = 0;

            beamFrame = 0;
            ringFrame = 0;

            ringTime = 0;
            beamTime = 0;

            // This uses the same side shift as UpdatePosition. The ring is placed 34.5 units above
            // the beam's top.
            location.X += (-0.5f * side + 0.5f) * -356;
            Bounds.X = (int)location.X;
            Bounds.Y = (int)location.Y;
            ringLocation.X = location.X;
            ringLocation.Y = location.Y - 34.5f;

            // Attack checks start off. A caller has to set checkAttack for the beam to test for
            // hits.
            checkAttack = false;

            base.Activate(location, Speed);
        }
    }
}
