/*
 * Defines one fighter on top of BHFighterBase. The constructor loads the four super sub-attacks
 * and the voice lines. BuildFSM registers every state by numeric id, together with the names and
 * arguments of its enter, exit and update methods. The Update methods below then advance each
 * special move frame by frame from animCurrentFrame. StandingSpecialCheck reads the input queues,
 * switches the state machine into the super, elbow rush, teleport or bullet state, and cleans the
 * queues when a move is taken. elbowCount and teleportCount limit how often those moves can be
 * chained, and are cleared on idle, crouch, dashes and combo resets; AIOpponentCheck reports the
 * current state to the AI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleHighLibrary;
using BattleHighLibrary.Characters;
using BattleHighLibrary.Animation;
using BattleHighLibraryTwo;
using BattleHighLibraryTwo.Input;
using CydeVex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CydeVex.Characters.Individual
{
    /// <summary>
    /// Fighter whose special-move states use ids from 3000 upward; the teleport reuses attackState
    /// as its own phase counter, while the byte fields below hold the other moves' phases and are
    /// reset by the matching Enter method.
    /// </summary>
    public class BHShinji : BHFighterBase
    {
        //state
        //3000-3049 teleport
        private const int STATE_TELEPORT_CLOSE_SAME = 3000;
        /// <summary>
        /// The teleport ids are consecutive offsets of 3000, and BuildFSM binds each one to an
        /// UpdateTeleport (close, sameSide) pair; for example FAR_SAME (3001) gets (false, true).
        /// </summary>
        private const int STATE_TELEPORT_FAR_SAME = STATE_TELEPORT_CLOSE_SAME + 1;
        private const int STATE_TELEPORT_CLOSE_OPPOSITE = STATE_TELEPORT_CLOSE_SAME + 2;
        private const int STATE_TELEPORT_FAR_OPPOSITE = STATE_TELEPORT_CLOSE_SAME + 3;
        //3010-3029 bullet attack
        private const int STATE_BULLET_LIGHT = 3010;
        /// <summary>
        /// Light and heavy bullet share the same Enter and Update methods and differ only in the
        /// animation rate and launch speeds given in BuildFSM.
        /// </summary>
        private const int STATE_BULLET_HEAVY = STATE_BULLET_LIGHT + 1;
        //3030-3049 elbow
        private const int STATE_ELBOW_LIGHT = 3030;
        /// <summary>
        /// Light and heavy elbow differ only in the dash speed and friction passed to
        /// UpdateRushAttack: 10 and 0.1 versus 12 and 0.125.
        /// </summary>
        private const int STATE_ELBOW_HEAVY = STATE_ELBOW_LIGHT + 1;
        //super
        private const int STATE_SUPER_COMBO = 3040;

        private int[] SUPER_MOVE_INPUT = { 16, 8, 16 };
        private int[] ELBOW_INPUTS = { 16 };
        private int[] BULLET_INPUTS = { 2 };
        //elbow
        private int elbowCount = 0;
        //super
        private byte superAttackState;//<--which part of the super it is
        //teleport
        private byte teleportCount;
        /// <summary>
        /// Counts teleports for this fighter instance and is never reset in this class; as a byte
        /// it wraps from 255 to 0, after which TestAchievement(8) stops being called until the
        /// count climbs back to 50.
        /// </summary>
        private byte teleportAchCount;

        /// <summary>
        /// Four attack parameter sets for the super, fetched by ids 3050-3053; UpdateSuperCombo
        /// uses entry min(superAttackState, 3), so every loop hit after the third kick reuses entry
        /// 3.
        /// </summary>
        private BHAttackParameters[] superAttackList;

        /// <summary>
        /// Elbow phase: 0 from EnterRushAttack until the active frame, then 1, so the dash speed is
        /// applied only once per elbow.
        /// </summary>
        private byte ElbowState;
        //bullet attack
        private byte bulletState;

        /// <summary>
        /// Builds the fighter from parameters that must belong to this character, then fills the
        /// super table, the voice list, the KO and damage voices and the status component before
        /// BuildFSM's states run.
        /// </summary>
        public BHShinji(Game game, BHFighterParameters parameters, BHFighterExtras extras, BHSpriteSheet spritesheet, Texture2D palTexture, int palIndex, int fighterIndex, BHMatchInput input)
            : base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
        {
            // The attack ids used here and in BuildFSM (3050-3053 and the 30xx states) are looked
            // up in these parameters, so any other character's data is rejected with an exception.
            if(parameters.Name != "Shinji")
                throw new Exception("Shinji's parameters must be used for his character");

            superAttackList = new BHAttackParameters[4]; //<--special moves have to be split into smaller attacks first

            superAttackList[0] = parameters.GetAttackIndex(3050);//ATTACK_INDEX starting point + how many attacks before the super
            superAttackList[1] = parameters.GetAttackIndex(3051);
            superAttackList[2] = parameters.GetAttackIndex(3052);
            superAttackList[3] = parameters.GetAttackIndex(3053);

            // Every voice line this fighter can play; the list is filled before AddSFX is called
            // below.
            sfxList = new string[] {
                "VO\\Shinji_DeathScream",
                "VO\\Shinji_Elbow",
                "VO\\Shinji_GaleWindHeadbutt",
                "VO\\Shinji_GetBack",
                "VO\\Shinji_HeavyAttackA",
                "VO\\Shinji_HeavyAttackB",
                "VO\\Shinji_HeavyAttackC",
                "VO\\Shinji_HeavyDamageA",
                "VO\\Shinji_HeavyDamageB",
                "VO\\Shinji_HeavyDamageC",
                "VO\\Shinji_HeavyDamageD",
                "VO\\Shinji_HurricaneFinale",
                "VO\\Shinji_LightAttackA",
                "VO\\Shinji_LightAttackB",
                "VO\\Shinji_LightAttackC",
                "VO\\Shinji_LightAttackD",
                "VO\\Shinji_LightDamageA",
                "VO\\Shinji_LightDamageB",
                "VO\\Shinji_StatusUp",
                "VO\\Shinji_TeleportA",
                "VO\\Shinji_TeleportB",
                "VO\\Shinji_TeleportC",
                "VO\\Shinji_Throw",
                "VO\\Shinji_Win_A",
                "VO\\Shinji_Win_B",
                "VO\\Shinji_Win_C",
                "VO\\Shinji_Win_Versus_HW_A",
                "VO\\Shinji_Win_Versus_HW_B"
            };

            // Voice played on KO; damage voices come in two groups, the first holding two
            // light-damage lines and the second four heavy-damage lines.
            _sfxKOString = "VO\\Shinji_DeathScream";
            _sfxDamage = new string[][] { 
            new string[] { "VO\\Shinji_LightDamageA", "VO\\Shinji_LightDamageB" }, 
            new string[] { "VO\\Shinji_HeavyDamageA", "VO\\Shinji_HeavyDamageB", "VO\\Shinji_HeavyDamageC", "VO\\Shinji_HeavyDamageD" } 
            };
            AddSFX(game, "Shinji");

            // The status component gets a back-reference to this fighter; EnterWin reads its
            // active flag.
            statusComponent = new BHShinjiStatusCom(this);
            
            // Holds the same four ids as superAttackList and hands them to the base class's
            // nonRepeatTestList.
            nonRepeatTestList = new List<int> { 3050, 3051, 3052, 3053 };
        }

        #region inherited functions for voice
        /// <summary>
        /// Picks one win voice at random from three lines, or from five when the opponent's
        /// CharIndex equals Menu.BHCharSelect.HW_INDEX, because two matchup lines are then
        /// appended.
        /// </summary>
        protected override void PlayWinVO()
        {
            List<string> sfxWinList = new List<string>(3) { "VO\\Shinji_Win_A", "VO\\Shinji_Win_B", "VO\\Shinji_Win_C" };

            int oppIndex = opponent.ExtraParameters.CharIndex;

            if (oppIndex == Menu.BHCharSelect.HW_INDEX)
            {
                sfxWinList.Add("VO\\Shinji_Win_Versus_HW_A");
                sfxWinList.Add("VO\\Shinji_Win_Versus_HW_B");
            }

            this.PlayRandomSFX(sfxWinList, true);
        }


        /// <summary>
        /// A forward dash clears both the teleport and the elbow limits before the base dash runs,
        /// so afterwards one teleport and two elbows are available again.
        /// </summary>
        public override void EnterIntAdvanceDash(string forwardDashAnimation, float rate)
        {
            teleportCount = 0;
            elbowCount = 0;
            base.EnterIntAdvanceDash(forwardDashAnimation, rate);
        }

        /// <summary>
        /// Same limit resets as the forward dash, plus the retreat voice line.
        /// </summary>
        public override void EnterIntRetreatDash(string backDashAnim, float rate)
        {
            this.PlaySFX("VO\\Shinji_GetBack", true);
            teleportCount = 0;
            elbowCount = 0;
            base.EnterIntRetreatDash(backDashAnim, rate);
        }
        #endregion

        #region state stuff>initiation,screen assignment, state stuff, AI, KO, idle
        public override void EnterStatusUp(string animation, float rate, float statusTimer)
        {
            this.PlaySFX("VO\\Shinji_StatusUp", true);
            base.EnterStatusUp(animation, rate, statusTimer);
        }
        /// <summary>
        /// Registers each state by id with the names of its enter, exit and update methods and an
        /// argument array for each. Each array's element types and order must match the parameters
        /// of the named method; for example, state 3030 passes {attack, 10f, 0.1f} to
        /// UpdateRushAttack(atk, xSpeed, fric). For attacks, the third Enter value (100, 109 or -2)
        /// is handed to EnterAttack as nextState.
        /// </summary>
        protected override void BuildFSM()
        {
            #region FSM init
            //Normal states
            //Idle
            fsm.AddState(100, "EnterIdle", new object[] { "aeg_stance", 1f }, "ExitIdle", null, "UpdateIdle", null);
            // State 99 reuses the idle entry with UpdateIdleFreeze and no exit; BuildFSM ends by
            // changing into it, so the fighter starts here.
            fsm.AddState(99, "EnterIdle", new object[] { "aeg_stance", 1f }, "", null, "UpdateIdleFreeze", null);

            //Walking
            fsm.AddState(101, "EnterAdvance", new object[] { "aeg_walk_forward", 1f }, "ExitWalk", null, "UpdateWalk", null);
            fsm.AddState(102, "EnterRetreat", new object[] { "aeg_walk_backward", 1f }, "ExitWalk", null, "UpdateWalk", null);

            //Jump
            fsm.AddState(105, "EnterVerticalJump", new object[] { "aeg_jump_up", 1.5f }, "", null, "UpdateJump", new object[] { "aeg_jump_down" });
            fsm.AddState(106, "EnterAdvanceJump", new object[] { "aeg_jump_forward", 1.5f }, "", null, "UpdateJump", new object[] { "aeg_jump_down" });
            fsm.AddState(107, "EnterRetreatJump", new object[] { "aeg_jump_backward", 1.5f }, "", null, "UpdateJump", new object[] { "aeg_jump_down" });

            //Dash
            fsm.AddState(103, "EnterAdvanceDash", new object[] { "aeg_dash_forward", 2f }, "", null, "UpdateDash", null);
            fsm.AddState(104, "EnterRetreatDash", new object[] { "aeg_dash_backward", 2f }, "", null, "UpdateDash", null);
            //Interruptable Dash
            fsm.AddState(-103, "EnterIntAdvanceDash", new object[] { "aeg_dash_forward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "aeg_jump_down" });
            // The interruptible dash states -103 and -104 call the Enter overrides in this class,
            // which reset the elbow and teleport counters.
            fsm.AddState(-104, "EnterIntRetreatDash", new object[] { "aeg_dash_backward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "aeg_jump_down" });
            
            //Crouch
            fsm.AddState(109, "EnterCrouch", new object[] { "aeg_crouch", 1f }, "", null, "UpdateCrouch", null);
            fsm.AddState(108, "EnterCrouchDown", new object[] { "aeg_crouch_down", 2f }, "ExitCrouchTransition", null, "UpdateCrouch", null);
            fsm.AddState(110, "EnterCrouchUp", new object[] { "aeg_crouch_up", 2f }, "ExitCrouchTransition", null, "StandingAttackCheck", null);

            //Attacks
            fsm.AddState(124, "EnterAttack", new object[] { "aeg_stand_LP", 3f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(124) });
            fsm.AddState(125, "EnterAttack", new object[] { "aeg_stand_HP", 2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(125) });
            fsm.AddState(126, "EnterAttack", new object[] { "aeg_stand_LK", 1.5f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(126) });
            fsm.AddState(127, "EnterAttack", new object[] { "aeg_stand_HK", 2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(127) });

            fsm.AddState(132, "EnterAttack", new object[] { "aeg_crouch_LP", 3f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(132) });
            fsm.AddState(134, "EnterAttack", new object[] { "aeg_crouch_LK", 3f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(134) });
            fsm.AddState(133, "EnterAttack", new object[] { "aeg_crouch_HP", 2.25f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(133) });
            fsm.AddState(135, "EnterAttack", new object[] { "aeg_crouch_HK", 3f, 109 }, "ExitAttack", null, "UpdateAttackCrouchHK", new object[] { Parameters.GetAttackIndex(135) });

            fsm.AddState(131, "EnterAttack", new object[] { "aeg_jump_LK", 1.5f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(131) });
            fsm.AddState(130, "EnterAttack", new object[] { "aeg_jump_HK", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(130) });
            fsm.AddState(128, "EnterAttack", new object[] { "aeg_jump_HP", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(128) });
            fsm.AddState(129, "EnterAttack", new object[] { "aeg_jump_LP", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(129) });

            // Elbow states pass their dash speed and friction to UpdateRushAttack, which applies
            // both at the active frame.
            fsm.AddState(STATE_ELBOW_LIGHT, "EnterRushAttack", new object[] { "aeg_elbow_dash", 3f, 100 }, "ExitAttack", null, "UpdateRushAttack", new object[] { Parameters.GetAttackIndex(STATE_ELBOW_LIGHT), 10.0f, 0.1f });
            fsm.AddState(STATE_ELBOW_HEAVY, "EnterRushAttack", new object[] { "aeg_elbow_dash", 3f, 100 }, "ExitAttack", null, "UpdateRushAttack", new object[] { Parameters.GetAttackIndex(STATE_ELBOW_HEAVY), 12.0f, 0.125f });

            // The last two bullet values are the horizontal and vertical launch speed: light
            // launches at (2, -10) and heavy at (4, -12), and heavy also plays its animation at
            // rate 5 instead of 8.
            fsm.AddState(STATE_BULLET_LIGHT, "EnterBulletAttack", new object[] { "aeg_anti_air", 8f, -2 }, "ExitAttack", null, "UpdateBulletAttack", new object[] { Parameters.GetAttackIndex(STATE_BULLET_LIGHT), 2f, -10f });
            fsm.AddState(STATE_BULLET_HEAVY, "EnterBulletAttack", new object[] { "aeg_anti_air", 5f, -2 }, "ExitAttack", null, "UpdateBulletAttack", new object[] { Parameters.GetAttackIndex(STATE_BULLET_HEAVY), 4f, -12f });

            // All teleport states share EnterAttack and differ in animation and in the (close,
            // sameSide) flags; close moves use the forward teleport animation, far ones the
            // backward.
            fsm.AddState(STATE_TELEPORT_CLOSE_OPPOSITE, "EnterAttack", new object[] { "aeg_teleport_forward", 2f, 100 }, "ExitTeleport", null, "UpdateTeleport", new object[] { true, false });
            fsm.AddState(STATE_TELEPORT_CLOSE_SAME, "EnterAttack", new object[] { "aeg_teleport_forward", 2f, 100 }, "ExitTeleport", null, "UpdateTeleport", new object[] { true, true});
            fsm.AddState(STATE_TELEPORT_FAR_OPPOSITE, "EnterAttack", new object[] { "aeg_teleport_backward", 2f, 100 }, "ExitTeleport", null, "UpdateTeleport", new object[] { false, false });
            fsm.AddState(STATE_TELEPORT_FAR_SAME, "EnterAttack", new object[] { "aeg_teleport_backward", 2f, 100 }, "ExitTeleport", null, "UpdateTeleport", new object[] {false, true});

            
            // The super starts airborne from EnterSuperCombo and exits through ExitSuperAttack,
            // which clears the shadow length that EnterSuperCombo sets.
            fsm.AddState(STATE_SUPER_COMBO, "EnterSuperCombo", new object[] {"aeg_super_combo_kick", 3f, -2}, "ExitSuperAttack", null, "UpdateSuperCombo", null);

            //Blocks
            fsm.AddState(112, "EnterBlock", new object[] { "aeg_stand_guard_hit", 100 }, "ExitBlock", null, "UpdateBlock", new object[] { "aeg_stand_guard_hit", "aeg_crouch_guard_hit" });
            fsm.AddState(113, "EnterBlock", new object[] { "aeg_crouch_guard_hit", 109 }, "ExitBlock", null, "UpdateBlock", new object[] { "aeg_stand_guard_hit", "aeg_crouch_guard_hit" });

            //Taking hits
            //1)air
            fsm.AddState(121, "EnterHitAir", new object[] { "aeg_hit_jump_down" }, "", null, "", null);
            //2)crouch
            fsm.AddState(119, "EnterHitGround", new object[] { "aeg_hit_crouch", "aeg_hit_crouch", 109 }, "ExitHit", null, "", null);
            //3)standing
            fsm.AddState(115, "EnterHitGround", new object[] { "aeg_hit_high", "aeg_hit_low", 100 }, "ExitHit", null, "", null);

            //Recover
            fsm.AddState(143, "EnterRecover", new object[] { 100 }, "", null, "", null); //standing
            fsm.AddState(144, "EnterRecover", new object[] { 109 }, "", null, "", null); //crouching

            fsm.AddState(145, "EnterAirRecover", new object[] { "aeg_jump_down" }, "", null, "UpdateJump", new object[] { "aeg_jump_down" });
            //Trip/Launch/Fall
            fsm.AddState(118, "EnterTrip", new object[] { "aeg_fall_sweep", 3f }, "", null, "", null);
            fsm.AddState(146, "EnterFallLand", new object[] { "aeg_slam", 2.5f }, "", null, "", null);
            fsm.AddState(147, "EnterFall", new object[] { "aeg_fall_jump", 2f }, "", null, "UpdateFall", null);
            //Get up
            fsm.AddState(140, "EnterGetUp", new object[] { "aeg_getup", 2f }, "ExitGetUp", null, "UpdateGetUp", null);

            fsm.AddState(122, "EnterLaunch", new object[] { "aeg_hit_launch", 2.5f }, "", null, "UpdateFall", null);
            
            //Throw
            fsm.AddState(136, "EnterAttack", new object[] { "aeg_throw_whiff", 2.25f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(148) });
            // Throws 160 and 161 have identical arguments, except that each passes its own state
            // id to UpdateThrow as the only update argument.
            fsm.AddState(160, "EnterThrow", new object[] { "aeg_throw_back", "jiro_throw_back_fall", 146, 2f }, "ExitThrow", new object[] { 50f , 146 }, "UpdateThrow", new object[] { 160 });
            fsm.AddState(161, "EnterThrow", new object[] { "aeg_throw_back", "jiro_throw_back_fall", 146, 2f }, "ExitThrow", new object[] { 50f, 146 }, "UpdateThrow", new object[] { 161 });

            //Being thrown
            fsm.AddState(170, "EnterBeingThrown", null, "ExitBeingThrown", null, "", null);

            //Lying down
            fsm.AddState(142, "EnterLieDown", new object[] { "aeg_knock_out" }, "ExitLieDown", null, "UpdateLieDown", null);

            fsm.AddState(123, "EnterFallBack", new object[] { "aeg_fall_stand", 1f }, "", null, "UpdateFallBack", null);

            //Win
            fsm.AddState(139, "EnterWin", new object[] { "aeg_win_pose", 1f, "aeg_jump_down" }, "", null, "UpdateWin", new object[] { "aeg_win_pose" });

            //Overhead
            fsm.AddState(151, "EnterOverhead", new object[] { "aeg_overhead", 2f, 109 }, "ExitAttack", null, "UpdateOverhead", new object[] { Parameters.GetAttackIndex(150) });

            // status up
            fsm.AddState(190, "EnterStatusUp", new object[] { "aeg_win_pose", 1f, 10F }, "ExitStatusUp", null, "UpdateStatusUp", null);

            //start state
            fsm.ChangeState(99);

            #endregion

            #region Attack Boxes
            attackBoxes = new Rectangle[]
            {
                    new Rectangle(int.MinValue, int.MinValue, 1,1), //standing LP
                    new Rectangle(int.MinValue, int.MinValue, 1,1), //standing HP
                    new Rectangle(int.MinValue, int.MinValue, 1,1), //standing LK
                    new Rectangle(int.MinValue, int.MinValue, 1,1), //standing HK

                    new Rectangle(int.MinValue, int.MinValue, 1,1), //crouching LP
                    new Rectangle(int.MinValue, int.MinValue, 1,1), //crouching HP
                    new Rectangle(int.MinValue, int.MinValue, 1,1), //crouching LK
                    new Rectangle(int.MinValue, int.MinValue, 1,1), //crouching HK

                    new Rectangle(int.MinValue, int.MinValue, 1,1), //air LP
                    new Rectangle(int.MinValue, int.MinValue, 1,1) //air HP

            };
            #endregion

        }
        #endregion

        #region state handling
        #region super
        /// <summary>
        /// Starts the super. A falling or launched opponent is made hittable again so the first
        /// kick can connect. EnterAttack sets up the animation first, so the phase, velocity and
        /// physics fields assigned after it override any values it gave them.
        /// </summary>
        public void EnterSuperCombo(string anim, float rate, int nextState)
        {
            this.PlaySFX("VO\\Shinji_HurricaneFinale", true);
            if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
                opponent.canBeHit = true;
            
            
            EnterAttack(anim, rate, nextState);
            superAttackState = 0;
            // Launch with horizontal speed 3 scaled by Side and 5 upward, zero friction and
            // grounded 0, so the fighter starts the move in the air.
            speed.X = 3 * Side;
            speed.Y = -5f;
            gravity = DEF_GRAVITY;
            friction = 0f;
            grounded = 0;
            ShadowLength = 10;
        }

        
        #endregion


        #region teleport
        /// <summary>
        /// Drives a teleport through attackState phases by animation frame. At frame 2 the fighter
        /// becomes unhittable and the sound plays; at frame 5 he moves; at frame 6 he turns to face
        /// the opponent; at frame 8 he is hittable again and the phase stops at 4. The checks use
        /// &gt;=, so a skipped frame still advances the phase, but the else-if chain moves at most
        /// one phase per update.
        /// </summary>
        public void UpdateTeleport(bool close, bool sameSide)
        {
            if (attackState == 0)
            {
                #region state 0
                if (animCurrentFrame >= 2)
                {
                    // The counter is incremented before the test, so the 50th teleport is the
                    // first to call TestAchievement(8), and each later one calls it again until
                    // the byte wraps.
                    if (++teleportAchCount >= 50)
                        TestAchievement(8);


                    canBeHit = false;
                    attackState = 1;

                    // Pitch marks the variant: close 0.125 and far 0.5, negated for same-side
                    // moves, so a close same-side teleport plays at -0.125 and a far opposite one
                    // at 0.5.
                    float sfxPitch = close ? 0.125f : 0.5f;

                    if (sameSide)
                        sfxPitch *= -1;

                    // Volume is the saved SFX volume scaled by 0.01, so a setting of 80 gives 0.8;
                    // panning comes from the current position.
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK2"],
                        (float)Menu.BHSaveLoad.GameData.SFXVol * 0.01f, sfxPitch, Match.DeterminePanning(ref Position));
                }
                #endregion
            }
            else if (attackState == 1)
            {
                #region state 1
                if (animCurrentFrame >= 5)
                {
                    attackState = 2;
                    //teleport
                    if (close)
                    {
                        // Lands 65 units from the opponent: sameSide subtracts 65*Side and the
                        // opposite variant adds it. With Side 1 and the opponent at X 400, a
                        // same-side move puts him at 335 and an opposite one at 465.
                        Position.X = sameSide ? opponent.Position.X - 65 * Side : opponent.Position.X + 65 * Side;

                        // SFXToggle flips on every teleport whether or not a line played, so the
                        // voice sounds on alternating uses; the elbow and bullet moves flip the
                        // same toggle.
                        if(SFXToggle)
                            this.PlaySFX("VO\\Shinji_TeleportA", true);
                        SFXToggle = !SFXToggle;
                    }
                    else
                    {
                        // Far teleport uses the same rule with 300 units, so with Side 1 and the
                        // opponent at 400 the result is 100 (same side) or 700 (opposite side).
                        Position.X = sameSide ? opponent.Position.X - 300 * Side : opponent.Position.X + 300 * Side;

                        if (SFXToggle)
                            this.PlaySFX("VO\\Shinji_TeleportB", true);
                        SFXToggle = !SFXToggle;
                    }                    
                }
                #endregion
            }
            else if (attackState == 2)
            {
                #region state 2
                if (animCurrentFrame >= 6)
                {
                    // Facing is rechecked only after the move, because an opposite-side teleport
                    // leaves the fighter on the other side of the opponent.
                    SideCheck();
                    attackState = 3;
                }
                #endregion
            }
            else if (attackState == 3)
            {
                #region state 3
                // Invulnerability lasts from frame 2 to frame 8; phase 4 matches no branch, so
                // later updates do nothing until the state changes.
                if (animCurrentFrame >= 8)
                {
                    canBeHit = true; 
                    attackState = 4;
                }
                #endregion
            }
        }
        #endregion

        public override void EnterThrow(string anim, string opponentAnim, int oppNextState, float rate)
        {
            this.PlaySFX("VO\\Shinji_Throw", true);
            base.EnterThrow(anim, opponentAnim, oppNextState, rate);
        }

        /// <summary>
        /// Clears the shadow set by EnterSuperCombo, then runs the normal attack exit.
        /// </summary>
        public void ExitSuperAttack()
        {
            ShadowLength = 0;
            ExitAttack();
        }


        #region Super Update
        /// <summary>
        /// Runs the super as a chain of sub-attacks: each update first feeds the current
        /// sub-attack's parameters to UpdateSuper. superAttackState 0-2 then moves to the next kick
        /// at animation frames 9, 15 and 21. Each time it resets attackState to 0, replays the hit
        /// sound, relaunches upward and makes a falling or launched opponent hittable again. From
        /// state 3 on, each time attackState reaches 3 another loop hit is counted, up to
        /// superAttackState 10. The move ends when the fighter is falling and reaches landingY.
        /// </summary>
        public void UpdateSuperCombo()
        {
            // The clamp keeps the index inside the four-entry list while superAttackState climbs
            // to 10.
            UpdateSuper(superAttackList[Math.Min(superAttackState,(byte)3)]);

            //State 0 = kick, super jump
            //State 1 = second kick, jumping
            //State 2 = third kick, dropping
            //State 3+ = element loop

            //0 = non-damaging kick
            if (superAttackState == 0)
            {
                if (animCurrentFrame >= 5)
                {
                    // From frame 5 the animation rate is forced to 2, down from the 3 given in
                    // BuildFSM; the check avoids reassigning it on every update.
                    if (animRate != 2f)
                        animRate = 2f;
                }
                if (animCurrentFrame >= 9)
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK1"],
                       (float)Menu.BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
                    superAttackState = 1;
                    attackState = 0;
                    speed.Y = -5f;
                    if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
                        opponent.canBeHit = true;
                    gravity = DEF_GRAVITY;
                }
            }//1 = first kick, small jump
            else if (superAttackState == 1)
            {
                if (animCurrentFrame >= 15)
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK1"],
                       (float)Menu.BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
                    attackState = 0;
                    superAttackState = 2; 
                    speed.Y = -5f;
                    if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
                        opponent.canBeHit = true;
                    gravity = DEF_GRAVITY;
                }
            }//2 = last kick, falling
            else if (superAttackState == 2)
            {
                if (animCurrentFrame >= 21)
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK1"],
                       (float)Menu.BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
                    superAttackState = 3;
                    attackState = 0;
                    if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
                        opponent.canBeHit = true;
                    // The third kick relaunches at 7.5 upward instead of 5, the strongest of the
                    // three launches.
                    speed.Y = -7.5f;
                    gravity = DEF_GRAVITY;
                }
            }
            else if (superAttackState >= 3)
            {
                // Loop hits are counted only while superAttackState is below 10; once it reaches
                // 10 it stays there, and only the landing check below ends the move.
                if (superAttackState < 10)
                {
                    if (attackState == 3)
                    {
                        // Hit-stop shrinks as the loop goes on: 0.7/3 ≈ 0.233 on the first loop
                        // hit down to 0.7/9 ≈ 0.078 on the last, never below DEF_FREEZE; the
                        // opponent gets the same value.
                        freeze = Math.Max(0.7f / superAttackState, DEF_FREEZE);
                        opponent.freeze = freeze;
                        if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
                            opponent.canBeHit = true;
                        if (superAttackState < 10)
                        {
                            attackState = 0;
                            superAttackState++;
                        }
                        else
                            attackState = 5;
                    }
                }

                // The landing check runs only from phase 3 on and only while moving down (positive
                // Y speed), so the upward launch after each kick cannot end the move.
                if (speed.Y > 0)
                {
                    if (Position.Y >= landingY)
                    {
                        ShadowLength = 0;
                        this.fsm.ChangeState(STATE_IDLE);
                    }
                }
            }
        }
        #endregion



        /// <summary>
        /// Overridden with an empty body, so state 140's update step does nothing for this fighter
        /// and the base get-up update is not run.
        /// </summary>
        public override void UpdateGetUp()
        {
        }

        /// <summary>
        /// Throw variant that lifts both fighters. Both get grounded 3, then the normal throw entry
        /// runs, then a jump of 9.5 up and 2 backward (against Side) with gravity 0.4. attackState
        /// is reset after EnterThrow, so the throw starts at phase 0.
        /// </summary>
        public void EnterSuperThrow(string anim, string oppAnim, int oppNextState, float rate)
        {
            grounded = 3;
            opponent.grounded = 3;
            this.EnterThrow(anim, oppAnim, oppNextState, rate);
            this.attackState = 0;

            this.speed.Y = -9.5f;
            this.speed.X = -2.0f * this.Side;
            this.gravity = 0.4f;

            ShadowLength = 10;
        }

        /// <summary>
        /// The crouching heavy kick (state 135) runs the normal attack update, then slides forward
        /// 3.075 units per update, scaled by Side, while the animation frame is 7 or less.
        /// </summary>
        public void UpdateAttackCrouchHK(BHAttackParameters atk)
        {
            this.UpdateAttack(atk);
            if (animCurrentFrame <= 7)
                Position.X += 3.075f * Side;
        }

        #region KO and death
        /// <summary>
        /// When the KO happens during the super, the base index is replaced by one chosen from
        /// facing (0 when Side is 1, otherwise 1); element keeps the base value.
        /// </summary>
        public override void SpecifyKOType(out int index, out BHFighterElement element)
        {
            base.SpecifyKOType(out index, out element);

            if (CurrentState == STATE_SUPER_COMBO)
            {
                index = (Side == 1) ? 0 : 1;
            }
        }
        #endregion


        /// <summary>
        /// Special moves are tried first, and a match skips the base normal-attack check.
        /// </summary>
        protected override bool StandingAttackCheck()
        {
            if (StandingSpecialCheck())
                return true;
            return base.StandingAttackCheck();
        }
        /// <summary>
        /// Crouching uses the same special check as standing, so every special here can also be
        /// started from a crouch.
        /// </summary>
        protected override bool CrouchingAttackCheck()
        {
            if (StandingSpecialCheck())
                return true;
            return base.CrouchingAttackCheck();
        }
        /// <summary>
        /// In idle the teleport limit resets only when no combo is running (ComboCounter 0), while
        /// the elbow limit always resets.
        /// </summary>
        public override void EnterIdle(string idleAnimation, float rate)
        {
            if (base.ComboCounter == 0)
                teleportCount = 0;
            //Dash Cancel stuff
            PreventElbowInfinite();
            base.EnterIdle(idleAnimation, rate);
        }

        /// <summary>
        /// If any elbow has been used since the last reset, the held forward direction (Right when
        /// Side is 1, otherwise Left) is cleaned from the input before elbowCount returns to 0.
        /// </summary>
        private void PreventElbowInfinite()
        {
                //cancel forward dash stuff after elbow dash
                if (elbowCount > 0)
                {
                    if (Side == 1)
                        Input.cleanHold(BHInputButtons.Right);
                    else
                        Input.cleanHold(BHInputButtons.Left);
                }
            //clean up elbow
            elbowCount = 0;
        }

        /// <summary>
        /// Calls TestAchievement(7) when the win happens with the status component active.
        /// </summary>
        public override void EnterWin(string anim, float rate, string animJump)
        {
            if (statusComponent.active)
                TestAchievement(7);

            base.EnterWin(anim, rate, animJump);
        }

        /// <summary>
        /// Same limit resets as EnterIdle, but here the elbow cleanup runs before the combo check.
        /// </summary>
        public override void EnterCrouch(string crouchAnimation, float rate)
        {
            //Dash Cancel stuff
            PreventElbowInfinite();

            if (base.ComboCounter == 0)
                teleportCount = 0;

            base.EnterCrouch(crouchAnimation, rate);
        }

        #region Special Moves
        /// <summary>
        /// Starts an elbow dash: voice on alternating uses through SFXToggle, the normal attack
        /// entry, phase 0, and invulnerability until the active frame. elbowCount is raised here,
        /// and StandingSpecialCheck allows a new elbow only while it is below 2.
        /// </summary>
        public void EnterRushAttack(string anim, float rate, int nextState)
        {
            //play VO
            if(SFXToggle)
                this.PlaySFX("VO\\Shinji_Elbow", true);
            SFXToggle = !SFXToggle;
            

            EnterAttack(anim, rate, nextState);
            ElbowState = 0;
            canBeHit = false;
            elbowCount++;
        }

        /// <summary>
        /// After the normal attack update, at animation frame 5 the fighter becomes hittable and
        /// gets the dash speed and friction; ElbowState 1 keeps them from being reapplied on later
        /// frames.
        /// </summary>
        public void UpdateRushAttack(BHAttackParameters atk, float xSpeed, float fric)
        {
            UpdateAttack(atk);

            if(ElbowState == 0 && animCurrentFrame >= 5)//active frames
            {
                canBeHit = true;
                speed.X = xSpeed* Side;
                friction = fric;
                ElbowState = 1;
            }
        }


        /// <summary>
        /// Starts the anti-air bullet: re-enables hits on a falling or launched opponent and plays
        /// the voice on alternating uses. Friction is set to zero after EnterAttack so the launch
        /// is not slowed, and bulletState 0 waits for the active frame.
        /// </summary>
        public void EnterBulletAttack(string anim, float rate, int nextState)
        {
            if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
                opponent.canBeHit = true;

            if (SFXToggle)
                this.PlaySFX("VO\\Shinji_GaleWindHeadbutt", true);
            SFXToggle = !SFXToggle;
            EnterAttack(anim, rate, nextState);
            friction = 0f;
            bulletState = 0;
        }

        /// <summary>
        /// Phase 0 waits for animation frame 7, then launches with the given speeds, makes the
        /// fighter airborne with default gravity and raises the animation rate to 2. Phase 1 waits
        /// for landing. With the heavy values the fighter leaves at 4 per update forward and 12
        /// upward.
        /// </summary>
        public void UpdateBulletAttack(BHAttackParameters atk, float xSpeed, float ySpeed)
        {
            UpdateAttack(atk);

            if (bulletState == 0)
            {
                if (animCurrentFrame >= 7)
                {
                    //active frame
                    
                    speed.X = xSpeed* Side;
                    speed.Y = ySpeed;

                    grounded = 0;
                    gravity = DEF_GRAVITY;

                    bulletState = 1;
                    animRate = 2;
                }
            }else if (bulletState == 1)
            {
                // On landing: boundingIndex 0, snap to landingY to remove any overshoot, stop
                // horizontal movement, mark grounded, restore hittability and return to idle.
                if (Position.Y >= landingY)
                {
                    boundingIndex = 0;

                    Position.Y = landingY;
                    speed.X = 0;
                    grounded = 1;
                    // Counts down from 10 to 0 inclusive, so Dust is triggered 11 times at the
                    // landing position.
                    for (int i = 10; i >= 0; --i)
                        BHMatch.particleEffectDict["Dust"].Trigger(ref Position);
                    
                    canBeHit = true;
                    fsm.ChangeState(STATE_IDLE);
                }
            }
        }

        #endregion

        /// <summary>
        /// Checks base specials first, then in this order: forward hold (Right when Side is 1,
        /// otherwise Left) for the super and the elbow, the QCB teleports, and the charged upward
        /// bullet. The first match changes state, cleans the button and direction queues so the
        /// input is not reused, and returns true. The order decides which move wins when one button
        /// value, such as 64, fits several motions.
        /// </summary>
        protected override bool StandingSpecialCheck()
        {
            //Special Checks
            if (base.StandingSpecialCheck())
            {
                return true;
            }
            if (Side == 1)
            {
                if (input.testButtonHold(BHInputButtons.Right, 1f))// holding forward for shinji
                {
                    //Super
                    if (SuperToken)
                    {
                        // The super needs SuperToken, the CHARGE_SUPER direction pattern and
                        // button value 256 or 64; it spends the token and reports this fighter's
                        // index to Match.activateSuper.
                        if (Input.testDirQueue(BHMatchInput.CHARGE_SUPER, false))
                        {
                            if (Input.testBtnQueue(256, 0) || Input.testBtnQueue(64, 0))
                            {
                                Match.activateSuper = (byte)(FighterIndex);
                                fsm.ChangeState(STATE_SUPER_COMBO);
                                Input.cleanBtnQueue();
                                Input.cleanDirQueue();
                                SuperToken = false;
                                return true;
                            }
                        }
                    }

                    // At most two elbows between resets: elbowCount is raised by EnterRushAttack
                    // and cleared on idle, crouch and interruptible dashes. Button 32 selects the
                    // light elbow and 128 the heavy; light is checked first.
                    if (elbowCount < 2 && Input.testDirQueue(BHMatchInput.CHARGE_FORWARD, false))
                    {
                        //Elbow
                        if (input.testBtnQueue(32, 0))
                        {
                            fsm.ChangeState(STATE_ELBOW_LIGHT);
                            input.cleanBtnQueue();
                            input.cleanDirQueue();
                            return true;
                        }
                        if (input.testBtnQueue(128, 0))
                        {
                            fsm.ChangeState(STATE_ELBOW_HEAVY);
                            input.cleanBtnQueue();
                            input.cleanDirQueue();
                            return true;
                        }
                    }
                }
                //Pressing Forward	
            }
            else if (input.testButtonHold(BHInputButtons.Left, 1f))// holding forward for shinji
            {
                //Super
                if (SuperToken)
                {
                    if (Input.testDirQueue(BHMatchInput.CHARGE_SUPER, false))
                    {
                        if (Input.testBtnQueue(256, 0) || Input.testBtnQueue(64, 0))
                        {
                            Match.activateSuper = (byte)(FighterIndex);
                            fsm.ChangeState(STATE_SUPER_COMBO);
                            Input.cleanBtnQueue();
                            Input.cleanDirQueue();
                            SuperToken = false;
                            return true;
                        }
                    }
                }
                // Mirror of the Side 1 branch for the other facing, using Left as the held forward
                // direction.
                if (elbowCount < 2 && input.testDirQueue(BHMatchInput.CHARGE_FORWARD, false))
                {
                    //Elbow
                    if (input.testBtnQueue(32, 0))
                    {
                        fsm.ChangeState(STATE_ELBOW_LIGHT);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        return true;
                    }
                    if (input.testBtnQueue(128, 0))
                    {
                        fsm.ChangeState(STATE_ELBOW_HEAVY);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        return true;
                    }
                }
                //Pressing Forward	
            }

            //Teleport
            if (input.testDirQueue(BHMatchInput.QCB, false) && teleportCount < 1)
            {
                //Close Move
                if (input.testBtnQueue(32, 0))
                {
                    // One teleport is allowed between resets (teleportCount < 1). Button values
                    // map to variants: 32 gives close same-side, 128 close opposite, 64 far
                    // same-side and 256 far opposite.
                    teleportCount++;
                    fsm.ChangeState(STATE_TELEPORT_CLOSE_SAME);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                if (input.testBtnQueue(128, 0))
                {
                    teleportCount++;
                    fsm.ChangeState(STATE_TELEPORT_CLOSE_OPPOSITE);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                if (input.testBtnQueue(64, 0))
                {
                    teleportCount++;
                    fsm.ChangeState(STATE_TELEPORT_FAR_SAME);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                if (input.testBtnQueue(256, 0))
                {
                    teleportCount++;
                    fsm.ChangeState(STATE_TELEPORT_FAR_OPPOSITE);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }
            // The bullet needs Up held plus the CHARGE_UP pattern, with 64 for the light version
            // and 256 for the heavy. The teleport check comes first, so a queued QCB with the same
            // button takes priority.
            if (input.testButtonHold(BHInputButtons.Up, 1f) && input.testDirQueue(BHMatchInput.CHARGE_UP, false))
            {
                //Bullet attack
                if (input.testBtnQueue(64, 0))
                {
                    fsm.ChangeState(STATE_BULLET_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                if (input.testBtnQueue(256, 0))
                {
                    fsm.ChangeState(STATE_BULLET_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }
            // No special matched, so the calling attack checks fall back to the base normal-attack
            // check.
            return false;
        }
        #endregion

        /// <summary>
        /// Clears the teleport limit, then calls CheckComboCounter before base.ResetComboCounter
        /// runs.
        /// </summary>
        public override void ResetComboCounter()
        {
            teleportCount = 0;
            CheckComboCounter(20, 9);
            base.ResetComboCounter();
        }
        #region AI informing
        /// <summary>
        /// Refines the base AI classification of this fighter. Normals in attackState 1 report high
        /// or low attacks, bullets report anti-air, elbows and the super report high, close
        /// teleports report advancing and far ones retreating. Any state not listed keeps the value
        /// the base call set.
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
                    // Only attackState 1 is reported as AttackHigh for standing LP, HP, HK and
                    // crouching LP, HP; any other phase reports plain Attacking.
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
                case STATE_TELEPORT_CLOSE_SAME:
                case STATE_TELEPORT_CLOSE_OPPOSITE:
                    inState = BHAIOpponentState.Advancing;
                    break;
                case STATE_TELEPORT_FAR_SAME:
                case STATE_TELEPORT_FAR_OPPOSITE:
                    inState = BHAIOpponentState.Retreating;
                    break;
                case STATE_BULLET_LIGHT:
                case STATE_BULLET_HEAVY:
                    if (attackState == 1)
                        inState = BHAIOpponentState.AttackAA;
                    else
                        inState = BHAIOpponentState.Attacking;
                    break;
                case STATE_ELBOW_LIGHT:
                case STATE_ELBOW_HEAVY:
                case STATE_SUPER_COMBO:
                    if (attackState == 1)
                        inState = BHAIOpponentState.AttackHigh;
                    else
                        inState = BHAIOpponentState.Attacking;
                    break;
            }
        }


        #endregion
    }
}
