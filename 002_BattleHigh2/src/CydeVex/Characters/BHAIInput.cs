/*
 * Drives a fighter from code by setting button states on a fake input device instead of reading a
 * controller. The constructor picks a per-character asset from charIndex, loads its recorded
 * attack sets, shifts each set's moment times to start at zero and indexes the sets by ID. Update
 * advances any recorded attack that is playing and refreshes fighterState. With a probability set
 * by the difficulty, it then asks the fighter for allowed action names and runs one chosen at
 * random through AIDecisionMade. Update reads _fighter, which only AssignFighter sets, so
 * AssignFighter must run before the first Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using BattleHighLibrary;
using BattleHighLibraryTwo.Input;
using BattleHighLibraryTwo;

using CydeVex.Match;
using CydeVex.Menu;
using Microsoft.Xna.Framework.Graphics;

namespace CydeVex.Characters
{
    public class BHAIInput : BHMatchInput
    {
        
        /// <summary>
        /// Action names that the fighter's AIUpdate can put in the allowed list; AIDecisionMade
        /// treats any other non-empty name as a record set ID.
        /// </summary>
        public const string DEF_ACTION_NONE = "";
        public const string DEF_ACTION_JUMP = "JUMP";
        public const string DEF_ACTION_BLOCK_HIGH = "BLOCK_HIGH";
        public const string DEF_ACTION_BLOCK_LOW = "BLOCK_LOW";
        public const string DEF_ACTION_RANDOM_ATK = "RAND_ATK";
        public const string DEF_ACTION_RESET = "RESET";

        /// <summary>
        /// Reset to Neutral by AssignFighter and by the playback's finishAttack callback.
        /// </summary>
        BHAIState _aiState;
        public BHAIState AIState { get { return _aiState; } }

        HelperRandom _random;

        BHFakeInput _fakeInput;

        BHFighterBase _fighter;
        
        /// <summary>
        /// Replays a record set's moments into _fakeInput; while Active, ChooseRandomAttack starts
        /// nothing new.
        /// </summary>
        public BHRecordPlayer attackPlayer;

        BHFighterBase _opponent;
        public BHAIOpponentState opponentState;
        /// <summary>
        /// Filled by reference through _fighter.AIOpponentCheck at the start of every Update.
        /// </summary>
        public BHAIOpponentState fighterState;
        /// <summary>
        /// Only X is read: DangerPointInRange compares it with the fighter's X position.
        /// </summary>
        public Vector2 dangerPoints;

        List<byte> defenseActionIDs = new List<byte>();

        /// <summary>
        /// Times in each set are rebased to start at zero, and maxDistance values above 1000 are
        /// replaced with 100 in the constructor.
        /// </summary>
        public BHRecordSet[] recordSet;
        Dictionary<string, BHRecordSet> recordSetDictionary;

        AttackInfo attackInfo = AttackInfo.NONE;
        int attackID = -1;

        public float timeSinceLastCheck;
        /// <summary>
        /// Derived from difficulty in the constructor: 0 at difficulty 8, about 0.0667 at 4, about
        /// 0.117 at 1.
        /// </summary>
        public float timeThreshold;
        public float difficulty;
        /// <summary>
        /// Chance per Update that the AI takes a decision; the constructor overwrites this default
        /// with a value from the difficulty curve.
        /// </summary>
        float difficultyPercent = .25f;
        /// <summary>
        /// Each value is the character a set ID starts with, so casting set.ID[0] to this enum
        /// tells which extra condition the set has.
        /// </summary>
        enum AttackInfo
        {
            NONE = ' ',
            ChargeDown = '!',
            ChargeBack = '@',
            Aerial = '#',
            Crouch = '$',
            Super = '%'
        }

        public BHAIInput(Game game, int charIndex, BHFakeInput fakeInput, int side, int fighterIndex)
            :base(game, fakeInput, side, fighterIndex)
        {
            _fakeInput = fakeInput;
            _random = BHRoot.random;
            attackPlayer = new BHRecordPlayer(_fakeInput, null);
            // When a recorded attack finishes, the AI goes back to Neutral and forgets the current
            // attack index.
            attackPlayer.finishAttack = ()=>{_aiState = BHAIState.Neutral; attackID = -1;};

            string aiSet = string.Empty;
            // Maps the character index to its AI record asset; any other index leaves the path
            // empty.
            switch (charIndex)
            {
                case 6:
                    aiSet = @"AI\ArvidAIInput.xml.xna";
                    break;
                case 4:
                    aiSet = @"AI\BryanAIInput.xml.xna";
                    break;
                case 9:
                    aiSet = @"AI\HWAIInput.xml.xna";
                    break;
                case 11:
                    aiSet = @"AI\JadaAIInput.xml.xna";
                    break;
                case 0:
                    aiSet = @"AI\JiroAIInput.xml.xna";
                    break;
                case 2:
                    aiSet = @"AI\KazuoAIInput.xml.xna";
                    break;
                case 8:
                    aiSet = @"AI\KhaiAIInput.xml.xna";
                    break;
                case 10:
                    aiSet = @"AI\KleinAIInput.xml.xna";
                    break;
                case 7:
                    aiSet = @"AI\MaiAIInput.xml.xna";
                    break;
                case 3:
                    aiSet = @"AI\MichelleAIInput.xml.xna";
                    break;
                case 12:
                    aiSet = @"AI\PrincipalAIInput.xml.xna";
                    break;
                case 5:
                    aiSet = @"AI\RykenAIInput.xml.xna";
                    break;
                case 1:
                    aiSet = @"AI\ShinjiAIInput.xml.xna";
                    break;
                default:
                    break;
            }

            difficulty = GameObserver.difficulty;

            // CurveKeyCollection keeps keys sorted by position, so the keys are 1, 4.5 and 8
            // whatever the order they are added in. Evaluating at 4.5 gives 0.6, and at 8 it gives
            // 1. Outside 1 to 8 the curve's default Constant loop types hold the end values, .01
            // and 1.
            var diffCurve = new Curve();
            diffCurve.Keys.Add(new CurveKey(1f, .01f));
            diffCurve.Keys.Add(new CurveKey(8f, 1f));
            diffCurve.Keys.Add(new CurveKey(4.5f, .6f));
            diffCurve.ComputeTangents(CurveTangent.Smooth);
            difficultyPercent = diffCurve.Evaluate(difficulty);

            // Lerp from 0 to 0.1333 by 1 - difficulty/8, so a harder AI gets a smaller threshold.
            // At difficulty 4 this is 0.1333 * 0.5 = 0.0667.
            timeThreshold = MathHelper.Lerp(0.0f, 0.13333334f, 1f - (difficulty / 8f));
            
            recordSet = ((BHRoot)game).contentImage.Load<BHRecordSet[]>(aiSet);

            // Rebases each set to start at time zero. Later moments are shifted first and moment 0
            // is zeroed last, since zeroing it first would subtract 0. Example: 2.0, 2.5, 3.1
            // becomes 0, 0.5, 1.1. Each set needs at least one moment.
            for (int i = 0; i < recordSet.Length; i++)
            {
                for (int j = 1; j < recordSet[i].recordedMoments.Length; j++)
                {
                    recordSet[i].recordedMoments[j].time -= (recordSet[i].recordedMoments[0].time);
                }
                recordSet[i].recordedMoments[0].time = 0;
            }

            // Dictionary.Add throws on a repeated key, so set IDs in an asset must be unique.
            recordSetDictionary = new Dictionary<string, BHRecordSet>();
            foreach (BHRecordSet set in recordSet)
            {
                recordSetDictionary.Add(set.ID, set);
            }

            for (int i = 0; i < recordSet.Length; i++)
            {
                // A null maxDistance is left as it is; only values above 1000 are capped, to 100.
                if (recordSet[i].maxDistance != null && recordSet[i].maxDistance.Value > 1000.0f)
                {
                    recordSet[i].maxDistance = 100.0f;
                }
            }
        }

        public void AssignFighter(BHRoot root, BHFighterBase fighter)
        {
            _fighter = fighter;
            _opponent = fighter.opponent;
            // Starts in Neutral whenever a fighter is attached.
            _aiState = BHAIState.Neutral;
        }

        public override void Update(GameTime gameTime)
        {
            // Playback is advanced before a new decision is made this frame.
            if (attackPlayer.Active)
            {
                attackPlayer.Update(_fighter.Side, gameTime);
            }

            _fighter.AIOpponentCheck(this, ref fighterState, false);
            // At difficulty 4.5 the AI decides when the roll is at most 0.6; at difficulty 1 it
            // decides when the roll is at most .01.
            if (_random.RandFloat() <= difficultyPercent)
            {
                // A fresh list each decision, filled by the fighter from its current situation.
                List<string> allowedActions = new List<string>();
                _fighter.AIUpdate(allowedActions, this, _fakeInput, gameTime);

                AIDecisionMade(_fighter.Side, _random.RandomChoiceFromList(allowedActions), gameTime);
            }
            // Runs after the AI has set this frame's button states.
            base.Update(gameTime);
        }

        private void AIDecisionMade(int side, string action, GameTime gameTime)
        {
            // A null or empty choice means no action this frame.
            if (string.IsNullOrEmpty(action))
            {
                return;
            }
            switch (action)
            {
                case DEF_ACTION_NONE:
                    return;
                // Lets go of all four directions on the next input step.
                case DEF_ACTION_RESET:
                    _fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.WillRelease);
                    _fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.WillRelease);
                    _fakeInput.SetButtonState(BHInputButtons.Up, BHFakeInputState.WillRelease);
                    _fakeInput.SetButtonState(BHInputButtons.Down, BHFakeInputState.WillRelease);
                    break;
                case DEF_ACTION_BLOCK_HIGH:
                    // AssignNewSet is called without moments here, as before a jump or low block.
                    attackPlayer.AssignNewSet(gameTime);
                    _fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.WillRelease);
                    _fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.WillRelease);
                    _fakeInput.SetButtonState(BHInputButtons.Up, BHFakeInputState.WillRelease);
                    // Holds away from the opponent: Left for side 1, the direction
                    // ApproachOpponent presses to retreat.
                    _fakeInput.SetButtonState((side == 1 ? BHInputButtons.Left : BHInputButtons.Right), BHFakeInputState.WillPress);
                    _fakeInput.SetButtonState(BHInputButtons.Down, BHFakeInputState.WillRelease);
                    break;
                case DEF_ACTION_JUMP:
                    attackPlayer.AssignNewSet(gameTime);
                    _fakeInput.SetButtonState(BHInputButtons.Down, BHFakeInputState.WillRelease);
                    _fakeInput.SetButtonState(BHInputButtons.Up, BHFakeInputState.WillPress);
                    break;
                case DEF_ACTION_BLOCK_LOW:
                    attackPlayer.AssignNewSet(gameTime);
                    _fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.WillRelease);
                    _fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.WillRelease);
                    _fakeInput.SetButtonState(BHInputButtons.Up, BHFakeInputState.WillRelease);
                    // Down is set straight to Pressed rather than WillPress, then the away
                    // direction is added for a low block.
                    _fakeInput.SetButtonState(BHInputButtons.Down, BHFakeInputState.Pressed);
                    _fakeInput.SetButtonState((side == 1 ? BHInputButtons.Left : BHInputButtons.Right), BHFakeInputState.WillPress);
                    break;
                case DEF_ACTION_RANDOM_ATK:
                    ChooseRandomAttack(gameTime);
                    break;
                // Any other name must be a key of recordSetDictionary; the Dictionary indexer
                // throws KeyNotFoundException for an unknown name.
                default:
                    _fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.WillRelease);
                    _fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.WillRelease);
                    _fakeInput.SetButtonState(BHInputButtons.Up, BHFakeInputState.WillRelease);
                    _fakeInput.SetButtonState(BHInputButtons.Down, BHFakeInputState.WillRelease);
                    ChooseNewAttackID(gameTime, _fighter.Side, recordSetDictionary[action]);
                    break;
            }
        }

        private void ChooseRandomAttack(GameTime gameTime)
        {
            // A recorded attack that is still playing is not interrupted.
            if (attackPlayer.Active)
            {
                return;
            }

            List<BHRecordSet> allSets = new List<BHRecordSet>();

            float distToFighter = DistanceFromOpponent();
            foreach (BHRecordSet set in recordSet)
            {
                // Keeps a set only when the difficulty has reached the set's level and the fighter
                // has at least energyReq energy. A negative energyReq also needs the super token.
                // A charge-down set ('!') needs Down held for 1.5. A charge-back set ('@') needs
                // the away direction held for 1.5. A super set ('%') needs the token.
                if (difficulty >= set.difficulty &&
                    set.energyReq <= _fighter.Energy &&
                    (set.energyReq >= 0 || _fighter.SuperToken) &&
                    ((AttackInfo)set.ID[0] != AttackInfo.ChargeDown ||
                    testButtonHold(BHInputButtons.Down, 1.5f)) &&
                    ((AttackInfo)set.ID[0] != AttackInfo.ChargeBack ||
                    (_fighter.Side == 1 ? testButtonHold(BHInputButtons.Left, 1.5f) :
                    testButtonHold(BHInputButtons.Right, 1.5f))) &&
                    ((AttackInfo)set.ID[0] != AttackInfo.Super || _fighter.SuperToken))
                {
                    allSets.Add(set);
                }
            }
            // With no usable set, the fighter walks toward the opponent instead.
            if (allSets.Count == 0)
            {
                ApproachOpponent(true, false, _fighter.Side);
                return;
            }
            ChooseNewAttackID(gameTime, _fighter.Side, _random.RandomChoiceFromList(allSets));
        }

        void AIUpdate(int side, GameTime gameTime)
        {
            if (attackPlayer.Active)
            {
                attackPlayer.Update(side, gameTime);
            }
        }

        void DecideNextState(int side, GameTime gameTime)
        {
            switch (fighterState)
            {
                case BHAIOpponentState.Null:
                    break;
                case BHAIOpponentState.Advancing:
                    break;
                case BHAIOpponentState.Retreating:
                    break;
                case BHAIOpponentState.Attacking:
                    break;
                case BHAIOpponentState.AttackO:
                    break;
                case BHAIOpponentState.AttackAA:
                    break;
                case BHAIOpponentState.AttackHigh:
                    break;
                case BHAIOpponentState.AttackLow:
                    break;
                case BHAIOpponentState.Falling:
                    break;
                case BHAIOpponentState.Hit:
                    break;
                case BHAIOpponentState.BlockHigh:
                    break;
                case BHAIOpponentState.BlockLow:
                    break;
                case BHAIOpponentState.Jumping:
                    break;
                case BHAIOpponentState.Idle:
                    break;
                case BHAIOpponentState.Crouch:
                    break;
                case BHAIOpponentState.Counter:
                    break;
                case BHAIOpponentState.Throw:
                    break;
                case BHAIOpponentState.CreatingProjectile:
                    break;
                case BHAIOpponentState.Charging:
                    break;
                case BHAIOpponentState.ChangingStatus:
                    break;
                default:
                    break;
            }
        }

        private void ChooseNewAttackID(GameTime gameTime, int side, BHRecordSet set)
        {
            Console.WriteLine("This attack was chosen:  " + set.ID);
            // An aerial set ('#') first queues a jump, and a crouch set ('$') queues a crouch. Any
            // other set releases all directions at once (Released, not WillRelease), so it starts
            // from neutral.
            if (set.ID[0] == '#')
            {
                _fakeInput.SetButtonState(BHInputButtons.Up, BHFakeInputState.WillPress);
            }
            else if (set.ID[0] == '$')
            {
                PerformCrouch();
            }
            else
            {
                _fakeInput.SetButtonState(BHInputButtons.Up, BHFakeInputState.Released);
                _fakeInput.SetButtonState(BHInputButtons.Down, BHFakeInputState.Released);
                _fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.Released);
                _fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.Released);
            }
            // Starts playback of the chosen set's moments from this game time.
            attackPlayer.AssignNewSet(gameTime, set.recordedMoments);
        }

        private void PerformCrouch()
        {
            // Pressing Down again is skipped while already crouching or going into a crouch.
            if (_fighter.CurrentState == BHFighterBase.STATE_CROUCH ||
                _fighter.CurrentState == BHFighterBase.STATE_CROUCH_ENTER)
            {
                return;
            }
            _fakeInput.SetButtonState(BHInputButtons.Up, BHFakeInputState.WillRelease);
            _fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.WillRelease);
            _fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.WillRelease);
            _fakeInput.SetButtonState(BHInputButtons.Down, BHFakeInputState.WillPress);
        }

        private void SetAttackInfoFromID(char p)
        {
            // Only the charge and aerial prefixes are kept; '$', '%' and any other character give
            // NONE.
            switch (p)
            {
                case '!':
                case '@':
                case '#':
                    attackInfo = (AttackInfo)p;
                    break;
                default:
                    attackInfo = AttackInfo.NONE;
                    break;
            }
        }

        /// <summary>
        /// Plays the current set, or while idle walks forward when farther than that set's
        /// maxDistance. A null maxDistance compares false, so there is no approach.
        /// </summary>
        void OffenseUpdate(int side, GameTime gameTime)
        {
            if (attackPlayer.Active)
            {
                attackPlayer.Update(side, gameTime);
            }
            else
            {
                float distFromFighter = DistanceFromOpponent();

                if (distFromFighter > recordSet[attackID].maxDistance)
                {
                    ApproachOpponent(true, false, side);
                    return;                    
                }
                attackPlayer.Update(side, gameTime);
            }
        }

        public void DistanceFromOpponent(out float x, out float y)
        {
            // Per-axis absolute gaps, unlike the overload below, which returns the straight-line
            // distance.
            Vector2 dis = _fighter.Position - _fighter.opponent.Position;
            x = Math.Abs(dis.X);
            y = Math.Abs(dis.Y);
        }

        float DistanceFromOpponent()
        {
            return Vector2.Distance(_fighter.Position, _fighter.opponent.Position);
        }

        void ApproachOpponent(bool approach, bool crouch, int side)
        {
            // Up is let go first, so each call starts without a jump unless the danger check below
            // queues one.
            _fakeInput.SetButtonState(BHInputButtons.Up, BHFakeInputState.WillRelease);

            if (approach)
            {
                // Presses toward the opponent (Right for side 1) unless already advancing. Both
                // horizontals are released first so only one is held.
                if (_fighter.CurrentState != BHFighterBase.STATE_ADVANCE)
                {
                    _fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.Released);
                    _fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.Released);
                    _fakeInput.SetButtonState((side == 1 ? BHInputButtons.Right : BHInputButtons.Left), BHFakeInputState.Pressed);
                }
                if (_fighter.CurrentState != BHFighterBase.STATE_JMP)
                {
                    // Jumps forward when a danger point is within range. Up is set Released right
                    // before WillPress, so it goes through a release before the new press.
                    if (DangerPointInRange())
                    {
                        _fakeInput.SetButtonState(BHInputButtons.Up, BHFakeInputState.Released);
                        _fakeInput.SetButtonState(BHInputButtons.Up, BHFakeInputState.WillPress);
                    }
                }
            }
            else
            {
                if (_fighter.CurrentState != BHFighterBase.STATE_RETREAT)
                {
                    _fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.Released);
                    _fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.Released);
                    // Presses away from the opponent (Left for side 1) unless already retreating.
                    _fakeInput.SetButtonState((side != 1 ? BHInputButtons.Right : BHInputButtons.Left), BHFakeInputState.Pressed);
                }
                // When retreating without crouching and danger is near, horizontals are dropped
                // and the fighter jumps straight up.
                if (!crouch && _fighter.CurrentState != BHFighterBase.STATE_JMP)
                {
                    if (DangerPointInRange())
                    {
                        _fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.WillRelease);
                        _fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.WillRelease);

                        _fakeInput.SetButtonState(BHInputButtons.Up, BHFakeInputState.Released);
                        _fakeInput.SetButtonState(BHInputButtons.Up, BHFakeInputState.WillPress);
                    }
                }
            }
            // Crouch applies in both directions and is skipped if already crouching or entering a
            // crouch.
            if (crouch && _fighter.CurrentState != BHFighterBase.STATE_CROUCH &&
                _fighter.CurrentState != BHFighterBase.STATE_CROUCH_ENTER)
            {
                _fakeInput.SetButtonState(BHInputButtons.Down, BHFakeInputState.WillPress);
            }
        }

        public bool DangerPointInRange()
        {
            // Only the horizontal gap is checked: a danger point 92 units or less from the
            // fighter's X counts, so 92 is in range and 92.5 is not.
            return DangerDistanceFromOpponent() <= 92f;
        }

        float DangerDistanceFromOpponent()
        {
            return Math.Abs(dangerPoints.X - _fighter.Position.X);
        }
    }
}
