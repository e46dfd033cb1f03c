/*
 * Runs the game through GameRunner and checks which title and main menu screens are present after
 * each key press or mode choice. One test checks a menu grid's movement around empty cells on its
 * own, without running the game.
 */
using CydeVex;
using CydeVex.Menu;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BattleHigh2.Tests
{
    public class TitleAndMenuTests
    {
        [Fact]
        public void EnterAtTheTitleOpensTheMainMenuWithKeyboardPlay()
        {
            using (GameRunner run = new GameRunner())
            {
                Assert.NotNull(run.Find<BHSplashScreen>());
                run.Press(Keys.Enter);

                Assert.Null(run.Find<BHSplashScreen>());
                Assert.NotNull(run.Find<BHMainMenu>());
                Assert.Equal(false, BHRoot.usingAlternateKeyboard);
            }
        }

        [Fact]
        public void MainMenuOpensOptionsShowsTheDemoReminderForChallengeAndExits()
        {
            using (GameRunner run = new GameRunner())
            {
                // Choosing Challenge is expected to add the demo reminder while the main menu
                // stays, whereas Options replaces the main menu.
                run.Press(Keys.Enter);
                run.ChooseMode(BHModeType.Challenge);
                Assert.NotNull(run.Find<BHDemoReminder>());
                Assert.NotNull(run.Find<BHMainMenu>());

                run.ChooseMode(BHModeType.Options);
                Assert.Null(run.Find<BHMainMenu>());
                Assert.NotNull(run.Find<BHOptionsMenu>());
            }
        }

        [Fact]
        public void ANonLoopingListKeepsItsChoiceWhenOnlyEmptyCellsLieThatWay()
        {
            int empty = BHMenuList.EmptyChoice;
            // Three rows of two cells, with empty cells down the left and across the last row.
            // After moveDown the choice is 2, and moveLeft meets only an empty cell, so the choice
            // is expected to stay at 2.
            BHMenuList list = new BHMenuList(new[] { new[] { empty, 1 }, new[] { empty, 2 }, new[] { empty, empty } }, false, 1, 1);
            list.moveDown();
            Assert.Equal(2, list.CurrentChoice);
            list.moveLeft();
            Assert.Equal(2, list.CurrentChoice);
        }

        [Fact]
        public void ExitFromTheMainMenuEndsTheGame()
        {
            using (GameRunner run = new GameRunner())
            {
                run.Press(Keys.Enter);
                run.ChooseMode(BHModeType.Exit);
                Assert.True(run.Exited);
            }
        }
    }
}
