/*
 * Defines a playable fighter on top of BHFighterBase. BuildFSM registers its states, special-move
 * checks read the input queues, and per-frame update methods drive each move. The checks clear the
 * queues and call fsm.ChangeState with a state number. The FSM then invokes the Enter/Update/Exit
 * methods named as strings in BuildFSM, passing the argument arrays given there. WhipCount,
 * _superState, _superPush and rapidSFXProg carry move progress between these calls: WhipCount caps
 * chained lightning whips, _superState picks the super's current hit, and rapidSFXProg sequences
 * voice lines. Reset, interrupt dashes and UpdateIdle clear WhipCount.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary;
using BattleHighLibrary.Animation;
using BattleHighLibrary.Characters;
using BattleHighLibraryTwo;


namespace CydeVex.Characters.Individual
{
    public class BHJada : BHFighterBase
    {
        /// <summary>
        /// State numbers for this fighter's specials. Each light/heavy pair differs by one, and the
        /// same numbers also serve as keys for Parameters.GetAttackIndex.
        /// </summary>
        const int STATE_LIGHTNING_WHIP_L = 11000;
        const int STATE_LIGHTNING_WHIP_H = 11001;

        const int STATE_LIGHTNING_BLAST_L = 11010;
        const int STATE_LIGHTNING_BLAST_H = 11011;

        const int STATE_RAPID_LIGHTNING_L = 11020;
        const int STATE_RAPID_LIGHTNING_H = 11021;

        /// <summary>
        /// Only this number is registered as an FSM state. The six numbers after it are used purely
        /// as attack-parameter keys, one per phase of the super, and in nonRepeatTestList.
        /// </summary>
        const int STATE_LIGHTNING_SUPER = 11030;

        /// <summary>
        /// Set whenever a standing, crouching or jumping special check succeeds; EnterWin tests
        /// achievement 9 only while it is still false.
        /// </summary>
        bool usedSpecial;
        /// <summary>
        /// Counts wins finished with at least 75% health; EnterWin tests achievement 8 once this
        /// reaches 2.
        /// </summary>
        byte perfectWins;

        #region Rapid Lightning

        /// <summary>
        /// Step in the three-part Lightspeed Strikes voice sequence (0, 1, 2). EnterRapidAttack
        /// zeroes it, and it wraps to 0 after the third line plays.
        /// </summary>
        byte rapidSFXProg;

        #endregion

        #region Lightning Super State

        /// <summary>
        /// Current phase of the super, 0 to 6, chosen from the animation frame in
        /// UpdateLightningSuper and used as the index into its seven attack parameters.
        /// </summary>
        byte _superState;
        /// <summary>
        /// Keeps the opening forward push of the super to a single application even though frame 2
        /// can span several updates; ExitSuper clears it.
        /// </summary>
        bool _superPush;

        #endregion

        /// <summary>
        /// The whip checks require WhipCount below this, so at most three whips can be started
        /// before the count is cleared.
        /// </summary>
        const byte WHIP_COUNT_MAX = 3;
        byte _whipCount;
        /// <summary>
        /// Wraps _whipCount and writes a console line whenever it is set to zero.
        /// </summary>
        byte WhipCount
        {
            get { return _whipCount; }
            set
            {
                _whipCount = value;
                if (value == 0)
                    Console.WriteLine("Resetting.");
            }
        }

        /// <summary>
        /// Rotating counter that picks which of the three whip voice lines plays next (value modulo
        /// 3).
        /// </summary>
        byte _lightningWhipSFX;

        /// <summary>
        /// Builds the fighter's movement modifiers, status component, sound lists and non-repeat
        /// list; the FSM states themselves come from BuildFSM.
        /// </summary>
        public BHJada(Game game, BHFighterParameters parameters, BHFighterExtras extras, 
            BHSpriteSheet spritesheet, Texture2D palTexture, int palIndex, int fighterIndex, BHMatchInput input)
            : base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
        {
            // The state numbers and attack-parameter keys used throughout this class assume this
            // fighter's parameter set, so any other set is rejected.
            if (parameters.Name != "Jada")
            {
                throw new Exception("Jada's parameters must be used for his character");
            }

            FighterModifiers modifiers = FighterModifiers.Default;

            modifiers.animSpeed = 1.0f;
            // Movement speed is scaled by 1.5 on both axes for this fighter, with animation speed
            // left at 1.0.
            modifiers.speed = new Vector2(1.5f, 1.5f);

            statusComponent = new BHStatusComponent(this, modifiers, new Vector4(0.03f, 0.6f, 0.8f, 0.0f));

            sfxList = new string[] 
            {
                "VO\\Jada_BlindingBlast",
                "VO\\Jada_CombinationStorm",
                "VO\\Jada_DeathScream_A",
                "VO\\Jada_HeavyAttackA",
                "VO\\Jada_HeavyDamage_A",
                "VO\\Jada_HeavyDamage_B",
                "VO\\Jada_LightAttacks_A",
                "VO\\Jada_LightAttacks_B",
                "VO\\Jada_LightAttacks_C",
                "VO\\Jada_LightDamage_A",
                "VO\\Jada_LightDamage_B",
                "VO\\Jada_LightningWhipA",
                "VO\\Jada_LightningWhipB",
                "VO\\Jada_LightningWhipC",
                "VO\\Jada_LightspeedStrikes",
                "VO\\Jada_LightspeedStrikes_A",
                "VO\\Jada_LightspeedStrikes_B",
                "VO\\Jada_LightspeedStrikes_C",
                "VO\\Jada_LightspeedStrikes_D",
                "VO\\Jada_Overhead",
                "VO\\Jada_Quote0",
                "VO\\Jada_Quote1",
                "VO\\Jada_Quote2",
                "VO\\Jada_StatusUp",
                "VO\\Jada_ThrowA",
                "VO\\Jada_ThrowB",
                "VO\\Jada_StatusUp",
                "VO\\Jada_Win_A",
                "VO\\Jada_Win_B",
                "VO\\Jada_Win_Versus_Chris_Michelle",
                "VO\\Jada_Win_Khai_A",
                "JadaThunder"
            };

            // Damage voice lines grouped in two rows, the first holding the light-damage lines and
            // the second the heavy-damage lines.
            _sfxDamage = new string[2][];
            _sfxDamage[0] = new string[] { "VO\\Jada_LightDamage_A", "VO\\Jada_LightDamage_B" };
            _sfxDamage[1] = new string[] { "VO\\Jada_HeavyDamage_A", "VO\\Jada_HeavyDamage_B" };
            _sfxKOString = "VO\\Jada_DeathScream_A";

            AddSFX(game, "Jada"); 
            
            // Lists the rapid-lightning states and all seven super parameter keys (11030 to 11036)
            // for the base class's non-repeat test.
            nonRepeatTestList = new List<int>
            {
                STATE_RAPID_LIGHTNING_L, 
                STATE_RAPID_LIGHTNING_H, 
                STATE_LIGHTNING_SUPER,
                STATE_LIGHTNING_SUPER + 1,
                STATE_LIGHTNING_SUPER + 2,
                STATE_LIGHTNING_SUPER + 3,
                STATE_LIGHTNING_SUPER + 4,
                STATE_LIGHTNING_SUPER + 5,
                STATE_LIGHTNING_SUPER + 6
            };
        }

        /// <summary>
        /// Builds a pool of five generic win lines, adds at most one opponent-specific line, and
        /// plays one entry chosen at random.
        /// </summary>
        protected override void PlayWinVO()
        {
            List<string> strings = new List<string>() { 
                "VO\\Jada_Win_A",
                "VO\\Jada_Win_B",
                "VO\\Jada_Quote0",
                "VO\\Jada_Quote1",
                "VO\\Jada_Quote2"
            };

            // Opponent character indices 3 and 9 share one extra line and index 8 gets another;
            // any other index leaves the pool at five entries.
            switch (opponent.ExtraParameters.CharIndex)
            {
                case 3:
                case 9:
                    strings.Add("VO\\Jada_Win_Versus_Chris_Michelle");
                    break;
                case 8:
                    strings.Add("VO\\Jada_Win_Khai_A");
                    break;
                default:
                    break;
            }

            PlayRandomSFX(strings, true);
        }

        /// <summary>
        /// Each AddState call gives the state number, the enter method name and its arguments, the
        /// exit method name and arguments, and the update method name and arguments. Methods are
        /// found by these strings, so renaming a method without updating its string detaches it
        /// from the state. In attack states the third enter argument is the next state, for example
        /// 100 for idle, 109 for crouch and 145 for air recover.
        /// </summary>
        protected override void BuildFSM()
        {
            fsm.AddState(100, "EnterIdle", new object[] { "jad_stance", 1.0f }, "ExitIdle", null, "UpdateIdle", null);

            // State 99 shares the idle entry but uses UpdateIdleFreeze and has no exit handler; it
            // is the state the FSM starts in at the end of this method.
            fsm.AddState(99, "EnterIdle", new object[] { "jad_stance", 1.0f }, "", null, "UpdateIdleFreeze", null);

            fsm.AddState(101, "EnterAdvance", new object[] { "jad_walk_forward", 1.0f }, "ExitWalk", null, "UpdateWalk");
            fsm.AddState(102, "EnterRetreat", new object[] { "jad_walk_backward", 1.0f }, "ExitWalk", null, "UpdateWalk");

            fsm.AddState(105, "EnterVerticalJump", new object[] { "jad_jump_up", 1.5f }, "", null, "UpdateJump", new object[] { "jad_jump_down" });
            fsm.AddState(106, "EnterAdvanceJump", new object[] { "jad_jump_forward", 1.5f }, "", null, "UpdateJump", new object[] { "jad_jump_down" });
            fsm.AddState(107, "EnterRetreatJump", new object[] { "jad_jump_backward", 1.5f }, "", null, "UpdateJump", new object[] { "jad_jump_down" });
            
            fsm.AddState(103, "EnterAdvanceDash", new object[] { "jad_dash_forward", 2.0f }, "", null, "UpdateDash", null);
            fsm.AddState(104, "EnterRetreatDash", new object[] { "jad_dash_backward", 2.0f }, "", null, "UpdateDash", null);

            // Interrupt dashes use negative numbers. Their enter methods are overridden below to
            // clear WhipCount, which lets a whip chain start over.
            fsm.AddState(-103, "EnterIntAdvanceDash", new object[] { "jad_dash_forward", 2.0f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "jad_jump_down" });
            fsm.AddState(-104, "EnterIntRetreatDash", new object[] { "jad_dash_backward", 2.0f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "jad_jump_down" });

            fsm.AddState(109, "EnterCrouch", new object[] { "jad_crouch", 1.0f }, "", null, "UpdateCrouch", null);

            fsm.AddState(108, "EnterCrouchDown", new object[] { "jad_crouch_down", 2.0f }, "ExitCrouchTransition", null, "UpdateCrouch", null);
            fsm.AddState(110, "EnterCrouchUp", new object[] { "jad_crouch_up", 2.0f }, "ExitCrouchTransition", null, "StandingAttackCheck", null);

            fsm.AddState(124, "EnterAttack", new object[] { "jad_stand_LP", 2.75f, 100 }, "ExitAttack", null,
                "UpdateAttack", new object[] { Parameters.GetAttackIndex(124) });
            fsm.AddState(125, "EnterAttack", new object[] { "jad_stand_HP", 2.10f, 100 }, "ExitAttack", null,
                "UpdateAttack", new object[] { Parameters.GetAttackIndex(125) });
            fsm.AddState(126, "EnterAttack", new object[] { "jad_stand_LK", 2.50f, 100 }, "ExitAttack", null,
                "UpdateAttack", new object[] { Parameters.GetAttackIndex(126) });
            fsm.AddState(127, "EnterAttack", new object[] { "jad_stand_HK", 1.71f, 100 }, "ExitAttack", null,
                "UpdateAttack", new object[] { Parameters.GetAttackIndex(127) });

            fsm.AddState(132, "EnterAttack", new object[] { "jad_crouch_LP", 3.00f, 109 }, "ExitAttack", null,
                "UpdateAttack", new object[] { Parameters.GetAttackIndex(132) });
            fsm.AddState(134, "EnterAttack", new object[] { "jad_crouch_LK", 3.00f, 109 }, "ExitAttack", null,
                "UpdateAttack", new object[] { Parameters.GetAttackIndex(134) });
            fsm.AddState(133, "EnterAttack", new object[] { "jad_crouch_HP", 1.25f, 109 }, "ExitAttack", null,
                "UpdateAttack", new object[] { Parameters.GetAttackIndex(133) });
            fsm.AddState(135, "EnterAttack", new object[] { "jad_crouch_HK", 2.70f, 109 }, "ExitAttack", null,
                "UpdateAttack", new object[] { Parameters.GetAttackIndex(135) });

            fsm.AddState(131, "EnterAttack", new object[] { "jad_jump_HK", 1.4f, -2 }, "ExitAttack", null,
                "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(131) });
            fsm.AddState(130, "EnterAttack", new object[] { "jad_jump_LK", 2f, -2 }, "ExitAttack", null,
                "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(130) });
            fsm.AddState(128, "EnterAttack", new object[] { "jad_jump_LP", 1.5f, -2 }, "ExitAttack", null,
                "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(128) });
            fsm.AddState(129, "EnterAttack", new object[] { "jad_jump_HP", 1.5f, -2 }, "ExitAttack", null,
                "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(129) });

            // The overhead state is registered as 151 but reads the attack parameters stored under
            // 150, and EnterOverhead gives it its hop.
            fsm.AddState(151, "EnterOverhead", new object[] { "jad_overhead", 1.52f, 100 }, "ExitAttack", null,
                "UpdateOverhead", new object[] { Parameters.GetAttackIndex(150) });

            fsm.AddState(112, "EnterBlock", new object[] { "jad_stand_guard_hit", 100 }, "ExitBlock", null, "UpdateBlock",
                new object[] { "jad_stand_guard_hit", "jad_crouch_guard_hit" });//Standing Ducking State

            fsm.AddState(113, "EnterBlock", new object[] { "jad_crouch_guard_hit", 109 }, "ExitBlock", null, "UpdateBlock",
                new object[] { "jad_stand_guard_hit", "jad_crouch_guard_hit" });//Crouching Ducking State

            fsm.AddState(121, "EnterHitAir", new object[] { "jad_hit_jump_down" }, "", null, "", null);

            fsm.AddState(119, "EnterHitGround", new object[] { "jad_hit_crouch", "jad_hit_crouch", 109 }, "ExitHit");

            fsm.AddState(115, "EnterHitGround", new object[] { "jad_hit_high", "jad_hit_low", 100 }, "ExitHit");

            fsm.AddState(143, "EnterRecover", new object[] { 100 });
            fsm.AddState(144, "EnterRecover", new object[] { 109 });
            fsm.AddState(145, "EnterAirRecover", new object[] { "jad_jump_down" }, "", null, "UpdateJump", new object[] { "jad_jump_down" });

            fsm.AddState(118, "EnterTrip", new object[] { "jad_fall_sweep", 3.0f });

            fsm.AddState(146, "EnterFallLand", new object[] { "jad_slam", 2.5f });
            fsm.AddState(147, "EnterFall", new object[] { "jad_fall_jump", 2f }, "", null, "UpdateFall");
            fsm.AddState(140, "EnterGetUp", new object[] { "jad_getup", 2f }, "ExitGetUp", null, "UpdateGetUp");
            fsm.AddState(122, "EnterLaunch", new object[] { "jad_hit_launch", 2.5f }, "", null, "UpdateFall");

            // The throw whiff registers as state 136 and takes the attack parameters stored under
            // key 148.
            fsm.AddState(136, "EnterAttack", new object[] { "jad_throw_whiff", 2.25f, 100 }, "ExitAttack", null,
                "UpdateAttack", new object[] { Parameters.GetAttackIndex(148) });

            // Both throw states use the same animations. Each passes its own state number to
            // UpdateThrow, and on exit hands 50f and state 146 to ExitThrow.
            fsm.AddState(160, "EnterThrow", new object[] { "jad_throw_back", "jiro_throw_front_fall", 146, 2f },
                "ExitThrow", new object[] { 50f, 146 }, "UpdateThrow", new object[] { 160 });
            fsm.AddState(161, "EnterThrow", new object[] { "jad_throw_back", "jiro_throw_front_fall", 146, 2f },
                "ExitThrow", new object[] { 50f, 146 }, "UpdateThrow", new object[] { 161 });
            fsm.AddState(170, "EnterBeingThrown", null, "ExitBeingThrown", null, "");

            fsm.AddState(142, "EnterLieDown", new object[] { "jad_knock_out" }, "ExitLieDown", null, "UpdateLieDown");
            fsm.AddState(123, "EnterFallBack", new object[] { "jad_fall_stand", 1f }, "", null, "UpdateFallBack");

            fsm.AddState(139, "EnterWin", new object[] { "jad_win_pose", 1.0f, "jad_jump_down" }, "", null, "UpdateWin",
                new object[] { "jad_win_pose" });
            fsm.AddState(190, "EnterStatusUp", new object[] { "jad_win_pose", 0.751f, 12.5f }, "ExitStatusUp", null,
                "UpdateStatusUp");

            #region Jada State
            // The light and heavy whips share animation, rate and next state 145; they differ only
            // in the attack parameters passed to UpdateLightningWhip.
            fsm.AddState(STATE_LIGHTNING_WHIP_L, "EnterLightningWhip", new object[] { "jad_air_lightning_whip", 1.0f, 145 },
                "ExitLightningWhip", null, "UpdateLightningWhip", new object[] { Parameters.GetAttackIndex(STATE_LIGHTNING_WHIP_L) });
            fsm.AddState(STATE_LIGHTNING_WHIP_H, "EnterLightningWhip", new object[] { "jad_air_lightning_whip", 1f, 145 },
                "ExitLightningWhip", null, "UpdateLightningWhip", new object[] { Parameters.GetAttackIndex(STATE_LIGHTNING_WHIP_H) });

            // The two blasts share an animation; the light version plays at 1.72 rate and the
            // heavy at 1.0, each with its own attack parameters.
            fsm.AddState(STATE_LIGHTNING_BLAST_L, "EnterAttack", new object[] { "jad_lightning3", 1.72f, 145 }, "ExitAttack",
                null, "UpdateLightning", new object[] { Parameters.GetAttackIndex(STATE_LIGHTNING_BLAST_L) });
            fsm.AddState(STATE_LIGHTNING_BLAST_H, "EnterAttack", new object[] { "jad_lightning3", 1f, 145 }, "ExitAttack",
                null, "UpdateLightning", new object[] { Parameters.GetAttackIndex(STATE_LIGHTNING_BLAST_H) });

            // Rapid lightning enters through EnterRapidAttack so the voice sequence restarts at
            // step 0 on each entry.
            fsm.AddState(STATE_RAPID_LIGHTNING_L, "EnterRapidAttack", new object[] { "jad_super_lightning_combo", 1f, 100 }, "ExitAttack",
                null, "UpdateRapidLightning", new object[] { Parameters.GetAttackIndex(STATE_RAPID_LIGHTNING_L) });

            fsm.AddState(STATE_RAPID_LIGHTNING_H, "EnterRapidAttack", new object[] { "jad_super_lightning_combo", 1f, 100 }, "ExitAttack",
                null, "UpdateRapidLightning", new object[] { Parameters.GetAttackIndex(STATE_RAPID_LIGHTNING_H) });

            // The super receives all seven phase parameters as one array, which
            // UpdateLightningSuper indexes by _superState; ExitSuper clears that phase afterwards.
            fsm.AddState(STATE_LIGHTNING_SUPER, "EnterAttack", new object[] { "jad_super_lightning_combo", 1.0f, 100 }, "ExitSuper",
                null, "UpdateLightningSuper", new object[] { new BHAttackParameters[] {
                    Parameters.GetAttackIndex(STATE_LIGHTNING_SUPER), Parameters.GetAttackIndex(STATE_LIGHTNING_SUPER + 1), 
                    Parameters.GetAttackIndex(STATE_LIGHTNING_SUPER + 2), Parameters.GetAttackIndex(STATE_LIGHTNING_SUPER + 3), 
                    Parameters.GetAttackIndex(STATE_LIGHTNING_SUPER + 4), Parameters.GetAttackIndex(STATE_LIGHTNING_SUPER + 5), 
                    Parameters.GetAttackIndex(STATE_LIGHTNING_SUPER + 6)
                } });
            #endregion

            fsm.ChangeState(99);

            // Ten 1x1 attack boxes start at int.MinValue coordinates, far from any play position,
            // so they overlap nothing there.
            attackBoxes = new Rectangle[] { new Rectangle(int.MinValue, int.MinValue, 1, 1), 
                new Rectangle(int.MinValue, int.MinValue, 1, 1), 
                new Rectangle(int.MinValue, int.MinValue, 1, 1), 
                new Rectangle(int.MinValue, int.MinValue, 1, 1), 
                new Rectangle(int.MinValue, int.MinValue, 1, 1), 
                new Rectangle(int.MinValue, int.MinValue, 1, 1), 
                new Rectangle(int.MinValue, int.MinValue, 1, 1), 
                new Rectangle(int.MinValue, int.MinValue, 1, 1), 
                new Rectangle(int.MinValue, int.MinValue, 1, 1), 
                new Rectangle(int.MinValue, int.MinValue, 1, 1) };
        }

        #region Specials and Supers

        /// <summary>
        /// Test whether the activation criteria for specials are met when standing
        /// </summary>
        /// <returns>true if an action is taken, false if no action is taken</returns>
        protected override bool StandingAttackCheck()
        {
            // Specials are tried first, and the base normal-attack check runs only when no special
            // fired.
            if (StandingSpecialCheck())
            {
                usedSpecial = true;
                return true;
            }
            else
                return base.StandingAttackCheck();
        }

        protected override bool CrouchingAttackCheck()
        {
            // Crouching reuses the standing special check, so every standing special can also be
            // started from a crouch.
            if (StandingSpecialCheck())
            {
                usedSpecial = true;
                return true;
            }
            else
                return base.CrouchingAttackCheck();
        }

        protected override bool JumpingAttackCheck()
        {
            // Air specials are tried before the base jumping attacks.
            if (JumpingSpecialCheck())
            {
                usedSpecial = true;
                return true;
            }
            else
                return base.JumpingAttackCheck();
        }

        /// <summary>
        /// An air whip needs a quarter-circle-back motion, fewer than three whips so far, and a
        /// current state that is not already a whip. Chaining from inside a whip goes through
        /// UpdateLightningWhip instead.
        /// </summary>
        protected override bool JumpingSpecialCheck()
        {
            if (WhipCount < WHIP_COUNT_MAX && 
                input.testDirQueue(BHMatchInput.QCB) &&
                !(fsm.State == STATE_LIGHTNING_WHIP_L || fsm.State == STATE_LIGHTNING_WHIP_H))
            {
                // Button 64 is tested before 256, so if both are buffered the light whip wins.
                // Both queues are cleared so the same motion cannot fire again on the next frame.
                if (input.testBtnQueue(64))
                {
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    fsm.ChangeState(STATE_LIGHTNING_WHIP_L);
                    return true;
                }
                else if (input.testBtnQueue(256))
                {
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    fsm.ChangeState(STATE_LIGHTNING_WHIP_H);
                    return true;
                }
            }
            // Falls through to the base air specials when no whip was started.
            return base.JumpingSpecialCheck();
        }

        /// <summary>
        /// This function wraps EnterAttack so that the counter can be reset
        /// </summary>
        /// <param name="animation"></param>
        /// <param name="rate"></param>
        /// <param name="nextState"></param>
        public void EnterRapidAttack(string animation, float rate, int nextState)
        {
            // Restarts the three-step voice sequence before the attack begins, so a fresh rapid
            // attack always opens with the first voice line.
            rapidSFXProg = 0;

            EnterAttack(animation, rate, nextState);
        }

        public override void EnterWin(string anim, float rate, string animJump)
        {
            // Example: a win at 80% health raises perfectWins from 1 to 2 and so tests achievement
            // 8; a win at 60% leaves the count unchanged.
            if (HealthPercent >= 0.75f)
            {
                perfectWins++;
                if (perfectWins >= 2)
                    TestAchievement(8);
            }

            if (!usedSpecial)
                TestAchievement(9);

            base.EnterWin(anim, rate, animJump);
        }

        /// <summary>
        /// Turns the overhead into a forward hop before the attack starts. It clears blocking and
        /// friction, sets a velocity of 3 forward in the facing direction (Side) and 5.5 upward
        /// (negative Y), applies default gravity, and marks the fighter airborne.
        /// </summary>
        public override void EnterOverhead(string animation, float rate, int nextState)
        {
            blockState = 0;
            friction = 0.0f;
            speed.X = 3 * Side;
            speed.Y = -5.5f;
            gravity = BHFighterBase.DEF_GRAVITY;
            grounded = 0;

            EnterAttack(animation, rate, nextState);
        }

        #region Throwing

        public override void EnterThrow(string anim, string opponentAnim, int oppNextState, float rate)
        {
            // A two-way random roll picks one of the two throw voice lines before the base throw
            // logic runs.
            if (BHRoot.random.RollDie(2))
                PlaySFX("VO\\Jada_ThrowA", true);
            else
                PlaySFX("VO\\Jada_ThrowB", true);

            base.EnterThrow(anim, opponentAnim, oppNextState, rate);
        }

        #endregion

        #region Standing Specials

        /// <summary>
        /// Checks specials in a fixed priority: super and status-up (both only while holding the
        /// super token), then whip, blast, rapid lightning, and finally the base specials. The
        /// first match changes state, clears input, and returns true.
        /// </summary>
        protected override bool StandingSpecialCheck()
        {
            if (_superToken)
            {
                // The super needs a double quarter-circle-back motion plus button 32 or 128.
                if (input.testDirQueue(BHMatchInput.QCBx2))
                {
                    if (input.testBtnQueue(32) ||
                        input.testBtnQueue(128))
                    {
                        PlaySFX("VO\\Jada_CombinationStorm", true);
                        // Records which fighter triggered the super on the shared match object.
                        BHFighterBase.Match.activateSuper = (byte)FighterIndex;
                        fsm.ChangeState(STATE_LIGHTNING_SUPER);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();

                        // The long shadow set here lasts for the super and is returned to 0 in
                        // ExitSuper.
                        this.ShadowLength = 10000;

                        // Spending the token means neither token move can trigger again until
                        // SuperToken is set again.
                        this.SuperToken = false;

                        return true;
                    }
                }

                // Three downward inputs plus button 1024 spend the token on state 190, the
                // status-up state registered in BuildFSM.
                if (input.testDirQueue(BHMatchInput.Downx3, false) && input.testBtnQueue(1024))
                {
                    BHFighterBase.Match.activateSuper = (byte)FighterIndex;
                    fsm.ChangeState(190);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    this.SuperToken = false;

                    return true;
                }
            }

            // The ground whip uses the same motion and whip limit as the air version. Because the
            // fighter is grounded here, EnterLightningWhip gives it the larger launch velocity.
            if (WhipCount < WHIP_COUNT_MAX && input.testDirQueue(BHMatchInput.QCB) &&
                !(fsm.State == STATE_LIGHTNING_WHIP_L || fsm.State == STATE_LIGHTNING_WHIP_H))
            {
                if (input.testBtnQueue(64))
                {
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    fsm.ChangeState(STATE_LIGHTNING_WHIP_L);
                    return true;
                }
                else if (input.testBtnQueue(256))
                {
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    fsm.ChangeState(STATE_LIGHTNING_WHIP_H);
                    return true;
                }
            }
            // A half-circle-forward motion with button 32 or 128 starts a blast, unless the
            // fighter is already in a blast state.
            if (!(CurrentState == STATE_LIGHTNING_BLAST_L || CurrentState == STATE_LIGHTNING_BLAST_H) &&
                input.testDirQueue(BHMatchInput.HCF))
            {
                if (input.testBtnQueue(32))
                {
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    fsm.ChangeState(STATE_LIGHTNING_BLAST_L);
                    return true;
                }
                else if (input.testBtnQueue(128))
                {
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    fsm.ChangeState(STATE_LIGHTNING_BLAST_H);
                    return true;
                }
            }
            // The rapid burst cannot restart itself from here. Looping inside an active rapid
            // attack is handled by UpdateRapidLightning.
            if (!(fsm.State == STATE_RAPID_LIGHTNING_L || fsm.State == STATE_RAPID_LIGHTNING_H) &&
                TestRapidInput(true))
                return true;

            return base.StandingSpecialCheck();
        }

        #endregion

        #region Lightning Super

        /// <summary>
        /// Returns true once the current phase's hit has reached attackState 3 and the animation is
        /// at or past the frame where the next phase begins. Phase 0 waits for frame 5, 1 for 7, 2
        /// for 8, 3 for 10, and 4 for 11. Phases 5 and 6 keep the default of 5. Example: phase 2,
        /// attackState 3 and frame 8 gives true.
        /// </summary>
        private bool TestSuperRest()
        {
            if (attackState != 3)
                return false;

            int frame = 5;
            switch (_superState)
            {
                case 0:
                    frame = 5;
                    break;
                case 1:
                    frame = 7;
                    break;
                case 2:
                    frame = 8;
                    break;
                case 3:
                    frame = 10;
                    break;
                case 4:
                    frame = 11;
                    break;
                default:
                    break;
            }

            return animCurrentFrame >= frame;
        }

        /// <summary>
        /// Maps the animation frame to a super phase, resets the attack cycle whenever the phase
        /// changes, and runs the base attack update with that phase's parameters.
        /// </summary>
        public void UpdateLightningSuper(BHAttackParameters[] atks)
        {
            // If the opponent is in state 122 or 147 (the launch and fall numbers registered
            // above), canBeHit is forced true so the super can keep landing hits there.
            if (opponent.fsm.State == 122 || opponent.fsm.State == 147)
            {
                opponent.canBeHit = true;
            }

            byte oldState = _superState;

            // Phases change only on the listed frames: 2 gives 0, 5 gives 1, 7 gives 2, 8 gives 3,
            // 10 gives 4, 11 gives 5 and 14 gives 6. Frames in between keep the previous phase,
            // and before frame 2 the phase stays at 0 from the field default or ExitSuper.
            switch (animCurrentFrame)
            {
                case 2:
                    {
                        _superState = 0;
                        // The forward push of 10 with friction 0.25 applies once per super,
                        // however many updates frame 2 lasts.
                        if (!_superPush)
                        {
                            speed.X = 10 * Side;
                            friction = 0.25f;
                            _superPush = true;
                        }
                    } break;
                case 5:
                    {
                        _superState = 1;
                    } break;
                case 7:
                    {
                        _superState = 2;
                    } break;
                case 8:
                    {
                        _superState = 3;
                    } break;
                case 10:
                    {
                        _superState = 4;
                    } break;
                case 11:
                    {
                        _superState = 5;
                    } break;
                case 14:
                    {
                        _superState = 6;
                    } break;
            }

            // On a phase change attackState goes back to 0, so the new phase's parameters start
            // their cycle from the beginning instead of inheriting the previous hit's progress.
            if (_superState != oldState)
            {
                attackState = 0;

                // The final phase launches a fast dash of 31 in the facing direction with friction
                // 0.35.
                if (_superState == 6)
                {
                    speed.X = 31 * Side;
                    friction = 0.35f;
                }
            }

            // _superState only takes the values 0 to 6, matching the seven entries passed in from
            // BuildFSM.
            base.UpdateAttack(atks[_superState]);
        }

        /// <summary>
        /// Overrides the base get-up update with an empty body, so state 140 runs no per-frame
        /// get-up logic from the base class.
        /// </summary>
        public override void UpdateGetUp()
        {
        }

        /// <summary>
        /// Clears the phase and the push flag so the next super starts at phase 0 and pushes again,
        /// then removes the super's shadow.
        /// </summary>
        public void ExitSuper()
        {
            _superState = 0;
            _superPush = false;

            this.ShadowLength = 0.0f;

            base.ExitAttack();
        }

        #endregion

        #region Rapid Lightning

        /// <summary>
        /// Test input for Rapid Lightning Strikes.
        /// </summary>
        /// <returns>True if input was detected; false otherwise</returns>
        private bool TestRapidInput(bool performAction)
        {
            // Counts button codes 32 and 128 in the first four entries of the fin queue and fires
            // only when one code fills all four. If bCount is larger, the light version is chosen;
            // otherwise, including a tie, the heavy one. Example: entries 32, 32, 32, 32 give
            // bCount 4 and STATE_RAPID_LIGHTNING_L. The queue is cleared on success even when
            // performAction is false, so a detected burst is consumed either way.
            const int b = 32;
            const int d = 128;

            int bCount = 0, dCount = 0;
            for (int i = 0; i < 4; i++)
            {
                if (input.testFinQueue(b, i))
                    bCount++;
                if (input.testFinQueue(d, i))
                    dCount++;

                if (bCount >= 4 || dCount >= 4)
                    break;
            }

            if (bCount >= 4 || dCount >= 4)
            {
                if (bCount > dCount)
                {
                    input.cleanFinQueue();
                    if (performAction) fsm.ChangeState(STATE_RAPID_LIGHTNING_L);
                    return (true);
                }
                else
                {
                    input.cleanFinQueue();
                    if (performAction) fsm.ChangeState(STATE_RAPID_LIGHTNING_H);
                    return (true);
                }
            }

            return (false);
        }

        #region EnterIntDash

        /// <summary>
        /// Clearing WhipCount on an interrupt dash lets a fresh chain of up to three whips follow
        /// the dash.
        /// </summary>
        public override void EnterIntAdvanceDash(string forwardDashAnimation, float rate)
        {
            WhipCount = 0;
            base.EnterIntAdvanceDash(forwardDashAnimation, rate);
        }

        public override void EnterIntRetreatDash(string backDashAnim, float rate)
        {
            WhipCount = 0;
            base.EnterIntRetreatDash(backDashAnim, rate);
        }

        #endregion

        #region Reset Functions

        public override void ResetComboCounter()
        {
            base.ResetComboCounter();
        }

        /// <summary>
        /// Clears the whip count before the base reset.
        /// </summary>
        public override void Reset()
        {
            WhipCount = 0;

            base.Reset();
        }

        /// <summary>
        /// CheckComboCounter(20, 7) runs before the base reset is applied.
        /// </summary>
        public override void ResetComboCounter(bool fromPlayer)
        {
            CheckComboCounter(20, 7);
            base.ResetComboCounter(fromPlayer);
        }

        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Plays the status-up voice line, then defers to the base status-up with the given
        /// animation, rate and timer.
        /// </summary>
        public override void EnterStatusUp(string animation, float rate, float statusTimer)
        {
            PlaySFX("VO\\Jada_StatusUp", true);
            base.EnterStatusUp(animation, rate, statusTimer);
        }

        /// <summary>
        /// Sets up each whip in a chain. The first two whips (count 0 or 1) hit as Heavy and the
        /// third (count 2) as Launch. The strength is written into both the light and heavy
        /// parameter objects, so it stays until the next whip entry. The count is raised only after
        /// this choice.
        /// </summary>
        public void EnterLightningWhip(string anim, float rate, int nextState)
        {
            // The same canBeHit override as the super, for opponents in the launch (122) or fall
            // (147) states.
            if (opponent.fsm.State == 147 || opponent.fsm.State == 122)
            {
                opponent.canBeHit = true;
            }
            if (WhipCount < 2)
            {
                // A voice line can play only on the first whip of a chain. SFXToggle flips each
                // time that case is reached, so only every other first whip speaks, cycling A, B,
                // C.
                if (WhipCount == 0)
                {
                    if (SFXToggle)
                    {
                        switch (_lightningWhipSFX++ % 3)
                        {
                            case 0: PlaySFX("VO\\Jada_LightningWhipA", true); break;
                            case 1: PlaySFX("VO\\Jada_LightningWhipB", true); break;
                            case 2: PlaySFX("VO\\Jada_LightningWhipC", true); break;
                        }
                    }
                    SFXToggle = !SFXToggle;
                }

                Parameters.GetAttackIndex(STATE_LIGHTNING_WHIP_L).Strength = BHAttackStrength.Heavy;
                Parameters.GetAttackIndex(STATE_LIGHTNING_WHIP_H).Strength = BHAttackStrength.Heavy;
            }
            else
            {
                Parameters.GetAttackIndex(STATE_LIGHTNING_WHIP_L).Strength = BHAttackStrength.Launch;
                Parameters.GetAttackIndex(STATE_LIGHTNING_WHIP_H).Strength = BHAttackStrength.Launch;
            }

            WhipCount++;
            Console.WriteLine((int)WhipCount);

            // A whip started in the air rises 2.54 and moves 2.5 forward; one started on the
            // ground rises 4 and moves 3.5 forward. Either way the fighter then becomes airborne
            // with gravity 0.215 and no friction.
            gravity = 0.215f;
            speed.Y = (grounded == 0 ? -2.54f : -4f);
            speed.X = (grounded == 0 ? 2.5f * Side : 3.5f * Side);
            friction = 0.0f;
            grounded = 0;

            EnterAttack(anim, rate, nextState);
        }

        /// <summary>
        /// Lets a whip be chained into another once attackState passes 1, if the limit is not
        /// reached and a quarter-circle-back plus button 64 or 256 is buffered. Only the button
        /// queue is cleared here. Landing goes straight to idle state 100.
        /// </summary>
        public void UpdateLightningWhip(BHAttackParameters atk)
        {
            if (WhipCount < WHIP_COUNT_MAX && this.attackState > 1 && input.testDirQueue(BHMatchInput.QCB))
            {
                if (input.testBtnQueue(64))
                {
                    fsm.ChangeState(STATE_LIGHTNING_WHIP_L);
                    input.cleanBtnQueue();
                    return;
                }
                else if (input.testBtnQueue(256))
                {
                    fsm.ChangeState(STATE_LIGHTNING_WHIP_H);
                    input.cleanBtnQueue();
                    return;
                }
            }
            // Landing is detected when Position.Y reaches landingY, with downward being positive
            // Y.
            if (Position.Y >= landingY)
            {
                fsm.ChangeState(100);
                return;
            }
            base.UpdateAttack(atk);
        }

        /// <summary>
        /// Blasts need no extra per-frame logic beyond the base attack update.
        /// </summary>
        public void UpdateLightning(BHAttackParameters atk)
        {
            base.UpdateAttack(atk);
        }

        /// <summary>
        /// Keeps the rapid attack hitting repeatedly, plays its voice lines on set frames, and can
        /// loop the animation while more press bursts arrive.
        /// </summary>
        public void UpdateRapidLightning(BHAttackParameters atk)
        {
            // Resetting attackState on frames 5, 7, 8 and 10 restarts the attack cycle, giving
            // several separate hits in one animation.
            if (attackState != 0)
            {
                if (animCurrentFrame == 5 || animCurrentFrame == 7 || animCurrentFrame == 8 || animCurrentFrame == 10)
                    attackState = 0;
            }

            //Performs the sound effect for Lightspeed Strikes, synced with the particular frames
            if (rapidSFXProg == 0 && animCurrentFrame == 3)
            {
                // The voice sequence runs frame 3 (random A or B), then frame 5 (C), then frame 9
                // (D), and then returns to step 0 ready for a loop.
                PlaySFX(BHRoot.random.RandChoiceFromArray<string>(
                    new string[] { "VO\\Jada_LightspeedStrikes_A", "VO\\Jada_LightspeedStrikes_B" }), true);
                    rapidSFXProg++;
            }
            else if (rapidSFXProg == 1 && animCurrentFrame == 5)
            {
                PlaySFX("VO\\Jada_LightspeedStrikes_C", true);
                rapidSFXProg++;
            }
            else if (rapidSFXProg == 2 && animCurrentFrame == 9)
            {
                PlaySFX("VO\\Jada_LightspeedStrikes_D", true);
                rapidSFXProg = 0;
            }

            // On frames 11 and 12, another four-press burst jumps back to frame 3 and repeats the
            // strikes; otherwise the animation skips ahead to frame 13. Past frame 13 the state
            // moves on to nextState. Example: bursts keep arriving, so frames 3 to 12 repeat until
            // they stop.
            if ((animCurrentFrame >= 11 && animCurrentFrame < 13) && TestRapidInput(false))
                animCurrentFrame = 3;
            else if (animCurrentFrame >= 11 && animCurrentFrame < 13)
                animCurrentFrame = 13;
            else if (animCurrentFrame > 13)
                fsm.ChangeState(nextState);

            base.UpdateAttack(atk);
        }

        public override void EnterIdle(string idleAnimation, float rate)
        {
            base.EnterIdle(idleAnimation, rate);
        }

        /// <summary>
        /// While whips have been used, the count survives idle only if the opponent is in one of
        /// the listed hit, block, launch or fall states. In any other opponent state it is cleared,
        /// so the three-whip limit lasts as long as the opponent stays in those states.
        /// </summary>
        public override void UpdateIdle()
        {
            if (WhipCount > 0)
            {
                switch (opponent.CurrentState)
                {
                    case 111:
                    case 112:
                    case 113:
                    case 114:
                    case 115:
                    case 116:
                    case 117:
                    case 119:
                    case 120:
                    case 121:
                    case 122:
                    case 123:
                    case 146:
                    case 147:
                        break;
                    default:
                        WhipCount = 0;
                        break;
                }
            }

            base.UpdateIdle();
        }

        #region AI
        /// <summary>
        /// After the base classification, reports this fighter's attacks to the AI. Listed high
        /// attacks, lows and blasts map to AttackHigh, AttackLow and AttackAA while attackState is
        /// 1, and to Attacking otherwise. Any other state keeps the base result.
        /// </summary>
        public override void AIOpponentCheck(BHAIInput ai, ref BHAIOpponentState inState, bool assignDanger)
        {
            base.AIOpponentCheck(ai, ref inState, assignDanger);

            switch (fsm.State)
            {
                case 124:
                case 125:
                case 127:
                case 132:
                case 133:
                case STATE_LIGHTNING_WHIP_L:
                case STATE_LIGHTNING_WHIP_H:
                case STATE_RAPID_LIGHTNING_L:
                case STATE_RAPID_LIGHTNING_H:
                case STATE_LIGHTNING_SUPER:
                    if (attackState == 1)
                        inState = BHAIOpponentState.AttackHigh;
                    else
                        inState = BHAIOpponentState.Attacking;
                    break;
                case 126:
                case 134:
                case 135:
                    if (attackState == 1)
                        inState = BHAIOpponentState.AttackLow;
                    else
                        inState = BHAIOpponentState.Attacking;
                    break;
                case STATE_LIGHTNING_BLAST_L:
                case STATE_LIGHTNING_BLAST_H:
                    if (attackState == 1)
                        inState = BHAIOpponentState.AttackAA;
                    else
                        inState = BHAIOpponentState.Attacking;
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// KOs during the super override the base index by facing: Side 1 gives index 0, any other
        /// side gives 1. The element stays as the base chose it.
        /// </summary>
        public override void SpecifyKOType(out int index, out BHFighterElement element)
        {
            base.SpecifyKOType(out index, out element);

            if (CurrentState == STATE_LIGHTNING_SUPER)
                index = (Side == 1 ? 0 : 1);
        }
    }
}
