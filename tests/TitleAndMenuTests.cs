using CydeVex;
using CydeVex.Menu;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BattleHigh2.Tests
{
    public class TitleAndMenuTests
    {
        static void ChooseMode(GameRunner run, BHModeType mode)
        {
            BHMenuList modes = (BHMenuList)GameRunner.Field(run.Find<BHMainMenu>(), "modeList");
            for (int i = 0; i < 20 && modes.CurrentChoice != (int)mode; i++)
                run.Press(Keys.S);
            Assert.Equal((int)mode, modes.CurrentChoice);
            run.Press(Keys.Enter);
        }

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
                run.Press(Keys.Enter);
                ChooseMode(run, BHModeType.Challenge);
                Assert.NotNull(run.Find<BHDemoReminder>());
                Assert.NotNull(run.Find<BHMainMenu>());

                ChooseMode(run, BHModeType.Options);
                Assert.Null(run.Find<BHMainMenu>());
                Assert.NotNull(run.Find<BHOptionsMenu>());
            }
        }

        [Fact]
        public void ExitFromTheMainMenuEndsTheGame()
        {
            using (GameRunner run = new GameRunner())
            {
                run.Press(Keys.Enter);
                ChooseMode(run, BHModeType.Exit);
                Assert.True(run.Exited);
            }
        }
    }
}
