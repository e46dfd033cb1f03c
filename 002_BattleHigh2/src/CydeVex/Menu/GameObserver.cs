/*
 * Tracks one match mode's progress for the controlling character and draws the mode's heading. The
 * constructor picks a per-frame action by mode. For Challenge, that action matches the recorded
 * combo list against the current challenge's combo; for every other mode it does nothing. Arcade
 * builds an eight-fight opponent ladder and counts stage wins, while Challenge keeps the current
 * challenge index. Both counts live in _wins[2], which CheckWin advances after a win and Draw
 * shows as the stage or challenge number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleHighLibraryTwo;
using CydeVex.Characters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CydeVex.Menu
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class GameObserver : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// Static font used for the heading; it is assigned from outside this class.
        /// </summary>
        public static Microsoft.Xna.Framework.Graphics.SpriteFont ChallengeFont;

        /// <summary>
        /// Seconds a finished challenge stays on screen before it is recorded.
        /// </summary>
        private const float SuccessTimeSet = 1f;
        public static int PlayerColor = -1;

        private BHModeType _modeType;
        /// <summary>
        /// The mode name in upper case, replaced by a fixed title for the three minigame modes.
        /// </summary>
        private String _modeTitle;

        public BHModeType ModeType 
        {
            get
            {
                return _modeType;
            }
        }

        /// <summary>
        /// Supplies the character, sub-boss and boss indices, plus the challenge combos and their
        /// text lines.
        /// </summary>
        public BHFighterExtras controllingCharExtras;

        private Action _updateAction;
        private Vector2 drawVecModePosition = new Vector2(405, 53);
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Selects which side's combo list (0 or 1) challenges read and clear.
        /// </summary>
        public bool controllingCharPlayerOne = true;
        public ulong ARCADE_score;

        /// <summary>
        /// Entries are indexed by winner.FighterIndex for versus tallies. _wins[2] is the arcade
        /// stage count or the current challenge index, depending on the mode.
        /// </summary>
        private int[] _wins = new int[3];
        public int arcadeWins
        {
            get
            {
                return _wins[2];
            }
        }
        /// <summary>
        /// Set once an arcade score reaches 2,500,000,000; without it the ladder ends after seven
        /// wins.
        /// </summary>
        private bool _fightPrincipal;

        /// <summary>
        /// Opponent character indices in fight order; the entry at index arcadeWins is the next
        /// fight.
        /// </summary>
        private List<int> OpponentList;

        public int continuesUsed = 0;
        /// <summary>
        /// Static. Arcade starts it at the saved difficulty, and each getProgressOpponent call
        /// before seven wins raises it by 1.
        /// </summary>
        public static float difficulty = 0f;

        //Challenge variables
        private int CHALLENGE_counter = 0;
        /// <summary>
        /// 0 means the combo is still being matched; a positive value is the remaining success
        /// display time.
        /// </summary>
        private float successTime = 0f;

        public GameObserver(BHModeType modeType, Game game, BHFighterExtras controllingChar)
            : base(game)
        {
            controllingCharExtras = controllingChar;
            _modeType = modeType;
            _modeTitle = _modeType.ToString().ToUpper();
            switch (_modeType)
            {
                case BHModeType.Arcade:
                    initArcadeOrder();
                    difficulty = BHSaveLoad.GameData.Difficulty;
                    _updateAction = UpdateDefault;
                    break;
                case BHModeType.Challenge:
                    // Starts at the first challenge not yet completed. If all 15 are completed,
                    // the loop ends without a break and leaves the index at 14.
                    for (int i = 0; i < 15; i++)
                    {
                        _wins[2] = i;
                        if (!BHSaveLoad.GameData.CharacterData[controllingCharExtras.CharIndex].challengesCompleted[i])
                            break;
                    }
                    // Clears this side's recorded combo list, so earlier moves do not count toward
                    // the new challenge.
                    BHComboCounter.ChallengeComboList[controllingCharPlayerOne ? 0 : 1].Clear();
                    _updateAction = UpdateChallenge;
                    break;
                case BHModeType.ExCar:
                    _modeTitle = "SHOP SMASH";
                    _updateAction = UpdateDefault;
                    break;
                case BHModeType.ExVolley:
                    _modeTitle = "TETHER-BARREL";
                    _updateAction = UpdateDefault;
                    break;
                case BHModeType.ExBall:
                    _modeTitle = "BASH BALL";
                    _updateAction = UpdateDefault;
                    break;
                case BHModeType.Versus:
                default:
                    _updateAction = UpdateDefault;
                    break;
            }

            // Draw uses this shared batch without calling Begin or End, so it must run while the
            // batch is already begun.
            spriteBatch = game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
        }

        /// <summary>
        /// Returns the next arcade opponent's index, or int.MinValue when the ladder is over: after
        /// seven wins without _fightPrincipal, or after eight wins. Below seven wins each call also
        /// raises difficulty by 1. After three wins, for example, it returns OpponentList[3], the
        /// sub-boss.
        /// </summary>
        public int getProgressOpponent()
        {
            if (arcadeWins >= 7)
            {
                if (!_fightPrincipal) return int.MinValue;
                if (arcadeWins >= 8)
                {
                    // After the principal is beaten, the dream-match entry is stored with unlocked
                    // false and the current time.
                    if (_fightPrincipal)
                        BHSaveLoad.GameData.CharacterData[controllingCharExtras.CharIndex].completedArcadeDreamMatch = new UnlockStatus() { dateTime = DateTime.Now, unlocked = false };
                    return int.MinValue;
                }
                return OpponentList[arcadeWins];
            }
            difficulty++;
            return OpponentList[arcadeWins];
        }

        /// <summary>
        /// Steps the challenge index with wraparound: going back from 0 gives 14, and going forward
        /// from 14 gives 0.
        /// </summary>
        public void skipChallenge(bool next)
        {
            _wins[2] = next ? _wins[2] + 1 : _wins[2] - 1;
            if (_wins[2] < 0) _wins[2] = 14;
            if (_wins[2] > 14) _wins[2] = 0;
        }

        /// <summary>
        /// Dialogue is chosen by the number of wins: 3 leads into the sub-boss, 6 into the boss,
        /// and 7 into the principal, but only when _fightPrincipal is set.
        /// </summary>
        public String[] getBossDialogue()
        {
            if (arcadeWins == 3) return controllingCharExtras.SubBossConversation[0]; //Sub boss intro
            if (arcadeWins == 6) return controllingCharExtras.BossConversation[0]; //Boss intro
            if (arcadeWins == 7 && _fightPrincipal) return controllingCharExtras.BossConversation[1];  //Principal boss dialogue
            return null;
        }

        /// <summary>
        /// A continue keeps the stage count, otherwise it returns to 0. Either way the opponent
        /// order is rebuilt, which re-rolls the five random opponents and zeroes ARCADE_score.
        /// </summary>
        public void resetProgress(bool fromContinue)
        {
            _wins[2] = fromContinue ? _wins[2] : 0;
            initArcadeOrder();
        }
        /// <summary>
        /// Repeats the constructor's challenge setup and also switches the per-frame action to
        /// UpdateChallenge.
        /// </summary>
        public void resetChallengeProgress()
        {
            for (int i = 0; i < 15; i++)
            {
                _wins[2] = i;
                if (!BHSaveLoad.GameData.CharacterData[controllingCharExtras.CharIndex].challengesCompleted[i])
                    break;
            }
            BHComboCounter.ChallengeComboList[controllingCharPlayerOne ? 0 : 1].Clear();
            _updateAction = UpdateChallenge;
        }

        public void initArcadeOrder(BHFighterExtras newChar)
        {
            controllingCharExtras = newChar;
            initArcadeOrder();
        }

        /// <summary>
        /// Removes the player's own, sub-boss and boss indices from the 12-entry pool and then
        /// draws five distinct random opponents. The sub-boss is inserted at index 3, followed by
        /// the boss and the principal. For random picks a, b, c, d, e the result is [a, b, c, Sub,
        /// d, e, Boss, Principal]. List.Remove does nothing for an index that is not in the pool.
        /// </summary>
        public void initArcadeOrder()
        {
            int opponent;
            List<int> opponentPool = new List<int>() {
                0,
                1,
                5,
                7,
                8,
                9,
                4,
                6,
                11,
                10,
                2,
                3
            };

            OpponentList = new List<int>();
            opponentPool.Remove(controllingCharExtras.CharIndex);
            opponentPool.Remove(controllingCharExtras.SubBossIndex);
            opponentPool.Remove(controllingCharExtras.BossIndex);
            while (OpponentList.Count < 5)
            {
                opponent = opponentPool[BHRoot.random.RandInt(0, Math.Max(0, opponentPool.Count - 1))];
                OpponentList.Add(opponent);
                opponentPool.Remove(opponent);
            }
            OpponentList.Insert(3, controllingCharExtras.SubBossIndex);
            OpponentList.Add(controllingCharExtras.BossIndex);
            OpponentList.Add(BHCharSelect.PRINCIPAL_INDEX);

            ARCADE_score = 0;
        }

        private void initMode()
        {
            switch (_modeType)
            {
                case BHModeType.Versus:
                    break;
                case BHModeType.Challenge:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Counts the completed challenges and queues a popup at exactly 7 (type 5) or exactly 15
        /// (type 6). Each entry is stored with unlocked false and a timestamp, and the HasValue
        /// guards keep each popup to one showing.
        /// </summary>
        private void CheckChallengeCompletion()
        {
            int count = 0;
            foreach (bool bl in BHSaveLoad.GameData.CharacterData[controllingCharExtras.CharIndex].challengesCompleted)
            {
                if (bl) count++;
            }

            if (count == 7 && !BHSaveLoad.GameData.CharacterData[controllingCharExtras.CharIndex].completedHalfChallenges.unlocked.HasValue)
            {
                BHSaveLoad.GameData.CharacterData[controllingCharExtras.CharIndex].completedHalfChallenges = new UnlockStatus() { unlocked = false, dateTime = DateTime.Now };
                BHPopupManager.Instance.AddPopup(controllingCharExtras.CharIndex, 5);
            }
            else if (count == 15 && !BHSaveLoad.GameData.CharacterData[controllingCharExtras.CharIndex].completedAllChallenges.unlocked.HasValue)
            {
                BHSaveLoad.GameData.CharacterData[controllingCharExtras.CharIndex].completedAllChallenges = new UnlockStatus() { unlocked = false, dateTime = DateTime.Now };
                BHPopupManager.Instance.AddPopup(controllingCharExtras.CharIndex, 6);
            }
        }

        /// <summary>
        /// Challenge ignores both arguments: it marks the current challenge completed on first
        /// success and advances the index. Arcade needs a non-null winner. An AI win attaches a
        /// continue screen bound to the opponent's input. A win when ControllingPlayer equals
        /// SubPlayer copies the score and advances the stage; any other win adds to that fighter's
        /// versus tally.
        /// </summary>
        public void CheckWin(BHFighterBase winner, BHWinScreen winScreen)
        {
            if (_modeType == BHModeType.Challenge)
            {
                if (!BHSaveLoad.GameData.CharacterData[controllingCharExtras.CharIndex].challengesCompleted[_wins[2]])
                {
                    BHSaveLoad.GameData.CharacterData[controllingCharExtras.CharIndex].challengesCompleted[_wins[2]] = true;
                    CheckChallengeCompletion();
                }
                _wins[2]++;
                BHComboCounter.ChallengeComboList[controllingCharPlayerOne ? 0 : 1].Clear();
            }
            else if (_modeType == BHModeType.Arcade)
            {
                if (winner.isAI) {

                    BHContinue conti = new BHContinue(Game, this, winner.opponent.Input.Base);
                    winScreen.Continue = conti;
                }
                else if(BHRoot.ControllingPlayer == BHRoot.SubPlayer)
                {
                    ARCADE_score = winner.Score;
                    if (ARCADE_score >= 2500000000)
                        _fightPrincipal = true;

                    _wins[2]++;
                }
                else
                {
                    //Versus won.
                    _wins[winner.FighterIndex]++;
                }
            }
        }

        private void UpdateDefault() { }
        /// <summary>
        /// Rescans the whole recorded list every frame, moving CHALLENGE_counter on each time the
        /// next expected move appears. Unrelated moves in between are skipped, so the moves must
        /// come in order but not back to back. With expected [A, B, C] and recorded [A, X, B, C],
        /// the counter reaches 3 and starts the success timer.
        /// </summary>
        private void UpdateChallenge()
        {
            if (successTime == 0) {
                CHALLENGE_counter = 0;
                int index = controllingCharPlayerOne ? 0 : 1;
                for (int i = 0, j = BHComboCounter.ChallengeComboList[index].Count; i < j; i++)
                {
                    if (BHComboCounter.ChallengeComboList[index][i] == controllingCharExtras.ChallengeCombos[_wins[2]][CHALLENGE_counter])
                    {
                        CHALLENGE_counter++;
                        
                        if (CHALLENGE_counter >= controllingCharExtras.ChallengeCombos[_wins[2]].Length)
                        {
                            successTime = SuccessTimeSet;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Counts down by the fixed target frame time rather than the measured time. With a
                // 1/60-second target, one second lasts 60 updates.
                successTime -= (float)Game.TargetElapsedTime.TotalSeconds;
                if (successTime <= 0)
                {
                    successTime = 0;
                    // Passing nulls only reaches CheckWin's Challenge branch. The index then wraps
                    // to 0 once it passes the last combo.
                    CheckWin(null, null);
                    CHALLENGE_counter = 0;
                    if(_wins[2] >= controllingCharExtras.ChallengeCombos.Length)
                    _wins[2] = 0;
                }
            }
        }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            _updateAction();

            base.Update(gameTime);
        }

        /// <summary>
        /// Challenge shows each combo text line on a translucent black bar, turning a line red once
        /// CHALLENGE_counter passes its index. The heading is red when the last line has been
        /// reached or the challenge was already completed. Arcade shows the stage number as wins +
        /// 1, and every other mode shows only the title.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (ModeType == BHModeType.Challenge)
            {
                Rectangle draw = new Rectangle(80, 155, 0, 0);
                Color bg = new Color(0, 0, 0, 192);
                Color textColor;
                bool change = false;

                for (int i = 0; i < controllingCharExtras.ChallengeComboText[_wins[2]].Length; i++)
                {
                    Vector2 textSize = BHCommandListViewer.CommandListFont.MeasureString(controllingCharExtras.ChallengeComboText[_wins[2]][i]);
                    // Each bar starts at x 80, 20 pixels left of the text, and is 40 pixels wider
                    // than the text. Bars and text both step down 27 pixels per line from y 155.
                    draw.Width = (int)textSize.X + 40;
                    draw.Height = (int)textSize.Y;
                    spriteBatch.Draw(BHRoot.pixel, draw, bg);
                    draw.Y += 27;
                    if ((change = i < CHALLENGE_counter) == true)
                        textColor = Color.Red;
                    else
                        textColor = Color.White;

                    spriteBatch.DrawString(BHCommandListViewer.CommandListFont, controllingCharExtras.ChallengeComboText[_wins[2]][i],
                        new Vector2(100, 155 + 27 * i),
                        textColor);
                }
                // After the loop, change holds only the last line's state.
                change = change || BHSaveLoad.GameData.CharacterData[controllingCharExtras.CharIndex].challengesCompleted[_wins[2]];
                spriteBatch.DrawString(ChallengeFont,
                    _modeTitle + ":  " + (1 + _wins[2]).ToString(),
                    drawVecModePosition,
                    change ? Color.Red : BHFighterBase.Match.screenBlend);
            }
            else if (ModeType == BHModeType.Arcade)
            {
                spriteBatch.DrawString(ChallengeFont,
                    _modeTitle + ":  STAGE " + (1 + _wins[2]).ToString(),
                    drawVecModePosition,
                    BHFighterBase.Match.screenBlend);
            }
            else {
                spriteBatch.DrawString(ChallengeFont,
                    _modeTitle,
                    drawVecModePosition,
                    BHFighterBase.Match.screenBlend);
            }
            base.Draw(gameTime);
        }
    }
}
