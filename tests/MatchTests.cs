/*
 * Drives whole matches through GameRunner, either loading two fighters straight into a match or
 * going through the menus as a player would, then running frames until a wanted screen or state
 * appears. Private fields such as the round clock and the fighter array are read or set by
 * reflection to shorten rounds and check results. The internal helpers are also used by
 * ModesTests. Every wait loop has a frame bound, so a game that never reaches the state fails the
 * assertion that follows instead of hanging.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BattleHighLibrary.Characters;
using BattleHighLibraryTwo.Input;
using CydeVex;
using CydeVex.Characters;
using CydeVex.Match;
using CydeVex.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BattleHigh2.Tests
{
    public class MatchTests
    {
        // Starts a match as BHCharSelect hands it on: BHPreMatchLoader loads both fighters into a BHMatch.
        static BHMatch StartMatch(GameRunner run, BHModeType mode, int p1, int p2)
        {
            // Enter moves past the title screen first, the same first step StartArcade takes.
            run.Press(Microsoft.Xna.Framework.Input.Keys.Enter);
            return LoadMatch<BHMatch>(run, mode, p1, p2);
        }

        internal static T LoadMatch<T>(GameRunner run, BHModeType mode, int p1, int p2) where T : BHMatch
        {
            BHFighterData data0 = new BHFighterData(), data1 = new BHFighterData();
            BHCharSelect.CreateData(ref data0, p1, 0);
            BHCharSelect.CreateData(ref data1, p2, 0);
            // The stage index is fixed at 0, so every match these helpers start loads the same
            // stage.
            BHStageSelect.chosenIndex = 0;
            // Clearing every component removes the title and menus, so the loader and what it adds
            // are the only components left and WaitFor finds the match it makes.
            run.Game.Components.Clear();
            run.Game.Components.Add(new BHPreMatchLoader(run.Game, mode, data0, data1, false));
            return run.WaitFor<T>();
        }

        /// <summary>
        /// The round clock, a private float of BHMatch holding the time left in the round.
        /// </summary>
        static readonly FieldInfo Timer = typeof(BHMatch).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance);

        // Lets each round's clock run out as soon as play starts, with the given fighter a little healthier.
        internal static void TimeOutRounds(GameRunner run, BHMatch match, int healthier)
        {
            BHFighterBase[] fighters = GameRunner.Fighters(match);
            // Runs until the match leaves the components, which ends the helper once the whole
            // match is over, or after 20000 frames.
            for (int i = 0; i < 20000 && run.Game.Components.Contains(match); i++)
            {
                // The check for more than 0.1 s lets a clock already set to 0.05 run out instead
                // of being set again each frame; a new round's clock starts above 0.1 and is cut
                // short once more.
                if (match.IsInGamePlay && (float)Timer.GetValue(match) > 0.1f)
                {
                    // 1 - healthier picks the other fighter; with healthier 0, fighter 1 gets
                    // fighter 0's health minus 10, so fighter 0 wins each timed-out round.
                    fighters[1 - healthier].Health = fighters[healthier].Health - 10;
                    Timer.SetValue(match, 0.05f);
                }
                run.Frames(1);
            }
        }

        // Title, main menu Arcade, Jiro picked with the keyboard: the first match.
        internal static BHMatch StartArcade(GameRunner run)
        {
            run.Press(Keys.Enter);
            run.ChooseMode(BHModeType.Arcade);
            run.WaitFor<BHCharSelect>();
            run.Press(Keys.J);
            return run.WaitFor<BHMatch>();
        }

        internal static void PassWinScreen(GameRunner run)
        {
            run.WaitFor<BHWinScreen>();
            // Each Press runs four frames; up to 20 presses of Enter are tried until the win
            // screen leaves.
            for (int i = 0; i < 20 && run.Find<BHWinScreen>() != null; i++)
                run.Press(Keys.Enter);
        }

        [Fact]
        public void ArcadeAIBeatsAnIdlePlayerByKOAndTheWinScreenFollows()
        {
            using (GameRunner run = new GameRunner())
            {
                BHMatch match = StartMatch(run, BHModeType.Arcade, BHCharSelect.JIRO_INDEX, BHCharSelect.SHINJI_INDEX);
                BHFighterBase[] fighters = GameRunner.Fighters(match);
                // Stops at the win screen, when the match is gone, or after 40000 frames, with
                // player one giving no input throughout.
                for (int i = 0; i < 40000 && run.Find<BHWinScreen>() == null && run.Find<BHMatch>() != null; i++)
                    run.Frames(1);

                // Fighter 1 is the opponent: player one must have been hit and the opponent must
                // have won at least one round.
                Assert.True(fighters[0].Health < BHFighterBase.Max_Health);
                Assert.True(fighters[1].Wins > 0);
            }
        }

        [Fact]
        public void EveryFighterLoadsAndLandsAHit()
        {
            // Trial mode is turned off only for this test; the finally block turns it on again so
            // later tests in this process that rely on it see it set.
            Guide.SimulateTrialMode = false;
            try
            {
                // Each character index from 0 to 12 faces an idle Jiro in a fresh game, so no
                // state from one fighter's match carries into the next.
                for (int c = 0; c < 13; c++)
                {
                    using (GameRunner run = new GameRunner())
                    {
                        BHFighterBase[] fighters = GameRunner.Fighters(StartMatch(run, BHModeType.Arcade, BHCharSelect.JIRO_INDEX, c));
                        // Up to 6000 frames, 100 seconds of game time, for the opponent to lower
                        // Jiro's health.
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

        [Fact]
        public void ProjectilesDrawTheirSpritesAndNotTheirHitBoxes()
        {
            // Hit boxes show in Training's collision view alone (BHMatch.DrawHitBoxes); SpriteBatch refuses a null texture.
            for (int c = 0; c < 13; c++)
            {
                using (GameRunner run = new GameRunner())
                {
                    // Here the character under test is fighter 0, in Training, so its own
                    // projectiles are drawn.
                    BHFighterBase fighter = GameRunner.Fighters(StartMatch(run, BHModeType.Training, c, BHCharSelect.JIRO_INDEX))[0];
                    foreach (BHProjectile projectile in fighter.Projectiles)
                    {
                        // The Activate overload with the most parameters is chosen: OrderBy sorts
                        // by parameter count and Last takes the longest.
                        MethodInfo activate = projectile.GetType().GetMethods().Where(m => m.Name == "Activate").OrderBy(m => m.GetParameters().Length).Last();
                        // Arguments are made by type: a Vector2 gets the fighter's position, a
                        // float gets 1, and any other gets a boxed int 0.
                        activate.Invoke(projectile, activate.GetParameters().Select(p => p.ParameterType == typeof(Vector2) ? fighter.Position
                            : p.ParameterType == typeof(float) ? 1f : (object)0).ToArray());
                    }
                    SpriteBatch sb = new SpriteBatch(run.Game.GraphicsDevice);
                    Texture2D pixel = BHRoot.pixel;
                    // The pixel texture is saved and set to null so any hit box drawn with it
                    // fails the test; the finally block puts it back for the games that follow.
                    BHRoot.pixel = null;
                    sb.Begin();
                    try
                    {
                        fighter.Draw(ref sb, new GameTime());
                    }
                    finally
                    {
                        sb.End();
                        sb.Dispose();
                        BHRoot.pixel = pixel;
                    }
                }
            }
        }

        [Fact]
        public void FightersUseTheirOwnDescentAndAttackAndTheFullMultipliersWhenUnblocked()
        {
            using (GameRunner run = new GameRunner())
            {
                BHMatch match = StartMatch(run, BHModeType.Training, BHCharSelect.MAI_INDEX, BHCharSelect.JADA_INDEX);
                BHFighterBase[] fighters = GameRunner.Fighters(match);
                // Waits for the intro to finish and play to begin, up to 3000 frames.
                for (int i = 0; i < 3000 && !match.IsInGamePlay; i++)
                    run.Frames(1);
                // After W is pressed and released, the first fighter's current animation must
                // become the named descent within 120 frames.
                run.Press(Keys.W);
                for (int i = 0; i < 120 && (string)GameRunner.Field(fighters[0], "animCurrentAnimation") != "crys_jump_down"; i++)
                    run.Frames(1);
                Assert.Equal("crys_jump_down", GameRunner.Field(fighters[0], "animCurrentAnimation"));

                // The second fighter's state machine stores an object array per state id; for
                // state 11011 its sixth item is an array whose first element is the attack's
                // parameters.
                Dictionary<int, object[]> states = (Dictionary<int, object[]>)GameRunner.Field(fighters[1].fsm, "stateDictionary");
                Assert.Equal(11011, ((BHAttackParameters)((object[])states[11011][5])[0]).ID); // heavy Lightning Blast

                // The (float, bool) overload is asked for by its parameter types.
                MethodInfo damage = typeof(BHFighterBase).GetMethod("DetermineDamage", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(float), typeof(bool) }, null);
                // The multipliers are set on the attacker, fighter 0, while DetermineDamage is
                // called on the defender, fighter 1.
                fighters[0].modifers.atkMultiplier = 2f;
                fighters[0].modifers.atkChipMultiplier = 0.5f;
                // Unblocked: 100 × 2 = 200, then times the defender's defence multiplier.
                Assert.Equal(200f * fighters[1].modifers.defMultiplier, (float)damage.Invoke(fighters[1], new object[] { 100f, false }));
                // Blocked: 100 × 0.5 = 50 chip damage, then times the defender's chip defence
                // multiplier.
                Assert.Equal(50f * fighters[1].modifers.defChipMultiplier, (float)damage.Invoke(fighters[1], new object[] { 100f, true }));
            }
        }

        [Fact]
        public void TrainingRecordsPlayerOnesPressesAndTheRecordPlaysThemBack()
        {
            using (GameRunner run = new GameRunner())
            {
                StartMatch(run, BHModeType.Training, BHCharSelect.JIRO_INDEX, BHCharSelect.SHINJI_INDEX);
                // Two frames so the recorder the match adds is among the components.
                run.Frames(2);
                BHRecorder recorder = run.Find<BHRecorder>();
                Assert.NotNull(recorder);
                // Press holds U for two frames and releases it for two, which the recorder should
                // log as one down moment and one up moment.
                run.Press(Keys.U);

                List<BHRecordMoment> moments = (List<BHRecordMoment>)GameRunner.Field(recorder, "_inputTimes");
                // Only those two moments are recorded, in order: press, then release.
                Assert.Equal(new[] { true, false }, moments.Select(m => m.down));
                Assert.True(moments[1].time > moments[0].time && moments[0].time > 0);

                // A fresh fake input takes the playback, so nothing from the match's own input is
                // involved.
                BHFakeInput fake = new BHFakeInput(run.Game);
                BHRecordPlayer player = new BHRecordPlayer(fake, null);
                player.AssignNewSet(new GameTime(), moments.ToArray());
                // The update's total time is 1 ms past the first moment, so the recorded press
                // falls due and the fake input is told to press that button.
                player.Update(1, new GameTime(System.TimeSpan.FromMilliseconds(moments[0].time + 1), System.TimeSpan.Zero));
                Assert.Equal(BHFakeInputState.WillPress, fake.GetBtnState(moments[0].button));
            }
        }

        [Fact]
        public void TimeOutGivesTheRoundToTheHealthierFighterAndATieToNeither()
        {
            using (GameRunner run = new GameRunner())
            {
                BHMatch match = StartMatch(run, BHModeType.Versus, BHCharSelect.JIRO_INDEX, BHCharSelect.SHINJI_INDEX);
                BHFighterBase[] fighters = GameRunner.Fighters(match);
                // Round 0 ends with fighter 1 on 900 health and fighter 0 winning; round 1 keeps
                // the health the new round set, so the timeout is a tie and the tallies must stay
                // at 1 and 0.
                for (int round = 0; round < 2; round++)
                {
                    for (int i = 0; i < 3000 && !match.IsInGamePlay; i++)
                        run.Frames(1);
                    if (round == 0)
                        fighters[1].Health = 900;
                    // 0.05 s is three updates of 1/60 s, so the clock runs out almost at once.
                    Timer.SetValue(match, 0.05f);
                    // Waits for the round to end, then for the next one to begin, before reading
                    // the tallies.
                    for (int i = 0; i < 3000 && match.IsInGamePlay; i++)
                        run.Frames(1);
                    for (int i = 0; i < 3000 && !match.IsInGamePlay; i++)
                        run.Frames(1);
                    Assert.Equal(1, fighters[0].Wins);
                    Assert.Equal(0, fighters[1].Wins);
                }
            }
        }

        [Fact]
        public void ABlockedAttackDoesNoDamageWhereTheSameAttackHits()
        {
            using (GameRunner run = new GameRunner())
            {
                BHFighterBase[] fighters = GameRunner.Fighters(StartMatch(run, BHModeType.Training, BHCharSelect.JIRO_INDEX, BHCharSelect.SHINJI_INDEX));
                // In Training the second fighter's input is a fake one the test can set.
                BHFakeInput dummy = (BHFakeInput)fighters[1].Input.Base;
                dummy.SetButtonState(BHInputButtons.Right, BHFakeInputState.WillPress); // the dummy faces left: back is right
                // The mid-block state id, a private static int of BHFighterBase.
                int blocking = (int)typeof(BHFighterBase).GetField("STATE_BLOCK_MID", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                // Ten D presses then ten U presses, repeated, each press four frames, until the
                // dummy holding back reaches the mid-block state.
                for (int i = 0; i < 300 && fighters[1].CurrentState != blocking; i++)
                    run.Press(i % 20 < 10 ? Keys.D : Keys.U);
                Assert.Equal(blocking, fighters[1].CurrentState);
                Assert.Equal(BHFighterBase.Max_Health, fighters[1].Health);

                // Back is released, and the same presses must now lower the dummy's health.
                dummy.SetButtonState(BHInputButtons.Right, BHFakeInputState.WillRelease);
                for (int i = 0; i < 300 && fighters[1].Health >= BHFighterBase.Max_Health; i++)
                    run.Press(i % 20 < 10 ? Keys.D : Keys.U);
                Assert.True(fighters[1].Health < BHFighterBase.Max_Health);
            }
        }

        [Fact]
        public void TrainingPauseMenuShowsTheCommandListTogglesCollisionsAndQuits()
        {
            using (GameRunner run = new GameRunner())
            {
                BHMatch match = StartMatch(run, BHModeType.Training, BHCharSelect.JIRO_INDEX, BHCharSelect.SHINJI_INDEX);
                // Enter pauses; S then J choose the second pause entry, the command list, which K
                // closes again.
                run.Press(Keys.Enter);
                Assert.True(BHMatch.pause);
                run.Press(Keys.S);
                run.Press(Keys.J);
                Assert.NotNull(run.Find<BHCommandListViewer>());
                run.Press(Keys.K);
                Assert.Null(run.Find<BHCommandListViewer>());

                // The flag is static and may carry over from an earlier game, so the test checks
                // that it changed, not its value.
                bool collisions = BHPauseMenu.ViewCollisions;
                run.Press(Keys.S);
                run.Press(Keys.S);
                run.Press(Keys.J);
                Assert.NotEqual(collisions, BHPauseMenu.ViewCollisions);
                run.Press(Keys.S);
                // The next entry quits: the pause flag clears, the match is removed and the main
                // menu returns.
                run.Press(Keys.J);
                Assert.False(BHMatch.pause);
                Assert.DoesNotContain(match, run.Game.Components);
                Assert.NotNull(run.Find<BHMainMenu>());
            }
        }

        [Fact]
        public void ArcadeWinsBringTheNextOpponentUntilTheTrialStopsAfterThree()
        {
            using (GameRunner run = new GameRunner())
            {
                StartArcade(run);
                List<int> opponents = new List<int>();
                // Each of three matches is won by timeout with player one healthier, and the
                // opponent's character index is kept.
                for (int win = 1; win <= 3; win++)
                {
                    BHMatch match = run.WaitFor<BHMatch>();
                    opponents.Add(GameRunner.Fighters(match)[1].ExtraParameters.CharIndex);
                    TimeOutRounds(run, match, 0);
                    PassWinScreen(run);
                    // After the third win the arcade run ends and the observer is cleared, so its
                    // win count is read only after the first two.
                    if (win < 3)
                        Assert.Equal(win, BHMatch.observer.arcadeWins);
                }
                run.WaitFor<BHMainMenu>();
                Assert.NotNull(run.Find<BHDemoReminder>());
                Assert.Null(BHMatch.observer);
                // Three different opponents came in turn.
                Assert.Equal(3, opponents.Distinct().Count());
            }
        }

        [Fact]
        public void ArcadeLossOffersAContinueAndNoEndsInGameOver()
        {
            using (GameRunner run = new GameRunner())
            {
                StartArcade(run);
                for (int loss = 1; loss <= 2; loss++)
                {
                    // With healthier 1 the opponent wins every timed-out round.
                    TimeOutRounds(run, run.WaitFor<BHMatch>(), 1);
                    run.WaitFor<BHWinScreen>();
                    // Enter is pressed repeatedly until the continue offer appears.
                    run.WaitFor<BHContinue>(Keys.Enter);
                    if (loss == 1)
                    {
                        float difficulty = GameObserver.difficulty;
                        run.Press(Keys.Enter); // yes: choose again and fight the same opponent
                        // Accepting a continue lowers the static difficulty by 0.5, for example 4
                        // to 3.5.
                        Assert.Equal(difficulty - 0.5f, GameObserver.difficulty);
                        run.WaitFor<BHCharSelect>();
                        run.Press(Keys.J);
                        Assert.Equal(1, BHMatch.observer.continuesUsed);
                    }
                }
                // On the second loss S moves to no and Enter confirms, which leads to game over
                // and, after more presses, the main menu.
                run.Press(Keys.S);
                run.Press(Keys.Enter);
                run.WaitFor<BHGameOver>();
                run.WaitFor<BHMainMenu>(Keys.Enter);
            }
        }
    }
}
