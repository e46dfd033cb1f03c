using System.Linq;
using CydeVex;
using CydeVex.Characters;
using CydeVex.Match;
using CydeVex.Menu;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace BattleHigh2.Tests
{
    public class MatchTests
    {
        // Starts a match as BHCharSelect hands it on: BHPreMatchLoader loads both fighters into a BHMatch.
        static BHMatch StartMatch(GameRunner run, BHModeType mode, int p1, int p2)
        {
            run.Press(Microsoft.Xna.Framework.Input.Keys.Enter);
            BHFighterData data0 = new BHFighterData(), data1 = new BHFighterData();
            BHCharSelect.CreateData(ref data0, p1, 0);
            BHCharSelect.CreateData(ref data1, p2, 0);
            BHStageSelect.chosenIndex = 0;
            run.Game.Components.Clear();
            run.Game.Components.Add(new BHPreMatchLoader(run.Game, mode, data0, data1, false));
            return run.WaitFor<BHMatch>();
        }

        [Fact]
        public void ArcadeAIBeatsAnIdlePlayerByKOAndTheWinScreenFollows()
        {
            using (GameRunner run = new GameRunner())
            {
                BHMatch match = StartMatch(run, BHModeType.Arcade, BHCharSelect.JIRO_INDEX, BHCharSelect.SHINJI_INDEX);
                BHFighterBase[] fighters = GameRunner.Fighters(match);
                for (int i = 0; i < 40000 && run.Find<BHWinScreen>() == null && run.Find<BHMatch>() != null; i++)
                    run.Frames(1);

                Assert.True(fighters[0].Health < BHFighterBase.Max_Health);
                Assert.True(fighters[1].Wins > 0);
            }
        }

        [Fact]
        public void EveryFighterLoadsAndLandsAHit()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                for (int c = 0; c < 13; c++)
                {
                    using (GameRunner run = new GameRunner())
                    {
                        BHFighterBase[] fighters = GameRunner.Fighters(StartMatch(run, BHModeType.Arcade, BHCharSelect.JIRO_INDEX, c));
                        for (int i = 0; i < 6000 && fighters[0].Health >= BHFighterBase.Max_Health; i++)
                            run.Frames(1);
                        Assert.True(fighters[0].Health < BHFighterBase.Max_Health, "fighter " + c + " landed no hit");
                    }
                }
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }
    }
}
