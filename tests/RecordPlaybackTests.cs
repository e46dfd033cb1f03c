/*
 * Drives a record player against a fake input with chosen game times. It checks that recorded
 * moments are pressed when they fall due, that Left is mirrored for side -1, that a paused update
 * holds a moment back, and that the player reports finishing and goes inactive. A second test
 * checks the fake input's state step.
 */
using System;
using BattleHighLibraryTwo.Input;
using CydeVex;
using CydeVex.Characters;
using CydeVex.Match;
using Microsoft.Xna.Framework;
using Xunit;

namespace BattleHigh2.Tests
{
    public class RecordPlaybackTests
    {
        /// <summary>
        /// Builds a frame time whose total is ms and whose elapsed part is a fixed 16 ms, so each
        /// Update call sees a chosen clock.
        /// </summary>
        static GameTime At(double ms)
        {
            return new GameTime(TimeSpan.FromMilliseconds(ms), TimeSpan.FromMilliseconds(16));
        }

        [Fact]
        public void RecordPlayerPressesEachMomentAtItsTimeMirroredByTheSideAndFinishes()
        {
            BHFakeInput input = new BHFakeInput(null);
            BHRecordPlayer player = new BHRecordPlayer(input, null);
            bool finished = false;
            player.finishAttack = () => finished = true;
            player.AssignNewSet(At(1000), new[] {
                new BHRecordMoment { button = BHInputButtons.Left, down = true, time = 0 },
                new BHRecordMoment { button = BHInputButtons.LPunch, down = true, time = 100 } });

            // The set began at 1000, so at 1050 only the moment at offset 0 is due, and with side
            // -1 its Left is expected to arrive as Right.
            player.Update(-1, At(1050));
            Assert.Equal(BHFakeInputState.WillPress, input.GetBtnState(BHInputButtons.Right));
            Assert.Equal(BHFakeInputState.Up, input.GetBtnState(BHInputButtons.LPunch));
            Assert.True(player.Active);

            BHMatch.pause = true;
            // An update made while paused is expected to hold the 100 ms moment back, so LPunch is
            // still up at 1100 after unpausing and is pressed only by 1150.
            player.Update(-1, At(1100));
            BHMatch.pause = false;
            player.Update(-1, At(1100));
            Assert.Equal(BHFakeInputState.Up, input.GetBtnState(BHInputButtons.LPunch));

            player.Update(-1, At(1150));
            Assert.Equal(BHFakeInputState.WillPress, input.GetBtnState(BHInputButtons.LPunch));
            Assert.True(finished);
            Assert.False(player.Active);
        }

        [Fact]
        public void FakeInputMovesEveryButtonOnInTheSameUpdate()
        {
            BHFakeInput input = new BHFakeInput(null);
            input.SetButtonState(BHInputButtons.Right, BHFakeInputState.WillPress);
            input.SetButtonState(BHInputButtons.LPunch, BHFakeInputState.WillPress);
            input.Update(At(0));

            Assert.Equal(BHFakeInputState.Pressed, input.GetBtnState(BHInputButtons.Right));
            Assert.Equal(BHFakeInputState.Pressed, input.GetBtnState(BHInputButtons.LPunch));
        }
    }
}
