/*
 * Runs the extracurricular mini-game menu: a row of three mode icons with a description box, and
 * for Bash Ball an overlay of eight levels with saved scores. Update moves either the mode row or
 * the level list, depending on whether the overlay is up. On confirm it calls MakeSelection, which
 * either opens the overlay or swaps this component for character select. Back swaps it for the
 * main menu. The chosen level travels through the static BHMatchBalls.level.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CydeVex.Characters;
using CydeVex.Menu;

namespace CydeVex.Menu
{
    public class BHMiniGameSelect : DrawableGameComponent
    {
        /// <summary>
        /// Strip of three 336x200 frames side by side, indexed by column in Draw; it must be
        /// assigned before the first Draw.
        /// </summary>
        public static Texture2D icons;

        private BHInput input;

        BHMenuList _menuList;
        BHMenuList _ballList;

        bool _showBallLevels = false;

        public BHMiniGameSelect(Game game)
            : base(game)
        {
            // MakeSelection opens the overlay only while this is below zero, so a level left from
            // an earlier visit would otherwise skip straight to character select.
            BHMatchBalls.level = -1;

            input = BHInput.GenerateInput(game, BHRoot.ControllingPlayer);

            // One row of three columns, so this list moves left and right; each cell holds a mode
            // enum value that MakeSelection casts back.
            int[][] initial =
            {
                new int[]{(int)BHModeType.ExCar, (int)BHModeType.ExVolley, (int)BHModeType.ExBall}
            };

            // Eight rows of one column, moved up and down; each cell is the level index 0-7 used
            // by BHMatchBalls and the score table.
            int[][] ballLevels =
                 {
                     new int[]{ 0 },
                     new int[]{ 1 },
                     new int[]{ 2 },
                     new int[]{ 3 },
                     new int[]{ 4 },
                     new int[]{ 5 },
                     new int[]{ 6 },
                     new int[]{ 7 } 
                 };

            _ballList = new BHMenuList(ballLevels, true);
            _menuList = new BHMenuList(initial, true);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (BHRoot.GuideIsVisible)
            {
                base.Update(gameTime);
                return;
            }

            input.Update(gameTime);

            // Only the list in front responds to direction presses; left and right do nothing
            // while the overlay is up.
            if (!_showBallLevels)
            {
                if (input.CheckGamePadPress(Buttons.DPadLeft)
                    || input.CheckGamePadPress(Buttons.LeftThumbstickLeft))
                {
                    _menuList.moveLeft();
                    // Click volume is the saved SFX setting scaled by 0.01. The last two arguments
                    // differ per direction: 0,-1 left, 0,1 right, -0.1,0 up, 0.1,0 down.
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                        BHRoot.GlobalSFXList.MenuClick, 0.01f * BHSaveLoad.GameData.SFXVol,
                        0, -1);
                }
                else if (input.CheckGamePadPress(Buttons.DPadRight)
                         || input.CheckGamePadPress(Buttons.LeftThumbstickRight)) 
                {
                    _menuList.moveRight();
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                        BHRoot.GlobalSFXList.MenuClick, 0.01f * BHSaveLoad.GameData.SFXVol,
                        0, 1);
                }
            }
            else
            {
                if (input.CheckGamePadPress(Buttons.DPadUp)
                    || input.CheckGamePadPress(Buttons.LeftThumbstickUp))
                {
                    _ballList.moveUp();
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                        BHRoot.GlobalSFXList.MenuClick, 0.01f * BHSaveLoad.GameData.SFXVol,
                        -0.1f, 0);
                }
                else if (input.CheckGamePadPress(Buttons.DPadDown) ||
                         input.CheckGamePadPress(Buttons.LeftThumbstickDown))
                {
                    _ballList.moveDown();
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                        BHRoot.GlobalSFXList.MenuClick, 0.01f * BHSaveLoad.GameData.SFXVol,
                        0.1f, 0);
                }     
            }



            if (input.CheckGamePadPress(Buttons.A) ||
                input.CheckGamePadPress(Buttons.Start))
            {
               MakeSelection();
            }
            else if (input.CheckGamePadPress(Buttons.B) ||
                     input.CheckGamePadPress(Buttons.Back))
            {
                Dispose();
                Game.Components.Remove(this);
                BHMainMenu MainMenu = new BHMainMenu(Game);
                Game.Components.Add(MainMenu);
            }
        }

        /// <summary>
        /// Bash Ball needs two confirms: the first opens the level overlay and the second stores
        /// the level. Every other mode goes straight to character select, which receives the chosen
        /// mode.
        /// </summary>
        private void MakeSelection()
        {
            BHModeType moveToMenu = (BHModeType)_menuList.CurrentChoice;

            if (moveToMenu == BHModeType.ExBall)
            {
                // Example: the first A on Bash Ball leaves level at -1, so the overlay opens and
                // the method returns. The next A with row 3 highlighted stores 3 and falls
                // through.
                if (_showBallLevels)
                {
                    BHMatchBalls.level = _ballList.CurrentChoice;
                }

                if (BHMatchBalls.level < 0)
                {
                    _showBallLevels = true;
                    return;
                }
            }
            
            BHCharSelect charSelect = new BHCharSelect(Game, moveToMenu, false);
            Game.Components.Add(charSelect);

            // The new screen is added before this one is removed and disposed.
            Game.Components.Remove(this);
            Dispose();
        }


        protected override void Dispose(bool disposing)
        {
            if (input != null)
            {
                input.Dispose();
            }

            base.Dispose(disposing);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Game.GraphicsDevice.Clear(Color.DarkRed);

            // Deferred sorting draws sprites in call order and ignores the layer depths given
            // below, so call order alone decides what appears on top.
            sb.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied, null,
                        null, null, null, BHRoot.defaultSpriteMatrix);

            sb.Draw(BHMainMenu.backgroundTexture, 
                    BHRoot.RECT_GAME_WINDOW,
                    null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 1);
            sb.Draw(BHMainMenu.backgroundTextureInk, 
                    BHRoot.RECT_GAME_WINDOW,
                    null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0.999f);

            sb.Draw(BHMainMenu.selections, 
                    new Vector2(640f, 50f),
                    BHMainMenu.ModesRects[(int)BHModeType.Extracurriculars],
                    Color.White, 
                    0f, 
                    new Vector2(
                        BHMainMenu.selections.Width/2f, 
                        0),
                    1f, 
                    SpriteEffects.None, 
                    0);

            Rectangle target = new Rectangle(90, 120, 336, 200);
            Rectangle icon = new Rectangle(0, 0, 336, 200);

            // Icons sit 382 pixels apart: targets start at x 90, 472 and 854, and source frames at
            // 0, 336 and 672. The highlighted column draws white and the others gray.
            for (int i = 0; i < 3; i ++)
            {
                target.X = 90 + 382 * i;
                icon.X = 336 * i;

                sb.Draw(icons, target, icon,
                        _menuList.CurrentCol == i ? Color.White : Color.Gray);
            }

            DrawMiniGameDesc(ref sb,_menuList.CurrentChoice);


            // Drawn after the icons and description, the black rectangle at alpha 192 of 255 dims
            // them behind the level list.
            if (_showBallLevels)
            {
                sb.Draw(BHRoot.pixel, BHRoot.RECT_GAME_WINDOW, new Color(0, 0, 0, 192));
                for (int i = 0; i < 8; i ++)
                {
                    // Each name is drawn twice: first in black one pixel up and left as a shadow,
                    // then in red if highlighted or white otherwise. Row i sits at y 100 + 60i, so
                    // row 2 is at 220.
                    sb.DrawString(GameObserver.ChallengeFont, 
                                  BHMatchBalls.BALL_LEVEL_NAMES[i],
                                  new Vector2(100, 100 + (60 * i)) + new Vector2(-1,-1),
                                  Color.Black);
                    sb.DrawString(GameObserver.ChallengeFont,
                                  BHMatchBalls.BALL_LEVEL_NAMES[i],
                                  new Vector2(100, 100 + (60 * i)),
                                  _ballList.CurrentChoice == i ? Color.Red :
                                  Color.White);
                    // Scores are padded to 48 characters and drawn with their measured width as
                    // origin, so their right edges line up at x 1100. Zeroing Y leaves the
                    // vertical position unshifted.
                    string score = BHSaveLoad.GameData.BallGameScores[i].ToString().PadLeft(48);

                    Vector2 strLen = GameObserver.ChallengeFont.MeasureString(score);
                    strLen.Y = 0;

                    sb.DrawString(GameObserver.ChallengeFont,
                                  BHSaveLoad.GameData.BallGameScores[i].
                                        ToString().PadLeft(48),
                                  new Vector2(1100, 100 + (60 * i)) + new Vector2(-1,-1),
                                  Color.Black, 0f, strLen, 1.0f,
                                  SpriteEffects.None, 0f);
                    sb.DrawString(GameObserver.ChallengeFont,
                                  BHSaveLoad.GameData.BallGameScores[i].
                                      ToString().PadLeft(48),
                                  new Vector2(1100, 100 + (60 * i)),
                                  _ballList.CurrentChoice == i ? Color.Red :
                                  Color.White, 0f, strLen, 1.0f,
                                  SpriteEffects.None, 0f);
                }
            }

            DrawInstruction(ref sb);

            sb.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// The box is centred on x 640 at y 350. The title is centred at y 362, and the text starts
        /// 20 pixels in at y 424 at half scale. A value matching none of the three modes leaves the
        /// box empty.
        /// </summary>
        private void DrawMiniGameDesc(ref SpriteBatch sb, int choice)
        {
            Vector2 bkgdStart = new Vector2(640 - (float)BHWinScreen.winBoxTex.Width/2f,
                                            350);

            sb.Draw(BHWinScreen.winBoxTex, bkgdStart, Color.White);


            string mName = "";
            string desc = "";

            BHModeType modeType = (BHModeType)choice;

            switch (modeType)
            {
                case BHModeType.ExCar:
                    mName = "Shop Smash";

                    desc += "Shop class just got a lot more brutal!\n";
                    desc += "Destroy the car in under 45 seconds!";
                    desc += "\n1 to 2 Players";
                    break;
                case BHModeType.ExVolley:
                    mName = "Tether-Barrel";

                    desc += "Push the barrel back and forth with attacks!\n";
                    desc += "Whoever destroys the barrel wins!";
                    desc += "\n2 Players Only";
                    break;
                case BHModeType.ExBall:
                    mName = "Bash Ball";

                    desc += "Now is not the time to dodge!\n";
                    desc += "Attack incoming projectiles to score!";
                    desc += "\n1 Player Only";
                    break;
                default:
                    break;
            }

            bkgdStart += new Vector2(20, 12);
            Vector2 nameStart = new Vector2(640, bkgdStart.Y);
            Vector2 orig = BHRoot.fontLarge.MeasureString(mName) * new Vector2(0.5f, 0);

            sb.DrawString(BHRoot.fontLarge, mName, nameStart, Color.White, 0f, orig, 1f,
                          SpriteEffects.None, 0f);

            bkgdStart.Y += 62;

            sb.DrawString(BHRoot.fontLarge, desc, bkgdStart, Color.White,
                          0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Footer prompt from the "Select_Exit_A" instruction text, using the alternate-keyboard
        /// wording when this input uses it.
        /// </summary>
        private void DrawInstruction(ref SpriteBatch sb)
        {
            sb.DrawString(BHRoot.fontMedium,
                          StringHelper.GetInstructionalText("Select_Exit_A",
                                    input.UsingAlternateKeyboard),
                          new Vector2(125, 580), Color.White);
        }
    }
}
