/*
 * Turns per-frame controller, keyboard or scripted input into button queries for the fighting-game
 * code. BHInput keeps the previous and current gamepad state and compares them, so its Update must
 * run exactly once per frame before any Check or Is query. BHKeyboardInput answers the same
 * queries by mapping each Buttons value to a key. BHFakeInput answers them from a per-button state
 * machine that callers drive with SetButtonState and that Update advances. GenerateInput picks the
 * keyboard subclass or the gamepad class for a player.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BattleHighLibraryTwo.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace CydeVex.Characters
{
    /// <summary>
    /// Base input source, and the pattern the subclasses follow: each overrides Update and the
    /// query methods and calls AltUpdate in place of the gamepad polling done here.
    /// </summary>
    public class BHInput : GameComponent
    {
        /// <summary>
        /// Full gamepad-to-action table, d-pad included. BHFakeInput reads it to turn a Buttons
        /// query into the action whose state it stores. Both the shoulder and the trigger on each
        /// side map to the same action.
        /// </summary>
        public static readonly Dictionary<Buttons, BHInputButtons> DefaultInputDict = new Dictionary<Buttons, BHInputButtons>
        {
            { Buttons.X, BHInputButtons.LPunch },
            { Buttons.A, BHInputButtons.LKick },
            { Buttons.Y, BHInputButtons.HPunch },
            { Buttons.B, BHInputButtons.HKick },
            { Buttons.LeftShoulder, BHInputButtons.Throw },
            { Buttons.RightShoulder, BHInputButtons.JAttack },
            { Buttons.LeftTrigger, BHInputButtons.Throw },
            { Buttons.RightTrigger, BHInputButtons.JAttack },
            { Buttons.DPadLeft, BHInputButtons.Left },
            { Buttons.DPadRight, BHInputButtons.Right },
            { Buttons.DPadUp, BHInputButtons.Up },
            { Buttons.DPadDown, BHInputButtons.Down }
        };

        /// <summary>
        /// Action tables chosen by ConvertToBHButton: index 0 for the controlling player, index 1
        /// for every other player. They have no d-pad entries because ConvertToBHButton handles
        /// those before looking here.
        /// </summary>
        public static Dictionary<Buttons, BHInputButtons>[] InputDictionaries = new Dictionary<Buttons, BHInputButtons>[]
        {
            new Dictionary<Buttons, BHInputButtons>
            {
                { Buttons.X, BHInputButtons.LPunch },
                { Buttons.A, BHInputButtons.LKick },
                { Buttons.Y, BHInputButtons.HPunch },
                { Buttons.B, BHInputButtons.HKick },
                { Buttons.LeftShoulder, BHInputButtons.Throw },
                { Buttons.RightShoulder, BHInputButtons.JAttack },
                { Buttons.LeftTrigger, BHInputButtons.Throw },
                { Buttons.RightTrigger, BHInputButtons.JAttack },
            },
            new Dictionary<Buttons, BHInputButtons>
            {
                { Buttons.X, BHInputButtons.LPunch },
                { Buttons.A, BHInputButtons.LKick },
                { Buttons.Y, BHInputButtons.HPunch },
                { Buttons.B, BHInputButtons.HKick },
                { Buttons.LeftShoulder, BHInputButtons.Throw },
                { Buttons.RightShoulder, BHInputButtons.JAttack },
                { Buttons.LeftTrigger, BHInputButtons.Throw },
                { Buttons.RightTrigger, BHInputButtons.JAttack },
            }
        };

        /// <summary>
        /// Fixed at construction and used for every GamePad and Keyboard read.
        /// </summary>
        protected PlayerIndex playerIndex;

        /// <summary>
        /// Consecutive snapshots: Update copies curState into preState before polling, so a press
        /// or release is seen for exactly one frame.
        /// </summary>
        protected GamePadState preState, curState;

        /// <summary>
        /// Gamepad and keyboard inputs report true; BHFakeInput overrides this to report false.
        /// </summary>
        public virtual bool IsAI()
        {
            return true;
        }

        public GamePadState PreState
        {
            get { return preState; }
        }

        public GamePadState CurState
        {
            get { return curState; }
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }

        /// <summary>
        /// Null here means the source is not keyboard-backed, and the setter does nothing;
        /// BHKeyboardInput overrides both accessors.
        /// </summary>
        public virtual bool? UsingAlternateKeyboard
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Both snapshots start from one poll of the pad, so a button already held at creation is
        /// not reported as a fresh press on the first Update.
        /// </summary>
        public BHInput(Game game, PlayerIndex playerIndex)
            : base(game)
        {
            this.playerIndex = playerIndex;

            // Values above PlayerIndex.Four skip the poll and leave both snapshots at the
            // GamePadState default.
            if (PlayerIndex <= PlayerIndex.Four)
            {
                curState = GamePad.GetState(this.playerIndex);
                preState = GamePad.GetState(this.playerIndex);
            }
        }

        /// <summary>
        /// Polls the pad once per frame and shifts the old reading back, keeping the one-frame
        /// window the edge checks rely on.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            preState = curState;
            curState = GamePad.GetState(playerIndex);

            base.Update(gameTime);

            // While the pad is disconnected this runs every frame, and it asks for a message box
            // only while BHRoot.GuideIsVisible is false.
            if (!curState.IsConnected && !BHRoot.GuideIsVisible)
            {
                // The player number shown is one-based: PlayerIndex.One, value 0, gives
                // "Controller 1". No callback is passed, so nothing runs when the box is
                // dismissed.
                Guide.BeginShowMessageBox("Controller Disconnected", string.Format("Please Reconnect Controller {0}.", ((int)this.playerIndex) + 1), new string[] { "OK" }, 0, MessageBoxIcon.Alert, null, null);
            }
        }

        /// <summary>
        /// Runs only the GameComponent update, with no gamepad poll and no disconnect check.
        /// Subclasses call this after refreshing their own state.
        /// </summary>
        public void AltUpdate(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// True only on the frame the button goes from up to down. Holding it yields false from the
        /// next Update on.
        /// </summary>
        public virtual bool CheckGamePadPress(Buttons button)
        {
            bool returnBool = false;

            if (preState.IsButtonUp(button) && curState.IsButtonDown(button))
            {
                returnBool = true;
            }

            return returnBool;
        }

        public virtual bool CheckGamePadRelease(Buttons button)
        {
            bool returnBool = false;

            if (preState.IsButtonDown(button) && curState.IsButtonUp(button))
            {
                returnBool = true;
            }

            return returnBool;
        }

        public virtual bool IsGamePadButtonDown(Buttons button)
        {
            bool returnBool = false;

            if (curState.IsButtonDown(button))
            {
                returnBool = true;
            }

            return returnBool;
        }

        public virtual bool IsGamePadButtonUp(Buttons button)
        {
            bool returnBool = false;

            if (curState.IsButtonUp(button))
            {
                returnBool = true;
            }

            return returnBool;
        }

        /// <summary>
        /// Reports when one stick axis crosses the threshold amount in the chosen direction between
        /// the previous frame and this one. The negative flag picks a downward crossing; the sign
        /// of amount is up to the caller. Example: amount -0.5, negative true, vertical true,
        /// previous Y -0.2, current Y -0.6 gives true; a current Y of -0.7 on the next frame gives
        /// false because the previous Y is no longer above -0.5.
        /// </summary>
        public virtual bool CheckThumbStickPress(bool LeftThumbstick, bool vertical, bool negative, float amount)
        {
            bool press = false;
            Vector2 curThumbStickVec, preThumbStickVec;
            GetThumbStick(LeftThumbstick, out curThumbStickVec, out preThumbStickVec);

            if (vertical)
            {
                // For a negative crossing the current value must be at or below amount while the
                // previous was strictly above it. The positive branch mirrors this with at or
                // above, and strictly below.
                if (negative)
                {
                    if (curThumbStickVec.Y <= amount)
                    {
                        if (preThumbStickVec.Y > amount)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    if (curThumbStickVec.Y >= amount)
                    {
                        if (preThumbStickVec.Y < amount)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (negative)
                {
                    if (curThumbStickVec.X <= amount)
                    {
                        if (preThumbStickVec.X > amount)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    if (curThumbStickVec.X >= amount)
                    {
                        if (preThumbStickVec.X < amount)
                        {
                            return true;
                        }
                    }
                }
            }

            // Reached only when no crossing matched, so press is still false.
            return press;
        }

        /// <summary>
        /// Supplies the current and previous vectors of one stick. Subclasses override it to report
        /// no stick movement.
        /// </summary>
        protected virtual void GetThumbStick(bool LeftThumbstick, out Vector2 curThumbStickVec, out Vector2 preThumbStickVec)
        {
            if (LeftThumbstick)
            {
                curThumbStickVec = curState.ThumbSticks.Left;
                preThumbStickVec = preState.ThumbSticks.Left;
            }
            else
            {
                curThumbStickVec = curState.ThumbSticks.Right;
                preThumbStickVec = preState.ThumbSticks.Right;
            }
        }




        /// <summary>
        /// D-pad buttons map the same way for every player. Any other button is looked up in the
        /// table for this player, and a button missing from that table, such as Start, makes the
        /// dictionary indexer throw KeyNotFoundException.
        /// </summary>
        internal BHInputButtons ConvertToBHButton(Buttons b)
        {
            switch (b)
            {
                case Buttons.DPadDown: return BHInputButtons.Down;
                case Buttons.DPadLeft: return BHInputButtons.Left;
                case Buttons.DPadUp: return BHInputButtons.Up;
                case Buttons.DPadRight: return BHInputButtons.Right;
                default: 
                    return InputDictionaries[BHRoot.ControllingPlayer == playerIndex ? 0 : 1][b];
            }
        }

        /// <summary>
        /// Factory for a player's input source. Only the controlling player can get keyboard input,
        /// and only when BHRoot.usingAlternateKeyboard holds a value; that value chooses the
        /// layout.
        /// </summary>
        internal static BHInput GenerateInput(Game game, PlayerIndex pIndex)
        {
            if (pIndex == BHRoot.ControllingPlayer && BHRoot.usingAlternateKeyboard.HasValue)
            {
                return new BHKeyboardInput(game, pIndex, BHRoot.usingAlternateKeyboard.Value);
            }

            return new BHInput(game, pIndex);
        }
    }

    public class BHKeyboardInput : BHInput
    {
        private bool alternateKeyboard;

        /// <summary>
        /// Holds one of two layouts: arrows with A–V when alternate, WASD with U–semicolon
        /// otherwise. The d-pad and left-stick directions share keys, so stick-direction buttons
        /// work through these queries even though the stick overrides report nothing.
        /// </summary>
        private Dictionary<Buttons, Keys> buttonToKeyDict;

        /// <summary>
        /// Shifted and refreshed in Update so key edges last one frame, matching the base gamepad
        /// edges.
        /// </summary>
        private KeyboardState preKeyState, curKeyState;

        public BHKeyboardInput(Game game, PlayerIndex playerIndex, bool alternateKeyboard)
            : base(game, playerIndex)
        {
            this.alternateKeyboard = alternateKeyboard;
            // The gamepad snapshots from the base constructor are never refreshed afterwards,
            // because Update here does not call the base Update.
            curKeyState = Keyboard.GetState(playerIndex);
            preKeyState = Keyboard.GetState(playerIndex);

            if (this.alternateKeyboard)
                buttonToKeyDict = new Dictionary<Buttons, Keys>() 
                { 
                    {Buttons.DPadLeft, Keys.Left},
                    {Buttons.DPadDown, Keys.Down},
                    {Buttons.DPadRight, Keys.Right},
                    {Buttons.DPadUp, Keys.Up},
                    {Buttons.LeftThumbstickLeft, Keys.Left},
                    {Buttons.LeftThumbstickDown, Keys.Down},
                    {Buttons.LeftThumbstickRight, Keys.Right},
                    {Buttons.LeftThumbstickUp, Keys.Up},
                    {Buttons.X, Keys.A},
                    {Buttons.Y, Keys.S},
                    {Buttons.LeftShoulder, Keys.D},
                    {Buttons.LeftTrigger, Keys.F},
                    {Buttons.A, Keys.Z},
                    {Buttons.B, Keys.X},
                    {Buttons.RightShoulder, Keys.C},
                    {Buttons.RightTrigger, Keys.V},
                    {Buttons.Start, Keys.Enter},
                    {Buttons.Back, Keys.Back},
                };
            else
                buttonToKeyDict = new Dictionary<Buttons, Keys>()            
                { 
                    {Buttons.DPadLeft, Keys.A},
                    {Buttons.DPadDown, Keys.S},
                    {Buttons.DPadRight, Keys.D},
                    {Buttons.DPadUp, Keys.W},
                    {Buttons.LeftThumbstickLeft, Keys.A},
                    {Buttons.LeftThumbstickDown, Keys.S},
                    {Buttons.LeftThumbstickRight, Keys.D},
                    {Buttons.LeftThumbstickUp, Keys.W},
                    {Buttons.X, Keys.U},
                    {Buttons.Y, Keys.I},
                    {Buttons.LeftShoulder, Keys.O},
                    {Buttons.LeftTrigger, Keys.P},
                    {Buttons.A, Keys.J},
                    {Buttons.B, Keys.K},
                    {Buttons.RightShoulder, Keys.L},
                    {Buttons.RightTrigger, Keys.OemSemicolon},
                    {Buttons.Start, Keys.Enter},
                    {Buttons.Back, Keys.Back},
                };
        }

        /// <summary>
        /// Refreshes only the keyboard snapshots, then calls AltUpdate, so no
        /// controller-disconnected message is raised for this player.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            preKeyState = curKeyState;
            curKeyState = Keyboard.GetState(PlayerIndex);
            AltUpdate(gameTime);
        }

        /// <summary>
        /// Setting a value swaps in the matching layout at once. Setting null clears the flag but
        /// leaves the current key table in place.
        /// </summary>
        public override bool? UsingAlternateKeyboard
        {
            get
            {
                return alternateKeyboard;
            }
            set
            {
                alternateKeyboard = value.HasValue ? value.Value : false;
                if (value.HasValue)
                    if (alternateKeyboard)
                        buttonToKeyDict = new Dictionary<Buttons, Keys>()            
                        { 
                            {Buttons.DPadLeft, Keys.Left},
                            {Buttons.DPadDown, Keys.Down},
                            {Buttons.DPadRight, Keys.Right},
                            {Buttons.DPadUp, Keys.Up},
                            {Buttons.LeftThumbstickLeft, Keys.Left},
                            {Buttons.LeftThumbstickDown, Keys.Down},
                            {Buttons.LeftThumbstickRight, Keys.Right},
                            {Buttons.LeftThumbstickUp, Keys.Up},
                            {Buttons.X, Keys.A},
                            {Buttons.Y, Keys.S},
                            {Buttons.LeftShoulder, Keys.D},
                            {Buttons.LeftTrigger, Keys.F},
                            {Buttons.A, Keys.Z},
                            {Buttons.B, Keys.X},
                            {Buttons.RightShoulder, Keys.C},
                            {Buttons.RightTrigger, Keys.V},
                            {Buttons.Start, Keys.Enter},
                            {Buttons.Back, Keys.Back},
                        };
                    else
                        buttonToKeyDict = new Dictionary<Buttons, Keys>()            
                        { 
                            {Buttons.DPadLeft, Keys.A},
                            {Buttons.DPadDown, Keys.S},
                            {Buttons.DPadRight, Keys.D},
                            {Buttons.DPadUp, Keys.W},
                            {Buttons.LeftThumbstickLeft, Keys.A},
                            {Buttons.LeftThumbstickDown, Keys.S},
                            {Buttons.LeftThumbstickRight, Keys.D},
                            {Buttons.LeftThumbstickUp, Keys.W},
                            {Buttons.X, Keys.U},
                            {Buttons.Y, Keys.I},
                            {Buttons.LeftShoulder, Keys.O},
                            {Buttons.LeftTrigger, Keys.P},
                            {Buttons.A, Keys.J},
                            {Buttons.B, Keys.K},
                            {Buttons.RightShoulder, Keys.L},
                            {Buttons.RightTrigger, Keys.OemSemicolon},
                            {Buttons.Start, Keys.Enter},
                            {Buttons.Back, Keys.Back},
                        };
            }
        }

        /// <summary>
        /// The only query here that checks the table first, so an unmapped button returns false
        /// rather than throwing.
        /// </summary>
        public override bool CheckGamePadPress(Buttons button)
        {
            bool returnBool = false;
            if (buttonToKeyDict.ContainsKey(button) && preKeyState.IsKeyUp(buttonToKeyDict[button]) && curKeyState.IsKeyDown(buttonToKeyDict[button]))
            {
                returnBool = true;
            }

            return returnBool;
        }

        /// <summary>
        /// No ContainsKey check: a button absent from buttonToKeyDict makes the indexer throw
        /// KeyNotFoundException. IsGamePadButtonDown and IsGamePadButtonUp behave the same way.
        /// </summary>
        public override bool CheckGamePadRelease(Buttons button)
        {
            bool returnBool = false;
            if (preKeyState.IsKeyDown(buttonToKeyDict[button]) && curKeyState.IsKeyUp(buttonToKeyDict[button]))
            {
                returnBool = true;
            }

            return returnBool;
        }

        public override bool IsGamePadButtonDown(Buttons button)
        {
            return curKeyState.IsKeyDown(buttonToKeyDict[button]);
        }

        public override bool IsGamePadButtonUp(Buttons button)
        {
            return curKeyState.IsKeyUp(buttonToKeyDict[button]);
        }

        /// <summary>
        /// Stick crossings are never reported for keyboard input; stick directions are read as
        /// button queries through the key table.
        /// </summary>
        public override bool CheckThumbStickPress(bool LeftThumbstick, bool vertical, bool negative, float amount)
        {
            return false;
        }

        protected override void GetThumbStick(bool LeftThumbstick, out Vector2 curThumbStickVec, out Vector2 preThumbStickVec)
        {
            curThumbStickVec = Vector2.Zero;
            preThumbStickVec = Vector2.Zero;
        }
    }

    /// <summary>
    /// Scripted input: each action holds a BHFakeInputState that callers set and Update advances,
    /// so the shared Check and Is queries see presses and releases over time without a device. It
    /// is built for BHRoot.SubPlayer.
    /// </summary>
    public class BHFakeInput : BHInput
    {
        /// <summary>
        /// Every action starts Up. Its key set is fixed, so GetBtnState or SetButtonState with an
        /// action not listed here throws KeyNotFoundException.
        /// </summary>
        private Dictionary<BHInputButtons, BHFakeInputState> dict = new Dictionary<BHInputButtons, BHFakeInputState>()
        {
            {BHInputButtons.Left, BHFakeInputState.Up},
            {BHInputButtons.Right, BHFakeInputState.Up},
            {BHInputButtons.Up, BHFakeInputState.Up},
            {BHInputButtons.Down, BHFakeInputState.Up},
            {BHInputButtons.LPunch, BHFakeInputState.Up},
            {BHInputButtons.LKick, BHFakeInputState.Up},
            {BHInputButtons.HPunch, BHFakeInputState.Up},
            {BHInputButtons.HKick, BHFakeInputState.Up},
            {BHInputButtons.Throw, BHFakeInputState.Up},
            {BHInputButtons.JAttack, BHFakeInputState.Up},
        };

        /// <summary>
        /// Snapshot of the dictionary's keys. Update and SetAllUp iterate this array while
        /// assigning into dict, which would break a foreach over dict.Keys itself.
        /// </summary>
        private BHInputButtons[] _keyCollection;

        /// <summary>
        /// Reports false, unlike the gamepad and keyboard sources.
        /// </summary>
        public override bool IsAI()
        {
            return false;
        }

        public BHFakeInput(Game game)
            : base(game, BHRoot.SubPlayer)
        {
            _keyCollection = dict.Keys.ToArray();
        }

        /// <summary>
        /// Rejects requests that would restart a transition already under way: WillPress is ignored
        /// while the action is Down, WillPress or Pressed, and WillRelease or Released is ignored
        /// while it is Up, WillRelease or Released. Up, Down and Pressed are written directly.
        /// </summary>
        public void SetButtonState(BHInputButtons button, BHFakeInputState state)
        {
            BHFakeInputState curState = dict[button];

            // Setting the state it already has changes nothing.
            if (curState == state)
                return;

            if (state == BHFakeInputState.WillPress)
            {
                if (curState == BHFakeInputState.Down || curState == BHFakeInputState.WillPress || curState == BHFakeInputState.Pressed)
                    return;
            }
            else if (state == BHFakeInputState.WillRelease || state == BHFakeInputState.Released)
            {
                if (curState == BHFakeInputState.Up || curState == BHFakeInputState.WillRelease || curState == BHFakeInputState.Released)
                    return;
            }

            // Example: an action that is Down and receives WillRelease is stored as WillRelease.
            // The next Update makes it Released, and the one after that makes it Up.
            dict[button] = state;
        }

        /// <summary>
        /// Writes Released straight away, so a held action reports a release on the next query and
        /// becomes Up after the next Update. Actions already Up, WillRelease or Released stay as
        /// they are.
        /// </summary>
        public void SetAllUp()
        {
            foreach (var b in _keyCollection)
                SetButtonState(b, BHFakeInputState.Released);
        }

        /// <summary>
        /// Exposes the raw state, including the pending WillPress and WillRelease steps that the
        /// Buttons queries never report as down or up.
        /// </summary>
        public BHFakeInputState GetBtnState(BHInputButtons button)
        {
            return dict[button];
        }

        /// <summary>
        /// Advances each pending transition by one step per call: WillPress to Pressed to Down, and
        /// WillRelease to Released to Up. Up and Down stay as they are, so Pressed and Released
        /// each last for exactly one Update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            foreach (var b in _keyCollection)
            {
                switch (dict[b])
                { 
                    case BHFakeInputState.WillPress:
                        dict[b] = BHFakeInputState.Pressed;
                        break;
                    case BHFakeInputState.Pressed:
                        dict[b] = BHFakeInputState.Down;
                        break; 
                    case BHFakeInputState.WillRelease:
                        dict[b] = BHFakeInputState.Released;
                        break; 
                    case BHFakeInputState.Released:
                        dict[b] = BHFakeInputState.Up;
                        break;
                }
            }

            // No device is polled; only the GameComponent update runs.
            AltUpdate(gameTime);
        }

        /// <summary>
        /// Translates the Buttons query through DefaultInputDict. Buttons absent from that table,
        /// such as Start, always return false here and in the other queries. Example: LPunch set to
        /// WillPress and then one Update gives true for Buttons.X.
        /// </summary>
        public override bool CheckGamePadPress(Buttons button)
        {
            return DefaultInputDict.ContainsKey(button) && dict[DefaultInputDict[button]] == BHFakeInputState.Pressed;
        }

        public override bool CheckThumbStickPress(bool LeftThumbstick, bool vertical, bool negative, float amount)
        {
            return false;
        }

        public override bool CheckGamePadRelease(Buttons button)
        {
            // Matches only the one-Update Released step, in the same way CheckGamePadPress matches
            // only Pressed.
            return DefaultInputDict.ContainsKey(button) && dict[DefaultInputDict[button]] == BHFakeInputState.Released;
        }

        public override bool IsGamePadButtonDown(Buttons button)
        {
            // Pressed counts as down, so a press is visible here on the same frame that
            // CheckGamePadPress reports it.
            return DefaultInputDict.ContainsKey(button) && (dict[DefaultInputDict[button]] == BHFakeInputState.Down || dict[DefaultInputDict[button]] == BHFakeInputState.Pressed);
        }

        public override bool IsGamePadButtonUp(Buttons button)
        {
            // Released counts as up. A pending WillPress or WillRelease is neither down nor up,
            // and an unmapped button returns false here as well.
            return DefaultInputDict.ContainsKey(button) && (dict[DefaultInputDict[button]] == BHFakeInputState.Up || dict[DefaultInputDict[button]] == BHFakeInputState.Released);
        }
    }
}
