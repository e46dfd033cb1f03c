/*
 * Shows the pre-match dialogue as text that types itself out one letter at a time, switching
 * between a top box and a bottom box for each line. The constructor word-wraps every line and
 * loads the first one. Each Update adds at most one letter; once a line is complete it holds it
 * for a pause, then loads the next line. Holding A makes everything run five times faster. After
 * the last line, or on a Start press, Destroy removes the component and moves the state machine to
 * the match intro. Draw shows both boxes, the portraits and the current text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CydeVex.Characters;

namespace CydeVex
{
    public class BHMatchDialogue : DrawableGameComponent
    {
        /// <summary>
        /// The caller's array itself, whose elements are replaced in place by their wrapped
        /// versions.
        /// </summary>
        string[] stringReference;
        int strIndex;
        /// <summary>
        /// True means the current line is drawn in the top box; the value flips on each new line,
        /// so the first line appears at the top.
        /// </summary>
        bool left = true;

        string curString;
        string goalString;

        char[] goalChars;

        float letterTime;
        float sentenceTime;

        float letterTimeGoal = 0.075f;
        float sentenceTimeGoal = 1.5f;

        BHInput input;

        SpriteBatch sb;
        BHFiniteStateMachine fsm;

        public BHMatchDialogue(Game game, ref string[] strings, ref BHFiniteStateMachine fsm) : base(game)
        {
            sb = game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            this.input = BHInput.GenerateInput(game, BHRoot.ControllingPlayer);

            this.stringReference = strings;
            // Writes each wrapped string back into the shared array. The array must hold at least
            // one string, because index 0 is read right after this loop.
            for (int i = stringReference.Length - 1; i >= 0; i--)
			{
                stringReference[i] = StringHelper.WrapString(stringReference[i], BHRoot.fontMatchDialogue, 650f);
			}
            this.curString = "";
            this.goalString = stringReference[strIndex];
            this.goalChars = goalString.ToCharArray();

            this.fsm = fsm;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            input.Update(gameTime);

            float gtTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (input.IsGamePadButtonDown(Buttons.A))
            {
                // Holding A speeds up both the typing and the pause between lines. At 60 fps a
                // frame is about 0.0167 s, which becomes 0.083 s and passes the 0.075 s letter
                // goal on every frame.
                gtTime *= 5f;
            }

            if (input.CheckGamePadPress(Buttons.Start))
            {
                Destroy(true);
                return;
            }

            if (curString.Length < goalString.Length)
            {
                letterTime += gtTime;
                if (letterTime > letterTimeGoal)
                {
                    // Adds only one letter per frame however much time has built up, and setting
                    // letterTime back to zero throws away any extra time.
                    curString += goalChars[curString.Length];
                    letterTime = 0f;
                }
            }
            else
            {
                sentenceTime += gtTime;
                // For an empty line the length test fails straight away and control lands here, so
                // the empty-array check moves on to the next line without waiting the pause.
                if (sentenceTime > sentenceTimeGoal || goalChars.Length == 0)
                {
                    sentenceTime = 0f;
                    strIndex++;
                    left = !left;
                    if (strIndex >= stringReference.Length)
                    {
                        Destroy(true);
                        // Runs the base update before returning early, just as the normal path
                        // does at the end.
                        base.Update(gameTime);
                        return;
                    }
                    curString = "";
                    goalString = stringReference[strIndex];
                    goalChars = goalString.ToCharArray();
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Disposes the input and then this component. When startMatch is true it also switches the
        /// state machine; both calls in this class pass true.
        /// </summary>
        public void Destroy(bool startMatch)
        {
            this.input.Dispose();
            this.Dispose();
            if(startMatch)
                fsm.ChangeState(BHMatch.STATE_MATCH_INTRO);
        }

        public override void Draw(GameTime gameTime)
        {
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);
            sb.Draw(Menu.BHWinScreen.winBoxTex, new Vector2(68f, 47f), null, Color.White);
            sb.Draw(Menu.BHWinScreen.winBoxTex, new Vector2(335f, 457f), null, Color.White);
            // Both portraits are drawn only when the first one is present. The second one is
            // mirrored so it faces the first.
            if (BHFighterBase.Match != null && BHFighterBase.Match.CharPortraits[0] != null)
            {
                sb.Draw(BHFighterBase.Match.CharPortraits[0], new Rectangle(100, 74, 144, 165), Color.White);
                sb.Draw(BHFighterBase.Match.CharPortraits[1], new Rectangle(1033, 487, 144, 165), null, Color.White, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
            }
            sb.DrawString(BHRoot.fontMatchDialogue, curString, left ? new Vector2(262f, 81f) : new Vector2(359f, 486f), Color.White);

            sb.End();

            base.Draw(gameTime);
        }

    }
}
