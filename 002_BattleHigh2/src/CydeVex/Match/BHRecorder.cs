/*
 * Records a fighter's gamepad presses and releases as timestamped moments, and replays such moment
 * arrays through a fake input. BHRecorder is a single game component that polls twelve buttons
 * each frame and stores press and release events with times in milliseconds since its start. It
 * removes and disposes itself when the fighter's input is disposed. BHRecordPlayer walks a moment
 * array against elapsed game time, leaving out time spent paused. It mirrors left and right for
 * one side and raises finishAttack after the last moment.
 */
using Microsoft.Xna.Framework;
using BattleHighLibraryTwo.Input;
using CydeVex.Characters;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System;

namespace CydeVex.Match
{
    public class BHRecorder : GameComponent
    {
        bool active = true;
        BHFighterBase fighter;
        
        private TimeSpan _startTime;
        private List<BHRecordMoment> _inputTimes = new List<BHRecordMoment>();
        private BHRecordSet recordSet;
        /// <summary>
        /// Buttons polled each frame; a button missing here is never recorded.
        /// </summary>
        Buttons[] buttons = new Buttons[] { Buttons.DPadLeft, Buttons.DPadRight, Buttons.DPadUp, Buttons.DPadDown,
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.LeftShoulder, Buttons.LeftTrigger, Buttons.RightShoulder, Buttons.RightTrigger};
        public static BHRecorder instance;
        /// <summary>
        /// Later calls return the existing instance and ignore their arguments until the disposal
        /// handler clears it.
        /// </summary>
        public static BHRecorder GetInstance(Game game, BHFighterBase fighter, GameTime startTime) 
        {
            if (instance == null)
            {
                instance = new BHRecorder(game, fighter, startTime);
            }

            return instance;
        }

        /// <summary>
        /// Unsubscribes, leaves the component list and resets the singleton, so the next
        /// GetInstance builds a recorder for a new fighter.
        /// </summary>
        void _input_Disposed(object sender, EventArgs e)
        {
            fighter.Input.Disposed -= new EventHandler<EventArgs>(_input_Disposed);
            fighter = null;

            Game.Components.Remove(this);

            Dispose();
            instance = null;
        }

        string name = "";
        public string createTime;

        private BHRecorder(Game game, BHFighterBase fighter, GameTime startTime) : base(game)
        {
            name = fighter.Parameters.Name.Replace(".", "");

            this.fighter = fighter;
            fighter.Input.Disposed += new EventHandler<EventArgs>(_input_Disposed);

            // Every recorded time is measured from this moment, in milliseconds.
            _startTime = startTime.TotalGameTime;

                recordSet = new BHRecordSet();

            createTime = DateTime.Now.ToLongDateString() + ", " + DateTime.Now.ToLongTimeString();
            // Colons from the time string become dashes, e.g. 10:05:30 becomes 10-05-30.
            createTime = createTime.Replace(':', '-');
        }

        public override void Update(GameTime gameTime)
        {
            // Record button presses and releases.
            if (active)
            {
                foreach (Buttons button in buttons)
                {
                    // A button gives at most one event per frame: a press is checked first, and a
                    // release is checked only if there was no press.
                    if (fighter.Input.Base.CheckGamePadPress(button))
                    {
                        _inputTimes.Add(new BHRecordMoment
                        { 
                            button = fighter.Input.Base.ConvertToBHButton(button),
                            down =  true,
                            time = gameTime.TotalGameTime.TotalMilliseconds - _startTime.TotalMilliseconds
                        });
                    }
                    else if (fighter.Input.Base.CheckGamePadRelease(button))
                    {
                        _inputTimes.Add(new BHRecordMoment
                        {
                            button = fighter.Input.Base.ConvertToBHButton(button),
                            down = false, 
                            time = gameTime.TotalGameTime.TotalMilliseconds - _startTime.TotalMilliseconds
                        });
                    }
    
                }
            }

            base.Update(gameTime);
        }
    }

    public class BHRecordPlayer
    {
        BHRecordMoment[] moments;
        int currentIndex = 0;
        public bool Active { get; private set; }
        BHFakeInput input;
        TimeSpan startTime;
        double delay = 0;
        public Action finishAttack = () => { };

        /// <summary>
        /// The startTime argument is not stored; playback timing starts at AssignNewSet.
        /// </summary>
        public BHRecordPlayer(BHFakeInput input, GameTime startTime)
        {
            this.input = input;
            Active = false;
        }

        /// <summary>
        /// Resets progress and pause delay and restarts the clock. Passing null stops playback and
        /// leaves Active false.
        /// </summary>
        public void AssignNewSet(GameTime gameTime, BHRecordMoment[] moments = null)
        {
            currentIndex = 0;
            delay = 0;
            this.moments = moments;
            startTime = gameTime.TotalGameTime;
            Active = moments != null;
        }

        public void Update(int side, GameTime gameTime)
        {
            // Paused frames add their length to delay and replay nothing, so the clock holds still
            // while the match is paused.
            if (BHMatch.pause) { delay += gameTime.ElapsedGameTime.TotalMilliseconds; return; }

            if (moments == null) { return; }
            Active = true;

            // Elapsed is now minus start minus paused time. Example: start 10000 ms, 500 ms
            // paused, now 12000 ms gives 1500, so every pending moment with time up to 1500 fires
            // in this one frame.
            while (gameTime.TotalGameTime.TotalMilliseconds - startTime.TotalMilliseconds - delay >= moments[currentIndex].time)
            {
                BHInputButtons newButton = moments[currentIndex].button;
                // For any side other than 1, left and right are swapped so the recorded moves face
                // the other way.
                if (side != 1)
                {
                    if (newButton == BHInputButtons.Left) { newButton = BHInputButtons.Right; }
                    else if (newButton == BHInputButtons.Right) { newButton = BHInputButtons.Left; }
                }

                if (moments[currentIndex].down) { input.SetButtonState(newButton, BHFakeInputState.WillPress); }
                else { input.SetButtonState(newButton, BHFakeInputState.WillRelease); }

                currentIndex++;
                // After the final moment the set is dropped and finishAttack runs once. A new
                // AssignNewSet is needed to play again.
                if (currentIndex >= moments.Length) { moments = null; Active = false; finishAttack(); break; }
            }
        }
    }
}
