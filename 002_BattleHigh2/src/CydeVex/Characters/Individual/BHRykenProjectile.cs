/*
 * Runs a straight-flying electric ball: RealActivate starts it with a sound and a fixed attack id,
 * UpdatePosition moves it each tick, and Update tests it against the opponent's projectiles, the
 * opponent and the stage. Any contact destroys it through Destroy, which records where the impact
 * particle should appear. Leaving the stage sideways removes it with no particle.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;
using Microsoft.Xna.Framework.Media;
using BattleHighLibrary.Animation;

namespace CydeVex.Characters.Individual
{
	public class BHRykenProjectile : BHProjectile
	{
		private const string ANIM = "ryken_electric_ball";
		private string curAnim;
		private int curFrame;
		private float frameRate = 1f;
		/// <summary>
		/// speed sets Speed.X. Y stays 0, and with no gravity in UpdatePosition the ball flies
		/// level.
		/// </summary>
		public BHRykenProjectile(BHFighterBase player, int attackIndex, float frameRate, float speed) : base(player, attackIndex)
		{
			easyDestroy = true;
			canDeflect = true;
			Speed.X = speed;
			Speed.Y = 0f;
			this.frameRate = frameRate;
			curAnim = ANIM;
			Bounds.X = int.MinValue;
			Bounds.Y = int.MinValue;
			particleColor = new Color(24, 8, 36);
		}
		public override void Update(GameTime gameTime)
		{
			if (Active)
			{
				// A random frame is picked every tick instead of stepping through the animation.
				curFrame = BHRoot.random.RandInt(0, 5);
				UpdatePosition();
				// The first active overlapping projectile ends this tick. Both are destroyed only
				// if that projectile is easy-destroy; otherwise this ball neither hits nor dies
				// this tick.
				IEnumerator<BHProjectile> enumerator = ((IEnumerable<BHProjectile>)target.Projectiles).GetEnumerator();
				while (enumerator.MoveNext())
				{
					BHProjectile current = enumerator.Current;
					if (current.Active && current.Bounds.Intersects(Bounds))
					{
						if (current.easyDestroy)
						{
							Destroy(true);
							current.Destroy(true);
						}
						return;
					}
				}
				if (target.IntersectsRect(Bounds) && target.canBeHit)
				{
					player.testHit(player.Parameters.GetAttackIndex(attackIndex));
					Destroy(true);
				}
				else if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
				{
					Destroy(true);
				}
			}
		}
		public override void TriggerDestroyParticle()
		{
			player.PlaySFX("Electric", -0.5f);
			BHFighterBase.Match.TriggerParticleInCam("Ryken_Particle", VectorHelper.PointToVector2(Bounds.Center));
		}
		public override void Destroy(bool triggerDestroyParticle)
		{
			// The centre and the signed horizontal speed are stored before base.Destroy so that
			// the destroy particle can use them.
			particleLocation = new Vector2((float)Bounds.Center.X, (float)Bounds.Center.Y);
			particleSpeed = Speed.X;
			base.Destroy(triggerDestroyParticle);
		}
		public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
		{
			if (Active)
			{
				int index = spriteSheet.Animations[curAnim][curFrame];
				spriteBatch.Draw(spriteSheet.GetTexture(index), Location, spriteSheet.GetRectangle(index), Color.White, 0f, Vector2.Zero, 1f, player.Mirror, player.Depth - 0.01f);
			}
		}
		public override void UpdatePosition()
		{
			Location.X += Speed.X;
			Location.Y += Speed.Y;
			Bounds.X = (int)Location.X;
			Bounds.Y = (int)Location.Y;
			// Only horizontal exits are checked, because the ball never moves vertically.
			if ((float)Bounds.Right < 0f || (float)Bounds.Left > (float)BHMatch.STAGE_RECT.Width)
			{
				Destroy(false);
			}
		}
		public void RealActivate(Vector2 location, float speed)
		{
			player.PlaySFX(3, false);
			// This overrides the attackIndex passed to the constructor. Only Speed.X is replaced,
			// so the Y speed set in the constructor carries over.
			attackIndex = 4100;
			curFrame = 0;
			Speed.X = speed;
			Activate(location, Speed);
		}
	}
}
