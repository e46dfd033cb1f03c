/*
 * Defines the Kazuo fighter as a subclass of BHFighterBase. BuildFSM registers every state by
 * number, naming the enter, exit and update methods as strings along with their argument arrays.
 * The charge specials run in two steps. A direction-plus-button input enters a charging state, and
 * releasing the recorded button stores chargeTime and moves on to a rush or a leap. That second
 * step compares chargeTime against CHARGE_LEVELS to pick speed, super armor, voice line and attack
 * data. A leap can chain into a follow-up that spawns leapProjectile. The tombstone super spawns
 * superProjectile, which calls back into SuperSuccess and SuperBlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using BattleHighLibrary.Animation;
using BattleHighLibrary.Characters;
using BattleHighLibraryTwo;
using BattleHighLibraryTwo.Input;
using CydeVex.Menu;

namespace CydeVex.Characters.Individual
{
    /// <summary>
    /// The STATE_ constants are this fighter's own state numbers, kept in the 2000 range apart from
    /// the shared numbers used in BuildFSM. The light (_L) and heavy (_H) versions are separate
    /// states, so later code can pick strength by reading fsm.State.
    /// </summary>
    class BHKazuo : BHFighterBase {
        /// <summary>
        /// Falling animation name, passed as the extra argument to the jump, air-recover,
        /// interrupt-dash and win states registered in BuildFSM.
        /// </summary>
        protected string jump_down_anim = "kaz_jump_down";

        //state values for super and special move states
        const int STATE_PORCUPINE_L = 2000;
        const int STATE_PORCUPINE_H = 2001;
        const int STATE_LEAP_CHARGE_L = 2010;
        const int STATE_LEAP_CHARGE_H = 2011;
        const int STATE_LEAP_L = 2012;
        const int STATE_LEAP_H = 2013;
        const int STATE_LEAP_FOLLOWUP_L = 2014;
        const int STATE_LEAP_FOLLOWUP_H = 2015;
        const int STATE_RUSH_CHARGE_L = 2020;
        const int STATE_RUSH_CHARGE_H = 2021;
        const int STATE_RUSH_L = 2022;
        const int STATE_RUSH_H = 2023;
        const int STATE_SUPER_TOMBSTONE = 2030;
        const int STATE_SUPER_SUCCESS = 2031;


        //normal input moves
        int[] ANTI_AIR_INPUT = new int[] { // 0x10, 0x04
            16, 4, 16
        };
        /// <summary>
        /// These input sequences are declared here, but no code in this class reads them; the
        /// special checks below use the BHMatchInput patterns instead.
        /// </summary>
        int[] HCB = new int[] {
            16, 4, 8
        };


        //charge move handling
        BHInputButtons chargeButton = BHInputButtons.LKick;
        /// <summary>
        /// Charge-time thresholds in ascending order, indexed first by modifers.chargeLevel. The
        /// constructor sets chargeLevel to 1, which selects the all-zero row; with that row any
        /// chargeTime of 0 or more meets the first (&gt;=) test in EnterLeap and EnterRush. With
        /// row 0, a chargeTime of 1.2 fails &gt;= 2 and &gt; 1.5, then passes &gt; 1, so it gets
        /// the middle tier.
        /// </summary>
        static readonly float[][] CHARGE_LEVELS = new float[][] {
            new float[] { 0.5f, 1f, 1.5f, 2f }, new float[] { 0f, 0f, 0f, 0f }
        };
        /// <summary>
        /// Button hold time captured by UpdateCharging at release. EnterLeap and EnterRush read it
        /// later to choose a tier.
        /// </summary>
        float chargeTime;
        /// <summary>
        /// Oscillating curve evaluated against the live hold time while charging, giving a small
        /// back-and-forth horizontal speed that makes the fighter visibly shake.
        /// </summary>
        Curve jitterCurve;
        /// <summary>
        /// Attack data chosen by EnterRush for the current charge tier. UpdateRush feeds it to
        /// UpdateAttack on every frame of the rush.
        /// </summary>
        BHAttackParameters chargeParameters;

        //leap move handling
        Curve leapCurve;
        /// <summary>
        /// Projectile used by the leap follow-up. UpdateLeapFollowUp activates it, and
        /// AIOpponentCheck reads its Active flag and Location.
        /// </summary>
        BHKazuoLeapProjectile leapProjectile;

        //super move hand handling
        BHKazuoSuperHands superProjectile;

        /// <summary>
        /// Counts full-charge releases of rush and leap. Reaching 10 triggers TestAchievement(7) on
        /// every later full charge as well. Reset sets it back to 0, and because it is a byte, it
        /// wraps to 0 after 255.
        /// </summary>
        byte maxChargeCount;
        /// <summary>
        /// Ensures the leap's landing slam and dust play once per leap. UpdateLeap sets it and
        /// ExitLeap clears it.
        /// </summary>
        bool playedLeapSfx = false;

        public BHKazuo(Game game, BHFighterParameters parameters, BHFighterExtras extras,
            BHSpriteSheet spritesheet, Texture2D palTexture, int palIndex,
            int fighterIndex, BHMatchInput input) : base(game, parameters, extras, spritesheet,
            palTexture, palIndex, fighterIndex, input) {

            // The constructor refuses any parameter set whose Name is not "Kazuo", because attack
            // indices and animation names below are looked up from these parameters.
            if (parameters.Name != "Kazuo") {
                throw new Exception("Kazuo's parameters must be used for his character");
            }

            //create jitter and leap curves for use during charge and leap, respectively
            jitterCurve = new Curve();
            // Keys at 0 (value -1) and 0.01 (value 1), with oscillating loops on both sides, make
            // the curve swing between -1 and 1 every 0.01 units of input. For example,
            // Evaluate(0.015) lands back toward 0 on the way down.
            jitterCurve.Keys.Add(new CurveKey(0, -1));
            jitterCurve.Keys.Add(new CurveKey(.01f, 1));
            jitterCurve.PreLoop = CurveLoopType.Oscillate;
            jitterCurve.PostLoop = CurveLoopType.Oscillate;
            jitterCurve.ComputeTangents(CurveTangent.Smooth, CurveTangent.Smooth);

            // XNA keeps curve keys sorted by position, so the key at 3 falls between those at 0
            // and 7. That traces a rise to 100 above the stage bottom at 3, with flat values
            // outside 0..7 because of the Constant loops.
            leapCurve = new Curve();
            leapCurve.Keys.Add(new CurveKey(0, BHMatch.STAGE_RECT.Bottom));
            leapCurve.Keys.Add(new CurveKey(7f, BHMatch.STAGE_RECT.Bottom));
            leapCurve.Keys.Add(new CurveKey(3f, BHMatch.STAGE_RECT.Bottom - 100));
            leapCurve.PreLoop = CurveLoopType.Constant;
            leapCurve.PostLoop = CurveLoopType.Constant;
            leapCurve.ComputeTangents(CurveTangent.Smooth, CurveTangent.Smooth);

            // Kazuo's modifiers. Chip damage multiplier 0 and damage multiplier 0.75 apply to
            // defence, and chargeLevel 1 selects the second row of CHARGE_LEVELS.
            FighterModifiers mod = FighterModifiers.Default;
            mod.chargeLevel = 1;
            mod.defChipMultiplier = 0f;
            mod.defMultiplier = .75f;
            statusComponent = new BHStatusComponent(this, mod,
                new Vector4(0.8f, 0.6f, 0.03f, 0));

            // Both projectiles are sized from the width of the first frame of their animation. The
            // ids 9200 and 9300 match the attack ids looked up for the follow-up and the super.
            leapProjectile = new BHKazuoLeapProjectile(this, spritesheet.GetRectangle(
                spritesheet.Animations["kaz_forward_smash_followup"][0]).Width, 9200, 1);

            // SuperSuccess and SuperBlocked are handed over as callbacks, so the hands projectile
            // decides when the super lands or is guarded, and this class applies the effect.
            superProjectile = new BHKazuoSuperHands(this, spritesheet.GetRectangle(
                spritesheet.Animations["kaz_super_tb_hands"][0]).Width, 9300, 1,
                SuperSuccess, SuperBlocked);
            // Order here is the order AIOpponentCheck walks when it gathers danger points.
            Projectiles = new BHProjectile[] { leapProjectile, superProjectile };

            nonRepeatTestList = new List<int>();

        }


        /// <summary>
        /// Each AddState call takes a state number, the enter method name and its arguments, the
        /// exit method name and its arguments, and the update method name and its arguments. Each
        /// argument array must match the parameter list of the named method, for example
        /// {animation, rate, nextState} for EnterCharging and {stopFrame} for UpdateCharging.
        /// </summary>
        protected override void BuildFSM() {
            //add the states
            fsm.AddState(100, "EnterIdle", new object[] { "kaz_stance", 1f }, "ExitIdle", null, "UpdateIdle");
            fsm.AddState(99, "EnterIdle", new object[] { "kaz_stance", 1f }, "", null, "UpdateIdleFreeze");
            fsm.AddState(101, "EnterAdvance", new object[] { "kaz_walk_forward", 1f }, "ExitWalk", null, "UpdateWalk");
            fsm.AddState(102, "EnterRetreat", new object[] { "kaz_walk_backward", 1f }, "ExitWalk", null, "UpdateWalk");
            fsm.AddState(105, "EnterVerticalJump", new object[] { "kaz_jump_up", 1.5f }, "", null, "UpdateJump", new object[] { jump_down_anim });
            fsm.AddState(106, "EnterAdvanceJump", new object[] { "kaz_jump_forward", 1.5f }, "", null, "UpdateJump", new object[] { jump_down_anim });
            fsm.AddState(107, "EnterRetreatJump", new object[] { "kaz_jump_backward", 1.5f }, "", null, "UpdateJump", new object[] { jump_down_anim });
            fsm.AddState(103, "EnterAdvanceDash", new object[] { "kaz_dash_forward", 2f }, "", null, "UpdateDash");
            fsm.AddState(104, "EnterRetreatDash", new object[] { "kaz_dash_backward", 2f }, "", null, "UpdateDash");
            fsm.AddState(-103, "EnterIntAdvanceDash", new object[] { "kaz_dash_forward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[] { jump_down_anim });
            fsm.AddState(-104, "EnterIntRetreatDash", new object[] { "kaz_dash_backward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[] { jump_down_anim });
            fsm.AddState(109, "EnterCrouch", new object[] { "kaz_crouch", 1f }, "", null, "UpdateCrouch");
            fsm.AddState(108, "EnterCrouchDown", new object[] { "kaz_crouch_down", 2f }, "ExitCrouchTransition", null, "UpdateCrouch");
            fsm.AddState(110, "EnterCrouchUp", new object[] { "kaz_crouch_up", 2f }, "ExitCrouchTransition", null, "StandingAttackCheck");

            //attack states (others are made during fsm updating)
            fsm.AddState(124, "EnterAttack", new object[] { "kaz_stand_LP", 2.75f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(124) });
            // For normal attacks the third enter argument is the state to return to: 100 standing,
            // 109 crouching, -2 for jump attacks. The update argument is the attack data fetched
            // by state number, except for the overhead (151) and the throw whiff (136), which use
            // indices 150 and 148.
            fsm.AddState(125, "EnterAttack", new object[] { "kaz_stand_HP", 1.98f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(125) });
            fsm.AddState(126, "EnterAttack", new object[] { "kaz_stand_LK", 2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(126) });
            fsm.AddState(127, "EnterAttack", new object[] { "kaz_stand_HK", 2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(127) });
            fsm.AddState(132, "EnterAttack", new object[] { "kaz_crouch_LP", 2.853f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(132) });
            fsm.AddState(134, "EnterAttack", new object[] { "kaz_crouch_LK", 2.753f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(134) });
            fsm.AddState(133, "EnterAttack", new object[] { "kaz_crouch_HP", 1.25f, 109 }, "ExitAttack", null, "UpdateCrouchingHeavy", new object[] { Parameters.GetAttackIndex(133) });
            fsm.AddState(135, "EnterCrouchHK", new object[] { "kaz_crouch_HK", 2.7f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(135) });
            fsm.AddState(131, "EnterAttack", new object[] { "kaz_jump_HK", 1.4f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(131) });
            fsm.AddState(130, "EnterAttack", new object[] { "kaz_jump_LK", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(130) });
            fsm.AddState(128, "EnterAttack", new object[] { "kaz_jump_LP", 1.5f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(128) });
            fsm.AddState(129, "EnterAttack", new object[] { "kaz_jump_HP", 1.5f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(129) });
            fsm.AddState(151, "EnterOverhead", new object[] { "kaz_overhead", 1.52f, 100 }, "ExitAttack", null, "UpdateOverhead", new object[] { Parameters.GetAttackIndex(150) });
            fsm.AddState(112, "EnterBlock", new object[] { "kaz_stand_guard_hit", 100 }, "ExitBlock", null, "UpdateBlock", new object[] { "kaz_stand_guard_hit", "kaz_crouch_guard_hit" });
            fsm.AddState(113, "EnterBlock", new object[] { "kaz_crouch_guard_hit", 109 }, "ExitBlock", null, "UpdateBlock", new object[] { "kaz_stand_guard_hit", "kaz_crouch_guard_hit" });
            fsm.AddState(121, "EnterHitAir", new object[] { "kaz_hit_jump_down" }, "", null, "");
            fsm.AddState(119, "EnterHitGround", new object[] { "kaz_hit_crouch", "kaz_hit_crouch", 109 }, "ExitHit", null, "");
            fsm.AddState(115, "EnterHitGround", new object[] { "kaz_hit_high", "kaz_hit_low", 100 }, "ExitHit", null, "");
            fsm.AddState(143, "EnterRecover", new object[] { 100 }, "", null, "", null);
            fsm.AddState(144, "EnterRecover", new object[] { 109 }, "", null, "", null);
            fsm.AddState(145, "EnterAirRecover", new object[] { jump_down_anim }, "", null, "UpdateJump", new object[] { jump_down_anim });
            fsm.AddState(118, "EnterTrip", new object[] { "kaz_fall_sweep", 3f }, "", null, "", null);
            fsm.AddState(146, "EnterFallLand", new object[] { "kaz_slam", 2.5f }, "", null, "", null);
            fsm.AddState(147, "EnterFall", new object[] { "kaz_fall_jump", 2f }, "", null, "UpdateFall");
            fsm.AddState(140, "EnterGetUp", new object[] { "kaz_getup", 2f }, "ExitGetUp", null, "UpdateGetUp");
            fsm.AddState(122, "EnterLaunch", new object[] { "kaz_hit_launch", 2.5f }, "", null, "UpdateFall");
            fsm.AddState(136, "EnterAttack", new object[] { "kaz_throw_whiff", 2.25f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(148) }); // Throw whiff
            fsm.AddState(160, "EnterThrow", new object[] { "kaz_throw_back", "bry_throw_back_fall", 146, 2.0f }, "ExitThrow", new object[] { 50.0f, 146 }, "UpdateThrow", new object[] { 160 });
            fsm.AddState(161, "EnterThrow", new object[] { "kaz_throw_back", "bry_throw_back_fall", 146, 2.0f }, "ExitThrow", new object[] { 50.0f, 146 }, "UpdateThrow", new object[] { 161 });
            fsm.AddState(170, "EnterBeingThrown", null, "ExitBeingThrown", null, "", null);
            fsm.AddState(142, "EnterLieDown", new object[] { "kaz_knock_out" }, "ExitLieDown", null, "UpdateLieDown");
            fsm.AddState(123, "EnterFallBack", new object[] { "kaz_fall_stand", 1f }, "", null, "UpdateFallBack");
            fsm.AddState(139, "EnterWin", new object[] { "kaz_win_pose", 1f, jump_down_anim }, "", null, "UpdateWin", new object[] { "kaz_win_pose" });

            //super and special moves
            fsm.AddState(STATE_RUSH_CHARGE_L, "EnterCharging", new object[] { "kaz_reverse_porcupine", 1f, STATE_RUSH_L }, "ExitAttack",
                null, "UpdateCharging", new object[] { 3 });
            // Rush states pass 3 as the start frame, the same frame where UpdateCharging freezes
            // the shared charging animation, so the rush picks up from that pose. The leap states
            // start at frame 0.
            fsm.AddState(STATE_RUSH_L, "EnterRush", new object[] { "kaz_stand_dash_blast", 1f, 100, 3 }, "ExitAttack", null, "UpdateRush");
            fsm.AddState(STATE_RUSH_CHARGE_H, "EnterCharging", new object[] { "kaz_reverse_porcupine", .8f, STATE_RUSH_H }, "ExitAttack",
                null, "UpdateCharging", new object[] { 3 });
            fsm.AddState(STATE_RUSH_H, "EnterRush", new object[] { "kaz_stand_dash_blast", .8f, 100, 3 }, "ExitAttack", null, "UpdateRush");
            fsm.AddState(STATE_LEAP_CHARGE_L, "EnterCharging", new object[] { "kaz_reverse_porcupine", 1.51f, STATE_LEAP_L }, "ExitAttack",
                null, "UpdateCharging", new object[] { 3 });
            fsm.AddState(STATE_LEAP_CHARGE_H, "EnterCharging", new object[] { "kaz_reverse_porcupine", 1.1f, STATE_LEAP_H }, "ExitAttack",
                null, "UpdateCharging", new object[] { 3 });
            fsm.AddState(STATE_LEAP_L, "EnterLeap", new object[] { "kaz_forward_smash", 1f, 100, 0 }, "ExitLeap", null, "UpdateLeap", new object[] { Parameters.GetAttackIndex(9100) });
            fsm.AddState(STATE_LEAP_H, "EnterLeap", new object[] { "kaz_forward_smash", 1.25f, 100, 0 }, "ExitLeap", null, "UpdateLeap", new object[] { Parameters.GetAttackIndex(9101) });
            fsm.AddState(STATE_LEAP_FOLLOWUP_L, "EnterLeapFollowUp", new object[] { }, "ExitAttack", null, "UpdateLeapFollowUp", new object[] { Parameters.GetAttackIndex(9200) });
            fsm.AddState(STATE_LEAP_FOLLOWUP_H, "EnterLeapFollowUp", new object[] { }, "ExitAttack", null, "UpdateLeapFollowUp", new object[] { Parameters.GetAttackIndex(9200) });
            fsm.AddState(STATE_PORCUPINE_L, "EnterAttack", new object[] { "kaz_reverse_porcupine", 2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_PORCUPINE_L) });
            fsm.AddState(STATE_PORCUPINE_H, "EnterAttack", new object[] { "kaz_reverse_porcupine", 1.875f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_PORCUPINE_H) });
            fsm.AddState(STATE_SUPER_TOMBSTONE, "EnterTombstoneSuper", new object[] { "kaz_super_tombstone", 1.5f, 100 }, "ExitTombstoneSuper", null, "UpdateTombstoneSuper", null);
            fsm.AddState(STATE_SUPER_SUCCESS, "EnterSuperSuccess", null, "ExitSuperSuccess", null, "UpdateSuperSuccess", null);
            fsm.AddState(190, "EnterStatusUp", new object[] { "kaz_win_pose", 0.751f, 20f }, "ExitStatusUp", null, "UpdateStatusUp", null);
            // The FSM starts in 99, which shares idle's entry but uses UpdateIdleFreeze and has no
            // exit handler.
            fsm.ChangeState(99);

            //dummy for IBCs attackBoxes index out of bound fix
            attackBoxes = new Rectangle[]{
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1)
            };

            //initialize the sfx list
            sfxList = new string[] { "VO\\Kaz_AtkHeavyA", "VO\\Kaz_AtkHeavyB", "VO\\Kaz_AtkHeavyC", "VO\\Kaz_AtkLightA",
				"VO\\Kaz_AtkLightB", "VO\\Kaz_AtkLightC", "VO\\Kaz_Avalaunch", "VO\\Kaz_DeathScream", "VO\\Kaz_DeltoidSpike",
				"VO\\Kaz_DeltoidSpikeB", "VO\\Kaz_HitHeavyA", "VO\\Kaz_HitHeavyB", "VO\\Kaz_HitHeavyC", "VO\\Kaz_HitHeavyD",
				"VO\\Kaz_HitHeavyE", "VO\\Kaz_HitLightA", "VO\\Kaz_HitLightB", "VO\\Kaz_HitLightC", "VO\\Kaz_Overhead",
				"VO\\Kaz_PerctoralSpike", "VO\\Kaz_Stalagmight", "VO\\Kaz_Status", "VO\\Kaz_Super", "VO\\Kaz_Throw_F",
				"VO\\Kaz_Win_A", "VO\\Kaz_Win_B", "VO\\Kaz_Win_C", "VO\\Kaz_Win_Versus_Arvid", "VO\\Kaz_Win_Versus_HW",
				"VO\\Kaz_Win_Versus_Jiro", "VO\\Kaz_Win_Versus_Shinji", "VO\\Kaz_Win_Versus_Shinji_B", "Kaz_Slam", "Kaz_Crush_A",
				"Kaz_Crush_B"
            };
            // Damage voice pools, with the light hit lines first and the heavy hit lines second.
            // _sfxKOString is the death line used on a knockout.
            _sfxDamage = new string[][] {
                new string[]{"VO\\Kaz_HitLightA", "VO\\Kaz_HitLightB", "VO\\Kaz_HitLightC" },
                new string[]{"VO\\Kaz_HitHeavyA", "VO\\Kaz_HitHeavyB", "VO\\Kaz_HitHeavyC",
					"VO\\Kaz_HitHeavyD", "VO\\Kaz_HitHeavyE"}
            };
            _sfxKOString = "VO\\Kaz_DeathScream";
            AddSFX(game, "Kazuo");
        } // end of buildFSM


        /// <summary>
        /// Once the throw animation has run past its last frame, the opponent is forced into
        /// STATE_FALL_LAND. While the opponent is still in STATE_BEING_THROWN, this fighter drives
        /// its update; otherwise the opponent's facing is copied from this fighter.
        /// </summary>
        public override void UpdateThrow(int index) {

            if (animCurrentFrame >= spriteSheet.Animations[animCurrentAnimation].Length) {
                opponent.fsm.ChangeState(STATE_FALL_LAND);
            }

            if (opponent.fsm.State == STATE_BEING_THROWN) {
                opponent.UpdateBeingThrown(index);
            }
            else {
                opponent.Side = Side;
            }

        } // end of UpdateThrow

        /// <summary>
        /// Three generic win lines are always eligible. The opponent's character index adds matchup
        /// lines to the pool, two for Shinji and one each for Arvid, Jiro and HW, before one entry
        /// is played through PlayRandomSFX.
        /// </summary>
        protected override void PlayWinVO() {
            List<string> winVoList = new List<string>{
                "VO\\Kaz_Win_A", "VO\\Kaz_Win_B", "VO\\Kaz_Win_C"
            };
            switch (opponent.ExtraParameters.CharIndex) {
                case BHCharSelect.ARVID_INDEX:
                    winVoList.Add("VO\\Kaz_Win_Versus_Arvid");
                    break;
                case BHCharSelect.SHINJI_INDEX:
                    winVoList.Add("VO\\Kaz_Win_Versus_Shinji");
                    winVoList.Add("VO\\Kaz_Win_Versus_Shinji_B");
                    break;
                case BHCharSelect.JIRO_INDEX:
                    winVoList.Add("VO\\Kaz_Win_Versus_Jiro");
                    break;
                case BHCharSelect.HW_INDEX:
                    winVoList.Add("VO\\Kaz_Win_Versus_HW");
                    break;
                default:
                    break;
            }
            PlayRandomSFX(winVoList, true);
        } // end of playWinVO

        /// <summary>
        /// Exit handler for both leap states. It calls base.ExitAttack directly, skipping this
        /// class's ExitAttack override, so it clears superArmorOn itself.
        /// </summary>
        public void ExitLeap() {
            // reset the superArmor flag in the leap state
            playedLeapSfx = false;
            // Super armor is granted by EnterLeap and EnterRush for the two highest charge tiers.
            // Every exit path here and in ExitAttack turns it off so it does not carry into later
            // states.
            modifers.superArmorOn = false;
            base.ExitAttack(); // need to manually kill this thing after leap
        }

        public override void ExitAttack() {
            // reset superArmor state
            modifers.superArmorOn = false;
            base.ExitAttack();
        }

        /// <summary>
        /// Enters a leap. SFXToggle flips on every entry, so the voice line plays on alternate
        /// leaps. Input holds are cleared, the fighter is made airborne with default gravity and no
        /// friction, and the jump speeds are set from the charge tier.
        /// </summary>
        public void EnterLeap(string animation, float rate, int nextState, int startFrame) {
            if (SFXToggle) {
                PlaySFX("VO\\Kaz_Avalaunch", true);
            }
            SFXToggle = !SFXToggle;

            Input.cleanAllBtnHold();
            base.EnterAttack(animation, rate, nextState);
            grounded = 0;
            gravity = DEF_GRAVITY;
            friction = 0f;

            // Horizontal reach scales with distance to the opponent. For example, at 300 apart,
            // diff = (30 + 300) * 0.0167 ≈ 5.51. A light leap in a capped tier then uses min(cap,
            // 5.51), while a full charge uses diff uncapped.
            float diff = (30 + Math.Abs(opponent.Position.X - Position.X)) * 0.0167f;
            // Light leaps rise at -10 with caps 3/6/9/12. Heavy leaps rise at -8 with caps
            // 10/20/30/40. In both, the top tier uses >= its threshold and the lower tiers use
            // strict >, and only the top two tiers grant super armor.
            if (fsm.State == STATE_LEAP_L) {
                speed.Y = -10;
                if (chargeTime >= CHARGE_LEVELS[modifers.chargeLevel][3]) {
                    if ((maxChargeCount += 1) >= 10) {
                        TestAchievement(7);
                    }
                    speed.X = diff * Side;
                    modifers.superArmorOn = true;
                }
                else if (chargeTime > CHARGE_LEVELS[modifers.chargeLevel][2]) {
                    speed.X = Math.Min(12, diff) * Side;
                    modifers.superArmorOn = true;
                }
                else if (chargeTime > CHARGE_LEVELS[modifers.chargeLevel][1]) {
                    speed.X = Math.Min(9, diff) * Side;
                }
                else if (chargeTime > CHARGE_LEVELS[modifers.chargeLevel][0]) {
                    speed.X = Math.Min(6, diff) * Side;
                }
                else {
                    speed.X = Math.Min(3, diff) * Side;
                }
            }
            else {
                speed.Y = -8;
                if (this.chargeTime >= CHARGE_LEVELS[modifers.chargeLevel][3]) {
                    if ((maxChargeCount += 1) >= 10) {
                        TestAchievement(7);
                    }
                    speed.X = diff * Side;
                    modifers.superArmorOn = true;
                }
                else if (chargeTime > CHARGE_LEVELS[modifers.chargeLevel][2]) {
                    speed.X = Math.Min(40, diff) * Side;
                    modifers.superArmorOn = true;
                }
                else if (chargeTime > CHARGE_LEVELS[modifers.chargeLevel][1]) {
                    speed.X = Math.Min(30, diff) * Side;
                }
                else if (chargeTime > CHARGE_LEVELS[modifers.chargeLevel][0]) {
                    speed.X = Math.Min(20, diff) * Side;
                }
                else {
                    speed.X = Math.Min(10, diff) * Side;
                }
            }
            // The animation is restarted at startFrame after EnterAttack, using the frame passed
            // from the state's argument array.
            PlayAnimation(animation, startFrame);
        } // end of enterSpecial_Leap

        /// <summary>
        /// Called by the hands projectile when the super is guarded. It applies the projectile's
        /// attack data as a block on the opponent.
        /// </summary>
        void SuperBlocked() {
            opponent.BlockAttack(superProjectile.attackParameters);
        }

        /// <summary>
        /// Called by the hands projectile in two phases. The first phase applies attack 9301, holds
        /// the opponent still with no speed, gravity or friction, makes it unhittable, and records
        /// 9300 in this fighter's challenge combo list. The second phase launches the opponent from
        /// the projectile's X position.
        /// </summary>
        void SuperSuccess(bool firstHalf) {
            if (firstHalf) {
                opponent.currentHitAttack = Parameters.GetAttackIndex(9301);
                opponent.HitByAttack(opponent.currentHitAttack);
                opponent.speed.Y = 0;
                opponent.gravity = 0;
                opponent.speed.X = 0;
                opponent.friction = 0;
                opponent.canBeHit = false;
                BHComboCounter.ChallengeComboList[FighterIndex].Add(9300);
            }
            else {
                opponent.currentHitAttack = superProjectile.attackParameters;
                opponent.fsm.ChangeState(STATE_HIT_LAUNCHED);
                opponent.speed.Y = -15f;
                opponent.gravity = DEF_GRAVITY;
                opponent.canBeHit = true;
                opponent.Position.X = superProjectile.Location.X;
                // Horizontal speed pulls the launched opponent back toward Kazuo. For example,
                // with Kazuo at 200 and the projectile at 600, speed.X = (200 - 600) / 80 = -5.
                opponent.speed.X = (Position.X - opponent.Position.X) / 80;

                // The 300 base damage goes through DetermineDamage and is subtracted directly from
                // Health, and a result at or below 0 afterwards triggers TestAchievement(8).
                opponent.Health -= DetermineDamage(300f, false);
                PlaySFX("Kaz_Slam", 0.1f, false);
                // Effects are placed 50 above the projectile's location.
                Vector2 p = superProjectile.Location + Vector2.UnitY * -50f;
                Match.TriggerParticleInCam("Dust", p);
                Match.TriggerParticleInCam("Dash1", p);
                Match.TriggerParticleInCam("Dash-1", p);
                if (opponent.Health <= 0) {
                    TestAchievement(8);
                }
            }
        }

        /// <summary>
        /// Starts from the base knockout type, then switches the index to 2 when the finishing
        /// attack was either phase of the super, matched by ID against the hands' attack data or
        /// 9301.
        /// </summary>
        public override void SpecifyKOType(out int index, out BHFighterElement element) {
            base.SpecifyKOType(out index, out element);
            if (opponent.currentHitAttack != null) {
                if (opponent.currentHitAttack.ID == superProjectile.attackParameters.ID ||
                    opponent.currentHitAttack.ID == 9301) {
                    index = 2;
                }
            }
        }

        /// <summary>
        /// One-shot guard for the crouching heavy's impact effect. It is reset at frame 0 so the
        /// effect fires once per use, even though frame 4 lasts several updates.
        /// </summary>
        byte crouchingSFXProg;
        public void UpdateCrouchingHeavy(BHAttackParameters atk) {
            if (animCurrentFrame == 0) {
                crouchingSFXProg = 0;
            }

            if (crouchingSFXProg == 0 && animCurrentFrame == 4) {
                Match.TriggerParticleInCam("Dust", Position + Vector2.UnitX * Side * 90f);
                // Kaz_Slam plays with a small random pitch between -0.03 and 0.005 on each use,
                // along with dust 90 ahead of the fighter.
                PlaySFX("Kaz_Slam", BHRoot.random.RandFloat(-0.03f, 0.005f), false);
                crouchingSFXProg++;
            }

            // default
            UpdateAttack(atk);
        }

        /// <summary>
        /// The base attack update runs first. Then, from frame 4 on, a fighter still above landingY
        /// is snapped down to it. The jump sound at index 1 plays at SFXVol scaled by 0.01 and
        /// panned by position, and all motion is stopped.
        /// </summary>
        public override void UpdateOverhead(BHAttackParameters atk) {
            UpdateAttack(atk);

            if (animCurrentFrame >= 4) {
                if (Position.Y < landingY) {
                    Position.Y = landingY;
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                        BHRoot.GlobalSFXList.Jumps[1],
                        BHSaveLoad.GameData.SFXVol * 0.01f,
                        0f,
                        Match.DeterminePanning(ref Position)
                    );
                    Match.TriggerParticleInCam("Dust", Position + Vector2.UnitX * 100 * Side);

                    speed.Y = 0;
                    speed.X = 0;
                    friction = 0;
                    grounded = 0;
                }
            }
        }

        /// <summary>
        /// On reaching landingY, the fighter is clamped there with horizontal speed stopped. From
        /// frame 8 the slam effects play once, and a quarter-circle-back with either punch mask in
        /// the queue cancels into the matching follow-up.
        /// </summary>
        public void UpdateLeap(BHAttackParameters parameters) {
            if (Position.Y >= landingY) {
                Position.Y = landingY;
                speed.X = 0;
                grounded = 1;

                if (animCurrentFrame >= 8) {
                    if (!playedLeapSfx) {
                        PlaySFX("Kaz_Slam", -0.5f, false);
                        playedLeapSfx = true;
                        Match.TriggerParticleInCam("Dust", Position + Vector2.UnitX * Side * 50f);
                        Match.TriggerParticleInCam("Dash1", Position + Vector2.UnitX * Side * 50f);
                        Match.TriggerParticleInCam("Dash-1", Position + Vector2.UnitX * Side * 50f);
                    }
                    // If the direction is queued but no button is, the else branch is skipped, so
                    // the idle cut-off at frame 12 waits until the direction queue no longer
                    // matches.
                    if (input.testDirQueue(BHMatchInput.QCB, true)) {
                        if (input.testBtnQueue(32, 0) || input.testBtnQueue(128, 0)) {
                            input.cleanBtnQueue();
                            input.cleanDirQueue();
                            // The return skips UpdateAttack for this frame because the state has
                            // already changed to the follow-up.
                            fsm.ChangeState(fsm.State == STATE_LEAP_L ? STATE_LEAP_FOLLOWUP_L : STATE_LEAP_FOLLOWUP_H);
                            return;
                        }
                    }
                    else if (animCurrentFrame >= 12) {
                        fsm.ChangeState(STATE_IDLE);
                    }
                }
            }
            UpdateAttack(parameters);
        } // end of updateSpecial_Leap

        /// <summary>
        /// An empty override, so the base UpdateGetUp does not run while in state 140.
        /// </summary>
        public override void UpdateGetUp() {
        }

        /// <summary>
        /// Crouching heavy kick slides forward at 6 per frame and slows by 0.105 friction. "Dash" +
        /// Side gives "Dash1" or "Dash-1" when Side is 1 or -1, matching the dust names used
        /// elsewhere.
        /// </summary>
        public void EnterCrouchHK(string animation, float rate, int nextState) {
            base.EnterAttack(animation, rate, nextState);
            speed.X = 6 * Side;
            friction = 0.105f;
            Match.TriggerParticleInCam("Dash" + Side, Position);
        }// end of enterBH_CrouchHK

        /// <summary>
        /// Enters a rush. If the opponent is falling or launched, it is made hittable again so the
        /// rush can connect on a juggle. Speed, friction, super armor and chargeParameters are then
        /// chosen from the charge tier.
        /// </summary>
        public void EnterRush(string animation, float rate, int nextState, int startFrame) {
            Input.cleanAllBtnHold();
            // test the flags
            if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED) {
                opponent.canBeHit = true;
            }
            base.EnterAttack(animation, rate, nextState);

            // update the Rush changes
            if (fsm.State == STATE_RUSH_L) {
                // Light rush tiers run at 6/8/10/12/14 with friction 0.05 and attacks 9000 to
                // 9004. Heavy rush tiers run at 10/12/14/16/18 with friction 0.06 and attacks 9005
                // to 9009. Only the top two tiers use the B voice line and super armor, and only
                // the top tier counts toward maxChargeCount.
                if (chargeTime >= CHARGE_LEVELS[modifers.chargeLevel][3]) {
                    if (SFXToggle) {
                        PlaySFX("VO\\Kaz_DeltoidSpikeB", true);
                    }
                    SFXToggle = !SFXToggle;

                    if ((maxChargeCount += 1) >= 10) {
                        TestAchievement(7);
                    }
                    speed.X = 14 * Side;
                    friction = 0.05f;
                    chargeParameters = Parameters.GetAttackIndex(9004);
                    modifers.superArmorOn = true;
                }
                else if (chargeTime > CHARGE_LEVELS[modifers.chargeLevel][2]) {
                    if (SFXToggle) {
                        PlaySFX("VO\\Kaz_DeltoidSpikeB", true);
                    }
                    SFXToggle = !SFXToggle;

                    speed.X = 12 * Side;
                    friction = 0.05f;
                    chargeParameters = Parameters.GetAttackIndex(9003);
                    modifers.superArmorOn = true;
                }
                else if (chargeTime > CHARGE_LEVELS[modifers.chargeLevel][1]) {
                    if (SFXToggle) {
                        PlaySFX("VO\\Kaz_DeltoidSpike", true);
                    }
                    SFXToggle = !SFXToggle;

                    speed.X = 10 * Side;
                    friction = 0.05f;
                    chargeParameters = Parameters.GetAttackIndex(9002);
                }
                else if (chargeTime > CHARGE_LEVELS[modifers.chargeLevel][0]) {
                    if (SFXToggle) {
                        PlaySFX("VO\\Kaz_DeltoidSpike", true);
                    }
                    SFXToggle = !SFXToggle;

                    speed.X = 8 * Side;
                    friction = 0.05f;
                    chargeParameters = Parameters.GetAttackIndex(9001);
                }
                else {
                    if (SFXToggle) {
                        PlaySFX("VO\\Kaz_DeltoidSpike", true);
                    }
                    SFXToggle = !SFXToggle;

                    speed.X = 6 * Side;
                    friction = 0.05f;
                    chargeParameters = Parameters.GetAttackIndex(9000);
                }
            }
            else {
                if (chargeTime >= CHARGE_LEVELS[modifers.chargeLevel][3]) {
                    if (SFXToggle) {
                        PlaySFX("VO\\Kaz_DeltoidSpikeB", true);
                    }
                    SFXToggle = !SFXToggle;

                    if ((maxChargeCount += 1) >= 10) {
                        TestAchievement(7);
                    }
                    modifers.superArmorOn = true;
                    speed.X = 18 * Side;
                    friction = 0.06f;
                    chargeParameters = Parameters.GetAttackIndex(9009);
                }
                else if (chargeTime > CHARGE_LEVELS[modifers.chargeLevel][2]) {
                    if (SFXToggle) {
                        PlaySFX("VO\\Kaz_DeltoidSpikeB", true);
                    }
                    SFXToggle = !SFXToggle;

                    modifers.superArmorOn = true;
                    speed.X = 16 * Side;
                    friction = 0.06f;
                    chargeParameters = Parameters.GetAttackIndex(9008);
                }
                else if (chargeTime > CHARGE_LEVELS[modifers.chargeLevel][1]) {
                    if (SFXToggle) {
                        PlaySFX("VO\\Kaz_DeltoidSpike", true);
                    }
                    SFXToggle = !SFXToggle;

                    speed.X = 14 * Side;
                    friction = 0.06f;
                    chargeParameters = Parameters.GetAttackIndex(9007);
                }
                else if (chargeTime > CHARGE_LEVELS[modifers.chargeLevel][0]) {
                    if (SFXToggle) {
                        PlaySFX("VO\\Kaz_DeltoidSpike", true);
                    }
                    SFXToggle = !SFXToggle;

                    speed.X = 12 * Side;
                    friction = 0.06f;
                    chargeParameters = Parameters.GetAttackIndex(9006);
                }
                else {
                    if (SFXToggle) {
                        PlaySFX("VO\\Kaz_DeltoidSpike", true);
                    }
                    SFXToggle = !SFXToggle;

                    speed.X = 10 * Side;
                    friction = 0.06f;
                    chargeParameters = Parameters.GetAttackIndex(9005);
                }
            }
            // The dash effect and the restart at startFrame come after the tier is chosen, so the
            // effect is placed at the position on entry.
            Match.TriggerParticleInCam("Dash" + Side, Position);

            //setup the animation
            PlayAnimation(animation, startFrame);
        }// end of enterSpecial_Rush

        /// <summary>
        /// Takes no argument because the attack data varies with charge. It reuses chargeParameters
        /// set by EnterRush.
        /// </summary>
        public void UpdateRush() {
            this.UpdateAttack(chargeParameters);
        }// end of updateSpecial_Rush

        /// <summary>
        /// Plays the super voice, enters the attack state, and activates the hands at the
        /// opponent's current position with this state's rate and id 9300. From then on the hands
        /// drive the outcome through the callbacks.
        /// </summary>
        public void EnterTombstoneSuper(string animation, float rate, int nextState) {
            PlaySFX("VO\\Kaz_Super", true);
            EnterAttack(animation, rate, nextState);
            superProjectile.Activate(opponent.Position, rate, 9300);

            // test the flags
            if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED) {
                // Falling or launched opponents are made hittable so the super can catch them
                // mid-air.
                opponent.canBeHit = true;
            }
        } // end of enterSuper_Tombstone

        /// <summary>
        /// Jumps cover more ground than the base jump. Whatever horizontal speed base.EnterJump
        /// sets is scaled by 1.538.
        /// </summary>
        public override void EnterJump() {
            base.EnterJump();
            speed.X *= 1.538f;

        }
        public void UpdateTombstoneSuper() {
            // projectile handles it
        } // end of updateSuper_Tombstone


        /// <summary>
        /// Registered with an empty argument list, so it keeps the leap's current animation instead
        /// of loading a new one. It restarts that animation at frame 12 with rate 1.205 and returns
        /// to idle when it finishes. SFXToggle alternates the voice line the same way as the leap.
        /// </summary>
        public void EnterLeapFollowUp() {
            if (SFXToggle) {
                PlaySFX("VO\\Kaz_Stalagmight", true);
            }
            SFXToggle = !SFXToggle;
            // enter the animation
            animRate = 1.205f;
            PlayAnimation(animCurrentAnimation, 12);
            nextState = STATE_IDLE;
        } // end of enterSpecial_LeapFollowUp
        public void UpdateLeapFollowUp(BHAttackParameters attackParameters) {
            // Frames 14 and 15 can last more than one update, so the Active check keeps the
            // projectile from being re-activated while it is already out.
            if (!leapProjectile.Active && animCurrentFrame >= 14 && animCurrentFrame < 16) {
                leapProjectile.Activate(
                    this.Position,
                    curOrigin,
                    1,
                    9200);
                PlaySFX("Kaz_Slam", -0.25f, false);
            }

            UpdateAttack(attackParameters);
        } // end of updateSpecial_LeapFollowUp

        /// <summary>
        /// CheckComboCounter(9, 9) runs before base.ResetComboCounter, ahead of the base reset
        /// logic.
        /// </summary>
        public override void ResetComboCounter() {
            CheckComboCounter(9, 9);
            base.ResetComboCounter();
        }

        /// <summary>
        /// Clears the full-charge count before the base reset, so the count toward
        /// TestAchievement(7) starts over.
        /// </summary>
        public override void Reset() {
            this.maxChargeCount = 0;
            base.Reset();
        }

        public override void EnterStatusUp(string animation, float rate, float statusTimer) {
            PlaySFX("VO\\Kaz_Status", true);
            base.EnterStatusUp(animation, rate, statusTimer);
        }

        /// <summary>
        /// Plays the throw voice, then runs the base throw entry. States 160 and 161 both route
        /// through here.
        /// </summary>
        public override void EnterThrow(string anim, string opponentAnim, int oppNextState, float rate) {
            PlaySFX("VO\\Kaz_Throw_F", true);
            base.EnterThrow(anim, opponentAnim, oppNextState, rate);
        }// end of enterThrow

        /// <summary>
        /// Records which button is being charged, based on the charging state being entered. Rush
        /// uses the kick buttons and leap the punch buttons, with HPunch as the fallback. The held
        /// time on that button is cleared before entering, and nextState (the rush or leap state)
        /// is stored by EnterAttack for UpdateCharging to use.
        /// </summary>
        public void EnterCharging(string animation, float rate, int nextState) {
            switch (this.fsm.State) {
                case STATE_RUSH_CHARGE_L:
                    chargeButton = BHInputButtons.LKick;
                    break;
                case STATE_RUSH_CHARGE_H:
                    chargeButton = BHInputButtons.HKick;
                    break;
                case STATE_LEAP_CHARGE_L:
                    chargeButton = BHInputButtons.LPunch;
                    break;
                case STATE_LEAP_CHARGE_H:
                    chargeButton = BHInputButtons.HPunch;
                    break;
                default:
                    chargeButton = BHInputButtons.HPunch;
                    break;
            }
            Input.cleanHold(chargeButton);
            base.EnterAttack(animation, rate, nextState);
        }

        /// <summary>
        /// All charging states pass 3 as stopFrame. Once the animation reaches it, the animation is
        /// frozen, the fighter jitters from jitterCurve against the live hold time, and a release
        /// time under 0.99 ends the charge. The hold time is copied to chargeTime before the state
        /// change so the next state's entry handler can read it.
        /// </summary>
        public void UpdateCharging(int stopFrame) {
            if (animCurrentFrame >= stopFrame) {
                this.animRate = 0; // stop this anim
                this.speed.X = jitterCurve.Evaluate(Input.getChargeTime(chargeButton));

                if (Input.getReleaseTime(chargeButton) < 0.99f) {
                    this.chargeTime = Input.getChargeTime(chargeButton);
                    fsm.ChangeState(nextState);
                }
            }
        } // end of updateCharging

        /// <summary>
        /// Special checks run before normal attacks, so a queued special input takes priority over
        /// a plain button press.
        /// </summary>
        protected override bool StandingAttackCheck() {
            if (StandingSpecialCheck()) {
                return true;
            }
            return base.StandingAttackCheck();
        } // end of StandingAttackCheck

        /// <summary>
        /// Crouching also uses StandingSpecialCheck, so every special here can start from a crouch.
        /// </summary>
        protected override bool CrouchingAttackCheck() {
            if (StandingSpecialCheck()) {
                return true;
            }
            return base.CrouchingAttackCheck();
        } // end of CrouchingAttackCheck

        /// <summary>
        /// Inputs are tested in priority order: super, status up, rush, leap, porcupine, then the
        /// base specials. Each match clears the button and direction queues so the same input
        /// cannot fire again on the next update. Since leap and porcupine accept the same button
        /// masks, a queue that matches both direction patterns starts the leap.
        /// </summary>
        protected override bool StandingSpecialCheck() {
            if (SuperToken) {
                if (Input.testDirQueue(BHMatchInput.QCF_HCB, true) && Input.testBtnQueue(512, 0)) {
                    // Check for super tombstone
                    Match.activateSuper = (byte)this.FighterIndex;
                    fsm.ChangeState(STATE_SUPER_TOMBSTONE);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    SuperToken = false;
                    return true;
                }
                if (input.testDirQueue(BHMatchInput.Downx3, false) && input.testBtnQueue(1024, 0)) {
                    // Status
                    input.cleanBtnQueue();
                    // Status up needs the Downx3 pattern and button mask 1024, and only while
                    // SuperToken is held.
                    input.cleanDirQueue();
                    Match.activateSuper = (byte)this.FighterIndex;
                    SuperToken = false;
                    fsm.ChangeState(STATE_STATUS_UP);
                    return true;
                }
            }
            // Rush is tested before leap, so masks 64 and 256 win when several buttons are queued
            // with the same motion. Each move is skipped while already in its own active state.
            if (input.testDirQueue(BHMatchInput.QCB, true)) {
                // Check for rush, then leap
                if (fsm.State != STATE_RUSH_L && fsm.State != STATE_RUSH_H) {
                    if (input.testBtnQueue(64, 0)) {
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        this.fsm.ChangeState(STATE_RUSH_CHARGE_L);
                        return true;
                    }
                    if (input.testBtnQueue(256, 0)) {
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        this.fsm.ChangeState(STATE_RUSH_CHARGE_H);
                        return true;
                    }
                }
                if (fsm.State != STATE_LEAP_L && fsm.State != STATE_LEAP_H) {
                    if (input.testBtnQueue(32, 0)) {
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        this.fsm.ChangeState(STATE_LEAP_CHARGE_L);
                        return true;
                    }
                    if (input.testBtnQueue(128, 0)) {
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        this.fsm.ChangeState(STATE_LEAP_CHARGE_H);
                        return true;
                    }
                }
            }
            // The porcupine anti-air uses the first Z_FORWARD pattern with the same masks as the
            // leap, and cannot be re-entered from either porcupine state.
            if (fsm.State != STATE_PORCUPINE_L && fsm.State != STATE_PORCUPINE_H && input.testDirQueue(BHMatchInput.Z_FORWARD[0], false)) {

                if (input.testBtnQueue(32, 0)) {
                    fsm.ChangeState(STATE_PORCUPINE_L);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                if (input.testBtnQueue(128, 0)) {
                    fsm.ChangeState(STATE_PORCUPINE_H);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }

            return base.StandingSpecialCheck();
        } // end of StandingSpecialCheck

        #region AI
        /// <summary>
        /// Extends the base AI read of this fighter. When assignDanger is set, the danger point is
        /// lowered on each axis to the smallest coordinate of any active projectile. The current
        /// state is then mapped to a threat category: high, low, anti-air, charging or throw.
        /// </summary>
        public override void AIOpponentCheck(BHAIInput ai, ref BHAIOpponentState inState, bool assignDanger) {
            base.AIOpponentCheck(ai, ref inState, assignDanger);

            if (assignDanger) {
                foreach (var projectile in this.Projectiles) {
                    if (projectile.Active) {
                        ai.dangerPoints.X = Math.Min(ai.dangerPoints.X, projectile.Location.X);
                        ai.dangerPoints.Y = Math.Min(ai.dangerPoints.Y, projectile.Location.Y);
                    }
                }
            }

            switch (fsm.State) {
                case BHKazuo.STATE_LEAP_L:
                case BHKazuo.STATE_LEAP_H:
                case BHKazuo.STATE_LEAP_FOLLOWUP_L:
                case BHKazuo.STATE_LEAP_FOLLOWUP_H:
                case BHKazuo.STATE_RUSH_H:
                case BHKazuo.STATE_RUSH_L:
                // These normals are grouped with the rush and leap moves as high threats: 127,
                // 133, 125, 132 and 124. The kicks 126, 134 and 135 are listed below as low
                // threats.
                case 127:
                case 133:
                case 125:
                case 132:
                case 124:
                    if (attackState == 1) { // active hitboxes out
                        inState = BHAIOpponentState.AttackHigh;
                    }
                    else {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case 126:
                case 134:
                case 135:
                    if (attackState == 1) { // active hitboxes out
                        inState = BHAIOpponentState.AttackLow;
                    }
                    else {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case STATE_RUSH_CHARGE_L:
                case STATE_RUSH_CHARGE_H:
                case STATE_LEAP_CHARGE_H:
                case STATE_LEAP_CHARGE_L:
                    inState = BHAIOpponentState.Charging;
                    break;
                case BHKazuo.STATE_PORCUPINE_L:
                case BHKazuo.STATE_PORCUPINE_H:
                    if (attackState == 1) { // active hitboxes out
                        inState = BHAIOpponentState.AttackAA;
                    }
                    else {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;
                // The super is reported as a throw to the AI. States with no case leave inState as
                // the base method set it.
                case BHKazuo.STATE_SUPER_TOMBSTONE: // throw super
                    inState = BHAIOpponentState.Throw;
                    break;
                default:
                    break;
            }
        } // end of aiIBCOpponentCheck
        #endregion
    }
}
