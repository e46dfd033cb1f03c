/*
 * Runs the journal menu: a grid of achievement icons 6 columns wide and 22 rows tall, with three
 * rows shown at a time. Each grid cell holds the index of one achievement record, so the content
 * table must list its records in grid order. Update handles exit, movement with repeat on hold,
 * and opening an unlocked entry as a child overlay. While that overlay is in Game.Components, the
 * journal keeps updating the shared input but ignores it. Draw paints the background, the visible
 * icons with padlocks on locked ones, and the selected entry's text.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary;
using CydeVex.Characters;
using Microsoft.Xna.Framework.Input;

namespace CydeVex.Menu
{
    public class BHJournal : DrawableGameComponent
    {
        /// <summary>
        /// Shared across instances and loaded by the first journal created.
        /// </summary>
        public static Texture2D AchievementIcon;
        public static int chosenIndex = -1;
        /// <summary>
        /// Cleared when the journal is disposed.
        /// </summary>
        public static bool newEntry = false;

        private SpriteBatch sb;
        private BHInput input;
        private BHMenuList journalList;
        /// <summary>
        /// First visible grid row. Movement keeps CurrentRow between topChoice and topChoice + 2.
        /// </summary>
        private int topChoice = 0;
        /// <summary>
        /// Count the updates a direction has been held. Above 32, moves repeat on every update.
        /// </summary>
        private int upHold = 0, downHold = 0;

        private bool onEnding, onBackstory;
        private bool onSpecial;
        /// <summary>
        /// Holds whichever overlay was last opened (backstory, ending or image), not only endings.
        /// </summary>
        private DrawableGameComponent ending;
        private Color c = Color.White;
        private Color achievementColor = new Color(128, 128, 128, 255);

        public BHJournal(Game game): base(game)
        {
            sb = base.Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;

            if (AchievementIcon == null)
            {
                AchievementIcon = game.Content.Load<Texture2D>("Interface\\AchievementIcons\\AchievementThumbs");
            }

            // Owned by the journal and disposed in Dispose; the backstory and image overlays
            // receive this same object.
            input = BHInput.GenerateInput(game, BHRoot.ControllingPlayer);
            BHAchievementSet.LoadAchievement(game.Content);//make sure to load the achievements

            // Cell [x][y] holds x*6 + y, giving values 0 to 131, which index achievements
            // directly.
            int[][] menu = new int[22][];
            int count = 0;
            for (int x = 0; x < menu.Length; x++)
            {
                menu[x] = new int[6];
                for (int y = 0; y < 6; y++)
                {
                    menu[x][y] = count;
                    count++;
                }
            }
            journalList = new BHMenuList(menu, false);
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

            // Runs before the overlay check because the child overlays read this input without
            // updating it.
            input.Update(gameTime);

            // While an overlay is shown, A or B closes the overlay instead of the journal.
            if (ending != null && Game.Components.Contains(ending)) return;//ending should handle its own input

            //exit when pressing attack or cancel
            if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.B))
            {
                // Leaving hands control back to a new main menu instance.
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect);
                Game.Components.Remove(this);
                BHMainMenu _bHMainMenu = new BHMainMenu(Game);
                Game.Components.Add(_bHMainMenu);
                this.Dispose();
                return;
            }
            //move the pointer with arrows
            if (input.CheckGamePadPress(Buttons.DPadUp) || input.CheckGamePadPress(Buttons.LeftThumbstickUp) || upHold > 32)
            {
                journalList.moveUp();
                // Scrolls the visible window up when the cursor leaves its top row.
                if(journalList.CurrentRow < topChoice)
                {
                    topChoice--;
                }
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol * 0.01f, -0.1f, 0);
            }
            if (input.CheckGamePadPress(Buttons.DPadDown) || input.CheckGamePadPress(Buttons.LeftThumbstickDown) || downHold > 32)
            {
                journalList.moveDown();
                // Scrolls down when the cursor passes the third visible row.
                if (journalList.CurrentRow > topChoice + 2)
                {
                    topChoice++;
                }
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol * 0.01f, -0.1f, 0);
            }
            if (input.CheckGamePadPress(Buttons.DPadRight) || input.CheckGamePadPress(Buttons.LeftThumbstickRight))
            {
                journalList.moveRight();
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol * 0.01f, -0.1f, 0);
            }
            if (input.CheckGamePadPress(Buttons.DPadLeft) || input.CheckGamePadPress(Buttons.LeftThumbstickLeft))
            {
                journalList.moveLeft();
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol * 0.01f, -0.1f, 0);
            }

            if (input.IsGamePadButtonDown(Buttons.DPadUp) || input.IsGamePadButtonDown(Buttons.LeftThumbstickUp))
            {
                upHold++;
            }
            else
            {
                upHold = 0;
            }
            if (input.IsGamePadButtonDown(Buttons.DPadDown) || input.IsGamePadButtonDown(Buttons.LeftThumbstickDown))
            {
                downHold++;
            }
            else
            {
                downHold = 0;
            }

            if (input.CheckGamePadPress(Buttons.Start) || input.CheckGamePadPress(Buttons.Y))
            {
                OpenCurrentEntry();
            }

            // Recomputed for the current cell on every update; DrawInstruction reads the flags.
            // Locked cells and Palette entries set none of them, so the hint shows Exit.
            onBackstory = false;
            onEnding = false;
            onSpecial = false;
            if (BHAchievementSet.achievements[journalList.CurrentChoice].IsUnlocked().HasValue)
            {
                switch (BHAchievementSet.achievements[journalList.CurrentChoice].achivementType)
                {
                    case BHAchievementSet.BHAchievementType.Backstory:
                        onBackstory = true;
                        break;
                    case BHAchievementSet.BHAchievementType.Ending:
                        onEnding = true;
                        break;
                    case BHAchievementSet.BHAchievementType.Special:
                        onSpecial = true;
                        break;
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Does nothing on a locked cell. Game-wide entries (negative charID) use the name
        /// "Backstory"; others use the character name with dots removed.
        /// </summary>
        private void OpenCurrentEntry()
        {
            int idx = journalList.CurrentChoice;
            if (!BHAchievementSet.achievements[idx].IsUnlocked().HasValue) return;

            BHAchievementSet.BHAchievement a = BHAchievementSet.achievements[idx];

            string name = "Backstory";
            if (a.charID >= 0)
            {
                name = BHCharSelect.CharacterNames[a.charID].Replace(".", "");
            }

            switch (a.achivementType)
            {
                case BHAchievementSet.BHAchievementType.Backstory:
                    ending = new BHBackstory(this.sb, this.Game, input, name);
                    break;
                case BHAchievementSet.BHAchievementType.Ending:
                    ending = new BHEnding(this.Game, name, true);
                    break;
                case BHAchievementSet.BHAchievementType.Special:
                    ending = new BHImageViewer(sb, Game, input, "Interface\\AchievementIcons\\SecretAchievementImage");
                    break;
            }

            // Adding the overlay to Components makes it update and draw; the check at the start of
            // Update then suspends the journal.
            if (ending != null)
            {
                Game.Components.Add(ending);
            }
        }

        void endingDisposed(object sender, EventArgs e)
        {
            ending = null;
        }
        
        protected override void Dispose(bool disposing)
        {
            newEntry = false;
            if (input != null) input.Dispose();
            // Frees queued menu sound instances when the journal closes.
            BHSFXList.CleanSFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Picks the hint in priority order: ending, backstory, image, then exit.
        /// </summary>
        private void DrawInstruction(ref SpriteBatch sb)
        {
            if (onEnding)
            {
                sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("Journal_Ending", input.UsingAlternateKeyboard), new Vector2(470, 580), Color.White);
            }
            else if (onBackstory)
            {
                sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("Journal_Backstory", input.UsingAlternateKeyboard), new Vector2(470, 580), Color.White);
            }
            else if (onSpecial)
            {
                sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("Journal_Image", input.UsingAlternateKeyboard), new Vector2(470, 580), Color.White);
            }
            else
            {
                sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("Exit", input.UsingAlternateKeyboard), new Vector2(470, 580), Color.White);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            Game.GraphicsDevice.Clear(Color.DarkRed);

            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);
            sb.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.Gray);
            sb.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.Gray);
            sb.Draw(BHMainMenu.selections, new Vector2(640f, 50f), BHMainMenu.ModesRects[(int)BHModeType.Journal], Color.White, 0f,
                new Vector2(BHMainMenu.selections.Width * 0.5f, 0), 1f, SpriteEffects.None, 0f);
            // Index of the first visible cell: each row holds 6.
            int idx = topChoice*6;
            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 6; col++)
                {
                    bool chosen = (idx == journalList.CurrentChoice);
                    // Cells that are not selected are drawn at alpha 192, so they look faded under
                    // the non-premultiplied blend.
                    Color clr = chosen ? Color.White : new Color(255, 255, 255, 192);
                    
                    bool? unlocked = BHAchievementSet.achievements[idx].IsUnlocked();

                    bool locked = !unlocked.HasValue;

                    // Icons are spaced 186 apart across and 120 down. Source cells are 92-pixel
                    // tiles at a 93 pitch. Column 2, row 1 with topChoice 4 draws at (547, 295)
                    // from the tile at (187, 466).
                    sb.Draw(BHJournal.AchievementIcon, new Vector2(175+186*col,175+row*120),
                        new Rectangle(1+col*93,1+(row+topChoice)*93,92,92), clr, 0f,
                        new Vector2(46,46), 1f, SpriteEffects.None, 0.1f);
                    if (locked)
                    {
                        // The padlock is centred horizontally, its top 50 above the icon centre,
                        // drawn at half size.
                        sb.Draw(BHRoot.PadlockSystem, new Vector2(175 + 186 * col, 125 + 120 * row),
                         null, clr, 0, new Vector2(BHRoot.PadlockSystem.Width * 0.5f, 0), 0.5f, SpriteEffects.None, 0f);
                    }
                    idx++;
                }
            }

            bool currentUnlocked = BHAchievementSet.achievements[journalList.CurrentChoice].IsUnlocked().HasValue;
            // Shows the 1-based entry number, the title, then the unlocked text or the locked
            // text.
            sb.DrawString(GameObserver.ChallengeFont,
                        String.Format("{0}:  {1}\n{2}",
                            journalList.CurrentChoice+1,
                            BHAchievementSet.achievements[journalList.CurrentChoice].title,
                            currentUnlocked? BHAchievementSet.achievements[journalList.CurrentChoice].unlockedText : BHAchievementSet.achievements[journalList.CurrentChoice].lockedText),
                        new Vector2(80f, 500f), Color.White);

            DrawInstruction(ref sb);
            sb.End();

            base.Draw(gameTime);
        }
    }
}
