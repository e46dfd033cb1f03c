/*
 * Runs a stationary projectile for a super attack: a hand animation lands at the opponent's
 * position, grabs on contact and replays a crush loop before it ends. Activate resets state and
 * parks Location.X at float.MaxValue. Update advances the animation, pins X to the target once
 * frame 8 is reached, and rebuilds Bounds from a per-frame table, mirrored by player.Side,
 * whenever the frame changes. A byte state machine drives the rest: state 0 looks for a hit in
 * frames 8–10, state 1 loops the crush frames, and state 2 waits for frame 17 to destroy it.
 */
using BattleHighLibrary;
using BattleHighLibrary.Animation;
using BattleHighLibrary.Characters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace CydeVex.Characters.Individual
{
    public class BHKazuoSuperHands : BHProjectile
    {
        private float curTime = 0f;
        private int previousFrame = 0;
        private int curFrame = 0;
        /// <summary>
        /// 0 means looking for contact, 1 means the grab landed and the crush is looping, and 2 or
        /// more means finishing.
        /// </summary>
        private byte atkState = 0;
        private float width;
        private Rectangle[] frameBounds;

        string ANIM = "kaz_super_tb_hands";
        float frameRate = 1f;

        Vector2 origin = new Vector2(104f, 158f);
        public BHAttackParameters attackParameters;
        /// <summary>
        /// Counts arrivals at frame 14 during the grab; frames 11–14 repeat until the count passes
        /// 2.
        /// </summary>
        int animLoopCount = 0;
        Action blockAction;
        Action<bool> successAction;

        bool playedSfx;

        Vector2 opponentLocale = new Vector2(float.NaN, float.NaN);
        public BHKazuoSuperHands(BHFighterBase player, float width, int attackIndex, float frameRate, Action<bool> successAction, Action blockAction) : base(player, attackIndex)
        {
            this.blockAction = blockAction;
            this.successAction = successAction;
            this.width = width;
            canDeflect = false;
            this.easyDestroy = false;
            Speed = Vector2.Zero;
            this.frameRate = frameRate;
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;
            Bounds.Width = 133;
            Bounds.Height = 101;
            origin = new Vector2(101f, 160);
            //-The origin is set to 101/160 to avoid changing ANY attack hit box
            //-Individual Frame bounds for correct hit detection
            frameBounds = new Rectangle[21];
            // Frames 0–7 and 15–20 hold zero-size placeholder boxes. Update only tests for hits in
            // frames 8–10.
            frameBounds[00] = new Rectangle(0, int.MaxValue, 0, 0);
            frameBounds[01] = new Rectangle(0, int.MaxValue, 0, 0);
            frameBounds[02] = new Rectangle(0, int.MaxValue, 0, 0);
            frameBounds[03] = new Rectangle(0, int.MaxValue, 0, 0);
            frameBounds[04] = new Rectangle(0, int.MaxValue, 0, 0);
            frameBounds[05] = new Rectangle(0, int.MaxValue, 0, 0);
            frameBounds[06] = new Rectangle(0, int.MaxValue, 0, 0);
            frameBounds[07] = new Rectangle(0, int.MaxValue, 0, 0);
            // Frames 9–14 are written as offsets from frame 8's corner (56, 128), so the box grows
            // taller and narrower; for example, frame 11 starts at (73, 21) and is 61 by 139.
            frameBounds[08] = new Rectangle(056, 128, 107, 035);
            frameBounds[09] = new Rectangle(056 + 7, 128 - 039, 083, 071);
            frameBounds[10] = new Rectangle(056 + 16, 128 - 082, 079, 117);
            frameBounds[11] = new Rectangle(056 + 17, 128 - 107, 061, 139);
            frameBounds[12] = new Rectangle(056 + 17, 128 - 107, 061, 139);
            frameBounds[13] = new Rectangle(056 + 17, 128 - 107, 061, 139);
            frameBounds[14] = new Rectangle(056 + 17, 128 - 107, 061, 139);
            frameBounds[15] = new Rectangle(0, int.MaxValue, 0, 0);
            frameBounds[16] = new Rectangle(0, int.MaxValue, 0, 0);
            frameBounds[17] = new Rectangle(0, int.MaxValue, 0, 0);
            frameBounds[18] = new Rectangle(0, int.MaxValue, 0, 0);
            frameBounds[19] = new Rectangle(0, int.MaxValue, 0, 0);
            frameBounds[20] = new Rectangle(0, int.MaxValue, 0, 0);
            attackParameters = player.Parameters.GetAttackIndex(attackIndex);
        }

        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Kept so that the bounds work below runs only on the tick where the animation
                // reaches a new frame.
                previousFrame = curFrame;
                BHFighterBase.SimpleAnimUpdate(deltaTime, false, ref ANIM, ref player, ref curTime, ref frameRate, ref curFrame);

                if (previousFrame != curFrame)
                {
                    // Activate leaves X at float.MaxValue. The first frame change at or after
                    // frame 8 pins the hands to the target's X at that moment, and later frames
                    // keep that spot.
                    if (curFrame >= 8 && Location.X == float.MaxValue)
                        Location.X = target.Position.X;
                    Vector2 tempLoc = Location - origin;
                    // With Side 1 there is no shift. With Side -1 and a width of 100, the term is
                    // 100 * 0.5 * -2 = -100, so X moves 100 to the right.
                    tempLoc.X -= width * .5f * (player.Side - 1);
                    Bounds = frameBounds[curFrame];
                    if (player.Side == 1)
                    {
                        Bounds.Offset((int)tempLoc.X, (int)tempLoc.Y);
                    }
                    else
                    {
                        // Mirrors the box about tempLoc.X, so its left edge becomes tempLoc.X - X
                        // - Width; frame 8 then spans tempLoc.X - 163 to tempLoc.X - 56 instead of
                        // +56 to +163.
                        Bounds.Offset((int)tempLoc.X - 2 * frameBounds[curFrame].X - frameBounds[curFrame].Width, (int)tempLoc.Y);
                    }
                }

                if (atkState == 0)
                {
                    // If no grab has landed by frame 17, the attack ends.
                    if (curFrame >= 17)
                    {
                        Destroy();
                        return;
                    }
                    if (curFrame >= 8 && curFrame < 11)
                    {
                        // The slam particles and sound fire once, on the first tick of the hit
                        // window, because playedSfx stays set until Activate or Destroy clears it.
                        if (!playedSfx)
                        {
                            BHFighterBase.Match.TriggerParticleInCam("Dust", Location);
                            BHFighterBase.Match.TriggerParticleInCam("Dash1", Location);
                            BHFighterBase.Match.TriggerParticleInCam("Dash-1", Location);
                            player.PlaySFX("Kaz_Slam",-1, false);
                            playedSfx = true;
                        }
                        // Overlap with any active target projectile ends this tick before the
                        // fighter check. Only easyDestroy projectiles are removed, so a sturdier
                        // one keeps stopping the grab for as long as it overlaps.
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
                        if (target.IntersectsRect(Bounds) && target.canBeHit)
                        {
                            //Fighter Block Check
                            if (!player.opponent.modifers.superArmorOn && player.opponent.canBeHit)
                            {
                                // A zero player.blockState commits the grab: state 1,
                                // successAction(true) and opponent state 170. Any other value
                                // calls blockAction, which runs again on every tick the overlap
                                // lasts within frames 8–10.
                                if (player.blockState == 0)
                                {
                                    atkState = 1;
                                    animLoopCount = 0;
                                    successAction(true);
                                    player.opponent.fsm.ChangeState(170);
                                    return;
                                }
                                else
                                {
                                    blockAction();
                                }
                            }
                        }
                    }
                }
                else if (atkState == 1)
                {
                    if (curFrame >= 11)
                    {
                        // Holds the opponent's added colour alpha at -1 during the crush; it goes
                        // back to 0 when the loop finishes.
                        player.opponent.AddColor.W = -1;
                    }
                    if (curFrame >= 14)
                    {
                        // The sound and one particle play once per arrival at frame 14, not on
                        // every tick. The particle lands at a random point within 25 px either
                        // side of Location and up to 100 px above it.
                        if (previousFrame != curFrame)
                        {
                            player.PlaySFX("Kaz_Crush_B", BHRoot.random.RandFloat(-1f, -0.5f), false);
                            Vector2 parLoc = BHRoot.random.RandVec2(
                                new Vector2(Location.X - 25f, Location.Y - 100f),
                                new Vector2(Location.X + 25f, Location.Y));
                            BHFighterBase.Match.TriggerParticleInCam("Heavy", parLoc);
                        }
                        animLoopCount++;
                        // Jumping back to frame 11 in the same tick keeps frame 14 to one update.
                        // The first and second arrivals loop; the third lets the count reach 3 and
                        // ends the state.
                        if (animLoopCount <= 2) curFrame = 11;
                    }
                    if (animLoopCount > 2)
                    {
                        player.opponent.AddColor.W = 0;
                        // successAction(false) marks the end of the grab, and state 2 lets the
                        // animation run on to frame 17.
                        successAction(false);
                        atkState = 2;
                        return;
                    }
                }
                else if (atkState >= 2)
                {
                    if (curFrame >= 17)
                    {
                        Destroy();
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                int index = spriteSheet.Animations[ANIM][curFrame];
                // Depth is offset by 0.01 from the fighter so the hands sit on their own layer
                // beside the fighter sprite.
                spriteBatch.Draw(spriteSheet.GetTexture(index), Location, spriteSheet.GetRectangle(index), Color.White, 0, origin, 1f, player.Mirror, player.Depth - 0.01f);
            }
        }

        public override void Destroy(bool triggerDestroyParticle)
        {
            // Calls made before frame 4 are ignored, so the projectile cannot be removed during
            // its opening frames.
            if (curFrame >= 4)
            {
                Active = false;
                playedSfx = false;
                base.Destroy(triggerDestroyParticle);
            }
        }

        public void Activate(Vector2 location, float animRate, int attackIndex)
        {
            this.attackIndex = attackIndex;
            atkState = 0;
            curTime = 0f;
            curFrame = 0;
            frameRate = animRate;
            // The location passed in is overridden: X becomes a placeholder that Update replaces,
            // and Y is fixed to the landing line.
            location.X = float.MaxValue;
            location.Y = BHFighterBase.MAIN_LANDING_Y;
            playedSfx = false;
            base.Activate(location, Vector2.Zero);
        }
    }
}
