/*
 * Unit tests for fighter parameter lookup and for the Flash animation player, built from small
 * in-memory data with no content loaded. Player makes a one-child animation of a given frame
 * count, and CurrentFrame reads the player's private frame index by reflection so each test can
 * check it after every Update.
 */
using BattleHighLibrary.Characters;
using Flash2XNA;
using Xunit;

namespace BattleHigh2.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void GetAttackIndexFindsTheIdAndFallsBackToTheFirstAttack()
        {
            BHFighterParameters p = new BHFighterParameters();
            p.Attacks = new[] { new BHAttackParameters { ID = 10 }, new BHAttackParameters { ID = 20 } };

            Assert.Same(p.Attacks[1], p.GetAttackIndex(20));
            // No attack has ID 99, so the lookup falls back to the first entry instead of
            // returning null.
            Assert.Same(p.Attacks[0], p.GetAttackIndex(99));
        }

        static FlashAnimPlayer Player(int frames, out FlashAnimData data)
        {
            FlashAnimFrame[] f = new FlashAnimFrame[frames];
            // Number and x both equal the index, so every frame differs from the others.
            for (int i = 0; i < frames; i++)
                f[i] = new FlashAnimFrame { Number = i, x = i };
            data = new FlashAnimData { Children = new[] { new FlashAnimChild { Frames = f } } };
            // The second argument true makes the player start playing; the stopped test passes
            // false.
            return new FlashAnimPlayer(data, true);
        }

        [Fact]
        public void FlashAnimPlayerStepsAFrameEachTickAndLoops()
        {
            FlashAnimData data;
            FlashAnimPlayer player = Player(3, out data);
            player.Play(0.1f);

            // Play(0.1f) sets 0.1 s per frame: 0.05 s is half a step, so frame 0 stays until the
            // second 0.05 s completes one step to frame 1.
            player.Update(0.05f);
            Assert.Equal(0, CurrentFrame(player));
            player.Update(0.05f);
            Assert.Equal(1, CurrentFrame(player));
            // Two more full steps go 1 to 2, then past the last frame back to 0 with the player
            // still playing, since looping is on.
            player.Update(0.1f);
            player.Update(0.1f);
            Assert.Equal(0, CurrentFrame(player));
            Assert.True(player.IsPlaying);
        }

        [Fact]
        public void FlashAnimPlayerStopsOnTheLastFrameWhenNotLooping()
        {
            FlashAnimData data;
            FlashAnimPlayer player = Player(3, out data);
            player.Loop = false;
            player.Play(0.1f);

            // Five 0.1 s steps would run past the third frame; with looping off the index stops at
            // 2, the last one, and playing ends.
            for (int i = 0; i < 5; i++)
                player.Update(0.1f);

            Assert.Equal(2, CurrentFrame(player));
            Assert.False(player.IsPlaying);
        }

        [Fact]
        public void FlashAnimPlayerMadeStoppedDoesNotAdvanceUntilPlayed()
        {
            FlashAnimData data;
            // Only the data is kept; the player this makes is discarded.
            Player(3, out data);
            FlashAnimPlayer player = new FlashAnimPlayer(data, false);

            player.Update(1f);
            Assert.False(player.IsPlaying);
            Assert.Equal(0, CurrentFrame(player));

            player.Play(0.1f);
            player.Update(0.05f);
            Assert.Equal(0, CurrentFrame(player)); // the second it stood stopped is not made up for

            // With 2 s per frame, one 1/60 s update is far short of a step, so frame 0 remains.
            player.Play(2);
            player.Update(1f / 60f);
            Assert.Equal(0, CurrentFrame(player));
        }

        static int CurrentFrame(FlashAnimPlayer player)
        {
            return (int)typeof(FlashAnimPlayer).GetField("_currentFrame",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(player);
        }
    }
}
