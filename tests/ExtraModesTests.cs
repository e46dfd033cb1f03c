/*
 * Drives the game through GameRunner key presses to check the Challenge and Extracurriculars
 * modes. Shop Smash, Tether-Barrel and Bash Ball play until a score appears or is recorded, and a
 * challenge is completed against the dummy. The challenge observer is also fed combo moves
 * directly, the score tally adds its bonuses, and every Bash Ball level sets up its balls. Most
 * loops press keys or step frames up to a fixed cap and stop early once a score or flag changes,
 * so a failure shows in the assert that follows rather than as a hang.
 */
using System;
using System.IO;
using System.Reflection;
using BattleHighLibrary.Stages;
using BattleHighLibraryTwo;
using CydeVex;
using CydeVex.Characters;
using CydeVex.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BattleHigh2.Tests
{
    // Challenge and Extracurriculars: full game only, so each test's own call leaves the trial.
    public class ExtraModesTests : FreshGameData
    {
        public ExtraModesTests()
        {
            // Turned off for each test; FreshGameData.Dispose sets it back to true afterwards.
            Guide.SimulateTrialMode = false;
            // BHMatchBalls.level is static and is set by the Bash Ball menu and by tests below.
            // Starting at -1 keeps one test's level from carrying into the next, and makes the
            // later check that the menu chose level 1 meaningful.
            BHMatchBalls.level = -1;
        }

        static GameRunner FullGame(BHModeType mode)
        {
            GameRunner run = new GameRunner();
            run.Press(Keys.Enter);
            run.ChooseMode(mode);
            return run;
        }

        // Character select (J: Jiro, palette A), stage select (J), then the loader builds the match.
        static T PickJiroAndStage<T>(GameRunner run) where T : BHMatch
        {
            run.WaitFor<BHCharSelect>();
            run.Press(Keys.J);
            run.WaitFor<BHStageSelect>();
            run.Press(Keys.J);
            // Returns the match the loader builds once stage select is done; T lets callers take
            // it as the minigame's own match class.
            return run.WaitFor<T>();
        }

        static void SetField(object owner, string name, object value)
        {
            // Looks the field up only on the runtime type's direct base class, so it reaches a
            // private instance field declared there, such as the car match's timer. If that class
            // does not declare the field, GetField gives null and SetValue throws.
            owner.GetType().BaseType.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, value);
        }

        [Fact]
        public void ExtracurricularsMinigamesStartAndPlayToTheirScore()
        {
            using (GameRunner run = FullGame(BHModeType.Extracurriculars))
            {
                // Shop Smash: one player hits the car until the clock runs out; the tally's total is recorded as the high score.
                BHSaveLoad.GameData.CarGameScores[BHCharSelect.JIRO_INDEX] = 0; // below any score (new data holds 100000000)
                run.Press(Keys.J);
                BHMatchCar car = PickJiroAndStage<BHMatchCar>(run);
                BHFighterBase jiro = GameRunner.Fighters(car)[0];
                // Up to 400 presses: in each block of 20, the first 5 are D and the other 15 are
                // I, stopping as soon as Jiro scores.
                for (int i = 0; i < 400 && jiro.Score == 0; i++)
                    run.Press(i % 20 < 5 ? Keys.D : Keys.I);
                Assert.True(jiro.Score > 0, "the car took no hit");
                // Cuts the clock to half a second so the round ends without waiting out its full
                // time, after which the game returns to character select.
                SetField(car, "timer", 0.5f);
                run.WaitFor<BHCharSelect>();
                // The record was set to 0 above, so this equality shows that the finished round
                // wrote Jiro's score.
                Assert.Equal(jiro.Score, BHSaveLoad.GameData.CarGameScores[BHCharSelect.JIRO_INDEX]);

                // Tether-Barrel: two players only; the second stands idle (the loader's fake input) while the first hits the barrel.
                run.Press(Keys.Back);
                run.WaitFor<BHMiniGameSelect>();
                run.Press(Keys.D);
                run.Press(Keys.J);
                run.WaitFor<BHCharSelect>();
                // Builds the Tether-Barrel match straight through MatchTests.LoadMatch with Jiro
                // and Shinji instead of through the select screens.
                jiro = GameRunner.Fighters(MatchTests.LoadMatch<BHMatchVolley>(run, BHModeType.ExVolley, BHCharSelect.JIRO_INDEX, BHCharSelect.SHINJI_INDEX))[0];
                for (int i = 0; i < 600 && jiro.Score == 0; i++)
                    run.Press(i % 20 < 5 ? Keys.D : Keys.I);
                Assert.True(jiro.Score > 0, "the barrel took no hit");

                // Bash Ball, level 1: the player bats balls until the final one ends the level and records its score.
                run.Game.Components.Clear();
                // Clearing all components drops the running barrel match without playing it out,
                // and a fresh minigame select is added in its place.
                run.Game.Components.Add(new BHMiniGameSelect(run.Game));
                run.Press(Keys.D);
                run.Press(Keys.D);
                run.Press(Keys.J);
                run.Press(Keys.S);
                run.Press(Keys.J);
                // Starts from the -1 set in the constructor, so this shows that the menu presses
                // above chose level 1.
                Assert.Equal(1, BHMatchBalls.level);
                // Zeroed so the equality below can only hold if the level's end recorded the
                // score.
                BHSaveLoad.GameData.BallGameScores[1] = 0;
                jiro = GameRunner.Fighters(PickJiroAndStage<BHMatchBalls>(run))[0];
                run.WaitFor<BHCharSelect>(Keys.I, Keys.U);
                Assert.True(jiro.Score > 0, "no ball was hit");
                Assert.Equal(jiro.Score, BHSaveLoad.GameData.BallGameScores[1]);
            }
        }

        [Fact]
        public void ChallengeComboIsCompletedAgainstTheDummyAndRecorded()
        {
            using (GameRunner run = FullGame(BHModeType.Challenge))
            {
                run.WaitFor<BHCharSelect>();
                run.Press(Keys.J); // player 1: Jiro; the same pad then picks the dummy
                PickJiroAndStage<BHMatch>(run);
                Assert.Equal(BHModeType.Challenge, BHMatch.observer.ModeType);
                bool[] done = BHSaveLoad.GameData.CharacterData[BHCharSelect.JIRO_INDEX].challengesCompleted;
                // done is the array inside GameData itself, so the loop sees a completion as soon
                // as it is recorded.
                for (int i = 0; i < 400 && !done[0]; i++)
                    run.Press(i % 20 < 5 ? Keys.D : Keys.U); // challenge 1: Light Punch
                Assert.True(done[0]);
                Assert.False(done[1]);
            }
        }

        [Fact]
        public void AChallengeCountsOnlyItsMovesInOrder()
        {
            using (GameRunner run = new GameRunner())
            {
                run.Press(Keys.Enter);
                BHFighterExtras jiro = run.Game.Content.Load<BHFighterExtras>(@"Characters\Jiro\PlayerData\JiroExtra");
                GameObserver observer = new GameObserver(BHModeType.Challenge, run.Game, jiro);
                bool[] done = BHSaveLoad.GameData.CharacterData[BHCharSelect.JIRO_INDEX].challengesCompleted;
                // Thirteen skips leave the observer on index 13, the fourteenth challenge.
                for (int i = 0; i < 13; i++)
                    observer.skipChallenge(true); // challenge 14: Light Punch, Projectile (Light)

                // After this first pair and 120 updates the challenge must still be open; only the
                // second pair below completes it.
                BHComboCounter.ChallengeComboList[0].AddRange(new[] { 1030, 124 });
                for (int i = 0; i < 120; i++)
                    observer.Update(new GameTime());
                Assert.False(done[13]);

                BHComboCounter.ChallengeComboList[0].AddRange(new[] { 1030, 124 }); // the combo's last move, then one more
                for (int i = 0; i < 120; i++)
                    observer.Update(new GameTime());
                Assert.True(done[13]);
                // Once the challenge is recorded, the combo list must be left empty.
                Assert.Empty(BHComboCounter.ChallengeComboList[0]);
            }
        }

        [Fact]
        public void BashBallEndsInItsTallyWhenTheBallsKnockThePlayerOut()
        {
            using (GameRunner run = new GameRunner())
            {
                run.Press(Keys.Enter);
                BHMatchBalls.level = 0;
                BHMatchBalls match = MatchTests.LoadMatch<BHMatchBalls>(run, BHModeType.ExBall, BHCharSelect.JIRO_INDEX, BHCharSelect.JIRO_INDEX);
                BHFighterBase jiro = GameRunner.Fighters(match)[0];
                // Steps single frames, at most 3000, until the match reports game play, so the
                // health change below lands during play.
                for (int i = 0; i < 3000 && !match.IsInGamePlay; i++)
                    run.Frames(1);
                jiro.Health = 1; // the next ball that hits him knocks him out
                run.WaitFor<BHCharSelect>();
                // Shows that a ball knocked Jiro out before the game reached character select.
                Assert.True(jiro.Health <= 0);
            }
        }

        [Fact]
        public void ScoreTallyCountsUpEachBonusAndHandsOnTheTotal()
        {
            using (GameRunner run = new GameRunner())
            {
                run.Press(Keys.Enter);
                BHScoreTallier tally = new BHScoreTallier(run.Game);
                ulong handedOn = 0;
                // Runs when the tally finishes and copies TotalScore, so the test can check what
                // was handed on.
                tally.finishAction = () => handedOn = tally.TotalScore;
                run.Game.Components.Add(tally);
                // The three amounts sum to 100 + 20000 + 3000000 = 3020100, the total asserted
                // below.
                tally.Start(100, 20000, 3000000, new BHInput(run.Game, PlayerIndex.One), null);
                for (int i = 0; i < 1000 && !tally.finished; i++)
                    run.Frames(1);
                Assert.True(tally.finished);
                Assert.Equal(3020100ul, handedOn);
                // The finished tally must have removed itself from Game.Components.
                Assert.DoesNotContain(tally, run.Game.Components);
            }
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(5)]
        [InlineData(6)]
        [InlineData(7)]
        public void EachBallLevelLoadsAndSetsUpItsBalls(int level)
        {
            using (GameRunner run = new GameRunner())
            {
                run.Press(Keys.Enter);
                BHMatchBalls.level = level;
                BHMatchBalls match = MatchTests.LoadMatch<BHMatchBalls>(run, BHModeType.ExBall, BHCharSelect.JIRO_INDEX, BHCharSelect.JIRO_INDEX);
                // Reads the match's private ball order through GameRunner.Field.
                BHBallParameters[] balls = (BHBallParameters[])GameRunner.Field(match, "_ballOrder");
                // The last entry must be the FINAL ball; the loop below checks only the ones
                // before it.
                Assert.Equal(BHMatchBalls.FINAL, balls[balls.Length - 1].textureName);
                for (int i = 0; i < balls.Length - 1; i++)
                {
                    // Each of these balls must start to the right of Jiro, with a non-empty box
                    // and an entry time above zero.
                    Assert.True(balls[i].position.X > GameRunner.Fighters(match)[0].Position.X, "ball " + i + " starts behind the player");
                    Assert.True(balls[i].boundingBox.Width > 0 && balls[i].entryTime > 0);
                }
            }
        }
    }
}
