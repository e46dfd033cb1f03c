using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using System;
using System.Collections.Generic;
using System.Linq;

using CydeVex.Characters;
namespace CydeVex.Menu
{
    /// <summary>
    /// Options screen. Rows hold one entry each and are navigated with up/down. Left/right adjust
    /// the numeric settings, and A/Start triggers the action rows. Every change is written straight
    /// to BHSaveLoad.GameData.
    /// </summary>
    public class BHOptionsMenu : DrawableGameComponent
    {
        /// <summary>
        /// Row values are indices into OptionsStrings and SecondaryString, not row positions. new
        /// int[1] holds 0. The order 0,1,2,3,4,10,5,… puts Voice Volume (index 10) sixth, after
        /// Sound Volume. Update, Draw and DrawInstruction all key on these values, so reordering
        /// rows needs no other change.
        /// </summary>
        BHMenuList menuList = new BHMenuList(new int[][]{new int[1], new int[] { 1 }, new int[] { 2 }, new int[] { 3 }, new int[] { 4 }, new int[] { 10 },
                                                            new int[]{5},new int[]{6},new int[]{7},new int[]{8},new int[]{9}}, true);

        string[] OptionsStrings = new string[] { "Difficulty", "Round Time", "Button Configuration", "Music Volume", "Sound Volume",
                                                "Save", "Load", "Reset", "Credits", "Exit", "Voice Volume" };

        /// <summary>
        /// Index 3 (99) is the default that Reset restores. RoundTimeIndex is static, so the
        /// position survives leaving and reopening this menu.
        /// </summary>
        float[] RoundTimeValues = new float[] { 30.0f, 60.0f, 75.0f, 99.0f, float.PositiveInfinity };
        static int RoundTimeIndex = 3;

        /// <summary>
        /// Value text for each option index. Only entries 0, 1, 3, 4 and 10 are ever filled.
        /// </summary>
        string[] SecondaryString = new string[] { "", "", "", "", "", "", "", "", "", "", "" };
        /// <summary>
        /// Held-direction counter. A fresh press sets its sign to the direction (-1 or 1), and its
        /// size then counts the Updates the direction has been held. It returns to 0 on release.
        /// </summary>
        float holdDown = 0.0f;
        BHInput input;

        /// <summary>
        /// Set when the credits open, so the following Update does nothing beyond polling input.
        /// </summary>
        bool justLeft = false;

        BHButtonConfigLayover buttonConfig;

        public BHOptionsMenu(Game game)
            : base(game)
        {
            input = BHInput.GenerateInput(game, BHRoot.ControllingPlayer);

            UpdateFromGameData();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (BHRoot.GuideIsVisible) { base.Update(gameTime); return; }
            input.Update(gameTime);

            // Input is updated before this check so that press state stays current during the
            // skipped frame.
            if (justLeft) { justLeft = false;  return; }

            if (input.CheckGamePadPress(Buttons.DPadDown) || input.CheckThumbStickPress(true, true, true, -0.5f))
            {
                menuList.moveDown();
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, -0.25f, 0.0f);
            }
            if (input.CheckGamePadPress(Buttons.DPadUp) || input.CheckThumbStickPress(true, true, false, 0.5f))
            {
                menuList.moveUp();
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, 0.25f, 0.0f);
            }

