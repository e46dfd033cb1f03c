/*
 * Shows the mode-select screen, a wheel of mode labels that turns as the player moves up or down,
 * and launches the chosen mode's component on Start or A. The constructor builds a 16-row menu
 * list, cuts the shared selections texture into 60-pixel strips, and outside trial mode records
 * and announces the first-play and all-achievements unlocks. Update reads input and moves the list
 * and the wheel's target angle together, then eases the shown angle toward that target; Draw
 * places each row by the sine and cosine of its angle. After a successful selection the menu
 * removes and disposes itself, which releases its input and clears the shared sound-instance list.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using BattleHighLibraryTwo;
using CydeVex.Characters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

#endregion

namespace CydeVex.Menu
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class BHMainMenu : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// Shared textures assigned from outside this class. selections must be set before the
        /// constructor runs, because the constructor reads selections.Width.
        /// </summary>
        public static Texture2D backgroundTexture;
        public static Texture2D backgroundTextureInk;
        public static Texture2D backgroundMask;
        public static Texture2D gameTitle;

        //Selections
        public static Texture2D selections;
        public static Texture2D pressStart;

        /// <summary>
        /// Thirteen strips, each 60 pixels high, stacked down the selections texture and indexed by
        /// mode ID; for example, ID 11 maps to the strip at y = 660. The array is static, so every
        /// instance rewrites the same array.
        /// </summary>
        public static Rectangle[] ModesRects = new Rectangle[13];

        private Vector2 instructionPos = new Vector2(121, 636); 

        /// <summary>
        /// Half the size of TITLE as measured with fontDebug; it is set in the constructor.
        /// </summary>
        private Vector2 TITLE_ORIGIN;
        private String TITLE = "MODE SELECT";
        /// <summary>
        /// Screen point the wheel is centered on; Draw offsets each row vertically from it.
        /// </summary>
        private Vector2 SelectionCenter = new Vector2(640, 472);
        /// <summary>
        /// Scratch tint that Draw recomputes for every row.
        /// </summary>
        private Color CenterColor = Color.White;

        private Vector2[] modePositions = new Vector2[6];
        private Vector2 ModeOrigins;

        /// <summary>
        /// Angles in radians. goalAngle moves by one goalIncrement per menu step, curAngle eases
        /// toward it in Update, and Draw only reads curAngle.
        /// </summary>
        private float curAngle, goalAngle, goalIncrement;

        private BHInput input;
        private Vector2 startPosition;
        
        private int[] showChoice;
        /// <summary>
        /// Single-column list whose values are mode IDs; MakeSelection casts these to BHModeType.
        /// </summary>
        private BHMenuList modeList;

        /// <summary>
        /// While this static flag is true, Update skips all input.
        /// </summary>
        public static bool exiting = false;

        public BHMainMenu(Game game)
            : base(game)
        {
            // GameObserver.CheckWin later compares these two players to decide whether an arcade
            // win counts as stage progress.
            BHRoot.SubPlayer = BHRoot.ControllingPlayer;
            BHMatch.observer = null;

            input = BHInput.GenerateInput(game, BHRoot.ControllingPlayer);

            // Sixteen rows holding the eight mode IDs 0, 1, 2, 11, 3, 4, 5, 12 twice. Each mode
            // therefore occupies two slots 180 degrees apart on the wheel.
            modeList = new BHMenuList(
                new int[][]{new int[]{0},
                    new int[]{1},
                    new int[]{2},
                    new int[]{11},
                    new int[]{3},
                    new int[]{4},
                    new int[]{5},
                    new int[]{12},
                    new int[]{0},
                    new int[]{1},
                    new int[]{2},
                    new int[]{11},
                    new int[]{3},
                    new int[]{4},
                    new int[]{5},
                    new int[]{12}},true);
            // 360 / 16 = 22.5 degrees, about 0.3927 radians per slot.
            goalIncrement = MathHelper.ToRadians(360f / modeList.Rows);
            // Row 0 starts selected with goalAngle at 0. In Draw it therefore gets full scale and
            // alpha (cos 0 = 1) and no vertical offset.
            modeList.CurrentRow = 0;
            goalAngle -= goalIncrement * 0;

            // Strip i covers y from i*60 to i*60+60 over the full texture width.
            for(int i = 0; i < ModesRects.Length;i++)
            {
                ModesRects[i] = new Rectangle(0, i * 60, selections.Width, 60);
            }

            // Center of one strip, so entries shrink around their middle when scaled.
            ModeOrigins = new Vector2(selections.Width * .5f, 30);

            startPosition =  new Vector2(Game.GraphicsDevice.PresentationParameters.BackBufferWidth,
                Game.GraphicsDevice.PresentationParameters.BackBufferHeight) * .5f;

            TITLE_ORIGIN = BHRoot.fontDebug.MeasureString(TITLE) * .5f;

            showChoice = new int[] { 11, 12, 0, 1, 2 };

            // Unlock bookkeeping runs only in the full game.
            if (!BHRoot.GuideIsInTrial)
            {
                // Acts only when the flag holds false rather than null: it flips it to true,
                // stamps the time, queues popup -1 and requests a save device.
                if (BHSaveLoad.GameData.playedBattleHigh.unlocked.HasValue && !BHSaveLoad.GameData.playedBattleHigh.unlocked.Value)
                {
                    BHSaveLoad.GameData.playedBattleHigh.unlocked = true;
                    BHSaveLoad.GameData.playedBattleHigh.dateTime = DateTime.Now;

                    BHPopupManager.Instance.AddPopup(-1, 0);

                    BHRoot.GlobalSaveLoad.RequestDevice(true);

                }

                // Runs only while the all-achievements flag has no value. It checks every
                // achievement that is not Special before marking the set unlocked, queuing popup
                // -2 and requesting a save device.
                if (!BHSaveLoad.GameData.unlockedAllAchievements.unlocked.HasValue)
                {
                    foreach (BHAchievementSet.BHAchievement ach in BHAchievementSet.achievements)
                    {
                        if (ach.achivementType != BHAchievementSet.BHAchievementType.Special)
                        {
                            // This return leaves the whole constructor at the first achievement
                            // with no unlock value. Any code added after this block would be
                            // skipped in that case.
                            if (!ach.IsUnlocked().HasValue)
                                return;
                        }
                    }

                    BHSaveLoad.GameData.unlockedAllAchievements.unlocked = true;
                    BHSaveLoad.GameData.unlockedAllAchievements.dateTime = DateTime.Now;

                    BHPopupManager.Instance.AddPopup(-2, 0);

                    BHRoot.GlobalSaveLoad.RequestDevice(true);
                }
            }
        }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // While exiting or while the system guide is visible, no input is read and curAngle
            // does not ease.
            if (exiting || BHRoot.GuideIsVisible)
            {
                base.Update(gameTime);
                return;
            }

            input.Update(gameTime);

            // In trial mode, Y opens the marketplace and ends this update early, so no navigation
            // or selection happens on the same frame.
            if (input.CheckGamePadPress(Buttons.Y) && BHRoot.GuideIsInTrial)
            {
                try
                {
                    Guide.ShowMarketplace(BHRoot.ControllingPlayer);
                }
                catch (GamerPrivilegeException e)
                {
                    Console.WriteLine(e);
                    Guide.BeginShowMessageBox(BHRoot.ControllingPlayer, "Sign-In Required", "Please sign-in with an Xbox LIVE enabled account if you wish to purchase the full game.",
                        new string[] { "OK" }, 0, MessageBoxIcon.Warning, null, null);
                }
                base.Update(gameTime);
                return;
            }

            // Down on the D-pad or stick turns the wheel back one slot, and Up turns it forward
            // one slot. This keeps the wheel's turning in step with the list's movement.
            if (input.CheckGamePadPress(Buttons.DPadDown) || input.CheckThumbStickPress(true, true, true, -.1f))
            {
                modeList.moveDown();
                goalAngle -= goalIncrement;
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol * 0.01f, 0.1f, 0f);
            } 
            else if(input.CheckGamePadPress(Buttons.DPadUp) || input.CheckThumbStickPress(true, true, false, .1f))
            {
                modeList.moveUp();
                goalAngle += goalIncrement;
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol * 0.01f, -0.1f, 0f);
            }

            // The menu plays the select sound and removes and disposes itself only when
            // MakeSelection returns true. A choice refused in trial mode leaves the menu running.
            if (input.CheckGamePadPress(Buttons.Start) || input.CheckGamePadPress(Buttons.A))
            {
                
                if (MakeSelection(modeList.CurrentChoice))
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, BHSaveLoad.GameData.SFXVol * 0.01f, 0f, 0f);
                    Game.Components.Remove(this);
                    Dispose();
                }
            }

            // Eases 10% of the remaining gap per update. With a gap of 0.3927, the first update
            // closes 0.0393 and leaves about 0.353.
            curAngle = .9f * curAngle + .1f * goalAngle;

            base.Update(gameTime);
        }

        /// <summary>
        /// Casts the menu value to BHModeType and adds the matching component to the game. It
        /// returns false only when Challenge, Journal or Extracurriculars is picked in trial mode,
        /// so the caller keeps the menu; any mode without its own case opens character select for
        /// that mode.
        /// </summary>
        private bool MakeSelection(int choice)
        {
            BHModeType m = (BHModeType)choice;
            Console.WriteLine(m);
            switch (m)
            {
                case BHModeType.Options:
                    BHOptionsMenu opt = new BHOptionsMenu(Game);
                    Game.Components.Add(opt);
                    break;
                case BHModeType.Challenge:
                    if (BHRoot.GuideIsInTrial)
                    {
                        RevealDemoReminder();
                        return false;
                    }
                    else
                    {
                        BHCharSelect selmenu = new BHCharSelect(Game, m, false);
                        Game.Components.Add(selmenu);
                    }
                    break;
                case BHModeType.Journal:
                    if (BHRoot.GuideIsInTrial)
                    {
                        RevealDemoReminder();
                        return false;
                    }
                    else
                    {
                        BHJournal journal = new BHJournal(Game);
                        Game.Components.Add(journal);
                    }
                    break;
                case BHModeType.Extracurriculars:
                    if (BHRoot.GuideIsInTrial)
                    {
                        RevealDemoReminder();
                        return false;
                    }
                    else
                    {
                        BHMiniGameSelect miniGameSelect = new BHMiniGameSelect(Game);
                        Game.Components.Add(miniGameSelect);
                    }
                    break;
                case BHModeType.Exit:
                    // Requests exit but still returns true, so the menu also removes itself.
                    this.Game.Exit();
                    break;
                default:
                    BHCharSelect gs = new BHCharSelect(Game, m, false);
                    Game.Components.Add(gs);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Loads the reminder texture once into the static field, plays the buzz sound and creates
        /// a BHDemoReminder centered on x = 640, going from y 0 to y 500. For example, a
        /// 400-pixel-wide texture gives x = 440. The new instance is neither stored nor added to
        /// Components here.
        /// </summary>
        private void RevealDemoReminder()
        {
            if (BHDemoReminder.DemoTexture == null)
            {
                BHDemoReminder.DemoTexture = Game.Content.Load<Texture2D>(@"Interface\DemoReminder");
            }
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Buzz, BHSaveLoad.GameData.SFXVol * 0.01f, 0f, 0f);
            new BHDemoReminder(Game,
                new Vector2(640 - (BHDemoReminder.DemoTexture.Width / 2f), 0),
                new Vector2(640 - (BHDemoReminder.DemoTexture.Width / 2f), 500), 10f);
        }

        /// <summary>
        /// Releases this menu's input and clears the shared sound-instance list before base
        /// disposal; Update calls this right after removing the component.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            input.Dispose();
            BHSFXList.CleanSFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList);
            base.Dispose(disposing);
        }

        /// <summary>
        /// In trial mode the purchase variant of the prompt is shown; the text also depends on
        /// whether the alternate keyboard is in use.
        /// </summary>
        private void DrawInstruction(ref SpriteBatch sb)
        {
            if (BHRoot.GuideIsInTrial)
            {
                sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("Select_Purchase", input.UsingAlternateKeyboard),
                    new Vector2(125, 580), Color.White);
            }
            else
            {
                sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("Select", input.UsingAlternateKeyboard),
                    new Vector2(125, 580), Color.White);
            }

        }

        /// <summary>
        /// Byte that rises by 16 each time a Journal row is drawn while a new entry exists,
        /// wrapping from 240 to 0. Two rows hold Journal, so it rises twice per frame and cycles
        /// every 8 frames.
        /// </summary>
        byte flicker = 0;
        public override void Draw(GameTime gameTime)
        {
            // The SpriteBatch is fetched from the game services on every draw.
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            Game.GraphicsDevice.Clear(Color.Black);

            // Every position drawn below is transformed by the shared sprite matrix.
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);
            
            sb.Draw(backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.White);
            sb.Draw(backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.White);

            sb.Draw(gameTitle, Vector2.Zero, null, Color.White);

            // Row i sits at angle curAngle + i*goalIncrement. Its sine sets a vertical offset of
            // up to ±112 pixels, and its cosine sets scale and alpha, so rows facing away vanish.
            for (int i = 0; i < modeList.Rows; i++)
            {
                CenterColor = Color.White;
                Vector2 offset = new Vector2(0, (float)Math.Sin(curAngle + goalIncrement * i) * 112);
                // Alpha is max(0, (cos − 0.25) / 0.75) × 255: opaque at cos 1 and invisible at cos
                // 0.25 or below. One slot away, cos 22.5° ≈ 0.924 gives 229; two slots away, cos
                // 45° ≈ 0.707 gives 155.
                CenterColor.A = (byte)(Math.Max(0, ((1d / .75d) * Math.Cos(curAngle + goalIncrement * i)) - (.25d / .75d)) * 255);
                // Rows that are not selected are tinted dark red (R 128, G 0, B 32).
                if (modeList.CurrentRow != i)
                {                    
                    CenterColor.R = 128;                    
                    CenterColor.B = 32;                    
                    CenterColor.G = 0;                    
                }
                // A new journal entry makes the Journal row flicker. If the row is selected
                // (white, so R equals G), it goes grey at the flicker level. Otherwise it keeps
                // its red hue with R at the flicker level and B at a quarter of it.
                if (BHJournal.newEntry && modeList.GetColRow(i, 0) == (int)BHModeType.Journal)
                {
                    flicker += 16;
                    if (CenterColor.R == CenterColor.G)
                    {
                        CenterColor.R = flicker;
                        CenterColor.G = flicker;
                        CenterColor.B = flicker;
                    }
                    else
                    {
                        CenterColor.R = flicker;
                        CenterColor.B = (byte)(CenterColor.R / 4);
                    }
                }
                // Rows at or beyond 90 degrees get scale 0.
                float scale = (float)Math.Max(0, Math.Cos(curAngle + goalIncrement * i));
                // The version label is centered on its measured size at (640, 658.8).
                Vector2 size = BHCommandListViewer.CommandListFont.MeasureString("Version 1.1");
                sb.DrawString(BHCommandListViewer.CommandListFont, "Version 1.1", new Vector2(640, 658.8f), Color.White, 0, size * 0.5f, 1f, SpriteEffects.None, 0);
                // GetColRow(i, 0) gives the row's mode ID, which picks that mode's strip from
                // ModesRects.
                sb.Draw(selections, SelectionCenter + offset, ModesRects[modeList.GetColRow(i, 0)], CenterColor, 0, ModeOrigins, scale, SpriteEffects.None, 0);
            }

            DrawInstruction(ref sb);
            sb.End();            
            base.Draw(gameTime);
        }
    }
}
