/*
 * Plays a Versus match with the keyboard for player one and a virtual SDL game pad for player two.
 * VirtualPad attaches the pad in the SDL library MonoGame loaded, which is reached by reflection.
 * It pumps MonoGame's event loop so the game sees the pad arrive and leave, and Hold and Press set
 * its buttons between frames. The test checks that character select waits for the pad's Start,
 * that the pad then drives the second fighter, and that the match returns to character select when
 * it ends.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using CydeVex;
using CydeVex.Characters;
using CydeVex.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BattleHigh2.Tests
{
    // Versus is for two players: character select waits until a second game pad presses Start.
    public class VersusTests
    {
        const int PadA = 0, PadStart = 6, PadLeft = 13; // SDL_GameControllerButton

        // A second game pad: SDL's virtual joystick, attached in MonoGame's own SDL and found by MonoGame's SDL event loop.
        sealed class VirtualPad : IDisposable
        {
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int Attach(int type, int axes, int buttons, int hats);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr Open(int index);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int SetButton(IntPtr joystick, int button, byte down);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void NoArgs();
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void Close(IntPtr joystick);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int Detach(int index);

            readonly GameRunner run;
            readonly int index;
            readonly IntPtr joystick;

            /// <summary>
            /// Reads the library handle from MonoGame's internal Sdl type and wraps the named
            /// export as delegate T. The lookup repeats on every call.
            /// </summary>
            static T Sdl<T>(string name)
            {
                IntPtr lib = (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null);
                return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(lib, name));
            }

            public VirtualPad(GameRunner run)
            {
                this.run = run;
                // Type 1 with 6 axes, 15 buttons and no hats. The 15 buttons cover indices 0 to
                // 14, so PadLeft at 13 is in range, and a negative index means the attach failed.
                index = Sdl<Attach>("SDL_JoystickAttachVirtual")(1 /* game controller */, 6, 15, 0);
                Assert.True(index >= 0, "SDL_JoystickAttachVirtual failed");
                joystick = Sdl<Open>("SDL_JoystickOpen")(index);
                PumpEvents();
                // The check reads PlayerIndex.One, where the attached virtual pad is expected to
                // show up once events are pumped.
                Assert.True(GamePad.GetState(PlayerIndex.One).IsConnected);
            }

            // What MonoGame's run loop does before each frame; GameRunner's RunOneFrame does not.
            void PumpEvents()
            {
                object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(run.Game);
                platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
            }

            public void Hold(int button, bool down)
            {
                Sdl<SetButton>("SDL_JoystickSetVirtualButton")(joystick, button, (byte)(down ? 1 : 0));
                // SDL_JoystickUpdate applies the new virtual button state so the next read by the
                // game sees it.
                Sdl<NoArgs>("SDL_JoystickUpdate")();
            }

            public void Press(int button)
            {
                Hold(button, true);
                // Two frames with the button down and two frames up let the game see both the
                // press and the release.
                run.Frames(2);
                Hold(button, false);
                run.Frames(2);
            }

            public void Dispose()
            {
                Sdl<Close>("SDL_JoystickClose")(joystick);
                Sdl<Detach>("SDL_JoystickDetachVirtual")(index);
                PumpEvents();
                BHRoot.SubPlayer = BHRoot.ControllingPlayer; // as the main menu leaves it: one player
            }
        }

        [Fact]
        public void VersusWaitsForASecondPadThatJoinsWithStartAndControlsPlayerTwo()
        {
            using (GameRunner run = new GameRunner())
            using (VirtualPad pad = new VirtualPad(run))
            {
                run.Press(Keys.Enter);
                run.ChooseMode(BHModeType.Versus);
                BHCharSelect select = run.WaitFor<BHCharSelect>();
                run.Press(Keys.J);
                run.Frames(120);
                Assert.Same(select, run.Find<BHCharSelect>()); // one player's pick is not enough: Versus has no CPU side
                // Player one's slot holds JIRO_INDEX from the J key, while player two's slot is
                // still -1.
                Assert.Equal(new[] { BHCharSelect.JIRO_INDEX, -1 }, (int[])GameRunner.Field(select, "playerChoices"));

                pad.Press(PadStart);
                Assert.NotEqual(BHRoot.ControllingPlayer, BHRoot.SubPlayer);
                pad.Press(PadA);
                run.WaitFor<BHStageSelect>();
                run.Press(Keys.J);
                BHMatch match = run.WaitFor<BHMatch>();
                // Steps up to 2000 frames, one at a time, until the match reports gameplay, so the
                // movement check below runs during play.
                for (int i = 0; i < 2000 && !match.IsInGamePlay; i++)
                    run.Frames(1);

                BHFighterBase[] fighters = GameRunner.Fighters(match);
                Assert.Equal(BHRoot.SubPlayer, fighters[1].Input.Base.PlayerIndex);
                float x = fighters[1].Position.X;
                pad.Hold(PadLeft, true);
                run.Frames(30);
                pad.Hold(PadLeft, false);
                // Holding left for 30 frames must move the second fighter more than 10 units left
                // of where it started.
                Assert.True(fighters[1].Position.X < x - 10, "player 2 did not walk left");

                MatchTests.TimeOutRounds(run, match, 0);
                MatchTests.PassWinScreen(run);
                Assert.NotNull(run.Find<BHCharSelect>());
                Assert.Equal(2, fighters[0].Wins);
            }
        }
    }
}
