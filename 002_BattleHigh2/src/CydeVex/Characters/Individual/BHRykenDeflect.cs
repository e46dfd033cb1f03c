/*
 * Runs a stationary counter effect for one fighter. While its short animation plays, it destroys
 * the first deflectable opposing projectile that overlaps it. In ExBall mode it also counts a
 * stage test as a success. The three-argument Activate places the effect and its hit box on either
 * side, and Update then runs it until the animation reaches frame 4. success records whether
 * anything was absorbed since the last activation.
 */
namespace CydeVex.Characters.Individual
{
    using BattleHighLibrary.Animation;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using CydeVex.Menu;

    public class BHRykenDeflect : BHProjectile
    {
        string ANIM = "ryken_projectile_deflect_fx";
        float frameRate = 2f;
        /// <summary>
        /// curTime, frameRate and curFrame are passed by ref to SimpleAnimUpdate, which advances
        /// them each frame.
        /// </summary>
        int curFrame = 0;
        float curTime;
        /// <summary>
        /// Reset by Activate but not by Destroy, so it can be read after the effect ends.
        /// </summary>
        public bool success = false;

        Vector2 origin = Vector2.Zero;

        public BHRykenDeflect(BHFighterBase player)
            : base(player, 4000)
        {
            easyDestroy = false;
            canDeflect = false;
            Speed = Vector2.Zero;
            Bounds.X = int.MinValue;
            Bounds.Y = int.MinValue;

            //width and height is based on ryken_projectile_deflect_fx_6 because it was the correct size for the overloaded magic.
            Bounds.Width = 39;
            Bounds.Height = 53;
        }

        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                float et = (float)gameTime.ElapsedGameTime.TotalSeconds;
                BHFighterBase.SimpleAnimUpdate(et, false, ref ANIM, ref player, ref curTime, ref frameRate, ref curFrame);
                // Only projectiles with canDeflect are absorbed. The method returns after the
                // first one, and the effect stays active.
                foreach (BHProjectile p in target.Projectiles)
                    if (p.Active && p.Bounds.Intersects(Bounds) && p.canDeflect)
                    {
                        //Achievements
                        ((BHRyken)player).AddAchAbsorption();

                        p.Destroy(true);
                        success = true;
                        return; //Break every conditional when a rock is deflected
                    }

                if (BHFighterBase.Match.modeType == BHModeType.ExBall &&
                    BHFighterBase.Match.TestAttackInStage(player.FighterIndex,
                    player.Parameters.GetAttackIndex(attackIndex), ref Bounds))
                {
                    success = true;
                    return;
                }

                // With no destroy particle, the effect ends once the animation reaches frame 4.
                if (curFrame >= 4)
                {
                    Destroy(false);
                }

            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch spriteBatch, ref BHSpriteSheet spriteSheet)
        {
            if (Active)
            {
                int index = spriteSheet.Animations[ANIM][curFrame];
                spriteBatch.Draw(spriteSheet.GetTexture(index), Location, spriteSheet.GetRectangle(index), 
                    Color.White, 0f, origin, 1f, player.Mirror, player.Depth - 0.01f);
            }
        }

        //overloaded method.
        public void Activate(Vector2 location, int attackIndex, int Side)
        {
            success = false;
            Location = location;
            // Any Side other than 1 shifts the drawn sprite 108 pixels left.
            Location.X = Side == 1 ? location.X : location.X - 108;

            // With origin at zero and Side 1, the box sits at location.X + 65. With Side -1,
            // (int)(-1.0) is -1, so the box sits at location.X - 65 - 39, that is location.X -
            // 104.
            Bounds.X = (int)(location.X - origin.X) + (65 * Side) + ((int)((Side * .5f) - .5f) * Bounds.Width);
            Bounds.Y = (int)(location.Y - origin.Y);


            this.attackIndex = attackIndex;
            curFrame = 0;
            // Speed is still zero from the constructor or a previous Destroy, so the effect does
            // not move. This call also refreshes target.
            base.Activate(Location, Speed);
        }
    }

}
