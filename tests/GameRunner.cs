using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CydeVex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BattleHigh2.Tests
{
    // Runs BHRoot as Program.Main does, frame by frame, with keys pressed through MonoGame's own keyboard state.
    public sealed class GameRunner : IDisposable
    {
        /// <summary>
        /// These are private MonoGame members held process-wide, which is why the assembly runs its
        /// tests one at a time. A name not found gives null, and the first use of that member then
        /// throws.
        /// </summary>
        static readonly FieldInfo KeysField = typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static);
        static readonly FieldInfo Accumulated = typeof(Game).GetField("_accumulatedElapsedTime", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly FieldInfo PreviousTicks = typeof(Game).GetField("_previousTicks", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly MethodInfo RunQueuedGraphicsWork = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
        static readonly FieldInfo Timer = typeof(Game).GetField("_gameTimer", BindingFlags.NonPublic | BindingFlags.Instance);

        public readonly BHRoot Game = new BHRoot();
        public bool Exited;
        int frame;

        public GameRunner()
        {
            // MonoGame shuts its sound system down with each game; open it again for this one.
            FieldInfo soundState = typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            soundState.SetValue(null, Enum.ToObject(soundState.FieldType, 0));
            SoundEffect.Initialize();
            // A program starts with these statics empty; an earlier game of this test process may have left them set.
            BHMatch.observer = null;
            typeof(BHDemoReminder).GetField("active", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // Once the game starts exiting, Frames stops running it.
            Game.Exiting += new EventHandler<EventArgs>((s, e) => Exited = true);
            // Zero, so frames are not slowed by sleeping while the test window has no focus.
            Game.InactiveSleepTime = TimeSpan.Zero;
            // Press adds to this list, so it must exist before the first key.
            if (KeysField.GetValue(null) == null)
                KeysField.SetValue(null, new List<Keys>());
            Frames(5);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count && !Exited; i++)
            {
                // Exactly one fixed 1/60 s update a frame, however fast or slow this machine runs it.
                System.Diagnostics.Stopwatch timer = (System.Diagnostics.Stopwatch)Timer.GetValue(Game);
                // Null before the timer exists; once it is set, moving the previous tick to now
                // makes the real time since the last frame count for nothing.
                if (timer != null)
                    PreviousTicks.SetValue(Game, timer.Elapsed.Ticks);
                Accumulated.SetValue(Game, Game.TargetElapsedTime);
                // frame counts across all Frames calls, so draws fall on every tenth frame of the
                // runner's life, not of each call.
                if (++frame % 10 != 0)
                    Game.SuppressDraw(); // software GL under Xvfb is slow: draw one frame in ten
                Game.RunOneFrame();
                // What the platform's run loop does between frames: graphics work that loading threads queued.
                RunQueuedGraphicsWork.Invoke(null, null);
                // MonoGame finalizes a component the game left undisposed, and the game's components' Dispose needs
                // their game, which is gone by then in a test process that runs many games: none is finalized.
                foreach (IGameComponent component in Game.Components)
                    GC.SuppressFinalize(component);
            }
        }

        public void Press(Keys key)
        {
            // Two frames down, two up: each Press costs four frames. A key already held gets a
            // second entry and stays held after this removes one.
            List<Keys> keys = (List<Keys>)KeysField.GetValue(null);
            keys.Add(key);
            Frames(2);
            keys.Remove(key);
            Frames(2);
        }

        // Moves the main menu's wheel down to the mode and chooses it with Start, as a player does.
        public void ChooseMode(CydeVex.Menu.BHModeType mode)
        {
            CydeVex.Menu.BHMenuList modes = (CydeVex.Menu.BHMenuList)Field(Find<CydeVex.Menu.BHMainMenu>(), "modeList");
            // At most 20 steps down; the assert then fails if the wheel never reached the mode.
            for (int i = 0; i < 20 && modes.CurrentChoice != (int)mode; i++)
                Press(Keys.S);
            Assert.Equal((int)mode, modes.CurrentChoice);
            Press(Keys.Enter);
        }

        // Runs frames, pressing the given keys in turn if any, until a component of that type is there.
        public T WaitFor<T>(params Keys[] mash) where T : class
        {
            // At most 2000 tries; with keys each try is a Press, so up to 8000 frames.
            for (int i = 0; i < 2000 && Find<T>() == null; i++)
                if (mash.Length > 0) Press(mash[i % mash.Length]); else Frames(1);
            Assert.NotNull(Find<T>());
            return Find<T>();
        }

        public static CydeVex.Characters.BHFighterBase[] Fighters(BHMatch match)
        {
            return (CydeVex.Characters.BHFighterBase[])Field(match, "fighters");
        }

        public T Find<T>() where T : class
        {
            // The first of that type in component order, or null.
            return Game.Components.OfType<T>().FirstOrDefault();
        }

        public static object Field(object owner, string name)
        {
            // Only fields declared on the owner's runtime type: a private field of a base class is
            // not found, and GetValue then throws.
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
