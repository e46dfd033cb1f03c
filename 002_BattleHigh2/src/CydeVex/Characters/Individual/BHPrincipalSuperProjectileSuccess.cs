/*
 * Plays a scripted attack animation as a projectile and applies its hits directly to the owner's
 * opponent. Update advances the animation each tick. On frames 2, 4, 7, 10 and 13 it deals damage
 * from the first attack parameters, but never lets health fall below 1. On frame 15 it applies the
 * second attack and returns the owner to idle. On frame 21 it destroys itself. Activate resets the
 * frame counters and captures the owner's facing, which Draw uses to flip the sprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;
namespace CydeVex.Characters.Individual {
    public class BHPrincipalSuperProjectileSuccess : BHProjectile {
        private const string ANIM = "pri_psionic_projection_projectile_success";
        private string curAnim;
        private int curFrame;
        private float animTime;
        private int atkFrame;
        private float frameRate = 1.0f;
        private SpriteEffects mirror;
        private BattleHighLibrary.Characters.BHAttackParameters[] atkIndexes;
        public BHPrincipalSuperProjectileSuccess(BHFighterBase player, int attackIndex, float frameRate, float speed)
            : base(player, attackIndex) {
            easyDestroy = false;
            canDeflect = false;
            Speed.X = speed;
            Speed.Y = 0.0f;
            this.frameRate = frameRate;
            curAnim = ANIM;
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            particleColor = new Color(24, 8, 36);
            // Entry 0 drives the repeated non-lethal hits and entry 1 the single final hit on
            // frame 15.
            atkIndexes = new BattleHighLibrary.Characters.BHAttackParameters[2] { player.Parameters.GetAttackIndex(12030), player.Parameters.GetAttackIndex(12031) };
        }
        public override void Update(GameTime gameTime) {
            if (Active) {
                BHFighterBase.SimpleAnimUpdate((float)gameTime.ElapsedGameTime.TotalSeconds, false, ref curAnim, ref player, ref animTime, ref frameRate, ref curFrame);
                switch (curFrame) {
                    case 2:
                    case 4:
                    case 7:
                    case 10:
                    case 13:
                        // A frame can last several updates, so atkFrame makes each listed frame
                        // hit only once; if curFrame stays 4 for three ticks, only the first tick
                        // deals damage.
                        if (atkFrame != curFrame) {
                            // Damage that would reach zero leaves the opponent at 1 health
                            // instead; for example, health 30 against damage 40 ends at 1.
                            if (player.opponent.Health - player.DetermineDamage(atkIndexes[0], false) <= 0) {
                                player.opponent.Health = 1;
                            }
                            else {
                                player.opponent.Health -= player.DetermineDamage(atkIndexes[0], false);
                            }
                            player.opponent.currentHitAttack = atkIndexes[0];
                            player.opponent.HitByAttack(player.opponent.currentHitAttack);
                            atkFrame = curFrame;
                            // Rewinds the opponent's hit animation to frame 1 once it reaches 5,
                            // so each new hit restarts its early frames.
                            if (player.opponent.animCurrentFrame >= 5) {
                                player.opponent.animCurrentFrame = 1;
                            }
                        }
                        break;
                    case 15:
                        // The final hit also releases the owner to idle, while this projectile
                        // keeps animating until frame 21.
                        if (atkFrame != curFrame) {
                            atkFrame = curFrame;
                            player.opponent.currentHitAttack = atkIndexes[1];
                            player.opponent.HitByAttack(player.opponent.currentHitAttack);
                            player.ShadowLength = 0;
                            player.fsm.ChangeState(BHFighterBase.STATE_IDLE);
                        }
                        break;
                    case 21:
                        Destroy(false);
                        break;
                    default:
                        break;
                }
            }
        }
        public override void Destroy(bool triggerDestroyParticle) {
            // Records the particle position at the bounds centre and the horizontal speed before
            // the base class handles destruction.
            particleLocation = new Vector2(Bounds.Center.X, Bounds.Center.Y);
            particleSpeed = Speed.X;
            base.Destroy(triggerDestroyParticle);
        }
        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet) {
            if (Active) {
                int index = spriteSheet.Animations[curAnim][curFrame];
                Rectangle rectangle = spriteSheet.GetRectangle(index);
                Vector2 origin = spriteSheet.GetOrigin(index);
                if (mirror == SpriteEffects.FlipHorizontally) {
                    // Mirrors the origin across the frame width; with width 100 and origin X 30,
                    // the flipped origin is 70.
                    origin.X = rectangle.Width - origin.X;
                }
                spriteBatch.Draw(spriteSheet.GetTexture(index), Location, rectangle, Color.White, 0.0f, origin, 1.0f, mirror, player.Depth - 0.01f);
            }
        }
        public override void Activate(Vector2 location, Vector2 speed) {
            // Facing is fixed at activation, so the owner turning later does not flip the sprite.
            // Resetting atkFrame to 0 lets frame 2 hit again when the projectile is reused.
            mirror = player.Mirror;
            curFrame = 0;
            animTime = 0.0f;
            atkFrame = 0;
            base.Activate(location, speed);
        }
    }
}
