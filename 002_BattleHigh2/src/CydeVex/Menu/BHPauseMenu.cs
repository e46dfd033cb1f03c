/*
 * Shows a pause overlay during a match as one shared component. Activate creates the instance on
 * first use, binds it to the pausing player's input and character, and rebuilds its menu, which
 * lists View Collisions only in Training mode. Activate does not add the instance to
 * Game.Components. Each Update reads that player's input to move the cursor and run the chosen
 * entry. Resume and Quit remove the component, while the two sub-pages only disable it and pass it
 * to the page they add. Draw lists the rows with the current one in white.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CydeVex.Characters;

namespace CydeVex.Menu
{
    public class BHPauseMenu : DrawableGameComponent
    {
        public static Texture2D PauseBoxTex;
        public static Rectangle PauseBoxRect;
        /// <summary>
        /// Static, so the toggle keeps its value across pauses and matches while the process runs;
        /// Activate does not reset it.
        /// </summary>
        public static bool ViewCollisions = false;

        /// <summary>
        /// Kept after Resume or Quit remove the component, so the next Activate reuses it rather
        /// than building a new one.
        /// </summary>
        static BHPauseMenu instance;

        /// <summary>
        /// Indexed by the choice values stored in menuList, not by row, so each text stays paired
        /// with its switch case in Update whichever rows are present.
        /// </summary>
        string[] PauseStrings = new string[] { "Resume", "Command List", "Button Configuration", "View Collisions", "Quit" };

        BHMenuList menuList;
        BHInput input;
        /// <summary>
        /// Passed on only to BHCommandListViewer when Command List is chosen.
        /// </summary>
        int charIndex;

        private BHPauseMenu(Game game)
            : base(game)
        {
        }

        public static BHPauseMenu GetInstance()
        {
            return instance;
        }

        public static void Activate(Game game, int charIndex, BHInput input)
        {
            if (instance == null)
                instance = new BHPauseMenu(game);
            instance.charIndex = charIndex;
            instance.input = input;
            instance.Enabled = true;
            // Each inner array is one row holding one choice value, and new int[1] is {0}.
            // Training gets choices 0 to 4 and other modes get 0, 1, 2 and 4, so outside Training
            // the fourth row is Quit and case 3 in Update can never be chosen.
            if (BHFighterBase.Match.modeType == BHModeType.Training)
                instance.menuList = new BHMenuList(new int[][] { new int[1], new int[] { 1 }, new int[] { 2 }, new int[] { 3 }, new int[] { 4 } }, true);
            else
                instance.menuList = new BHMenuList(new int[][] { new int[1], new int[] { 1 }, new int[] { 2 }, new int[] { 4 } }, true);
        }

        public override void Update(GameTime gameTime)
        {
            // While the guide is visible no input is read at all, but base.Update still runs.
            if (BHRoot.GuideIsVisible) { base.Update(gameTime); return; }
            // Refreshes this player's input before the press checks below read it.
            input.Update(gameTime);

            if (input.CheckGamePadPress(Buttons.DPadDown) || input.CheckThumbStickPress(true, true, true, -0.5f))
            {
                menuList.moveDown();
                // Volume is SFXVol scaled by 0.01, so a setting of 80 plays at 0.8. The up move
                // below differs only in the fourth argument, 0.25 instead of -0.25.
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, -0.25f, 0.0f);
            }
            if (input.CheckGamePadPress(Buttons.DPadUp) || input.CheckThumbStickPress(true, true, false, 0.5f))
            {
                menuList.moveUp();
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, 0.25f, 0.0f);
            }

            // B is tested first, so a frame with both B and A pressed resumes and runs no menu
            // entry.
            if (input.CheckGamePadPress(Buttons.B))
            {
                Resume();
            }
            else if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.Start))
            {
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, (float)(BHSaveLoad.GameData.SFXVol) * 0.01f, 0.0f, 0.0f);
                // CurrentChoice is the choice value of the row, not its position, which is why
                // Quit is case 4 even when it sits in the fourth row.
                switch (menuList.CurrentChoice)
                {
                    case 0:
                        Resume();
                        break;
                    case 1:
                        // Disabling stops this Update from reading input while the sub-page is up.
                        // Draw depends on Visible, not Enabled, so the pause box is still drawn
                        // beneath it.
                        this.Enabled = false;
                        Game.Components.Add(new BHCommandListViewer(Game, this, input, charIndex));
                        break;
                    case 2:
                        this.Enabled = false;
                        Game.Components.Add(new BHButtonConfigLayover(Game, this, input));
                        break;
                    case 3:
                        ViewCollisions = !ViewCollisions;
                        break;
                    case 4:
                        // Returns at once because the component has been removed and the match
                        // disposed, so base.Update is skipped.
                        QuitToMainMenu();
                        return;
                }
            }

            base.Update(gameTime);
        }

        private void Resume()
        {
            BHMatch.pause = false;
            BHSFXList.PauseResumeSFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList, false);
            // Only removes the component; the static instance survives for the next Activate.
            Game.Components.Remove(this);
        }

        private void QuitToMainMenu()
        {
            // The match is taken before removal and is disposed only after it has left the
            // component list and the main menu has been added.
            BHMatch match = BHFighterBase.Match;
            BHMatch.pause = false;
            Game.Components.Remove(this);
            Game.Components.Remove(match);
            Game.Components.Add(new BHMainMenu(Game));
            match.Dispose();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);

            sb.Draw(PauseBoxTex, PauseBoxRect, Color.White);

            // Rows are laid out 42 pixels apart, starting 30 below the box's top. Outside
            // Training, Quit (row 3) therefore sits at PauseBoxRect.Y + 156, 40 pixels in from the
            // box's left.
            for (int i = 0; i < menuList.Rows; i++)
            {
                int choice = menuList.GetColRow(i, 0);
                Color c = (menuList.CurrentChoice == choice) ? Color.White : Color.Gray;
                string text = PauseStrings[choice] + ((choice == 3) ? (ViewCollisions ? ":  On" : ":  Off") : "");
                sb.DrawString(BHRoot.fontMedium, text, new Vector2(PauseBoxRect.X + 40, PauseBoxRect.Y + 30 + 42 * i), c);
            }

            // Placed at a fixed (125, 580), not relative to PauseBoxRect, so it does not move with
            // the box.
            sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("Select_Exit_A", input.UsingAlternateKeyboard),
                new Vector2(125, 580), Color.White);

            sb.End();
            base.Draw(gameTime);
        }
    }
}