            switch (menuList.CurrentChoice)
            {
                case 0:
                    if (checkLeftPress(input))
                    {
                        // Difficulty is kept between 1 and 8.
                        BHSaveLoad.GameData.Difficulty = Math.Max(1.0f, BHSaveLoad.GameData.Difficulty - 1.0f);
                        SecondaryString[0] = BHSaveLoad.GameData.Difficulty.ToString();
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, 0.0f, -1.0f);
                    }
                    if (checkRightPress(input))
                    {
                        BHSaveLoad.GameData.Difficulty = Math.Min(8.0f, BHSaveLoad.GameData.Difficulty + 1.0f);
                        SecondaryString[0] = BHSaveLoad.GameData.Difficulty.ToString();
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, 0.0f, 1.0f);
                    }
                    break;
                case 1:
                    if (checkLeftPress(input))
                    {
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, 0.0f, -1.0f);
                        // The index is clamped to the table, with no wrap. The timer is always
                        // taken from the table, so UpdateFromGameData can match it again later.
                        RoundTimeIndex = Math.Max(0, RoundTimeIndex - 1);
                        SecondaryString[1] = RoundTimeValues[RoundTimeIndex].ToString();
                        BHSaveLoad.GameData.RoundTimer = RoundTimeValues[RoundTimeIndex];
                    }
                    if (checkRightPress(input))
                    {
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, 0.0f, 1.0f);
                        RoundTimeIndex = Math.Min(RoundTimeValues.Length - 1, RoundTimeIndex + 1);
                        SecondaryString[1] = RoundTimeValues[RoundTimeIndex].ToString();
                        BHSaveLoad.GameData.RoundTimer = RoundTimeValues[RoundTimeIndex];
                    }
                    break;
                case 2:
                    if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.Start))
                    {
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, 0.0f, 0.0f);

                        // This menu is disabled while the button configuration overlay runs. The
                        // overlay is created once and reused, and it is re-added only if it is
                        // missing from the component list.
                        this.Enabled = false;
                        if (buttonConfig == null)
                            buttonConfig = new BHButtonConfigLayover(Game, this, input);
                        buttonConfig.Enabled = true;
                        if (!Game.Components.Contains(buttonConfig))
                            Game.Components.Add(buttonConfig);
                    }

                    break;
                case 3:
                case 4:
                case 10:
                    // The volume rows share one handler, where CurrentChoice picks BGMVol (3),
                    // VOVol (10) or SFXVol (4). Each volume is kept within 0 to 100.
                    if (checkLeftPress(input))
                    {
                        int vol;
                        // A fresh press starts the hold counter at -1, and the hold block below
                        // also runs in this same Update.
                        holdDown = -1.0f;
                        if (menuList.CurrentChoice == 3)
                        {
                            BHSaveLoad.GameData.BGMVol = Math.Max(BHSaveLoad.GameData.BGMVol - 1, 0);
                            // The click plays at the volume just set for that channel, so it
                            // previews the new level.
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.BGMVol) * 0.01f, 0.0f, 0.0f);

                            vol = BHSaveLoad.GameData.BGMVol;
                        }
                        else if (menuList.CurrentChoice == 10)
                        {
                            BHSaveLoad.GameData.VOVol = Math.Max(BHSaveLoad.GameData.VOVol - 1, 0);
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.VOVol) * 0.01f, 0.0f, 0.0f);

                            vol = BHSaveLoad.GameData.VOVol;
                        }
                        else
                        {
                            BHSaveLoad.GameData.SFXVol = Math.Max(BHSaveLoad.GameData.SFXVol - 1, 0);
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, 0.0f, 0.0f);

                            vol = BHSaveLoad.GameData.SFXVol;
                        }
                        SecondaryString[menuList.CurrentChoice] = vol.ToString();
                    }
                    if (checkRightPress(input))
                    {
                        int vol;
                        holdDown = 1.0f;
                        if (menuList.CurrentChoice == 3)
                        {
                            BHSaveLoad.GameData.BGMVol = Math.Min(BHSaveLoad.GameData.BGMVol + 1, 100);
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.BGMVol) * 0.01f, 0.0f, 0.0f);

                            vol = BHSaveLoad.GameData.BGMVol;
                        }
                        else if (menuList.CurrentChoice == 10)
                        {
                            BHSaveLoad.GameData.VOVol = Math.Min(BHSaveLoad.GameData.VOVol + 1, 100);
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.VOVol) * 0.01f, 0.0f, 0.0f);

                            vol = BHSaveLoad.GameData.VOVol;
                        }
                        else
                        {
                            BHSaveLoad.GameData.SFXVol = Math.Min(BHSaveLoad.GameData.SFXVol + 1, 100);
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, 0.0f, 0.0f);

                            vol = BHSaveLoad.GameData.SFXVol;
                        }
                        SecondaryString[menuList.CurrentChoice] = vol.ToString();
                    }

                    //Hold Down
                    if (holdDown < 0.0f)
                    {
                        if (input.IsGamePadButtonDown(Buttons.DPadLeft) || input.IsGamePadButtonDown(Buttons.LeftThumbstickLeft))
                        {
                            holdDown--;
                            
                            // The press frame leaves the counter at -2, so -31 is reached 29
                            // Updates later. From then on, the volume steps once every Update
                            // while the direction is held.
                            if (holdDown < -30.0f)
                            {
                                int vol;
                                if (menuList.CurrentChoice == 3)
                                {
                                    BHSaveLoad.GameData.BGMVol = Math.Max(BHSaveLoad.GameData.BGMVol - 1, 0);
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.BGMVol) * 0.01f, 0.0f, 0.0f);

                                    vol = BHSaveLoad.GameData.BGMVol;
                                }
                                else if (menuList.CurrentChoice == 10)
                                {
                                    BHSaveLoad.GameData.VOVol = Math.Max(BHSaveLoad.GameData.VOVol - 1, 0);
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.VOVol) * 0.01f, 0.0f, 0.0f);

                                    vol = BHSaveLoad.GameData.VOVol;
                                }
                                else
                                {
                                    BHSaveLoad.GameData.SFXVol = Math.Max(BHSaveLoad.GameData.SFXVol - 1, 0);
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, 0.0f, 0.0f);

                                    vol = BHSaveLoad.GameData.SFXVol;
                                }
                                SecondaryString[menuList.CurrentChoice] = vol.ToString();
                            }
                        }
                        else
                            holdDown = 0.0f;
                    }
                    else if (holdDown > 0.0f)
                    {
                        if (input.IsGamePadButtonDown(Buttons.DPadRight) || input.IsGamePadButtonDown(Buttons.LeftThumbstickRight))
                        {
                            holdDown++;

                            if (holdDown > 30.0f)
                            {
                                int vol;
                                if (menuList.CurrentChoice == 3)
                                {
                                    BHSaveLoad.GameData.BGMVol = Math.Min(BHSaveLoad.GameData.BGMVol + 1, 100);
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.BGMVol) * 0.01f, 0.0f, 0.0f);

                                    vol = BHSaveLoad.GameData.BGMVol;
                                }
                                else if (menuList.CurrentChoice == 10)
                                {
                                    BHSaveLoad.GameData.VOVol = Math.Min(BHSaveLoad.GameData.VOVol + 1, 100);
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.VOVol) * 0.01f, 0.0f, 0.0f);

                                    vol = BHSaveLoad.GameData.VOVol;
                                }
                                else
                                {
                                    BHSaveLoad.GameData.SFXVol = Math.Min(BHSaveLoad.GameData.SFXVol + 1, 100);
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, 0.0f, 0.0f);

                                    vol = BHSaveLoad.GameData.SFXVol;
                                }
                                SecondaryString[menuList.CurrentChoice] = vol.ToString();
                            }
                        }
                        else
                            holdDown = 0.0f;
                    }
                    break;
                case 5:
                    if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.Start))
                    {
                        // The save/load object is created on first use.
                        if (BHRoot.GlobalSaveLoad == null) BHRoot.GlobalSaveLoad = new BHSaveLoad();
                        BHRoot.GlobalSaveLoad.RequestDevice(true, true);
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, 0.5f, 1.0f);
                    }
                    break;
                case 6:
                    if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.Start))
                    {
                        if (BHRoot.GlobalSaveLoad == null) BHRoot.GlobalSaveLoad = new BHSaveLoad();
                        BHRoot.GlobalSaveLoad.RequestDevice(false);
                        // Refreshes the shown values and RoundTimeIndex once loading completes.
                        BHRoot.GlobalSaveLoad.LoadFinishAction = UpdateFromGameData;
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, -0.5f, 1.0f);
                    }
                    break;
                case 7:
                    if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.Start))
                    {
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, 0.0f, 1.0f);
                        // Restores the defaults (99 seconds, difficulty 4, all volumes 50) and
                        // then refreshes the shown text.
                        RoundTimeIndex = 3;
                        BHSaveLoad.GameData.RoundTimer = RoundTimeValues[RoundTimeIndex];
                        BHSaveLoad.GameData.Difficulty = 4.0f;
                        BHSaveLoad.GameData.SFXVol = 50;
                        BHSaveLoad.GameData.BGMVol = 50;
                        BHSaveLoad.GameData.VOVol = 50;

                        SecondaryString[0] = BHSaveLoad.GameData.Difficulty.ToString();
                        SecondaryString[1] = BHSaveLoad.GameData.RoundTimer.ToString();
                        SecondaryString[3] = BHSaveLoad.GameData.BGMVol.ToString();
                        SecondaryString[4] = BHSaveLoad.GameData.SFXVol.ToString();
                        SecondaryString[10] = BHSaveLoad.GameData.VOVol.ToString();
                    }
                    break;
                case 9:
                    if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.Start))
                    {
                        // Returns at once because ReturnToMenu disposes this component, so the
                        // rest of Update must not run.
                        ReturnToMenu();
                        return;
                    }
                    break;
                case 8:
                    if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.Start))
                    {
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, -0.15f, 0.0f);
                        BHCredits credits = new BHCredits(Game, this);
                        Game.Components.Add(credits);

                        justLeft = true;
                    }
                    break;
            }

            // B or Back leaves from any row.
            if (input.CheckGamePadPress(Buttons.B) || input.CheckGamePadPress(Buttons.Back))
            {
                ReturnToMenu();
            }

            base.Update(gameTime);

        }

        private void DrawInstruction(ref SpriteBatch sb)
        {
            // Cases are option values, not row positions. Adjustable rows show the Adjust hint,
            // and action rows show the select/exit hint.
            switch (menuList.CurrentChoice)
            {
                case 2:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                    sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("Select_Exit_A", input.UsingAlternateKeyboard),
                        new Vector2(125, 580), Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                    break;
                case 0:
                case 1:
                case 3:
                case 4:
                case 10:
                    sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("Adjust", input.UsingAlternateKeyboard),
                        new Vector2(125, 580), Color.White);
                    break;
            }
        }

        public static bool checkLeftPress(BHInput input)
        {
            return (input.CheckGamePadPress(Buttons.DPadLeft) || input.CheckThumbStickPress(true, false, true, -0.5f));
        }

        public static bool checkRightPress(BHInput input)
        {
            return (input.CheckGamePadPress(Buttons.DPadRight) || input.CheckThumbStickPress(true, false, false, 0.5f));
        }

        /// <summary>
        /// The main menu is added before this one is removed and disposed.
        /// </summary>
        private void ReturnToMenu()
        {
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, -0.25f, 0.0f);

            BHMainMenu mainMenu = new BHMainMenu(Game);
            Game.Components.Add(mainMenu);
            Game.Components.Remove(this);

            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // The overlay is taken out of the component list before it is disposed, so the game
            // stops updating and drawing it.
            if (buttonConfig != null)
            {
                if (Game.Components.Contains(buttonConfig))
                    Game.Components.Remove(buttonConfig);
                buttonConfig.Dispose();
            }
            input.Dispose();
            BHSFXList.CleanSFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called from the constructor and after a load. RoundTimer is matched to the table by
        /// exact float equality. A value not in the table leaves RoundTimeIndex where it was, so
        /// the next left/right press steps from that old position.
        /// </summary>
        public void UpdateFromGameData()
        {
            SecondaryString[0] = BHSaveLoad.GameData.Difficulty.ToString();
            SecondaryString[1] = BHSaveLoad.GameData.RoundTimer.ToString();
            SecondaryString[3] = BHSaveLoad.GameData.BGMVol.ToString();
            SecondaryString[4] = BHSaveLoad.GameData.SFXVol.ToString();
            SecondaryString[10] = BHSaveLoad.GameData.VOVol.ToString();

            for (int i = 0; i < RoundTimeValues.Length; i++)
            {
                if (BHSaveLoad.GameData.RoundTimer == RoundTimeValues[i])
                {
                    RoundTimeIndex = i;
                    return;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = (SpriteBatch)(Game.Services.GetService(typeof(SpriteBatch)));
            Game.GraphicsDevice.Clear(Color.DarkRed);
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);

            // Unlike the mini-game screen, the backgrounds here are tinted dark gray.
            sb.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.DarkGray);
            sb.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.DarkGray);

            sb.Draw(BHMainMenu.selections, new Vector2(640, 50), BHMainMenu.ModesRects[(int)BHModeType.Options], Color.White, 0f,
                        new Vector2((float)BHMainMenu.selections.Width * 0.5f, 0.0f), 1f, SpriteEffects.None, 0f);

            Color c = Color.White;
            for (int i = 0; i < menuList.Rows; i++)
            {
                // The highlight compares choice values, so it follows the current row wherever
                // that row sits. Rows are 42 apart from Y = 100, which puts the eleventh row at Y
                // = 520.
                c = (menuList.CurrentChoice == menuList.GetColRow(i, 0)) ? Color.White : Color.Gray;

                sb.DrawString(BHRoot.fontMedium, OptionsStrings[menuList.GetColRow(i, 0)], new Vector2(130, 100 + 42 * i), c);
                sb.DrawString(BHRoot.fontMedium, SecondaryString[menuList.GetColRow(i, 0)], new Vector2(560, 100 + 42 * i), c);
            }

            DrawInstruction(ref sb);

            sb.End();

            base.Draw(gameTime);
        }
    }
}
