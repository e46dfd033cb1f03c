/*
 * Shows the post-match winner screen, then routes to the next screen. The constructor picks and
 * wraps the winner's quote and mirrors the layout when the winner is fighter 1. Update advances
 * four timers: they slide the portrait in, fade and move the WINNER label and name, fade in the
 * quote box, and then type the quote one character at a time. Draw renders that state. A first
 * confirm completes the quote. A second adds the next component for the match mode and removes and
 * disposes this one.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CydeVex;
using CydeVex.Characters;
using CydeVex.Menu;


namespace CydeVex.Menu
{
    public class BHWinScreen : DrawableGameComponent
    {
        /// <summary>
        /// Length in seconds of the portrait, WINNER and name animations (about 1.42 s); the quote
        /// box fade uses endQBTime, about 1.17 s.
        /// </summary>
        private float endTime = 17 / 12.0f;
        private float endQBTime = 7 / 6.0f;

        private const string STR_WINNER = "WINNER";
        /// <summary>
        /// Loaded on first construction and then shared by every later win screen.
        /// </summary>
        private static SpriteFont WinFont;

        public static Texture2D winBoxTex;


        private string charName = "";
        private string finalQuote;
        private string currentQuote = "";
        /// <summary>
        /// quoteIndex counts characters already copied from finalQuote. quoteIndexTime counts down
        /// to the next character and is reset to quoteIndexStartTime, so one character appears
        /// every 0.1 s.
        /// </summary>
        private int quoteIndex;
        private float quoteIndexStartTime = 0.1f;
        private float quoteIndexTime = 0.1f;

        private Texture2D portrait;

        private Rectangle quoteBoxRect = new Rectangle(316, 444, 882, 222);
        private Color quoteBoxColor = BHRoot.TRANS_WHITE;
        private Vector2 quotePosition = new Vector2(335, 456);
        /// <summary>
        /// Timers start below zero to stagger entrances: the portrait moves at once, WINNER after
        /// 1/3 s, the name after 0.5 s and the quote box after 0.75 s.
        /// </summary>
        private float quoteTime = -0.75f;
        private Vector2 origin;

        private bool playedSFX = false;

        private BHContinue _continue;

        /// <summary>
        /// WINNER drops 10 pixels, from y 188 to 198.
        /// </summary>
        private Vector2 winnerRealPos = new Vector2(924, 198);
        private Vector2 winnerStartPos = new Vector2(924, 188);
        private Vector2 winnerMidPos = new Vector2(924, 198);
        private Vector2 winnerOrigin;
        private Color winnerColor = BHRoot.TRANS_WHITE;
        private float winnerTime = -1f/3f;

        /// <summary>
        /// The name moves down from y 228 to 301 while growing from 0.382 to full scale.
        /// </summary>
        private Vector2 charNameStartPos = new Vector2(931, 228);
        private Vector2 charNameRealPos = new Vector2(931, 228);
        private Vector2 charNameEndPos = new Vector2(931, 301);
        private Vector2 charNameOrigin;
        private Color charNameColor = BHRoot.TRANS_WHITE;
        private float charNameScale = 0.382f;
        private float charNameOrigScale = 0.382f;
        private float charNameTime = -0.5f;

        private Vector2 portraitStartPos;
        private Vector2 portraitEndPos;
        private Vector2 portraitCurPos;
        private float portraitTime = 0f;

        private BHInput input;

        /// <summary>
        /// When set, Arcade mode adds this component instead of building the next match, and clears
        /// it once added.
        /// </summary>
        public BHContinue Continue
        {
            set { _continue = value; }
        }

        private SpriteEffects mirror = SpriteEffects.None;

        /// <summary>
        /// Decides the next screen only when there is no BHMatch.observer; otherwise the observer's
        /// ModeType does.
        /// </summary>
        public BHModeType modeType = BHModeType.Arcade;

        public BHWinScreen( Game game, BHFighterBase winner, int quote, 
                            int subQuote, BHModeType modeType )
            : base( game )
        {
            this.modeType = modeType;

            if (WinFont == null)
            {
                WinFont = game.Content.Load<SpriteFont>("Fonts\\winFontBMP");
            }

            if (BHMatch.observer != null)
            {
                BHMatch.observer.CheckWin(winner, this);
            }

            // When an AI wins, the screen listens to the other fighter's controller instead.
            input = winner.isAI ? winner.opponent.Input.Base : winner.Input.Base;

            charName = winner.Parameters.Name;

            charNameOrigin = WinFont.MeasureString(charName) / 2f;
            winnerOrigin = WinFont.MeasureString(STR_WINNER) / 2f;

            // A negative index asks for a random quote. A coin flip chooses between the row for
            // the opponent's CharIndex and row 13, and RandInt picks an entry within it.
            if (quote < 0 || subQuote < 0)
            {
                // matches based on char
                if( BHRoot.random.RollDie(2) )
                {
                    finalQuote = winner.ExtraParameters.
                    WinQuote[winner.opponent.ExtraParameters.CharIndex][BHRoot.random.RandInt(0,
                    winner.ExtraParameters.WinQuote[winner.opponent.
                            ExtraParameters.CharIndex].Length - 1)];
                }
                else // matches against anyone
                {
                    finalQuote = winner.ExtraParameters.WinQuote[13]
                                 [BHRoot.random.RandInt(0,
                                            winner.ExtraParameters.WinQuote[13].Length - 1)];
                }
            }
            else
            {
                finalQuote = winner.ExtraParameters.WinQuote[quote][subQuote];
            }

            for (int i = 0; i < finalQuote.Length; i++)
            {
                System.Console.Write("_" + System.Convert.ToInt32(finalQuote[i]));
            }

            // Line feeds and runs of three spaces are removed, then the text is re-wrapped to the
            // quote box width less 38 pixels (844 of 882).
            finalQuote = finalQuote.Replace(System.Convert.ToChar(10).ToString(),
                                                                                "");
            finalQuote = finalQuote.Replace("   ", "");
            StringHelper.WrapString(ref finalQuote, BHRoot.fontLarge,
                                    quoteBoxRect.Width - 38, out finalQuote);


            portrait = BHRoot.CharLargePortraits[winner.ExtraParameters.CharIndex];

            // Fighter 0 is laid out on the left: the portrait slides from just off the left edge
            // to x 78.
            if (winner.FighterIndex == 0)
            {
                portraitStartPos = new Vector2(0 - (float)portrait.Width, 60f);
                portraitEndPos = new Vector2(78, 60f);
                origin = Vector2.Zero;
            }
            else
            {
                // For fighter 1 the layout mirrors across the 1280-wide screen. WINNER moves to x
                // 356 and the name to 349. The quote box moves to x 82 (1280-316-882), with text
                // at 101. The portrait ends 78 pixels from the right edge and is drawn flipped.
                winnerRealPos.X = 1280 - winnerRealPos.X;
                winnerMidPos.X = winnerRealPos.X;
                winnerStartPos.X = winnerRealPos.X;

                charNameStartPos.X = 1280 - charNameStartPos.X;
                charNameEndPos.X = charNameStartPos.X;
                charNameRealPos.X = charNameEndPos.X;


                quoteBoxRect.X =1280 - quoteBoxRect.X - quoteBoxRect.Width;
                quotePosition.X = quoteBoxRect.X + 19;
                portraitStartPos = new Vector2((float)(1280 + portrait.Width), 60f);
                portraitEndPos = new Vector2((float)(1280 - 78) - portrait.Width, 60f);

                origin = Vector2.Zero;
            }

            portraitCurPos = new Vector2(portraitStartPos.X, portraitStartPos.Y);
            mirror = winner.FighterIndex == 0 ? SpriteEffects.None :
                                                    SpriteEffects.FlipHorizontally;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (BHRoot.GuideIsVisible)
            {
                base.Update(gameTime);
                return;
            }

            // The win sound is queued only once, on the first Update that runs while the guide is
            // closed.
            if (!playedSFX)
            {
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, 
                    BHRoot.GlobalSFXList.Attacks["WIN"], 0.01f * 
                            BHSaveLoad.GameData.SFXVol,
                            0, 0);
                playedSFX = true;
            }
            
            input.Update(gameTime);

            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Fractions are taken before the timers advance, so each element reaches its final
            // state one frame after its timer hits the cap; they stay negative while a timer is.
            float qBoxI = quoteTime / endQBTime;
            float winnI = winnerTime / endTime;
            float portI = portraitTime / endTime;
            float nameI = charNameTime / endTime;

            quoteBoxColor = Color.Lerp(BHRoot.TRANS_WHITE, Color.White, qBoxI);
            winnerColor = Color.Lerp(BHRoot.TRANS_WHITE, Color.White, winnI);
            charNameColor = Color.Lerp(BHRoot.TRANS_WHITE, Color.White, nameI);

            Vector2.SmoothStep(ref portraitStartPos, ref portraitEndPos, 
                                portI, out portraitCurPos);

            Vector2.SmoothStep(ref winnerStartPos, ref winnerMidPos, 
                                winnI, out winnerRealPos);

            Vector2.SmoothStep(ref charNameStartPos, ref charNameEndPos,
                                nameI, out charNameRealPos);

            charNameScale = MathHelper.Lerp(charNameOrigScale, 1.0f, nameI);

            // Capping keeps each fraction at 1 once reached, so the quote box ends fully opaque,
            // the condition that starts typing below.
            quoteTime = Math.Min(quoteTime + seconds, endQBTime);
            winnerTime = Math.Min(winnerTime + seconds, endTime);
            portraitTime = Math.Min(portraitTime + seconds, endTime);
            charNameTime = Math.Min(charNameTime + seconds, endTime);

            if (input.CheckGamePadPress(Buttons.Start) ||
                input.CheckGamePadPress(Buttons.A) || 
                input.CheckGamePadPress(Buttons.B))
            {
                // First press: show the whole quote at once and jump the box fade to its end.
                if (finalQuote != currentQuote )
                {
                    currentQuote = finalQuote;
                    quoteTime = endQBTime;
                }
                else
                {

                    // Second press, with the quote complete: Options adds nothing, Arcade shows
                    // the pending continue screen or builds the next match, and any other mode
                    // returns to character select.
                    if (BHMatch.observer != null)
                    {
                        switch (BHMatch.observer.ModeType)
                        {
                            case BHModeType.Options:
                                break;
                            case BHModeType.Arcade:
                                if (_continue != null)
                                {
                                    Game.Components.Add(_continue);
                                    _continue = null;
                                    break;
                                }

                                // The player keeps their character and PlayerColor; the opponent
                                // comes from the observer's progression with a random color.
                                BHFighterData cont = new BHFighterData();
                                BHCharSelect.CreateData(ref cont,
                                                        BHMatch.observer.
                                                            controllingCharExtras.
                                                            CharIndex,
                                                        GameObserver.PlayerColor);

                                BHFighterData opp = new BHFighterData();
                                BHCharSelect.CreateData(ref opp,
                                                    BHMatch.observer.
                                                        getProgressOpponent(),
                                                    BHRoot.random.RandInt(0, 8));

                                BHPreMatchLoader pml = 
                                    new BHPreMatchLoader(Game,
                                                         BHMatch.observer.ModeType,
                                                         cont, opp, false);
                                Game.Components.Add(pml);

                                break;
                            default:
                                BHCharSelect cs = new BHCharSelect(Game,
                                                 BHMatch.observer.ModeType,
                                                 false);
                                Game.Components.Add(cs);
                                break;
                        }
                                                                                
                    }
                    else
                    {
                        // Without an observer, the stored modeType chooses, and Options again adds
                        // nothing.
                        if (modeType != BHModeType.Options)
                        {
                            BHCharSelect cs = new BHCharSelect(Game, modeType, false);
                            Game.Components.Add(cs);
                        }
                    }
                    
                    Game.Components.Remove(this); // MonoGame's Dispose, unlike XNA's, leaves the component in Game.Components
                    Dispose();
                }
            }

            // Typing starts only after the box fade completes and its alpha has reached 255.
            if (quoteBoxColor.A == 255)
            {
                PrintOutText(ref currentQuote, ref finalQuote, ref quoteIndex,
                              ref quoteIndexTime,
                             quoteIndexStartTime, seconds);
            }

            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            // Clears the shared sound-effect instance list, including the WIN sound queued in
            // Update.
            BHSFXList.EmptySFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each call subtracts the elapsed time from timer; when it reaches zero, character quoteI
        /// is appended and timer resets to timerMax. Returns true only once the strings match,
        /// including after a caller copies the full text in. Example: at 0.1 s per character and 60
        /// frames per second, a character appears about every six frames.
        /// </summary>
        public static bool PrintOutText(ref string currentString, 
                                        ref string finalString, ref int quoteI,
                                     ref float timer, float timerMax, float timeInSeconds)
        {
            if (currentString != finalString)
            {
                if (quoteI < finalString.Length)
                {
                    timer -= timeInSeconds;

                    if (timer <= 0)
                    {
                        currentString += finalString.Substring(quoteI, 1);
                        timer = timerMax;
                        quoteI++;
                    }
                }

                return false;
            }

            return true;
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            // Deferred sorting draws in call order, so the layer depths passed below do not affect
            // stacking.
            sb.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied, null,
                        null, null, null, BHRoot.defaultSpriteMatrix);

            sb.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW,
                                                            Color.White);
            sb.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW,
                                                            Color.White);


             // Frame 6 of the character icon sheet is drawn behind the portrait, 11 pixels left of
             // it at y 49, and follows it as it slides.
             sb.Draw(BHCharSelect.CharIcons,
                                new Vector2(portraitCurPos.X - 11f,
                                            49f),
                                BHCharSelect.CharIconSourceRects[6],
                                Color.White, 0, Vector2.Zero, 1, SpriteEffects.None,
                                0.825f);

            sb.Draw(portrait, portraitCurPos, null, Color.White, 0, 
                                 origin, 1f, mirror, 0.9f);

            sb.DrawString(WinFont, charName, 
                            charNameRealPos, 
                            charNameColor, 0, 
                            charNameOrigin, 
                            charNameScale, SpriteEffects.None, 0.7f);

            sb.DrawString(WinFont, STR_WINNER,
                            winnerRealPos,
                            winnerColor, 0, winnerOrigin, 1f, SpriteEffects.None,
                            0.8f);

            // The box tint carries the fade, while the quote over it is always white and shows
            // only what has been typed so far.
            sb.Draw(winBoxTex, quoteBoxRect, null, quoteBoxColor);

            sb.DrawString(BHRoot.fontLarge, currentQuote, quotePosition, Color.White);

            sb.End();

            base.Draw(gameTime);
        }
    }
}
