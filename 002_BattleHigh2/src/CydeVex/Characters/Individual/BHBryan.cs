/*
 * Defines the fighter Bryan on top of BHFighterBase, wiring his animations, sounds, projectiles,
 * special moves and AI hints into the shared fighter framework. The constructor checks the
 * parameter set, builds two projectiles and the sound tables, and applies stat modifiers; BuildFSM
 * then registers every state by numeric id, with its enter, exit and update handlers named as
 * strings plus their argument arrays. Input checks move the state machine into special states, and
 * those states' update handlers step through move phases by comparing animCurrentFrame against
 * fixed frames. Counters such as progressSuper and progressProjectile record how far a move has
 * got; ExitAttack resets them so each new attack starts at phase 0. AIOpponentCheck reports the
 * current move to the AI as a threat category and marks active projectiles as danger points.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BattleHighLibrary;
using BattleHighLibrary.Characters;
using BattleHighLibrary.Animation;
using BattleHighLibraryTwo;
using BattleHighLibraryTwo.Input;
using Microsoft.Xna.Framework.Graphics;
using CydeVex.Menu;

namespace CydeVex.Characters.Individual
{
    /// <summary>
    /// Bryan's fighter: state ids in the 6000s are his own specials; the lower ids are the states
    /// shared with other fighters, reused here with his animation names.
    /// </summary>
    public class BHBryan : BHFighterBase
    {
        #region Constants
        /// <summary>
        /// Negative id used only as a key for anti-air attack parameters and in the AI and input
        /// checks; BuildFSM registers no state with this id.
        /// </summary>
        const int STATE_ANTI_AIR = -6000;
        //This is an undefined action*just for animation purposes
        const int STATE_ANTI_AIR_LIGHT = 6000;
        /// <summary>
        /// The light and heavy anti-air states share one animation and differ only in the attack
        /// parameters passed to EnterAntiAir.
        /// </summary>
        const int STATE_ANTI_AIR_HEAVY = 6001;

        //Projectile
        const int STATE_PROJ_LIGHT = 6010;
        /// <summary>
        /// Light and heavy projectile states differ in launch vector and in the attack parameters
        /// passed to UpdateProjectile.
        /// </summary>
        const int STATE_PROJ_HEAVY = 6011;

        /// <summary>
        /// Entered from the half-circle-back plus Throw input; this is the attempt whose whiff
        /// animation plays before any grab.
        /// </summary>
        const int STATE_SLAM_THROW_ATTEMPT = 6020;
        /// <summary>
        /// Grab state whose update switches the opponent into state 146 from animation frame 8
        /// onward.
        /// </summary>
        const int STATE_SLAM_THROW = 6021;

        //Super combo
        const int STATE_SUPER_COMBO = 6030;
        /// <summary>
        /// The MAC, AXE and SAW ids are attack-parameter keys for the super's three hit phases,
        /// chosen by progressSuper in UpdateSuperAttack.
        /// </summary>
        const int STATE_SUPER_COMBO_MAC = 6031;
        const int STATE_SUPER_COMBO_AXE = 6032;
        const int STATE_SUPER_COMBO_SAW = 6033;
        #endregion
        #region Fields
        //anti-air
        int progressAntiAir;

        //Projectile
        int progressProjectile;
        /// <summary>
        /// Anti-air projectile, activated on entering an anti-air state and destroyed in
        /// ExitAntiAir.
        /// </summary>
        BHBryAntiAir projAntiAir;
        /// <summary>
        /// Single thrown projectile reused by both projectile states; UpdateProjectile activates it
        /// once per attack.
        /// </summary>
        BHBryProjectile proj;

        // Throw
        int progressFrontThrow;
        /// <summary>
        /// Step counter (0 to 3) for the three impact effects of the front throw; reset in
        /// EnterThrow.
        /// </summary>
        byte throwProgAlt;

        //Super combo
        int progressSuper;
        /// <summary>
        /// Counts slam throws on this instance and is not reset in this class; it is a byte, so it
        /// wraps to 0 after 255.
        /// </summary>
        byte throwCount;
        /// <summary>
        /// One flag per projectile variant thrown; all four set unlocks achievement 9. The flags
        /// stay set between throws.
        /// </summary>
        bool[] achProjectilesThrow = new bool[4];
        #endregion

        /// <summary>
        /// Rejects any parameter set not named "Bryan" by throwing, since the state ids and attack
        /// indices below assume his data.
        /// </summary>
        public BHBryan(Microsoft.Xna.Framework.Game game,BHFighterParameters parameters,BHFighterExtras extras,BHSpriteSheet spritesheet,Texture2D palTexture,int palIndex,int fighterIndex,BHMatchInput input)
            : base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
        {
            if (parameters.Name != "Bryan")
                throw new Exception("bry's parameters must be used for his character");

            // The anti-air projectile starts bound to the light anti-air id; EnterAntiAir passes
            // the actual attack id when it activates it.
            projAntiAir = new BHBryAntiAir(this, STATE_ANTI_AIR_LIGHT, 2.0f);
            proj = new BHBryProjectile(this);

            // Both projectiles are listed here so AIOpponentCheck can scan them for danger points.
            Projectiles = new BHProjectile[] { projAntiAir, proj };

            // Index order matters: sfxList[1], [2] and [3] are played directly by EnterAntiAir and
            // UpdateSuperAttack, so inserting names before them changes which sound plays.
            sfxList = new string[] { "Lift", "Shield", "Metal", "Chainsaw",
                "VO\\Bryan_CrouchingHeavyKick", "VO\\Bryan_DeathlySlam", "VO\\Bryan_DeathScream", "VO\\Bryan_HeavyAttacksA", "VO\\Bryan_HeavyDamageA", 
                "VO\\Bryan_HeavyDamageB", "VO\\Bryan_HorrificField", "VO\\Bryan_LightAttackA", "VO\\Bryan_LightAttackB", "VO\\Bryan_LightAttackC",
                "VO\\Bryan_LightAttackD", "VO\\Bryan_LightDamageA", "VO\\Bryan_LightDamageB", "VO\\Bryan_LightDamageC", "VO\\Bryan_MassacreOfDoomA",
                "VO\\Bryan_MassacreOfDoomB", "VO\\Bryan_MassacreOfDoomC", "VO\\Bryan_Overhead", "VO\\Bryan_PossessedProjectile", "VO\\Bryan_StatusUp", 
                "VO\\Bryan_ThrowA", "VO\\Bryan_ThrowB", "VO\\Bryan_ThrowC","VO\\Bryan_Win_A", "VO\\Bryan_Win_B", "VO\\Bryan_Win_C", "VO\\Bryan_Win_D" ,
                "VO\\Bryan_Win_Versus_Principal_A","VO\\Bryan_Win_Versus_Principal_B","VO\\Bryan_Win_Versus_Ryken"};

            _sfxKOString = "VO\\Bryan_DeathScream";
            // Damage voice lines grouped as two sets: three light-hit lines, then two heavy-hit
            // lines.
            _sfxDamage = new string[][] { new string[] { "VO\\Bryan_LightDamageA", "VO\\Bryan_LightDamageB", "VO\\Bryan_LightDamageC" }, 
                                            new string[] { "VO\\Bryan_HeavyDamageA", "VO\\Bryan_HeavyDamageB" } };

            // Starts from the default modifiers and changes only pull strength and attack
            // multiplier (1.05, so attacks scale by 5%) before building the status component.
            FighterModifiers mod = FighterModifiers.Default;
            mod.pullStrength = 0.01f;
            mod.atkMultiplier = 1.05f;
            statusComponent = new BHStatusComponent(this, mod, new Vector4(-0.1f, -0.1f, 0.75f, 0.0f));

            // Registers his sound set; done after sfxList is filled.
            AddSFX(game, "Bryan");

            // The three super hit-phase ids are listed for the base class's non-repeat test.
            nonRepeatTestList = new List<int>() { STATE_SUPER_COMBO_MAC,STATE_SUPER_COMBO_AXE,STATE_SUPER_COMBO_SAW };
        }

        #region BHFighterBase methods
        /// <summary>
        /// Each AddState call takes the id, enter handler name and arguments, exit handler and
        /// arguments, update handler and its arguments; the handler names must match methods here
        /// or in the base class. Numbered ids appear to follow the base class's shared numbering.
        /// </summary>
        protected override void BuildFSM()
        {
            #region States of the FSM
            //IDLE
            fsm.AddState(100, "EnterIdle", new object[] { "bry_stance", 1.0f }, "ExitIdle", null, "UpdateIdle"); //FINAL
            // State 99 uses the idle animation with a frozen update and no exit handler; it is the
            // state the fighter starts in.
            fsm.AddState(99, "EnterIdle", new object[] { "bry_stance", 1.0f }, "", null, "UpdateIdleFreeze"); //FINAL
            //WALKING
            fsm.AddState(101, "EnterAdvance", new object[] { "bry_walk_forward", 1.0f }, "ExitWalk", null, "UpdateWalk"); //FINAL
            fsm.AddState(102, "EnterRetreat", new object[] { "bry_walk_backward", 1.0f }, "ExitWalk", null, "UpdateWalk"); //FINAL
            #region Dashing
            // Negative ids -103/-104 are the dash variants with the interruptible handlers, while
            // 103/104 further down use the continuous dash handlers with the same animations.
            fsm.AddState(-103, "EnterIntAdvanceDash", new object[] { "bry_dash_forward", 2.0f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "bry_jump_down" }); //FINAL
            fsm.AddState(-104, "EnterIntRetreatDash", new object[] { "bry_dash_backward", 2.0f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "bry_jump_down" }); //FINAL
            #endregion
            #region Jumping
            // The trailing argument is the falling animation the jump update switches to.
            fsm.AddState(105, "EnterVerticalJump", new object[] { "bry_jump_up", 1.5f }, "", null, "UpdateJump", new object[] { "bry_jump_down" });
            fsm.AddState(106, "EnterAdvanceJump", new object[] { "bry_jump_forward", 1.5f }, "", null, "UpdateJump", new object[] { "bry_jump_down" });
            fsm.AddState(107, "EnterRetreatJump", new object[] { "bry_jump_backward", 1.5f }, "", null, "UpdateJump", new object[] { "bry_jump_down" });
            #endregion
            #region Dashing (continuous)
            fsm.AddState(103, "EnterAdvanceDash", new object[] { "bry_dash_forward", 2.0f }, "", null, "UpdateDash");
            fsm.AddState(104, "EnterRetreatDash", new object[] { "bry_dash_backward", 2.0f }, "", null, "UpdateDash");
            #endregion
            #region Crouching
            fsm.AddState(109, "EnterCrouch", new object[] { "bry_crouch", 1.0f }, "", null, "UpdateCrouch");
            fsm.AddState(108, "EnterCrouchDown", new object[] { "bry_crouch_down", 2.0f }, "ExitCrouchTransition", null, "UpdateCrouch");
            // Standing up from a crouch runs StandingAttackCheck as its update, so attacks and
            // specials can be input during the transition.
            fsm.AddState(110, "EnterCrouchUp", new object[] { "bry_crouch_up", 2.0f }, "ExitCrouchTransition", null, "StandingAttackCheck");
            #endregion
            #region Attacking
            //Standing
            fsm.AddState(124, "EnterAttack", new object[] { "bry_stand_LP1", 3.0f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(124) }); //FINAL
            fsm.AddState(125, "EnterAttack", new object[] { "bry_stand_HP", 3.0f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(125) }); //FINAL
            fsm.AddState(126, "EnterAttack", new object[] { "bry_stand_LK", 3.2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(126) }); //FINAL
            fsm.AddState(127, "EnterAttack", new object[] { "bry_stand_HK", 3.2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(127) }); //FINAL
            //Crouching
            fsm.AddState(132, "EnterAttack", new object[] { "bry_crouch_LP", 3.0f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(132) }); //FINAL
            fsm.AddState(134, "EnterAttack", new object[] { "bry_crouch_LK", 3.0f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(134) }); //FINAL
            // Crouching heavy punch plays at 1.6, slower than the other crouching attacks at 3.0.
            fsm.AddState(133, "EnterAttack", new object[] { "bry_crouch_HP", 1.6f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(133) }); //FINAL
            fsm.AddState(135, "EnterAttack", new object[] { "bry_crouch_HK", 3.0f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(135) }); //FINAL
            //Jump
            fsm.AddState(131, "EnterAttack", new object[] { "bry_jump_LK", 3.0f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(131) }); //FINAL            
            fsm.AddState(130, "EnterAttack", new object[] { "bry_jump_HK", 2.0f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(130) }); //FINAL
            fsm.AddState(128, "EnterAttack", new object[] { "bry_jump_LP", 2.0f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(128) }); //FINAL
            fsm.AddState(129, "EnterAttack", new object[] { "bry_jump_HP", 2.0f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(129) }); //FINAL
            #endregion
            #region Anti-Air attack
            // Enter arguments carry the light or heavy attack parameters, while the update always
            // uses the shared STATE_ANTI_AIR parameters.
            fsm.AddState(STATE_ANTI_AIR_LIGHT, "EnterAntiAir", new object[] { "bry_anti_air", 2.0f, 100, Parameters.GetAttackIndex(STATE_ANTI_AIR_LIGHT) }, "ExitAntiAir", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_ANTI_AIR) });
            fsm.AddState(STATE_ANTI_AIR_HEAVY, "EnterAntiAir", new object[] { "bry_anti_air", 2.0f, 100, Parameters.GetAttackIndex(STATE_ANTI_AIR_HEAVY) }, "ExitAntiAir", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_ANTI_AIR) });
            #endregion
            #region Super Combo
            // The super's update receives an array of three attack parameter sets, indexed by
            // phase in UpdateSuperAttack.
            fsm.AddState(STATE_SUPER_COMBO, "EnterSuperAttack", new object[] { "bry_super_massacre", 2.0f, 100 }, "ExitAttack", null, "UpdateSuperAttack", new object[] { new BHAttackParameters[] { Parameters.GetAttackIndex(STATE_SUPER_COMBO_MAC), Parameters.GetAttackIndex(STATE_SUPER_COMBO_AXE), Parameters.GetAttackIndex(STATE_SUPER_COMBO_SAW) } });
            #endregion
            #region Projectile attack
            // The boolean picks the light (true) or heavy (false) launch vector in
            // UpdateProjectile.
            fsm.AddState(STATE_PROJ_LIGHT, "EnterAttack", new object[] { "bry_projectile", 2.0f, 100 }, "ExitAttack", null, "UpdateProjectile", new object[] { Parameters.GetAttackIndex(STATE_PROJ_LIGHT), true });
            fsm.AddState(STATE_PROJ_HEAVY, "EnterAttack", new object[] { "bry_projectile", 2.0f, 100 }, "ExitAttack", null, "UpdateProjectile", new object[] { Parameters.GetAttackIndex(STATE_PROJ_HEAVY), false });
            #endregion
            #region Blocking
            // Trailing arguments give the standing and crouching guard animations; 100 and 109 are
            // the states to return to.
            fsm.AddState(112, "EnterBlock", new object[] { "bry_stand_guard_hit", 100 }, "ExitBlock", null, "UpdateBlock", new object[] { "bry_stand_guard_hit", "bry_crouch_guard_hit" }); //FINAL
            fsm.AddState(113, "EnterBlock", new object[] { "bry_crouch_guard_hit", 109 }, "ExitBlock", null, "UpdateBlock", new object[] { "bry_stand_guard_hit", "bry_crouch_guard_hit" }); //FINAL
            #endregion
            #region Pain and being hit Ground
            fsm.AddState(121, "EnterHitAir", new object[] { "bry_hit_jump_down" }, "", null, "");//FINAL
            // Crouch hits use the same animation for high and low; standing hits use separate high
            // and low animations.
            fsm.AddState(119, "EnterHitGround", new object[] { "bry_hit_crouch", "bry_hit_crouch", 109 }, "ExitHit", null, ""); //FINAL
            fsm.AddState(115, "EnterHitGround", new object[] { "bry_hit_high", "bry_hit_low", 100 }, "ExitHit", null, ""); //FINAL
            fsm.AddState(143, "EnterRecover", new object[] { 100 }, "", null, ""); //FINAL
            fsm.AddState(144, "EnterRecover", new object[] { 109 }, "", null, ""); //FINAL
            fsm.AddState(145, "EnterAirRecover", new object[] { "bry_jump_down" }, "", null, "UpdateJump", new object[] { "bry_jump_down" }); //FINAL
            fsm.AddState(118, "EnterTrip", new object[] { "bry_fall_sweep", 3.0f }, "", null, ""); //FINAL
            fsm.AddState(146, "EnterFallLand", new object[] { "bry_slam", 2.5f }, "", null, ""); //FINAL
            fsm.AddState(147, "EnterFall", new object[] { "bry_fall_jump", 2.0f }, "", null, "UpdateFall"); //FINAL
            fsm.AddState(140, "EnterGetUp", new object[] { "bry_getup", 2.0f }, "ExitGetUp", null, "UpdateGetUp"); //FINAL
            fsm.AddState(122, "EnterLaunch", new object[] { "bry_hit_launch", 2.5f }, "", null, "UpdateFall"); //FINAL
            #endregion
            #region Grapple
            // Normal throw attempt 136 reads its attack data from index 148, not from its own id.
            fsm.AddState(136, "EnterAttack", new object[] { "bry_throw_whiff", 2.25f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(148) });
            fsm.AddState(STATE_SLAM_THROW_ATTEMPT, "EnterAttack", new object[] { "bry_throw_whiff", 1.75f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_SLAM_THROW_ATTEMPT) });
            // Exit arguments (200f, 146) for the slam differ from the front throws' (50f, 146);
            // the second enter argument is the opponent animation and 146 the opponent's next
            // state, with -1 given for front throws.
            fsm.AddState(STATE_SLAM_THROW, "EnterThrow", new object[] { "bry_throw_back", "bry_throw_back_fall", 146, 2.0f },
                "ExitThrow", new object[] { 200f, 146 }, "UpdateThrow", new object[] { STATE_SLAM_THROW });
            // Front throws 160 and 161 share all settings; each passes its own id to
            // UpdateFrontThrow.
            fsm.AddState(160, "EnterThrow", new object[] { "bry_throw_front", "bry_throw_front_fall", -1, 2.0f },
                "ExitThrow", new object[] { 50f, 146 }, "UpdateFrontThrow", new object[] { 160 });
            fsm.AddState(161, "EnterThrow", new object[] { "bry_throw_front", "bry_throw_front_fall", -1, 2.0f },
                "ExitThrow", new object[] { 50f, 146 }, "UpdateFrontThrow", new object[] { 161 });
            // State entered when this fighter is the one being thrown; it has no enter arguments
            // and no update.
            fsm.AddState(170, "EnterBeingThrown", null, "ExitBeingThrown", null, "");
            #endregion
            #region KO
            fsm.AddState(142, "EnterLieDown", new object[] { "bry_knock_out" }, "ExitLieDown", null, "UpdateLieDown"); //FINAL
            fsm.AddState(123, "EnterFallBack", new object[] { "bry_fall_stand", 1.0f }, "", null, "UpdateFallBack");  //FINAL
            #endregion
            #region Win
            fsm.AddState(139, "EnterWin", new object[] { "bry_win_pose", 1.0f, "bry_jump_down" }, "", null, "UpdateWin", new object[] { "bry_win_pose" }); //FINAL
            #endregion
            #region Overhead
            // Overhead state 151 reads its attack data from index 150.
            fsm.AddState(151, "EnterOverhead", new object[] { "bry_overhead", 2.0f, 100 }, "ExitAttack", null, "UpdateOverhead", new object[] { Parameters.GetAttackIndex(150) }); //FINAL
            #endregion
            #region Status UP
            // Status-up uses the win pose; the third argument is the status timer passed on to the
            // base EnterStatusUp.
            fsm.AddState(190, "EnterStatusUp", new object[] { "bry_win_pose", 1.0f, 15.0f }, "ExitStatusUp", null, "UpdateStatusUp");
            #endregion
            #endregion

            // Starts in the frozen idle state 99 rather than the normal idle 100.
            fsm.ChangeState(99);

            // Ten 1x1 attack boxes placed at int.MinValue, far from any fighter, until an attack
            // sets real boxes.
            attackBoxes = new Rectangle[]{new Rectangle(int.MinValue,int.MinValue,1,1),new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1),new Rectangle(int.MinValue,int.MinValue,1,1),new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1),new Rectangle(int.MinValue,int.MinValue,1,1),new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1),new Rectangle(int.MinValue,int.MinValue,1,1)};
        }
        /// <summary>
        /// Clears the super and projectile phase counters so the next super or projectile attack
        /// starts at phase 0 and can fire again, and resets the shadow set by the super.
        /// </summary>
        public override void ExitAttack()
        {
            ShadowLength = 0;
            progressSuper = 0;
            progressProjectile = 0;
            base.ExitAttack();
        }
        /// <summary>
        /// Destroys the anti-air projectile before the common attack exit so it does not outlive
        /// the move.
        /// </summary>
        public void ExitAntiAir()
        {
            projAntiAir.Destroy(false);
            ExitAttack();
        }
        #region Enter methods
        /// <summary>
        /// A win while the status-up effect is active tests achievement 8 before the win pose
        /// starts.
        /// </summary>
        public override void EnterWin(string anim, float rate, string animJump)
        {
            if (statusComponent.active)
            {
                TestAchievement(8);
            }
            base.EnterWin(anim, rate, animJump);
        }
        /// <summary>
        /// Plays the super's voice line, then enters as a normal attack; nextState comes from the
        /// state's argument array (100).
        /// </summary>
        public void EnterSuperAttack(string animation, float rate, int nextState)
        {
            PlaySFX("VO\\Bryan_MassacreOfDoomC", true);
            EnterAttack(animation, rate, nextState);
        }
        public override void EnterStatusUp(string animation, float rate, float statusTimer)
        {
            PlaySFX("VO\\Bryan_StatusUp", true);
            base.EnterStatusUp(animation, rate, statusTimer);
        }
        public void EnterAntiAir(string anim, float rate, int nextState, BHAttackParameters atk)
        {
            // Counts anti-airs since the last idle; StandingSpecialCheck allows another only while
            // this is below 2, so at most two can chain before EnterIdle resets it.
            progressAntiAir = progressAntiAir + 1;
            EnterAttack(anim, rate, nextState);
            // The projectile is placed at Bryan's position and given the attack id, so its
            // behaviour follows the light or heavy parameters.
            projAntiAir.Activate(Position, rate, atk.ID);
            // SFXToggle alternates, so the voice line plays on every second anti-air or
            // projectile; the toggle is shared with UpdateProjectile.
            if (SFXToggle)
                PlaySFX("VO\\Bryan_HorrificField", true);
            SFXToggle = !SFXToggle;
            // Plays sfxList[1] with the fourth argument 0 for the light anti-air and -0.2 for any
            // other id, panned by position.
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[1]], BHSaveLoad.GameData.SFXVol * 0.01f,atk.ID == STATE_ANTI_AIR_LIGHT?0:-0.2f , Match.DeterminePanning(ref Position));
        }
        /// <summary>
        /// Returning to idle re-enables anti-airs by clearing the chain count.
        /// </summary>
        public override void EnterIdle(string idleAnimation, float rate)
        {
            progressAntiAir = 0;
            base.EnterIdle(idleAnimation, rate);
        }
        #endregion
        /// <summary>
        /// Left empty, so the get-up state does nothing each frame for this fighter.
        /// </summary>
        public override void UpdateGetUp()
        {
        }
        /// <summary>
        /// Both throw kinds reset the front-throw step counters here, since EnterThrow is the
        /// shared enter handler for the slam and the front throws.
        /// </summary>
        public override void EnterThrow(string anim, string opponentAnim, int oppNextState, float rate)
        {
            throwProgAlt = 0;
            if (fsm.State == STATE_SLAM_THROW)
            {
                PlaySFX("VO\\Bryan_DeathlySlam", true);

                // The seventh slam throw, and each one after it, tests achievement 7.
                if (++throwCount >= 7)
                {
                    TestAchievement(7);
                }
            }
            else
            {
                PlaySFX("VO\\Bryan_ThrowC", true);
            }

            progressFrontThrow = 0;
            base.EnterThrow(anim, opponentAnim, oppNextState, rate);

            
        }
        /// <summary>
        /// For the slam, from frame 8 onward the camera shakes every update; the first such update
        /// moves the opponent to 146 and returns, skipping the base throw update for that frame,
        /// and later frames fall through to base.UpdateThrow.
        /// </summary>
        public override void UpdateThrow(int index)
        {
            if (fsm.State == STATE_SLAM_THROW && animCurrentFrame >= 8)
            {
                Match.camShakeAmount.X = 70;
                Match.camShakeAmount.Y = 2.5f;
                Match.camShakeAmount.W = 60;

                if (opponent.fsm.State != 146)
                {
                    opponent.fsm.ChangeState(146);
                    return;
                }
            }

            base.UpdateThrow(index);
        }
        #region Update Methods for States of the FSM
        /// <summary>
        /// Runs the common throw update first, then times three impact effects and the release.
        /// Each effect needs an exact frame (4, 12, 20) and throwProgAlt advances after each, so an
        /// effect fires once even if a frame repeats.
        /// </summary>
        public void UpdateFrontThrow(int i)
        {
            UpdateThrow(i);

            if (progressFrontThrow == 0)
            {
                if (throwProgAlt == 0)
                {
                    if (animCurrentFrame == 4)
                    {
                        PlaySFX("ATK3", false);
                        // Impact particle is placed 70 pixels above the opponent's position.
                        Match.TriggerParticleInCam("Heavy", opponent.Position + Vector2.UnitY * -70);
                        throwProgAlt = 1;
                    }
                }
                else if (throwProgAlt == 1)
                {
                    if (animCurrentFrame == 12)
                    {
                        PlaySFX("ATK3", false);
                        Match.TriggerParticleInCam("Heavy", opponent.Position + Vector2.UnitY * -70);
                        throwProgAlt = 2;
                    }
                }
                else if (throwProgAlt == 2)
                {
                    if (animCurrentFrame == 20)
                    {
                        PlaySFX("ATK3", false);
                        Match.TriggerParticleInCam("Heavy", opponent.Position + Vector2.UnitY * -70);
                        throwProgAlt = 3;
                    }
                }

                // At frame 22 the opponent is released into 146 and progressFrontThrow stops
                // further processing for this throw.
                if (animCurrentFrame >= 22)
                {
                    opponent.fsm.ChangeState(146);
                    progressFrontThrow = 1;
                }
                else
                    opponent.animCurrentFrame = animCurrentFrame % 9;
            }
        }
        /// <summary>
        /// Builds the candidate voice lines: four generic, plus one for Ryken or two for the
        /// Principal, so PlayRandomSFX chooses among four, five or six.
        /// </summary>
        protected override void PlayWinVO()
        {
            List<string> sfx =new List<string>();
            sfx.Add("VO\\Bryan_Win_A");
            sfx.Add("VO\\Bryan_Win_B");
            sfx.Add("VO\\Bryan_Win_C");
            sfx.Add("VO\\Bryan_Win_D");

            switch (opponent.ExtraParameters.CharIndex)
            {
                case BHCharSelect.RYKEN_INDEX:
                    sfx.Add("VO\\Bryan_Win_Versus_Ryken");
                    break;
                case BHCharSelect.PRINCIPAL_INDEX:
                    sfx.Add("VO\\Bryan_Win_Versus_Principal_A");
                    sfx.Add("VO\\Bryan_Win_Versus_Principal_B");
                    break;
                default:
                    break;
            }

            PlayRandomSFX(sfx,true);

            base.PlayWinVO();
        }
        /// <summary>
        /// Runs the normal attack update, then releases the projectile once per attack at frame 9
        /// or later; progressProjectile blocks repeats until ExitAttack resets it.
        /// </summary>
        public void UpdateProjectile(BHAttackParameters atk, bool light)
        {
            UpdateAttack(atk);

            if (animCurrentFrame >= 9 && progressProjectile == 0)
            {
                // The random variant is passed to the projectile and marked in
                // achProjectilesThrow.
                int randomMachine = BHRoot.random.RandInt(0, 3);
                achProjectilesThrow[randomMachine]=true;
                // Breaks on the first unset flag, so i reaches 3 only when all four flags are set,
                // and only then is achievement 9 tested.
                for (int i = 0; i < 4; ++i)
                {
                    if (!achProjectilesThrow[i]) break;
                    if (i == 3)
                    {
                        TestAchievement(9);
                    }
                }

                if (SFXToggle)
                    PlaySFX("VO\\Bryan_PossessedProjectile", true);
                SFXToggle = !SFXToggle;
                // Spawns 99 pixels ahead and 25 below topLeft, mirrored by Side. Light uses vector
                // (8*Side, -2), heavy (5*Side, -10); e.g. Side -1 light gives (-8, -2).
                proj.Activate(topLeft + new Vector2(99 * Side, 25), light ? new Vector2(8 * Side, -2) : new Vector2(5 * Side, -10),
                    light ? STATE_PROJ_LIGHT : STATE_PROJ_HEAVY, Side, randomMachine);
                progressProjectile = 1;
            }
        }
        /// <summary>
        /// Passes the attack straight to the shared attack update; BuildFSM registers UpdateAttack,
        /// not this method.
        /// </summary>
        public void UpdateAntiAir(BHAttackParameters atk)
        {
            UpdateAttack(atk);
        }
        /// <summary>
        /// Runs the super's phases each frame. Phase 0 uses the first parameter set, phase 1 the
        /// second, and phase 2 onward the third (Math.Min caps the index at 2).
        /// </summary>
        public void UpdateSuperAttack(BHAttackParameters[] atks)
        {
            // An opponent in the fall (147) or launch (122) state is made hittable again so later
            // hits of the super can connect.
            if (opponent.fsm.State == 147 ||
                opponent.fsm.State == 122)
                opponent.canBeHit=true;
            // Overrides the Double.MaxValue shadow set when the super starts with a length of 100
            // while it runs.
            ShadowLength = 100;
            UpdateAttack(atks[Math.Min(2,progressSuper)]);

            if (progressSuper == 0)
            {
                // Frames 0-9 make Bryan unhittable and play at rate 3.0; after that he is hittable
                // at 2.0.
                if (animCurrentFrame <= 9)
                {
                    canBeHit = false;
                    animRate = 3.0f;
                }
                else
                {
                    canBeHit = true;
                    animRate = 2.0f;
                }
                // At frame 14 the first phase ends; setting attackState to 0 re-arms hitting for
                // the next parameter set.
                if (animCurrentFrame >= 14)
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[2]], BHSaveLoad.GameData.SFXVol * 0.01f, 0.2f, Match.DeterminePanning(ref Position));
                    progressSuper = 1;
                    attackState = 0;
                }
            }
            else if (progressSuper == 1)
            {
                // Second phase ends at frame 22, moving to the third parameter set.
                if (animCurrentFrame >= 22)
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[2]], BHSaveLoad.GameData.SFXVol * 0.01f, -0.10f, Match.DeterminePanning(ref Position));
                    progressSuper = 2;
                    attackState = 0;
                    if(opponent.fsm.State == 122 ||
                        opponent.fsm.State == 147)
                        opponent.canBeHit=true;
                }
            }
            else if (progressSuper == 2)
            {
                // At frame 25 the sustained phase starts, with sfxList[3] played once.
                if (animCurrentFrame >= 25)
                {
                    progressSuper = 3;
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[3]], BHSaveLoad.GameData.SFXVol * 0.01f, -0.00f, Match.DeterminePanning(ref Position));
                    attackState = 0;
                    if (opponent.fsm.State == 122 ||
                        opponent.fsm.State == 147)
                        opponent.canBeHit = true;
                }
            }
            else if(progressSuper<10)
            {
                if( attackState == 3)
                {
                    attackState = 0;
                    progressSuper++;

                    if (opponent.fsm.State == 122 ||
                        opponent.fsm.State == 147)
                        opponent.canBeHit = true;
                }
            }
        }
        #endregion
        #region Input methods
        /// <summary>
        /// Checked in priority order: super and status-up (only with SuperToken), then anti-air,
        /// projectile and slam throw. Each success clears the input queues so the same input cannot
        /// fire twice.
        /// </summary>
        protected override bool StandingSpecialCheck()
        {
            //Super combo
            if (SuperToken)
            {
                if (input.testDirQueue(BHMatchInput.QCF_HCB, true))
                {
                    if (input.testBtnQueue((int)BHInputButtons.LPunch) || input.testBtnQueue((int)BHInputButtons.HPunch))
                    {
                        // Records which fighter activated the super and consumes the token; the
                        // maximum shadow length is reduced to 100 by the super's update.
                        Match.activateSuper = (byte)FighterIndex;
                        fsm.ChangeState(STATE_SUPER_COMBO);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        ShadowLength = Double.MaxValue;
                        SuperToken = false;
                        return true;
                    }
                }
                else if(Input.testDirQueue(BHMatchInput.Downx3,false) && Input.testBtnQueue((int)BHInputButtons.JAttack))
                {
                    Match.activateSuper = (byte)FighterIndex;
                    fsm.ChangeState(190);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    SuperToken = false;
                    return true;
                }
            }
            // Blocks anti-air while already in an anti-air state or after two chained ones since
            // the last idle.
            if (progressAntiAir < 2 && fsm.State != STATE_ANTI_AIR && fsm.State != STATE_ANTI_AIR_HEAVY && fsm.State != STATE_ANTI_AIR_LIGHT
                && input.testDirQueue(BHMatchInput.Z_FORWARD[0], false))
            {
                if (input.testBtnQueue((int)BHInputButtons.LPunch))
                {
                    fsm.ChangeState(STATE_ANTI_AIR_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue((int)BHInputButtons.HPunch))
                {
                    fsm.ChangeState(STATE_ANTI_AIR_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }
            // Quarter-circle forward with a kick throws the projectile: light kick for the light
            // vector, heavy kick for the heavy.
            if (input.testDirQueue(BHMatchInput.QCF, true))
            {
                if (input.testBtnQueue((int)BHInputButtons.LKick))
                {
                    fsm.ChangeState(STATE_PROJ_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue((int)BHInputButtons.HKick))
                {
                    fsm.ChangeState(STATE_PROJ_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }
            // Half-circle back plus Throw starts the slam throw attempt.
            if (input.testDirQueue(BHMatchInput.HCB, true))
            {
                if (input.testBtnQueue((int)BHInputButtons.Throw))
                {
                    fsm.ChangeState(STATE_SLAM_THROW_ATTEMPT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;

                }
            }
            return false;
        }
        /// <summary>
        /// Specials take priority over normal standing attacks.
        /// </summary>
        protected override bool StandingAttackCheck()
        {
            if (StandingSpecialCheck()) return true;

            return base.StandingAttackCheck();
        }
        /// <summary>
        /// Crouching also uses the standing special checks first, so specials can be input while
        /// crouching.
        /// </summary>
        protected override bool CrouchingAttackCheck()
        {
            if (StandingSpecialCheck()) return true;

            return base.CrouchingAttackCheck();
        }
        #endregion
        #region AI methods
        /// <summary>
        /// Adds Bryan's active projectiles to the AI's danger point, keeping the smallest X and Y
        /// seen, then reports the current move. For most moves the specific threat is given only
        /// while attackState is 1, otherwise just Attacking.
        /// </summary>
        public override void AIOpponentCheck(BHAIInput ai, ref BHAIOpponentState inState, bool assignDanger)
        {
            base.AIOpponentCheck(ai, ref inState, assignDanger);

            if (assignDanger)
            {
                foreach (BHProjectile proj in Projectiles)
                {
                    if (proj.Active)
                    {
                        ai.dangerPoints.X = Math.Min(ai.dangerPoints.X, proj.Location.X);
                        ai.dangerPoints.Y = Math.Min(ai.dangerPoints.Y, proj.Location.Y);
                    }
                }
            }
            switch (fsm.State)
            {
                // Standing punches count as high attacks.
                case 124:
                case 125:
                    {
                        if (attackState == 1)
                            inState = BHAIOpponentState.AttackHigh;
                        else
                            inState = BHAIOpponentState.Attacking;
                        break;
                    }
                case STATE_ANTI_AIR:
                case STATE_ANTI_AIR_LIGHT:
                case STATE_ANTI_AIR_HEAVY:
                    {
                        if (attackState == 1)
                            inState = BHAIOpponentState.AttackAA;
                        else
                            inState = BHAIOpponentState.Attacking;
                        break;
                    }
                // Standing kicks and all crouching attacks count as low attacks.
                case 126:
                case 127:
                case 132:
                case 133:
                case 134:
                case 135:
                    {
                        if (attackState == 1)
                            inState = BHAIOpponentState.AttackLow;
                        else
                            inState = BHAIOpponentState.Attacking;
                        break;
                    }
                case STATE_SUPER_COMBO:
                case STATE_SUPER_COMBO_MAC:
                case STATE_SUPER_COMBO_AXE:
                case STATE_SUPER_COMBO_SAW:
                    {
                        if (attackState == 1)
                            inState = BHAIOpponentState.AttackHigh;
                        else
                            inState = BHAIOpponentState.Attacking;
                        break;
                    }
                // Projectile states report CreatingProjectile whatever their attackState.
                case STATE_PROJ_LIGHT:
                case STATE_PROJ_HEAVY:
                    {
                        inState = BHAIOpponentState.CreatingProjectile;
                        break;
                    }
                case STATE_SLAM_THROW_ATTEMPT:
                case STATE_SLAM_THROW:
                    {
                        if (attackState == 1)
                            inState = BHAIOpponentState.Throw;
                        else
                            inState = BHAIOpponentState.Attacking;
                        break;
                    }
                default: break;
            }
        }
        /// <summary>
        /// A KO during the super uses a KO index chosen by side: 0 when Side is 1, otherwise 1.
        /// </summary>
        public override void SpecifyKOType(out int index, out BHFighterElement element)
        {
            base.SpecifyKOType(out index, out element);
            if (CurrentState == STATE_SUPER_COMBO)
                index = Side == 1 ? 0 : 1;
        }
        #endregion
        #endregion
    }
}
