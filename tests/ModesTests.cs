/*
 * Walks the non-fight modes of the main menu through GameRunner: options saved and loaded, journal
 * entries, the first-start popup, the trial's demo reminder, and the end of a full arcade run. The
 * constructor clears statics an earlier game may have left set, and Dispose restores player one's
 * button map from the defaults before the base Dispose, so a changed button setup does not reach
 * later tests. Storage requests are waited on by polling a private flag between steps.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using CydeVex;
using CydeVex.Characters;
using CydeVex.Menu;
using BattleHighLibraryTwo.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BattleHigh2.Tests
{
    public class ModesTests : FreshGameData
    {
        public ModesTests()
        {
            // A program starts with empty statics; clear what an earlier game of this test process left there.
            BHJournal.AchievementIcon = null;
            // Instance is reset through reflection, so the next game starts without a popup
            // manager.
            typeof(BHPopupManager).GetProperty("Instance").SetValue(null, null);
        }

        public override void Dispose()
        {
            // Copies each default button back into player one's dictionary, undoing the options
            // test's button change.
            foreach (Buttons b in BHInput.DefaultInputDict.Keys)
                BHInput.InputDictionaries[0][b] = BHInput.DefaultInputDict[b];
            base.Dispose();
        }

        /// <summary>
        /// Moves down with S, up to 20 times, until the list shows the choice, then presses the
        /// given key.
        /// </summary>
        static void Choose(GameRunner run, BHMenuList list, int choice, Keys key)
        {
            for (int i = 0; i < 20 && list.CurrentChoice != choice; i++)
                run.Press(Keys.S);
            Assert.Equal(choice, list.CurrentChoice);
            run.Press(key);
        }

        static void WaitForStorage()
        {
            // Waits up to five seconds in 10 ms sleeps while a storage request is pending; no
            // frames run meanwhile.
            for (int i = 0; i < 500 && (bool)GameRunner.Field(BHRoot.GlobalSaveLoad, "deviceRequest"); i++)
                Thread.Sleep(10);
        }

        [Fact]
        public void OptionsChangesAreKeptBySavingAndLoadedBackInTheFullGame()
        {
            Guide.SimulateTrialMode = false; // a trial loads new data, keeping nothing
            using (GameRunner run = new GameRunner())
            {
                run.Press(Keys.Enter);
                BHRoot.ControllingPlayer = PlayerIndex.One; // the signed-in profile, as a gamepad player; keyboard play (One + 10) may not save
                run.ChooseMode(BHModeType.Options);
                BHMenuList list = (BHMenuList)GameRunner.Field(run.Find<BHOptionsMenu>(), "menuList");
                // Loading first gives data in memory before anything is changed.
                Choose(run, list, 6, Keys.J); // Load: no file yet, new data
                WaitForStorage();

                Choose(run, list, 0, Keys.D); // Difficulty 4 -> 5
                Choose(run, list, 1, Keys.A); // Round Time 99 -> 75
                Choose(run, list, 3, Keys.D); // Music Volume 50 -> 51
                Choose(run, list, 2, Keys.J); // Button Configuration: A (J) becomes Light Punch
                Assert.NotNull(run.Find<BHButtonConfigLayover>());
                run.Press(Keys.J);
                run.Press(Keys.Back);
                Assert.Null(run.Find<BHButtonConfigLayover>());
                Choose(run, list, 5, Keys.J); // Save
                WaitForStorage();

                // Reset returns the music volume to 50, so the values checked after Load must come
                // from the saved file.
                Choose(run, list, 7, Keys.J); // Reset
                Assert.Equal(50, BHSaveLoad.GameData.BGMVol);
                Choose(run, list, 6, Keys.J); // Load
                WaitForStorage();
                Assert.Equal(5f, BHSaveLoad.GameData.Difficulty);
                Assert.Equal(75f, BHSaveLoad.GameData.RoundTimer);
                Assert.Equal(51, BHSaveLoad.GameData.BGMVol);
                Assert.Equal(BHInputButtons.LPunch, BHSaveLoad.GameData.AInput[0]);

                // Credits takes the options menu's place, and K brings the options menu back.
                Choose(run, list, 8, Keys.J); // Credits, then back
                Assert.NotNull(run.Find<BHCredits>());
                Assert.Null(run.Find<BHOptionsMenu>());
                run.Press(Keys.K);
                Assert.Null(run.Find<BHCredits>());
                Assert.NotNull(run.Find<BHOptionsMenu>());
            }
        }

        [Fact]
        public void JournalOpensItsImageBackstoryAndEndingInTheFullGame()
        {
            Guide.SimulateTrialMode = false;
            using (GameRunner run = new GameRunner())
            {
                run.Press(Keys.Enter);
                // These flags are set to false, not left null; the dream-match check further down
                // tests HasValue alone.
                BHSaveLoad.GameData.CharacterData[0].usedOnce.unlocked = false; // Jiro played: his backstory
                BHSaveLoad.GameData.CharacterData[0].completedArcade.unlocked = false; // his arcade done: his ending
                run.ChooseMode(BHModeType.Journal);
                Assert.NotNull(run.Find<BHJournal>());

                run.Press(Keys.Enter); // entry 1, Welcome: an image
                Assert.NotNull(run.Find<BHImageViewer>());
                run.Press(Keys.K);
                Assert.Null(run.Find<BHImageViewer>());
                run.Press(Keys.D);
                run.Press(Keys.Enter); // entry 2: Jiro's backstory
                Assert.NotNull(run.Find<BHBackstory>());
                run.Press(Keys.K);
                Assert.Null(run.Find<BHBackstory>());
                run.Press(Keys.D);
                run.Press(Keys.Enter); // entry 3: Jiro's ending video
                Assert.NotNull(run.Find<BHEnding>());
                run.Press(Keys.K);
                Assert.Null(run.Find<BHEnding>());
                // D only moved the cursor, so the dream-match ending's flag still has no value.
                Assert.False(BHSaveLoad.GameData.CharacterData[0].completedArcadeDreamMatch.unlocked.HasValue); // D moved the cursor only

                run.Press(Keys.K);
                Assert.Null(run.Find<BHJournal>());
                Assert.NotNull(run.Find<BHMainMenu>());

                // Ten frames let it start before K closes it.
                run.Game.Components.Add(new BHEnding(run.Game, "Nobody", true)); // an ending whose video is not made yet: its text
                run.Frames(10);
                run.Press(Keys.K);
                Assert.Null(run.Find<BHEnding>());
            }
        }

        [Fact]
        public void FirstStartOfTheFullGameRecordsTheWelcomeEntryAndShowsItsPopup()
        {
            Guide.SimulateTrialMode = false;
            using (GameRunner run = new GameRunner())
            {
                run.Press(Keys.Enter);
                // The first Enter records the Welcome entry and shows its popup.
                Assert.True(BHSaveLoad.GameData.playedBattleHigh.unlocked.Value);
                BHPopupManager popup = run.Find<BHPopupManager>();
                Assert.True(popup.Visible);
                Assert.Equal("Journal Entry Written!\nWelcome", ((PopupSet)GameRunner.Field(popup, "_currentSet")).text);
                // After 200 frames, about 3.3 seconds, the popup is hidden.
                run.Frames(200);
                Assert.False(popup.Visible);
            }
        }

        [Fact]
        public void InTrialJournalAndExtracurricularsShowTheDemoReminder()
        {
            using (GameRunner run = new GameRunner())
            {
                run.Press(Keys.Enter);
                // Trial mode is not turned off in this test, so both modes show the reminder over
                // the main menu.
                foreach (BHModeType mode in new[] { BHModeType.Journal, BHModeType.Extracurriculars })
                {
                    run.ChooseMode(mode);
                    Assert.NotNull(run.Find<BHDemoReminder>());
                    Assert.NotNull(run.Find<BHMainMenu>());
                    // The reminder must go by itself within 300 frames, with no key pressed.
                    for (int i = 0; i < 300 && run.Find<BHDemoReminder>() != null; i++)
                        run.Frames(1);
                    Assert.Null(run.Find<BHDemoReminder>());
                }
                // Neither mode opened its own screen.
                Assert.Null(run.Find<BHJournal>());
                Assert.Null(run.Find<BHMiniGameSelect>());
            }
        }

        [Fact]
        public void ArcadeEndsWithTheFightersEndingAndCreditsAfterTheSeventhWinInTheFullGame()
        {
            Guide.SimulateTrialMode = false;
            using (GameRunner run = new GameRunner())
            {
                BHMatch match = MatchTests.StartArcade(run);
                ((int[])GameRunner.Field(BHMatch.observer, "_wins"))[2] = 6; // as if the first six opponents were beaten
                // One match won by timeout, with player one healthier, is that last win.
                MatchTests.TimeOutRounds(run, match, 0);
                MatchTests.PassWinScreen(run);

                run.WaitFor<BHEnding>();
                Assert.True(BHSaveLoad.GameData.CharacterData[BHCharSelect.JIRO_INDEX].completedArcade.unlocked.HasValue);
                // Enter is pressed repeatedly until the credits follow the ending.
                run.WaitFor<BHCredits>(Keys.Enter);
            }
        }
    }
}
