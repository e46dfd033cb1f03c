/*
 * Runs one thrown object for one fighter: Activate picks one of four animations and its matching
 * hitbox, then each tick UpdatePosition applies gravity and Update tests the opponent's
 * projectiles, the opponent and the stage. The first contact, or falling out of the stage area,
 * calls BounceBack, which sends the object hopping backwards half-transparent and turns off every
 * further collision test. Once bounced, the next fall out of the stage destroys it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using BattleHighLibrary.Animation;

namespace CydeVex.Characters.Individual
{
	public class BHBryProjectile : BHProjectile
	{
		/// <summary>
		/// ANIMS and BOUNDS are parallel: the index given to Activate picks both the animation and
		/// the hitbox size, so the two arrays must stay the same length.
		/// </summary>
		private static string[] ANIMS = new string[]{"bry_projectile_chair", "bry_projectile_monitor", "bry_projectile_sink", "bry_projectile_toilet"};
		private string curAnim;
		private int curFrame;
		private static Rectangle[] BOUNDS = new Rectangle[]{new Rectangle(0, 0, 92, 58), new Rectangle(0, 0, 54, 56), new Rectangle(0, 0, 50, 53), new Rectangle(0, 0, 60, 66)};
		/// <summary>
		/// Set by BounceBack and cleared by Activate; while set, Update only flickers the alpha and
		/// UpdatePosition destroys instead of bouncing.
		/// </summary>
		private bool inBB;
		private Color curColor;
		private Vector2 particleVSpeed;
		private float gravity;
		/// <summary>
		/// Attack id 6010 is fixed here. Bounds are parked at int.MinValue so an inactive object
		/// overlaps nothing.
		/// </summary>
		public BHBryProjectile(BHFighterBase player) : base(player, 6010)
		{
			gravity = 0.5f;
			curColor = Color.White;
			particleColor = new Color(16, 48, 48);
			canDeflect = true;
			easyDestroy = true;
			Speed.X = 0;
			Speed.Y = 0;
			Bounds.X = int.MinValue;
			Bounds.Y = int.MinValue;
			easyDestroy = true;
		}
		public override void Update(GameTime gameTime)
		{
			if (Active)
			{
				curFrame = BHRoot.random.RandInt(0, 2);
				UpdatePosition();
				if (!inBB)
				{
					// Only the first active overlapping projectile counts and it ends this tick:
					// an easy-destroy one is destroyed and this object bounces, while any other
					// one just stops this tick's hit tests.
					IEnumerator<BHProjectile> enumerator = ((IEnumerable<BHProjectile>)target.Projectiles).GetEnumerator();
					while (enumerator.MoveNext())
					{
						BHProjectile current = enumerator.Current;
						if (current.Active && current.Bounds.Intersects(Bounds))
						{
							if (current.easyDestroy)
							{
								BounceBack();
								current.Destroy(true);
							}
							return;
						}
					}
					if (target.IntersectsRect(Bounds) && target.canBeHit)
					{
						player.testHit(player.Parameters.GetAttackIndex(attackIndex));
						BounceBack();
					}
					else if (BHFighterBase.Match.TestAttackInStage(player.FighterIndex, player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
					{
						BounceBack();
					}
				}
				else
				{
					// Alpha is randomised each tick in the bounced state, which gives a flicker.
					curColor.A = (byte)BHRoot.random.RandInt(0, 128);
				}
			}
		}
		private void BounceBack()
		{
			player.PlaySFX("Metal", -0.8f);
			// Particle data comes from the motion before the bounce: its direction is normalised
			// here and its magnitude goes into particleSpeed.
			particleLocation = new Vector2((float)Bounds.Center.X, (float)Bounds.Center.Y);
			particleVSpeed = new Vector2(Speed.X, Speed.Y);
			particleVSpeed.Normalize();
			particleSpeed = Speed.Length();
			// Example: Speed.X 8 becomes -2, and Y is set to -4; with gravity 0.5 it rises for 8
			// ticks before falling again.
			Speed.X *= -0.25f;
			Speed.Y = -4;
			curColor.A = 128;
			inBB = true;
		}
		public override void TriggerDestroyParticle()
		{
			BHFighterBase.Match.TriggerParticleInCam("Block", VectorHelper.PointToVector2(Bounds.Center));
			player.PlaySFX("Metal", -0.8f);
		}
		public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
		{
			if (Active)
			{
				int frameIndex = spriteSheet.Animations[curAnim][curFrame];
				spriteBatch.Draw(spriteSheet.GetTexture(frameIndex), Location, spriteSheet.GetRectangle(frameIndex), curColor, 0f, Vector2.Zero, 1f, player.Mirror, player.Depth - 0.01f);
			}
		}
		public override void UpdatePosition()
		{
			Location.X += Speed.X;
			Location.Y += Speed.Y;
			// Gravity is added after moving, so this tick's step uses the old speed.
			Speed.Y += gravity;
			Bounds.X = (int)Location.X;
			Bounds.Y = (int)Location.Y;
			if ((float)Bounds.Right < 0f || (float)Bounds.Left > (float)BHMatch.STAGE_RECT.Width || (float)Bounds.Bottom >= 324f)
			{
				// Waiting for Speed.Y >= 0 keeps a rising, just-bounced object from triggering
				// again while still low.
				if (Speed.Y >= 0f)
				{
					if (inBB)
					{
						Destroy(true);
					}
					else
					{
						BounceBack();
					}
				}
			}
		}
		public void Activate(Vector2 location, Vector2 speed, int attackIndex, int side, int index)
		{
			this.attackIndex = attackIndex;
			curColor = Color.White;
			inBB = false;
			curAnim = ANIMS[index];
			Bounds.Width = BOUNDS[index].Width;
			Bounds.Height = BOUNDS[index].Height;
			curFrame = 0;
			Speed = speed;
			// side 1 gives a factor of 0, so no shift; side -1 gives 1, so a chair (width 92)
			// starts 92 pixels left of location.
			location.X += ((-0.5f * (float)side) + 0.5f) * -(float)Bounds.Width;
			base.Activate(location, Speed);
		}
		public override void CreateDestroyParticle()
		{
		}
		public override void Destroy(bool triggerDestroyParticle)
		{
			base.Destroy(triggerDestroyParticle);
		}
	}
}
