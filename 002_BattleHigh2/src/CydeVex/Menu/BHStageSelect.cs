/*
 * Runs the stage picker as a game component: 13 stage thumbnails are drawn on a rotating ellipse.
 * Left/right input moves the choice in a one-row menu list and turns the target angle by one slot.
 * Each frame the drawn angle eases toward that target. Confirming sets the static chosenIndex,
 * which makes Update replace this component with the pre-match loader. Cancelling goes back to
 * character select.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using BattleHighLibrary;
using BattleHighLibraryTwo;
using BattleHighLibraryTwo.Input;

using CydeVex.Characters;

using CydeVex;
using CydeVex.Match;
using BattleHighLibrary.Stages;

namespace CydeVex.Menu
{
    public class BHStageSelect : DrawableGameComponent
    {
        /// <summary>
        /// Stage IDs above 9, placed in the carousel order in the constructor's range array.
        /// </summary>
        public const int STAGE_CAR = 10;
        public const int STAGE_GYM = 11;
        public const int STAGE_CAFETERIA = 12;

        public static Texture2D StageThumbs;
        /// <summary>
        /// Indexed by the current choice's stage ID to draw the stage name.
        /// </summary>
        public static BHStageParameters[] Stages;
        BHModeType modeType;
        /// <summary>
        /// Static, reset to -1 by each new instance; any value of 0 or more makes Update start the
        /// pre-match loader.
        /// </summary>
        public static int chosenIndex = -1;
        BHFighterData p1;
        BHFighterData p2;

        /// <summary>
        /// The second slot is created only when the sub player differs from the controlling player;
        /// null slots are skipped in Update and Dispose.
        /// </summary>
        BHInput[] inputs = new BHInput[2];

        float currentAngle = 0;
        float goalAngle = 0;
        /// <summary>
        /// One carousel slot: 360/13 degrees, about 27.69°, one step per stage.
        /// </summary>
        readonly float angleMargin = MathHelper.ToRadians(360f / 13f);

        Vector2 curDrawPos = Vector2.Zero;
        float curDrawScale = 1f;
        /// <summary>
        /// One 425x260 cell of the thumbnail sheet; origin is its center, so thumbnails scale and
        /// sit around curDrawPos.
        /// </summary>
        Rectangle curDrawRect = new Rectangle(0, 0, 425, 260);
        Vector2 origin = new Vector2(212.5f, 130f);
        /// <summary>
        /// At equal scale the frame overhangs the thumbnail by 15.5 px horizontally and 12 px
        /// vertically, since both are drawn at the same position.
        /// </summary>
        Vector2 frameOrigin = new Vector2(228, 142);

        BHMenuList stageList;

        /// <summary>
        /// Maps carousel slot i to a cell of a 4-column sheet: column = value % 4, row = value / 4.
        /// Slot 0 gives cell 3 at x 1275, y 0; slot 4 gives cell 12 at x 0, y 780.
        /// </summary>
        int[] DrawRectX = { 3, 2, 1, 0, 12, 11, 10, 9, 8, 7, 6, 5, 4 };

        public static Texture2D StageThumbFrame;

        public BHStageSelect(Game game, BHModeType modeType, BHFighterData playerOne, BHFighterData playerTwo)
            : base(game)
        {
            this.modeType = modeType;
            chosenIndex = -1;
            p1 = playerOne;
            p2 = playerTwo;

            inputs[0] = BHInput.GenerateInput(game, BHRoot.ControllingPlayer);
            if (BHRoot.SubPlayer != BHRoot.ControllingPlayer)
            {
                inputs[1] = BHInput.GenerateInput(game, BHRoot.SubPlayer);
            }

            // One row of 13 stage IDs in carousel order; CurrentChoice returns the ID at the
            // current position.
            int[][] range = new int[1][] { new int[]{ 0, 9, 8, 
                2, 3, 5,
                4, 7, 1, 
                STAGE_CAR, 6, STAGE_GYM, 
                STAGE_CAFETERIA} };
            
            stageList = new BHMenuList(range, true);

            // With 13 entries this is skipped; an even count would start half a slot turned.
            if (DrawRectX.Length % 2 == 0)
            {
                currentAngle += angleMargin * 0.5f;
                goalAngle = currentAngle;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        
        public override void Update(GameTime gameTime)
        {
            // Menu input is ignored while the system guide is shown.
            if (BHRoot.GuideIsVisible)
            {
                base.Update(gameTime);
                return;
            }
            foreach (BHInput input in inputs)
            {
                if (input != null)
                {
                    input.Update(gameTime);
                    if (BHOptionsMenu.checkLeftPress(input))
                    {
                        stageList.moveLeft();
                        // The target angle moves with the list, and Update eases the drawn angle
                        // toward it.
                        goalAngle -= angleMargin;
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, 1f, 0.1f, -1f);
                    }
                    if (BHOptionsMenu.checkRightPress(input))
                    {
                        stageList.moveRight();
                        goalAngle += angleMargin;
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, 1f, -0.1f, 1f);
                    }

                    if (input.CheckGamePadPress(Buttons.A))
                    {
                        if (BHRoot.GuideIsInTrial)
                        {
                            // In trial mode these stage IDs buzz and show the demo reminder. The
                            // return leaves Update entirely, so easing and base.Update are skipped
                            // for that frame.
                            if (stageList.CurrentChoice == 6 ||
                                stageList.CurrentChoice == 5 ||
                                stageList.CurrentChoice == 4 ||
                                stageList.CurrentChoice == 1)
                            {
                                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Buzz, BHSaveLoad.GameData.SFXVol * 0.01f, 0, 0);
                                new BHDemoReminder(Game, new Vector2(640f - BHDemoReminder.DemoTexture.Width * 0.5f, 0f),
                                                                 new Vector2(640f - BHDemoReminder.DemoTexture.Width * 0.5f, 200f), 5.25f);
                                return;
                            }
                        }
                        chosenIndex = stageList.CurrentChoice;
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, BHSaveLoad.GameData.SFXVol * 0.01f, 0, 0);
                    }

                    if (input.CheckGamePadPress(Buttons.B) || input.CheckGamePadPress(Buttons.Back))
                    {
                        Game.Components.Remove(this);
                        BHCharSelect charSelect = new BHCharSelect(Game, modeType, false);
                        Game.Components.Add(charSelect);
                        this.Dispose(true);
                    }
                }
            }
            // Moves 10% of the way to the goal each frame. Going from 0 to one slot (about 0.483
            // rad) gives 0.0483 after one frame and 0.0918 after two.
            currentAngle = currentAngle * 0.9f + goalAngle * 0.1f;
            // Hands over to the pre-match loader and disposes this menu, which disposes its
            // inputs.
            if (chosenIndex > -1)
            {
                Game.Components.Remove(this);
                BHPreMatchLoader preLoader = new BHPreMatchLoader(Game, modeType, p1, p2, false);
                Game.Components.Add(preLoader);
                this.Dispose(true);
            }

            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            // Inputs created in the constructor are owned here and disposed with the menu.
            foreach (BHInput input in inputs)
            {
                if (input != null)
                {
                    input.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;

            Game.GraphicsDevice.Clear(Color.Black);
            sb.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);

            sb.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1f);
            sb.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.999f);
            
            for (int i = 0; i < stageList.Cols; i++)
            {
                // Ellipse centered at x 580 and the title-safe center Y, with radii 300
                // horizontally and 75 vertically.
                curDrawPos.X = (float)Math.Cos(currentAngle + i * angleMargin) * 300f + 580f;
                curDrawPos.Y = (float)Math.Sin(currentAngle + i * angleMargin) * 75f + BHRoot.RECT_TITLE_SAFE.Center.Y;

                curDrawRect.X = (DrawRectX[i] % 4) * 425;
                curDrawRect.Y = (int)Math.Floor(((float)DrawRectX[i]) * 0.25f) * 260;

                // With BackToFront sorting, a smaller depth is drawn later. The lowest point on
                // the ellipse (center Y + 75) gets depth 0 and sits in front.
                float layerDepth = 1f - (curDrawPos.Y / (BHRoot.RECT_TITLE_SAFE.Center.Y + 75f));

                // Scale grows toward the bottom of the ellipse: 0.625 + 75*0.005 = 1.0 at the
                // bottom, 0.25 at the top.
                curDrawScale = (curDrawPos.Y - BHRoot.RECT_TITLE_SAFE.Center.Y) * 0.005f + 0.625f;

                // In trial mode carousel slots above 3 are tinted black.
                Color col = (BHRoot.GuideIsInTrial && i > 3) ? Color.Black : Color.White;

                sb.Draw(StageThumbs, curDrawPos, curDrawRect, col, 0, origin, curDrawScale, SpriteEffects.None, layerDepth);
                // The frame's depth is 0.001 larger, so BackToFront draws it before, behind its
                // thumbnail.
                sb.Draw(StageThumbFrame, curDrawPos, null, col, 0, frameOrigin, curDrawScale, SpriteEffects.None, layerDepth + 0.001f);
            }

            // Centered horizontally on the title-safe area by using half the measured string size
            // as origin.
            sb.DrawString(BHRoot.fontLarge,
                Stages[stageList.CurrentChoice].Name,
                new Vector2((float)BHRoot.RECT_TITLE_SAFE.Center.X, 160f),
                Color.White, 0, BHRoot.fontLarge.MeasureString(Stages[stageList.CurrentChoice].Name) * 0.5f, 1.0f, SpriteEffects.None, 0);

            // Header graphic from the modes sheet, centered horizontally at x 640.
            sb.Draw(BHMainMenu.selections, new Vector2(640, 50f), new Rectangle?(BHMainMenu.ModesRects[7]), Color.White, 0f, new Vector2(BHMainMenu.selections.Width * 0.5f, 0f), 1f, SpriteEffects.None, 0f);

            DrawInstruction(ref sb);
            sb.End();

            base.Draw(gameTime);
        }

        private void DrawInstruction(ref SpriteBatch sb)
        {
            sb.DrawString(BHRoot.fontMedium,
                StringHelper.GetInstructionalText("Stage_Select", BHRoot.usingAlternateKeyboard),
                new Vector2(90, 595), Color.White);
        }
    }
}
