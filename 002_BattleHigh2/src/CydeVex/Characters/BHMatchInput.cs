/*
 * Turns one player's gamepad state into the timing data and short input histories that
 * special-move checks read during a match. While the match is in gameplay, each Update advances
 * the wrapped input, updates the hold and release timers for each button, and encodes the held
 * direction relative to Side. It then pushes new directions, buttons and combined press values
 * into three sixteen-slot queues, dropping the oldest entry each time. The test methods only read
 * those timers and queues, so they see whatever the last Update left. The clean methods wipe the
 * timers or the queues.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CydeVex.Menu;
using BattleHighLibraryTwo.Input;

namespace CydeVex.Characters
{
    /// <summary>
    /// FightingGameCompoent Inputs handled by a BHMatchInput class can handle Queuing and buffering commands
    /// therefore a BHMatchInput Object is used to look for commands. This component is best used in the gameplay portion of the game in those matches.
    /// </summary>
    public class BHMatchInput : GameComponent
    {
        /// <summary>
        /// Seconds each queue waits without new input before Update pushes a filler entry into it.
        /// </summary>
        protected const float defaultBuffer = 0.2f;

        //Direction values: 2 = up, 4 = down, 8 = back, 16 = forward.
        //Special Input Sequences as 1-D arrays
        public static readonly int[] QCF = new int[] { 4, 16 };
        /// <summary>
        /// Sequences list direction codes oldest first, the order in which testDirQueue matches
        /// them against queDir. The codes 8 and 16 mean back and forward relative to Side, not
        /// screen left and right.
        /// </summary>
        public static readonly int[] QCB = new int[] { 4, 8 };
        public static readonly int[] Downx2 = new int[] { 4, 4 };
        public static readonly int[] Downx3 = new int[] { 4, 4, 4 };

        //Special Input Sequences as 2-D arrays. Forms of Special Input Sequences that emphasis on starting direction first.
        #region 3try
        public static readonly int[][] Z_FORWARD = new int[][] { new int[] { 16, 4, 16 } };
        /// <summary>
        /// These jagged forms wrap one sequence in an outer array, so testDirQueue must be given
        /// the inner array, such as Z_BACK[0].
        /// </summary>
        public static readonly int[][] Z_BACK = new int[][] { new int[] { 8, 4, 8 } };
        public static readonly int[] HCF = new int[] { 8, 4, 16 };
        public static readonly int[] HCB = new int[] { 16, 4, 8 };
        public static readonly int[] QCFx2 = new int[] { 4, 16, 4, 16 };
        public static readonly int[] QCBx2 = new int[] { 4, 8, 4, 8 };
        public static readonly int[] QCF_HCB = new int[] { 4, 16, 4, 8 };
        public static readonly int[] QCB_HCF = new int[] { 4, 8, 4, 16 };
        public static readonly int[] HCBx2 = new int[] { 16, 4, 8, 16, 4, 8 };
        public static readonly int[] HCFx2 = new int[] { 8, 4, 16, 8, 4, 16 };
        #endregion

        //Director Based Charging in which holding down for some time and then releasing to then hit a button. So far Charge Up, Charge Forward, and Super Charge is implemented.
        #region DirectorBasedCharging
        public static readonly int[] CHARGE_UP = new int[] { 2 };
        public static readonly int[] CHARGE_FORWARD = new int[] { 16 };
        public static readonly int[] CHARGE_SUPER = new int[] { 16, 8, 16 };

        #endregion

        /// <summary>
        /// Source of the current and previous gamepad state; Update calls its Update before reading
        /// it.
        /// </summary>
        protected BHInput input;
        
        /// <summary>
        /// Facing: 1 makes right forward and left back, and -1 does the reverse. Update encodes
        /// horizontal directions as 4*Side+12 and -4*Side+12, which give 8 or 16 only for these two
        /// values.
        /// </summary>
        public int Side;
        
        //Such Honey Z-Motion support.
        public bool zMotionForward;
        public bool zMotionBackward;

        /// <summary>
        /// Selects which BHInput.InputDictionaries entry maps this player's gamepad buttons to
        /// BHInputButtons.
        /// </summary>
        protected int fighterIndex;

        //Command buffering/queuing related variables.
        protected int preDirInt, curDirInt, preBtnInt, curBtnInt, totalSequence;
        /// <summary>
        /// Countdown timers: slot 0 serves queBtn, slot 1 serves queDir and slot 2 serves queFin.
        /// </summary>
        protected float[] bufferCheck = new float[3];
        /// <summary>
        /// Each queue starts as sixteen zeros and keeps that length, because Update always removes
        /// index 0 before adding, which leaves the newest entry last. queDir holds direction codes,
        /// queBtn holds the first newly pressed button value, and queFin holds the sum of a frame's
        /// new direction and button presses.
        /// </summary>
        protected List<int> queDir = new List<int>(new int[16]), queBtn = new List<int>(new int[16]), queFin = new List<int>(new int[16]);

        //Holder for all tracked buttons.
        protected Dictionary<BHInputButtons, float[]> buttonHolds = new Dictionary<BHInputButtons, float[]>()
        {
            {BHInputButtons.Left, new float[3]},
            {BHInputButtons.Down, new float[3]},
            {BHInputButtons.Right, new float[3]},
            {BHInputButtons.Up, new float[3]},
            {BHInputButtons.LPunch, new float[3]},
            {BHInputButtons.Throw, new float[3]},
            {BHInputButtons.HPunch, new float[3]},
            {BHInputButtons.LKick, new float[3]},
            {BHInputButtons.JAttack, new float[3]},
            {BHInputButtons.HKick, new float[3]},
        };

        public BHInput Base {get{return input;}}

        //XNA's GameComponent raised Disposed; MonoGame's does not.
        public event EventHandler<EventArgs> Disposed;
        /// <summary>
        /// Raises this class's Disposed event before the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        { if (Disposed != null) Disposed(this, EventArgs.Empty); base.Dispose(disposing); }

        public BHMatchInput(Game game, BHInput input, int side, int fighterIndex):
            base(game)
        {
            this.fighterIndex = fighterIndex;
            this.input = input;
        }

        /// <summary>
        /// Returns what the wrapped input's CheckGamePadPress reports for Start.
        /// </summary>
        public bool pauseCheck()
        {
            return input.CheckGamePadPress(Buttons.Start);
        }

        /// <summary>
        /// buttonHolds slots: [0] is total hold time, kept across re-presses until the release
        /// timer runs out; [1] is the release timer, 1 while held and counting down after release;
        /// [2] is hold time since the latest fresh press.
        /// </summary>
        public float getChargeTime(BHInputButtons cButton)
        { return buttonHolds[cButton][0]; }

        /// <summary>
        /// The release timer stays at 1 while the button is held. After release it falls by elapsed
        /// seconds until it reaches 0, at which point Update clears all three slots.
        /// </summary>
        public float getReleaseTime(BHInputButtons cButton)
        { return buttonHolds[cButton][1]; }

        /// <summary>
        /// All of these tests use strict greater-than. A button that is not a buttonHolds key
        /// throws, as the dictionary indexer does for missing keys.
        /// </summary>
        public bool testButtonHold(BHInputButtons button, float amount)
        { return buttonHolds[button][0] > amount; }

        public bool testButtonHoldAlt(BHInputButtons button, float amount)
        { return buttonHolds[button][2] > amount; }

        /// <summary>
        /// With amount 0.02 this is true while the button is held and for roughly 0.98 seconds
        /// after release.
        /// </summary>
        public bool testButtonRelease(BHInputButtons button, float amount)
        { return buttonHolds[button][1] > amount; }

        /// <summary>
        /// Tests a sequence of direction input history.
        /// </summary>
        public bool testDirQueue(int[] values, bool checkFirstHold = true)
        {
            // Scans queDir from valueLength slots before the newest entry up to the newest,
            // matching values in order. A mismatch only moves to a newer slot and never resets
            // progress, so one stray entry may sit between steps. Example: QCF {4,16} with the
            // queue ending 4,0,16 checks reverse indexes 2,1,0: 4 matches, 0 misses, 16 matches,
            // so the result is true. values.Length must stay below 16, or the first index is
            // negative.
            int valueLength = values.Length, totalReverseIndex = valueLength, n = 0;

            while (totalReverseIndex >= 0)
            {
                // With checkFirstHold, the first value is cast to BHInputButtons and can be met by
                // a timer instead of a queue entry. The timer must show over 0.1037 seconds held
                // since the latest fresh press, with the release timer above 0.02. It then uses up
                // one queue slot without reading it. The cast value must be a buttonHolds key, or
                // the lookup throws.
                if (checkFirstHold && n == 0 && testButtonHoldAlt((BHInputButtons)values[n], 0.1037f) && testButtonRelease((BHInputButtons)values[n], 0.02f))
                {
                    totalReverseIndex--;
                    n++;
                    if (n >= valueLength)
                        return true;
                    continue;
                }
                if (testDirQueue(values[n], totalReverseIndex))
                {
                    n++;
                    if (n >= valueLength)
                        return true;
                }
                totalReverseIndex--;
            }

            // Every completed match returns inside the loop, so this line yields false. An empty
            // values array throws earlier, at values[0].
            return n >= valueLength;
        }

        /// <summary>
        /// reverseIndex 0 is the newest entry and 15 the oldest; larger values go out of range.
        /// </summary>
        public bool testDirQueue(int value, int reverseIndex)
        { return queDir[queDir.Count - 1 - reverseIndex] == value; }

        /// <summary>
        /// Clears the total hold time and the release timer but leaves slot 2, the time since the
        /// latest fresh press.
        /// </summary>
        public void cleanHold(BHInputButtons button)
        { buttonHolds[button][0] = 0; buttonHolds[button][1] = 0; }

        public void cleanAllBtnHold()
        {
            foreach (BHInputButtons i in buttonHolds.Keys)
            { cleanHold(i); }
        }

        public void cleanBtnQueue()
        { for (int i = 0; i < queBtn.Count; i++) { queBtn[i] = 0; } }

        public void cleanDirQueue()
        { for (int i = 0; i < queBtn.Count; i++) { queDir[i] = 0; } }

        public void cleanFinQueue()
        { for (int i = 0; i < queFin.Count; i++) { queFin[i] = 0; } }

        /// <summary>
        /// reverseIndex 0 checks the newest button entry.
        /// </summary>
        public bool testBtnQueue(int value, int reverseIndex = 0)
        { return queBtn[queDir.Count - 1 - reverseIndex] == value; }

        public bool testFinQueue(int value, int reverseIndex)
        { return queFin[queDir.Count - 1 - reverseIndex] == value; }

        /// <summary>
        /// Left Check which covers input based player direction and actual input.
        /// </summary>
        /// <returns>Pressed Down or not.</returns>
        public virtual bool isLeftDown()
        {
            // The stick counts as pressed at half deflection, and the d-pad and stick are treated
            // equally.
            if (input.IsGamePadButtonDown(Buttons.DPadLeft) || input.CurState.ThumbSticks.Left.X <= -0.5f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Down Check which covers input based player direction and actual input.
        /// </summary>
        /// <returns>Pressed Down or not.</returns>
        public virtual bool isDownDown()
        {

            if (input.IsGamePadButtonDown(Buttons.DPadDown) || input.CurState.ThumbSticks.Left.Y <= -0.5f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Up Check which covers input based player direction and actual input.
        /// </summary>
        /// <returns>Pressed Up or not.</returns>
        public virtual bool isUpDown()
        {

            if (input.IsGamePadButtonDown(Buttons.DPadUp) || input.CurState.ThumbSticks.Left.Y >= 0.5f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Back Check which covers input based player direction and actual input. This direction is proper based on the player's current looking direction.
        /// </summary>
        /// <returns>Pressed Back or not.</returns>
        public virtual bool isBackDown()
        {

            // Back maps to right when facing -1 and to left for any other Side, while
            // isForwardDown maps to right only for Side 1. The two agree for Side values of 1 and
            // -1.
            if (Side == -1)
            {
                return isRightDown();
            }
            else
            {
                return isLeftDown();
            }
        }

        /// <summary>
        /// Forward Check which covers input based player direction and actual input. This direction is proper based on the player's current looking direction.
        /// </summary>
        /// <returns>Pressed Forward or not.</returns>
        public virtual bool isForwardDown()
        {
            if (Side == 1)
            {
                return isRightDown();
            }
            else
            {
                return isLeftDown();
            }
        }

        /// <summary>
        /// Right Check which covers input based player direction and actual input.
        /// </summary>
        /// <returns>Pressed Right or not.</returns>
        public virtual bool isRightDown()
        {

            if (input.IsGamePadButtonDown(Buttons.DPadRight) || input.CurState.ThumbSticks.Left.X >= 0.5f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The Update of a Match Input processes the buttons that are pressed and sets up the buttons so that they
        /// can recognize special inputs and buffer/queue inputs that are pressed too early or too late.
        /// This functions and testing commands are expanded in the implemented derived classes.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Outside gameplay the wrapped input is not advanced and no timer or queue changes, so
            // holds and buffers resume where they stopped.
            if (!BHFighterBase.Match.IsInGamePlay)
            {
                base.Update(gameTime);
                return;
            }
            input.Update(gameTime);

            // Every timer below adds or subtracts this value. preDirInt keeps last frame's code so
            // that queDir records only changes, and totalSequence restarts at 0 to collect this
            // frame's fresh presses.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            //Directions management, including saving of old states.
            preDirInt = curDirInt; curDirInt = 0; totalSequence = 0;

            #region BHInputDirections

            // Directions are checked in the order Up, Down, Left, Right. Each one overwrites
            // curDirInt and any fresh totalSequence value, so with a diagonal held the horizontal
            // code wins; for example, down-forward records 16 for Side 1.
            if (input.IsGamePadButtonDown(Buttons.DPadUp) || input.CurState.ThumbSticks.Left.Y >= 0.5f)
            {
                curDirInt = 2;
                // While the direction is held, slots 0 and 2 gain elapsed time and the release
                // timer is pinned at 1.
                buttonHolds[BHInputButtons.Up][0] += elapsed; buttonHolds[BHInputButtons.Up][2] += elapsed; buttonHolds[BHInputButtons.Up][1] = 1;

                // A fresh press means neither the d-pad nor the stick was past the threshold last
                // frame. Slot 2 then restarts, and the direction code becomes this frame's
                // new-press value.
                if (input.PreState.IsButtonUp(Buttons.DPadUp) && input.PreState.ThumbSticks.Left.Y < 0.5f)
                {
                    buttonHolds[BHInputButtons.Up][2] = 0;
                    totalSequence = 2;
                }
            }
            else
            {
                // After release the timer drains by elapsed seconds, and when it reaches 0 all
                // three slots clear. A re-press within about a second therefore continues the old
                // slot 0 total. Example: hold 0.5 s, let go for 0.3 s, then press again: slot 0
                // continues from 0.5 while slot 2 restarts at 0.
                if (buttonHolds[BHInputButtons.Up][1] > 0)
                {
                    buttonHolds[BHInputButtons.Up][1] -= elapsed;
                    if (buttonHolds[BHInputButtons.Up][1] <= 0)
                    {
                        buttonHolds[BHInputButtons.Up][0] = 0;
                        buttonHolds[BHInputButtons.Up][1] = 0;
                        buttonHolds[BHInputButtons.Up][2] = 0;
                    }
                }
            }

            if (input.IsGamePadButtonDown(Buttons.DPadDown) 
                || input.CurState.ThumbSticks.Left.Y <= -0.5f)
            {
                curDirInt = 4;
                buttonHolds[BHInputButtons.Down][0] += elapsed; buttonHolds[BHInputButtons.Down][2] += elapsed; buttonHolds[BHInputButtons.Down][1] = 1;

               

                if (input.PreState.IsButtonUp(Buttons.DPadDown) && input.PreState.ThumbSticks.Left.Y > -0.5f)
                {
                    buttonHolds[BHInputButtons.Down][2] = 0;
                    totalSequence = 4;
                }
            }
            else
            {
                if (buttonHolds[BHInputButtons.Down][1] > 0)
                {
                    buttonHolds[BHInputButtons.Down][1] -= elapsed;
                    if (buttonHolds[BHInputButtons.Down][1] <= 0)
                    {
                        buttonHolds[BHInputButtons.Down][0] = 0;
                        buttonHolds[BHInputButtons.Down][1] = 0;
                        buttonHolds[BHInputButtons.Down][2] = 0;
                    }
                }
            }

            if (input.IsGamePadButtonDown(Buttons.DPadLeft) || input.CurState.ThumbSticks.Left.X <= -0.5f)
            {
                // Side 1 gives 8 (back); Side -1 gives 16 (forward).
                curDirInt = -4 * Side + 12;
                buttonHolds[BHInputButtons.Left][0] += elapsed; buttonHolds[BHInputButtons.Left][2] += elapsed; buttonHolds[BHInputButtons.Left][1] = 1;

                if (input.PreState.IsButtonUp(Buttons.DPadLeft) && input.PreState.ThumbSticks.Left.X > -0.5f)
                {
                    buttonHolds[BHInputButtons.Left][2] = 0;
                    totalSequence = -4 * Side + 12;
                }
            }
            else
            {
                if (buttonHolds[BHInputButtons.Left][1] > 0)
                {
                    buttonHolds[BHInputButtons.Left][1] -= elapsed;
                    if (buttonHolds[BHInputButtons.Left][1] <= 0)
                    {
                        buttonHolds[BHInputButtons.Left][0] = 0;
                        buttonHolds[BHInputButtons.Left][1] = 0;
                        buttonHolds[BHInputButtons.Left][2] = 0;
                    }
                }
            }

            if (input.IsGamePadButtonDown(Buttons.DPadRight) || input.CurState.ThumbSticks.Left.X >= 0.5f)
            {
                // Side 1 gives 16 (forward); Side -1 gives 8 (back).
                curDirInt = 4*Side + 12;
                buttonHolds[BHInputButtons.Right][0] += elapsed; buttonHolds[BHInputButtons.Right][2] += elapsed; buttonHolds[BHInputButtons.Right][1] = 1;

                if (input.PreState.IsButtonUp(Buttons.DPadRight) && input.PreState.ThumbSticks.Left.X < 0.5f)
                {
                    buttonHolds[BHInputButtons.Right][2] = 0;
                    totalSequence = 4 * Side + 12;
                }
            }
            else
            {
                if (buttonHolds[BHInputButtons.Right][1] > 0)
                {
                    buttonHolds[BHInputButtons.Right][1] -= elapsed;
                    if (buttonHolds[BHInputButtons.Right][1] <= 0)
                    {
                        buttonHolds[BHInputButtons.Right][0] = 0;
                        buttonHolds[BHInputButtons.Right][1] = 0;
                        buttonHolds[BHInputButtons.Right][2] = 0;
                    }
                }
            }
            #endregion

            #region BHInputButtons

            preBtnInt = curBtnInt; curBtnInt = 0;
            
            // Walks this player's button map. The dictionary's enumeration order decides which of
            // several same-frame presses becomes curBtnInt.
            foreach (Buttons i in BHInput.InputDictionaries[fighterIndex].Keys)
            {

                if (input.IsGamePadButtonDown(i))
                {
                    if (input.CheckGamePadPress(i))
                    {
                        // Only the first fresh press is kept for queBtn, while totalSequence adds
                        // every fresh press. Two buttons pressed together with a new direction
                        // therefore sum into one queFin value.
                        if (curBtnInt == 0)
                        {
                            curBtnInt += (int)BHInput.InputDictionaries[fighterIndex][i];
                        }
                        totalSequence += (int)BHInput.InputDictionaries[fighterIndex][i];
                        buttonHolds[BHInput.InputDictionaries[fighterIndex][i]][2] = 0;
                    }

                    buttonHolds[BHInput.InputDictionaries[fighterIndex][i]][0] += elapsed;
                    buttonHolds[BHInput.InputDictionaries[fighterIndex][i]][2] += elapsed;
                    buttonHolds[BHInput.InputDictionaries[fighterIndex][i]][1] = 1;
                }
                else
                {
                    // Released buttons drain their release timer and clear all slots at zero, as
                    // the directions do.
                    if (buttonHolds[BHInput.InputDictionaries[fighterIndex][i]][1] > 0)
                    {
                        buttonHolds[BHInput.InputDictionaries[fighterIndex][i]][1] -= elapsed;
                        if (buttonHolds[BHInput.InputDictionaries[fighterIndex][i]][1] <= 0)
                        {
                            buttonHolds[BHInput.InputDictionaries[fighterIndex][i]][0] = 0;
                            buttonHolds[BHInput.InputDictionaries[fighterIndex][i]][1] = 0;
                            buttonHolds[BHInput.InputDictionaries[fighterIndex][i]][2] = 0;
                        }
                    }
                } 
            }

            // A button press pushes into queBtn and restarts its buffer. With no press the buffer
            // drains and pushes a single 0 when it expires, because the buffer then stays at or
            // below 0.
            if (curBtnInt > 0)
            {
                queBtn.RemoveAt(0); queBtn.Add(curBtnInt);
                bufferCheck[0] = defaultBuffer;
            }
            else if (bufferCheck[0] > 0)
            {
                bufferCheck[0] -= elapsed;
                if (bufferCheck[0] <= 0)
                {
                    queBtn.RemoveAt(0); queBtn.Add(0);
                }
            }

            // Only a change to a non-neutral direction is recorded, so holding one direction adds
            // one entry. Expiry also refills this buffer, so while no new direction arrives a 0 is
            // pushed every 0.2 seconds and old motions age out. After 16 such pushes the queue is
            // all zeros.
            if (curDirInt > 0 && curDirInt != preDirInt)
            {
                queDir.RemoveAt(0); queDir.Add(curDirInt);
                bufferCheck[1] = defaultBuffer;
            }
            else if (bufferCheck[1] > 0)
            {
                bufferCheck[1] -= elapsed;
                if (bufferCheck[1] <= 0)
                {
                    queDir.RemoveAt(0); queDir.Add(0);
                    bufferCheck[1] = defaultBuffer;
                }
            }

            // Expiry pushes totalSequence, which is not positive in this branch, and zeroes the
            // buffer, so at most one filler is pushed per quiet spell.
            if (totalSequence > 0)
            {
                queFin.RemoveAt(0); queFin.Add(totalSequence);
                bufferCheck[2] = defaultBuffer;
            }
            else if (bufferCheck[2] > 0)
            {
                bufferCheck[2] -= elapsed;
                if (bufferCheck[2] <= 0)
                {
                    queFin.RemoveAt(0); queFin.Add(totalSequence);
                    bufferCheck[2] = 0;
                }
            }

            base.Update(gameTime);
        #endregion
        }

        public void DrawInfo(int index, ref SpriteBatch sb)
        {
            // Draws two columns in the title-safe area, directions at x+72 and buttons at x+136,
            // with the newest entry at the bottom.
            Vector2 startInfo = new Vector2(BHRoot.RECT_TITLE_SAFE.X + 72, BHRoot.RECT_TITLE_SAFE.Y + 128);

            Vector2 startBtnInfo =  new Vector2(BHRoot.RECT_TITLE_SAFE.X + 136, BHRoot.RECT_TITLE_SAFE.Y + 128);

            string dirInfo = "", btnInfo = "";

            // Reads exactly 16 entries, matching the fixed queue length.
            for (int i = 0; i < 16; i++)
            {
                dirInfo += queDir[i].ToString()+"\n";
                btnInfo += queBtn[i].ToString()+"\n";
            }
            
            // Each string is drawn first in black, one pixel down and right, and then in white on
            // top, giving a drop shadow.
            sb.DrawString(BHCommandListViewer.CommandListFont,
                dirInfo, startInfo + Vector2.One, Color.Black);
            sb.DrawString(BHCommandListViewer.CommandListFont,
                dirInfo, startInfo, Color.White);

            sb.DrawString(BHCommandListViewer.CommandListFont,
                btnInfo, startBtnInfo + Vector2.One, Color.Black);
            sb.DrawString(BHCommandListViewer.CommandListFont,
                btnInfo, startBtnInfo, Color.White);




        }
    }
}
