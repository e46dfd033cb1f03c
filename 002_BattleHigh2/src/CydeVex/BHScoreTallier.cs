/*
 * Animates an end-of-round bonus tally: four rows (time, health, combo, total) count up from zero
 * to their targets one after another, then control returns to the caller through finishAction.
 * Start sets the labels, targets and input. Update then eases the current row's shown value toward
 * its target and, once the row lands, re-arms curBHTimer with 0.5. The timer's callback, TurnOn,
 * moves to the next row or, after the last one, resets all state and removes the component from
 * Game.Components. DrawTally renders the rows and is called by the owner inside a begun
 * SpriteBatch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BattleHighLibrary;

namespace CydeVex
{
    public class BHScoreTallier : GameComponent
    {
        #region FIELDS

        /// <summary>
        /// Row indices shared by FinalScores, Scores, PreFixStrings and ScoreStrings; the total row
        /// comes last, so TurnOn ends the tally after it.
        /// </summary>
        protected const int INDEX_TIME = 0, INDEX_HEALTH = 1, INDEX_BONUS = 2, INDEX_TOTAL = 3;
        protected const char CHAR_ZERO = '0';

        public static SpriteFont TallyFont;

        protected Characters.BHInput input;

        protected int currentIndex;

        /// <summary>
        /// Target value for each row, fixed by Start; the total is the sum of the first three.
        /// </summary>
        protected ulong[] FinalScores = new ulong[4];
        /// <summary>
        /// Value currently shown for each row, eased toward FinalScores in Update.
        /// </summary>
        protected ulong[] Scores = new ulong[4];
        protected string[] PreFixStrings;
        /// <summary>
        /// Text drawn for each row: the label plus the value zero-padded to 12 digits, so 345
        /// becomes "000000000345".
        /// </summary>
        protected string[] ScoreStrings = new string[]
        { 
            "TIME BONUS:  " + "0".PadLeft(12,CHAR_ZERO), 
            "HEALTH BONUS:  " + "0".PadLeft(12,CHAR_ZERO),
             "COMBO BONUS:  " + "0".PadLeft(12,CHAR_ZERO),
             "TOTAL BONUS:  " + "0".PadLeft(12,CHAR_ZERO)
        };

        protected readonly string[] DefPreFixStrings = new string[]{"TIME BONUS:  ", "HEALTH BONUS:  ","COMBO BONUS:  ", "TOTAL BONUS:  "};

        /// <summary>
        /// True while the current row is counting; cleared when the row lands and set again by
        /// TurnOn.
        /// </summary>
        protected bool _start; 
        /// <summary>
        /// Seconds spent on the current row; once it reaches _maxTime the row snaps to its target.
        /// </summary>
        protected double _curTime;
        protected double _maxTime = 0.5;

        protected bool _draw;

        /// <summary>
        /// TurnOn is its callback; Update re-arms it with 0.5 each time a row lands, which puts a
        /// pause between rows.
        /// </summary>
        protected BHTimer curBHTimer;

        public System.Action finishAction;
        #endregion
        #region PROPERTIES
        public ulong TotalScore
        {
            get { return FinalScores[INDEX_TOTAL]; }
        }
        public bool finished = true;
        public bool Started
        {
            get { return _start; }
        }

        #endregion
        #region CTOR


        public BHScoreTallier(Game game)
            : base(game)
        {
            curBHTimer = new BHTimer(float.MaxValue, TurnOn, true);
        }

        void TurnOn()
        {
            // Moving past index 3 means every row, including the total, has been shown.
            ++currentIndex;
            if (currentIndex >= ScoreStrings.Length)
            {
                this.finishAction();
                this._draw = false;
                this._start = false;
                finished = true;
                // Reset reads PreFixStrings, so it relies on Start having set them.
                Reset();
                if (Game.Components.Contains(this)) Game.Components.Remove(this);
            }
            else
                this._start = true;
        }

        /// <summary>
        /// Puts every row back to its label plus twelve zeros, clears both score arrays and returns
        /// to the first row.
        /// </summary>
        void Reset()
        {
            string stringZero = "0".PadLeft(12, CHAR_ZERO);
            for (int i = 0; i < ScoreStrings.Length; ++i)
            {
                ScoreStrings[i] = PreFixStrings[i] + stringZero;
                FinalScores[i] = 0ul;
                Scores[i] = 0ul;
            }
            currentIndex = 0;
        }


        #endregion
        #region METHODS
        public override void Initialize()
        {
            base.Initialize();
        }
        public virtual void Start(ulong ScoreOne, ulong ScoreTwo, ulong ScoreThree, Characters.BHInput input, string[] prefixes)
        {
            // Null prefixes take a copy of the defaults and a full Reset. A supplied array needs
            // at least four entries and is used as given; only the row text is rewritten.
            if (prefixes == null)
            {
                PreFixStrings = DefPreFixStrings.Clone() as string[];
                Reset();
            }
            else
            {
                PreFixStrings = prefixes;
                ScoreStrings[0] = PreFixStrings[INDEX_TIME] + "0".PadLeft(12, CHAR_ZERO);
                ScoreStrings[1] = PreFixStrings[INDEX_HEALTH] + "0".PadLeft(12, CHAR_ZERO);
                ScoreStrings[2] = PreFixStrings[INDEX_BONUS] + "0".PadLeft(12, CHAR_ZERO);
                ScoreStrings[3] = PreFixStrings[INDEX_TOTAL] + "0".PadLeft(12, CHAR_ZERO);
            }
            this.input = input;
            this.finished = false;
            this._draw = true;
            this._start = true;
            this.FinalScores[INDEX_TIME] = ScoreOne;
            this.FinalScores[INDEX_HEALTH] = ScoreTwo;
            this.FinalScores[INDEX_BONUS] = ScoreThree;
            // ulong addition wraps instead of throwing in the default unchecked context.
            this.FinalScores[INDEX_TOTAL] = FinalScores[INDEX_TIME] + FinalScores[INDEX_HEALTH] + FinalScores[INDEX_BONUS];
            

        }
        public override void Update(GameTime gameTime)
        {
            // Input and the timer tick every frame, even between rows, so the timer can fire
            // TurnOn while _start is false.
            input.Update(gameTime);
            curBHTimer.Update(gameTime);
            if (_start)
            {
                this._curTime += gameTime.ElapsedGameTime.TotalSeconds;
                // Each frame the shown value closes 10% of the remaining gap; holding A raises
                // this to 30% and runs the row clock eleven times as fast.
                float blendFactor = 0.10f;
                if(input.IsGamePadButtonDown(Buttons.A))
                {
                    blendFactor = 0.30f;
                    this._curTime += gameTime.ElapsedGameTime.TotalSeconds * 10;
                }
                if (input.CheckGamePadPress(Buttons.Start))
                {
                    _curTime = _maxTime;
                }
                // The blend works in float and the cast truncates. From 0 toward 1000 at 0.10 it
                // gives 100, 190, 271. Near the end truncation can hold the value short: 995
                // toward 1000 gives 995.5, cut to 995. The 0.5 s limit is what makes every row
                // finish.
                Scores[currentIndex] = (ulong)MathHelper.Lerp(Scores[currentIndex], FinalScores[currentIndex],
                    _curTime >= _maxTime ? 1.0f : blendFactor);

                if (_curTime >= _maxTime || Scores[currentIndex] == FinalScores[currentIndex])
                {
                    Scores[currentIndex] = FinalScores[currentIndex];
                    this._curTime = 0;
                    _start = false;
                    curBHTimer.Reinitialize(0.5f, true);
                }

                ScoreStrings[currentIndex] = PreFixStrings[currentIndex] + Scores[currentIndex].ToString().PadLeft(12, CHAR_ZERO);

                

            }
            base.Update(gameTime);
        }

        public void DrawTally(ref SpriteBatch spriteBatch)
        {
            if (!this._draw) return;
            Vector2 tallyPosition = new Vector2(862, 218f);
            Vector2 textSize;
            for (int i = 0; i < ScoreStrings.Length; ++i)
            {
                textSize = TallyFont.MeasureString(ScoreStrings[i]);
                if (i == 0)
                    tallyPosition.X = 640f + textSize.X * 0.5f;
                // Translucent black backing, drawn from the row position offset by 4 px and scaled
                // by the text size plus 8.
                spriteBatch.Draw(BHRoot.pixel, tallyPosition + Vector2.One * 4, null, new Color(0, 0, 0, 192), 0f, Vector2.One,
                    textSize + Vector2.One * 8, SpriteEffects.None, 0f);
                // A black copy offset by 4 px forms a drop shadow under the white text drawn next.
                spriteBatch.DrawString(TallyFont, ScoreStrings[i], tallyPosition + Vector2.One * 4,
                Color.Black, 0, textSize, 1f, SpriteEffects.None, 0);

                spriteBatch.DrawString(TallyFont, ScoreStrings[i], tallyPosition,
                    Color.White, 0, textSize, 1f, SpriteEffects.None, 0);
                
                tallyPosition.Y += 65;
            }
        }
        #endregion
    }
}
