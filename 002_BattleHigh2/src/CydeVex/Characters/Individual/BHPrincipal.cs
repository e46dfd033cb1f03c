/*
 * Builds one fighter on top of BHFighterBase and wires its moves into a state machine. The
 * constructor sets the fighter's modifiers, its two super projectiles and its sound lists.
 * BuildFSM registers every state by id, naming its enter, exit and update methods as strings along
 * with their arguments. The input checks read the button and direction queues to choose a special
 * and switch state; the Enter and Update methods then drive each move by animation frame, using
 * selfAttackState as a per-move phase counter that EnterAttack resets to 0. AIOpponentCheck turns
 * the current state into a category for the AI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;
using BattleHighLibrary.Characters;
using CydeVex.Menu;
using BattleHighLibraryTwo;
using BattleHighLibraryTwo.Input;

namespace CydeVex.Characters.Individual
{
    /// <summary>
    /// Fighter-specific behaviour layered over the base fighter; most methods here either override
    /// a base hook or are named in BuildFSM's state table.
    /// </summary>
    public class BHPrincipal : BHFighterBase
    {
        #region Special Attacks
        /// <summary>
        /// Normal Dash Special
        /// </summary>
        const int STATE_CHARGE_LP = 12000;
        /// <summary>
        /// Fast Dash Special
        /// </summary>
        const int STATE_CHARGE_HP = 12001;
        /// <summary>
        /// Slow Laser Special
        /// </summary>
        const int STATE_LASER_LP = 12010;
        /// <summary>
        /// Fast Laser Special
        /// </summary>
        const int STATE_LASER_HP = 12011;
        /// <summary>
        /// Furious Punch Special (Weak)
        /// </summary>
        const int STATE_RAPID_PUNCH_L = 12020;
        /// <summary>
        /// Furious Punch Special (Strong)
        /// </summary>
        const int STATE_RAPID_PUNCH_H = 12021;
        /// <summary>
        /// The preparation phase of Principal's Super Art
        /// </summary>
        const int STATE_SUPER_START_UP = 12030;
        /// <summary>
        /// The projectile is hitting the opponent
        /// </summary>
        const int STATE_SUPER_START_SUCCESS = 12031;
        #endregion

        /// <summary>
        /// Phase counter within the current move: EnterAttack sets it to 0, UpdateSuperIntro and
        /// UpdateRush step it through 1 and 2, and UpdateOverhead sets 1 on landing.
        /// </summary>
        byte selfAttackState;
        /// <summary>
        /// Projectile launched during the super start-up; a hit on it calls SuperHasSucceeded
        /// through SuccessFunction.
        /// </summary>
        BHPrincipalSuperProjectile superProj;
        /// <summary>
        /// Second projectile, placed at the grab point once the super connects.
        /// </summary>
        BHPrincipalSuperProjectileSuccess superSuccessProj;

        /// <summary>
        /// Set once a special is started from StandingAttackCheck or CrouchingAttackCheck, or once
        /// a block is entered; EnterWin reads them to test achievements 7 and 8.
        /// </summary>
        bool usedSpecials, usedBlocking;
        /// <summary>
        /// Number of charge specials since the last reset; ResetComboCounter, Reset and both
        /// advancing dashes set it back to 0. The charge is allowed only while it is at most 1, so
        /// 0 → 1 → 2 permits two charges, and a third is refused until a reset.
        /// </summary>
        int rushCount;

        /// <summary>
        /// Contructor for the fighter Principal
        /// </summary>
        /// <param name="game">Child from Game</param>
        /// <param name="parameters">Fighter Parameters for the Project and Physics of the Animation</param>
        /// <param name="extras">Fighter Extras for Project and Animation</param>
        /// <param name="spritesheet">SpriteSheet for the Fighter</param>
        /// <param name="palTexture">Pallete for the Texture</param>
        /// <param name="palIndex">The Index for the Palette texture</param>
        /// <param name="fighterIndex">The index for the Fighter</param>
        public BHPrincipal(Game game, BHFighterParameters parameters, BHFighterExtras extras,
            BHSpriteSheet spritesheet, Texture2D palTexture, int palIndex, int fighterIndex, BHMatchInput input)
            : base(game, parameters, extras, spritesheet, palTexture,
            palIndex, fighterIndex, input)
        {
            // Rejects parameters built for any other fighter, since the state table below looks up
            // attack indices by this fighter's state ids.
            if (parameters.Name != "Principal") throw new Exception("Principal's parameters must be used for his character");

            // The second argument of each projectile equals STATE_SUPER_START_UP and
            // STATE_SUPER_START_SUCCESS respectively.
            superProj = new BHPrincipalSuperProjectile(this, 12030, 0, 1);
            superSuccessProj = new BHPrincipalSuperProjectileSuccess(this, 12031, 1, 1);
            // AIOpponentCheck scans this array for active projectiles when it assigns danger
            // points.
            Projectiles = new BHProjectile[2] { superProj, superSuccessProj };

            // Starts from the default modifiers and overrides only the fields set below.
            FighterModifiers mods = FighterModifiers.Default;
            mods.defMultiplier = 0.5f; mods.defChipMultiplier = 0f;
            mods.atkChipMultiplier = 1.25f; mods.atkMultiplier = 1.05f;

            mods.pullStrength = 0.005f;

            mods.speed = new Vector2(1.2f, 1.2f);
            mods.animSpeed = 1f;
            statusComponent = new BHStatusComponent(this, mods, new Vector4(0.03f, 0.6f, 0.8f, 0f));

            // Sounds registered by AddSFX below; the strings later passed to PlaySFX and PlayWinVO
            // all appear in this list.
            sfxList = new string[] { "VO\\Pri_AtkHeavyA", "VO\\Pri_AtkHeavyB",
                                     "VO\\Pri_AtkLightA", "VO\\Pri_AtkLightB",
                                     "VO\\Pri_DamHeavyA", "VO\\Pri_DamHeavyB",
                                     "VO\\Pri_DamLightA", "VO\\Pri_DamLightB",
                                     "VO\\Pri_DeathScream",
                                     "VO\\Pri_Fist", "VO\\Pri_Laser", "VO\\Pri_Rapid",
                                     "VO\\Pri_Status", "VO\\Pri_SuperStartup","VO\\Pri_SuperStartup_A",
                                     "VO\\Pri_SuperStartup_B", "VO\\Pri_Throw", "VO\\Pri_WinA",
                                     "VO\\Pri_WinB", "VO\\Pri_WinC", "VO\\Pri_WinD",
                                     "VO\\Pri_Win_Versus_Arvid", "VO\\Pri_Win_Versus_Bryan", "VO\\Pri_Win_Versus_Ryken",
                                     "PriEnergyPunch", "PriLaser"};

            // Damage voice pairs grouped as light first, heavy second, with two variants in each.
            _sfxDamage = new string[2][] { new string[2] { "VO\\Pri_DamLightA", "VO\\Pri_DamLightB" },
                                            new string[2] { "VO\\Pri_DamHeavyA", "VO\\Pri_DamHeavyB" } };
            _sfxKOString = "VO\\Pri_DeathScream";
            AddSFX(game, "Principal");

            // Holds the rapid punch and super state ids.
            nonRepeatTestList = new List<int>() { STATE_RAPID_PUNCH_L, STATE_RAPID_PUNCH_H,
            STATE_SUPER_START_UP, STATE_SUPER_START_SUCCESS };
        }

        #region Overrides
        /// <summary>
        /// Builds a pool of four generic win lines and adds one extra line when the opponent is one
        /// of three characters, then plays one chosen by PlayRandomSFX; against Arvid, for example,
        /// the pool has five entries.
        /// </summary>
        protected override void PlayWinVO()
        {
            List<string> winVoList = new List<string>();

            winVoList.Add("VO\\Pri_WinA");
            winVoList.Add("VO\\Pri_WinB");
            winVoList.Add("VO\\Pri_WinC");
            winVoList.Add("VO\\Pri_WinD");

            // Opponents outside these three cases keep the four-entry pool.
            switch (opponent.ExtraParameters.CharIndex)
            {
                case BHCharSelect.ARVID_INDEX:
                    winVoList.Add("VO\\Pri_Win_Versus_Arvid");
                    break;
                case BHCharSelect.BRYAN_INDEX:
                    winVoList.Add("VO\\Pri_Win_Versus_Bryan");
                    break;
                case BHCharSelect.RYKEN_INDEX:
                    winVoList.Add("VO\\Pri_Win_Versus_Ryken");
                    break;
            }

            PlayRandomSFX(winVoList, true);

        }
        /// <summary>
        /// Each AddState call takes the state id, the enter method name and its arguments, the exit
        /// method name and its arguments, then the update method name and its arguments. For attack
        /// states the enter arguments are animation, rate and the state to return to, where 100 is
        /// standing idle and 109 is crouching.
        /// </summary>
        protected override void BuildFSM()
        {
            //Idle
            fsm.AddState(100, "EnterIdle", new object[2] { "pri_stance", 1f }, "ExitIdle", null, "UpdateIdle", null);
            // Frozen idle: same enter as state 100 but with no exit method and UpdateIdleFreeze as
            // its update; this is the starting state set at the end of this method.
            fsm.AddState(99, "EnterIdle", new object[2] { "pri_stance", 1f }, "", null, "UpdateIdleFreeze", null);

            //Movement States
            fsm.AddState(101, "EnterAdvance", new object[2] { "pri_walk_forward", 1f }, "ExitWalk", null, "UpdateWalk", null);
            fsm.AddState(102, "EnterRetreat", new object[2] { "pri_walk_backward", 1f }, "ExitWalk", null, "UpdateWalk", null);

            //Jump States
            fsm.AddState(105, "EnterVerticalJump", new object[2] { "pri_jump_up", 1.5f }, "", null, "UpdateJump", new object[1] { "pri_jump_down" });
            fsm.AddState(106, "EnterAdvanceJump", new object[2] { "pri_jump_forward", 1.5f }, "", null, "UpdateJump", new object[1] { "pri_jump_down" });
            fsm.AddState(107, "EnterRetreatJump", new object[2] { "pri_jump_backward", 1.5f }, "", null, "UpdateJump", new object[1] { "pri_jump_down" });

            //Dash States
            fsm.AddState(103, "EnterAdvanceDash", new object[2] { "pri_dash_forward", 2f }, "", null, "UpdateDash", null);
            fsm.AddState(104, "EnterRetreatDash", new object[2] { "pri_dash_backward", 2f }, "", null, "UpdateDash", null);

            //Dash Advancing States
            fsm.AddState(-103, "EnterIntAdvanceDash", new object[2] { "pri_dash_forward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[1] { "pri_jump_down" });
            fsm.AddState(-104, "EnterIntRetreatDash", new object[2] { "pri_dash_backward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[1] { "pri_jump_down" });

            //Crouch States
            fsm.AddState(109, "EnterCrouch", new object[2] { "pri_crouch", 1f }, "", null, "UpdateCrouch", null);
            fsm.AddState(108, "EnterCrouchDown", new object[2] { "pri_crouch_down", 2f }, "ExitCrouchTransition", null, "UpdateCrouch", null);
            // Crouch-up runs StandingAttackCheck as its update, so a standing attack or special
            // can be started during the transition.
            fsm.AddState(110, "EnterCrouchUp", new object[2] { "pri_crouch_up", 2f }, "ExitCrouchTransition", null, "StandingAttackCheck", null);

            //Attack States
            fsm.AddState(124, "EnterAttack", new object[3] { "pri_stand_LP", 2.75f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(124) });
            fsm.AddState(125, "EnterAttack", new object[3] { "pri_stand_HP", 1.98f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(125) });
            fsm.AddState(126, "EnterAttack", new object[3] { "pri_stand_LK", 2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(126) });
            fsm.AddState(127, "EnterAttack", new object[3] { "pri_stand_HK", 2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(127) });

            fsm.AddState(132, "EnterAttack", new object[3] { "pri_crouch_LP", 2.853f, 109 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(132) });
            fsm.AddState(134, "EnterAttack", new object[3] { "pri_crouch_LK", 2.753f, 109 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(134) });
            fsm.AddState(133, "EnterAttack", new object[3] { "pri_crouch_HP", 1.98f, 109 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(133) });
            // Crouching heavy kick uses EnterCrouchHK, which also slides the fighter forward.
            fsm.AddState(135, "EnterCrouchHK", new object[3] { "pri_crouch_HK", 2.70f, 109 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(135) });

            fsm.AddState(131, "EnterAttack", new object[3] { "pri_jump_HK", 1.4f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[1] { Parameters.GetAttackIndex(131) });
            fsm.AddState(130, "EnterAttack", new object[3] { "pri_jump_LK", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[1] { Parameters.GetAttackIndex(130) });
            fsm.AddState(128, "EnterAttack", new object[3] { "pri_jump_LP", 1.5f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[1] { Parameters.GetAttackIndex(128) });
            fsm.AddState(129, "EnterAttack", new object[3] { "pri_jump_HP", 1.5f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[1] { Parameters.GetAttackIndex(129) });

            // Overhead registers its own enter and update pair, which raise the fighter off the
            // ground and force a landing at frame 9.
            fsm.AddState(151, "EnterOverhead", new object[3] { "pri_overhead", 1.52f, 100 }, "ExitAttack", null, "UpdateOverhead", new object[1] { Parameters.GetAttackIndex(150) });

            //Block States
            fsm.AddState(112, "EnterBlock", new object[2] { "pri_stand_guard_hit", 100 }, "ExitBlock", null, "UpdateBlock", new object[2] { "pri_stand_guard_hit", "pri_crouch_guard_hit" });
            fsm.AddState(113, "EnterBlock", new object[2] { "pri_crouch_guard_hit", 109 }, "ExitBlock", null, "UpdateBlock", new object[2] { "pri_stand_guard_hit", "pri_crouch_guard_hit" });

            //Hit States
            fsm.AddState(121, "EnterHitAir", new object[1] { "pri_hit_jump_down" }, "", null, "", null);
            fsm.AddState(119, "EnterHitGround", new object[3] { "pri_hit_crouch", "pri_hit_crouch", 109 }, "ExitHit", null, "", null);
            fsm.AddState(115, "EnterHitGround", new object[3] { "pri_hit_high", "pri_hit_low", 100 }, "ExitHit", null, "", null);

            //Recover States
            fsm.AddState(143, "EnterRecover", new object[1] { 100 }, "", null, "", null);
            fsm.AddState(144, "EnterRecover", new object[1] { 109 }, "", null, "", null);
            fsm.AddState(145, "EnterAirRecover", new object[1] { "pri_jump_down" }, "", null, "UpdateJump", new object[1] { "pri_jump_down" });

            //Trip States
            fsm.AddState(118, "EnterTrip", new object[2] { "pri_fall_sweep", 3f }, "", null, "", null);
            fsm.AddState(146, "EnterFallLand", new object[2] { "pri_slam", 2.5f }, "", null, "", null);
            fsm.AddState(147, "EnterFall", new object[2] { "pri_fall_jump", 2f }, "", null, "UpdateFall", null);

            //Get Up State
            fsm.AddState(140, "EnterGetUp", new object[2] { "pri_getup", 2f }, "ExitGetUp", null, "UpdateGetUp", null);

            //Launch
            fsm.AddState(122, "EnterLaunch", new object[2] { "pri_hit_launch", 2.5f }, "", null, "UpdateFall", null);

            //Throw
            fsm.AddState(136, "EnterAttack", new object[3] { "pri_throw_whiff", 2.25f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { Parameters.GetAttackIndex(148) });
            // Both throw states pass the opponent's animation and its next state 146 to
            // EnterThrow; the exit arguments repeat 146.
            fsm.AddState(160, "EnterThrow", new object[] { "pri_throw_back", "pri_throw_front_fall", 146, 2f },
                "ExitThrow", new object[] { 50f, 146 }, "UpdateThrow", new object[] { 160 });
            fsm.AddState(161, "EnterThrow", new object[] { "pri_throw_back", "pri_throw_front_fall", 146, 2f },
                "ExitThrow", new object[] { 50f, 146 }, "UpdateThrow", new object[] { 161 });

            //Being Thrown
            fsm.AddState(170, "EnterBeingThrown", null, "ExitBeingThrown", null, "", null);

            //Lie Down States
            fsm.AddState(142, "EnterLieDown", new object[1] { "pri_knock_out" }, "ExitLieDown", null, "UpdateLieDown", null);
            fsm.AddState(123, "EnterFallBack", new object[2] { "pri_fall_stand", 1f }, "", null, "UpdateFallBack", null);

            //Win States
            fsm.AddState(139, "EnterWin", new object[3] { "pri_win_pose", 1f, "pri_jump_down" }, "", null, "UpdateWin", new object[1] { "pri_win_pose" });

            //StatusUp
            fsm.AddState(190, "EnterStatusUp", new object[3] { "pri_win_pose", 0.751f, 10f }, "ExitStatusUp", null, "UpdateStatusUp", null);

            //Special States
            fsm.AddState(STATE_CHARGE_LP, "EnterAttack", new object[] { "pri_dash_special", 2f, 100 }, "ExitAttack", null,
                "UpdateRush", new object[2] { true, Parameters.GetAttackIndex(STATE_CHARGE_LP) });
            fsm.AddState(STATE_CHARGE_HP, "EnterAttack", new object[] { "pri_dash_special", 1.75f, 100 }, "ExitAttack", null,
                "UpdateRush", new object[2] { false, Parameters.GetAttackIndex(STATE_CHARGE_HP) });

            // Both lasers enter through EnterLaser, which turns off corner push-back until
            // ExitAttack turns it on again.
            fsm.AddState(STATE_LASER_LP, "EnterLaser", new object[] { "pri_psychic_blast", 2f, 100 }, "ExitAttack", null,
                "UpdateAttack", new object[1] { Parameters.GetAttackIndex(STATE_LASER_LP) });
            fsm.AddState(STATE_LASER_HP, "EnterLaser", new object[] { "pri_psychic_blast", 2f, 100 }, "ExitAttack", null,
                "UpdateAttack", new object[1] { Parameters.GetAttackIndex(STATE_LASER_HP) });

            // Both rapid punches use UpdateRapidPunch, which sets the hit windows frame by frame
            // and can loop the animation.
            fsm.AddState(STATE_RAPID_PUNCH_L, "EnterRapidAttack", new object[] { "pri_multi_punch", 1f, 100 }, "ExitAttack", null,
                "UpdateRapidPunch", new object[1] { Parameters.GetAttackIndex(STATE_RAPID_PUNCH_L) });
            fsm.AddState(STATE_RAPID_PUNCH_H, "EnterRapidAttack", new object[] { "pri_multi_punch", 1.5f, 100 }, "ExitAttack", null,
                "UpdateRapidPunch", new object[1] { Parameters.GetAttackIndex(STATE_RAPID_PUNCH_H) });

            //SuperArt
            fsm.AddState(STATE_SUPER_START_UP, "EnterSuperStartupAttack",
                new object[3] { "pri_psionic_projection", 2f, 100 },
                "ExitSuperAttack", null, "UpdateSuperIntro", null);

            // The success state plays no animation of its own from its enter arguments;
            // UpdateSuperSuccess loops the current frames until another state takes over.
            fsm.AddState(STATE_SUPER_START_SUCCESS, "EnterSuperSuccess", null, "ExitSuperAttack", null,
                "UpdateSuperSuccess", null);

            // Every state above must be registered before this call.
            fsm.ChangeState(99);

            // Ten placeholder hit boxes parked at int.MinValue coordinates, far from anything on
            // screen.
            attackBoxes = new Rectangle[10] {  new Rectangle(int.MinValue, int.MinValue, 1, 1),
                                            new Rectangle(int.MinValue, int.MinValue, 1, 1),
                                            new Rectangle(int.MinValue, int.MinValue, 1, 1),
                                            new Rectangle(int.MinValue, int.MinValue, 1, 1),
                                            new Rectangle(int.MinValue, int.MinValue, 1, 1),
                                            new Rectangle(int.MinValue, int.MinValue, 1, 1),
                                            new Rectangle(int.MinValue, int.MinValue, 1, 1),
                                            new Rectangle(int.MinValue, int.MinValue, 1, 1),
                                            new Rectangle(int.MinValue, int.MinValue, 1, 1),
                                            new Rectangle(int.MinValue, int.MinValue, 1, 1)};
        }
        #endregion Overrides

        #region State Enter Functions
        /// <summary>
        /// Adds the throw voice and then does the base throw.
        /// </summary>
        public override void EnterThrow(string anim, string opponentAnim, int oppNextState, float rate)
        {
            PlaySFX("VO\\Pri_Throw", true);
            base.EnterThrow(anim, opponentAnim, oppNextState, rate);
        }
        /// <summary>
        /// Plays the first super voice and then starts the move like any attack, so selfAttackState
        /// begins at 0 for UpdateSuperIntro.
        /// </summary>
        public void EnterSuperStartupAttack(string animation, float rate, int nextState)
        {
            PlaySFX("VO\\Pri_SuperStartup_A", true);
            EnterAttack(animation, rate, nextState);
        }
        /// <summary>
        /// SFXToggle flips on every entry, so the voice plays only on every other rapid punch.
        /// UpdateRush flips the same field, so mixing the two moves shifts the pattern.
        /// </summary>
        public void EnterRapidAttack(string animation, float rate, int nextState)
        {
            if (SFXToggle)
                PlaySFX("VO\\Pri_Rapid", true);
            SFXToggle = !SFXToggle;
            EnterAttack(animation, rate, nextState);
        }
        public override void EnterStatusUp(string animation, float rate, float statusTimer)
        {
            PlaySFX("VO\\Pri_Status", true);
            base.EnterStatusUp(animation, rate, statusTimer);
        }
        /// <summary>
        /// Clearing rushCount with the combo counter lets the charge special be used twice again.
        /// </summary>
        public override void ResetComboCounter(bool fromPlayer)
        {
            rushCount = 0;
            base.ResetComboCounter(fromPlayer);
        }

        public override void EnterIntAdvanceDash(string forwardDashAnimation, float rate)
        {
            rushCount = 0;
            base.EnterIntAdvanceDash(forwardDashAnimation, rate);
        }
        public override void EnterIntRetreatDash(string backDashAnim, float rate)
        {
            rushCount = 0;
            base.EnterIntRetreatDash(backDashAnim, rate);
        }
        public override void Reset()
        {
            rushCount = 0;
            base.Reset();
        }

        /// <summary>
        /// Resetting the phase counter here is what lets every move entered through EnterAttack
        /// start its own frame-driven sequence at phase 0.
        /// </summary>
        public override void EnterAttack(string animation, float rate, int nextState)
        {
            selfAttackState = 0;

            base.EnterAttack(animation, rate, nextState);

        }
        /// <summary>
        /// Starts the attack, then sets a horizontal speed of 7 in the facing direction (Side -1
        /// gives -7) with friction 0.11 to slow the slide.
        /// </summary>
        public void EnterCrouchHK(string animation, float rate, int nextState)
        {
            EnterAttack(animation, rate, nextState);
            speed.X = (Side * 7);
            friction = 0.11f;

            Match.TriggerParticleInCam("Dash" + Side, Position);
        }
        /// <summary>
        /// Corner push-back stays off for the whole laser; ExitAttack restores it.
        /// </summary>
        public void EnterLaser(string animation, float rate, int nextState)
        {
            EnterAttack(animation, rate, nextState);
            oppCanCornerPushBack = false;
        }
        /// <summary>
        /// Clears the shadow length set to 10000 when the super starts, then ends the attack
        /// normally.
        /// </summary>
        public void ExitSuperAttack()
        {
            ShadowLength = 0;
            ExitAttack();
        }
        /// <summary>
        /// Plays the second super voice and keeps the long shadow while the grab animation loops.
        /// </summary>
        public void EnterSuperSuccess()
        {
            PlaySFX("VO\\Pri_SuperStartup_B", true); 
            ShadowLength = 10000;
        }
        /// <summary>
        /// Restores the corner push-back that the laser and charge moves switch off.
        /// </summary>
        public override void ExitAttack()
        {
            oppCanCornerPushBack = true;
            base.ExitAttack();
        }
        /// <summary>
        /// Tests achievement 7 if no special was used, 8 if no block was entered, and 9 if the
        /// status effect is active at the moment of winning.
        /// </summary>
        public override void EnterWin(string anim, float rate, string animJump)
        {
            if (!usedSpecials)
                TestAchievement(7);
            if (!usedBlocking)
                TestAchievement(8);
            if (statusComponent.active)
                TestAchievement(9);
            base.EnterWin(anim, rate, animJump);
        }

        /// <summary>
        /// Phase 0 waits for frame 4, hooks SuperHasSucceeded as the hit callback and launches the
        /// projectile at 12.6 per update in the facing direction. Phase 1 waits for frame 10 and
        /// removes the projectile if it is still out, which means it missed. Phase 2 does nothing
        /// more, so the animation plays out. Unlike the other attack updates this does not call
        /// UpdateAttack.
        /// </summary>
        public void UpdateSuperIntro()
        {
            if (selfAttackState == 0)
            {
                if (animCurrentFrame >= 4)
                {
                    selfAttackState = 1;
                    superProj.SuccessFunction = SuperHasSucceeded;
                    superProj.Activate(Position, new Vector2(Side * 12.6f, 0));
                }
            }
            else if (selfAttackState == 1)
            {
                if (animCurrentFrame >= 10)
                {
                    selfAttackState = 2;
                    superProj.Destroy(false);
                    ShadowLength = 0;
                }
            }
        }
        /// <summary>
        /// Loops frames 5 to 9: reaching frame 10 rewinds to 5, so this state keeps going until
        /// something else changes it.
        /// </summary>
        public void UpdateSuperSuccess()
        {
            if (animCurrentFrame >= 10)
                animCurrentFrame = 5;
        }
        /// <summary>
        /// Runs when the super projectile hits. The frame is rewound to 5 in either case; a
        /// blocking opponent stops it there. Otherwise the opponent is put into the being-thrown
        /// state, this fighter switches to the success state, and the second projectile appears
        /// midway between the opponent and the hit point; an opponent at x = 400 hit at x = 380
        /// gives x = 390.
        /// </summary>
        public void SuperHasSucceeded()
        {
            animCurrentFrame = 5;
            switch (opponent.fsm.State)
            {
                case STATE_BLOCK_HIGH:
                case STATE_BLOCK_MID:
                case STATE_BLOCK_LOW:
                case STATE_BLOCK_AIR:
                    break;
                default:
                    opponent.fsm.ChangeState(STATE_BEING_THROWN);
                    fsm.ChangeState(STATE_SUPER_START_SUCCESS);
                    superSuccessProj.Activate(0.5f*(opponent.Position + superProj.HitPos), Vector2.Zero);
                    break;
            }
        }

        /// <summary>
        /// Keeps the base choice unless opponent.currentHitAttack has one of the super state ids;
        /// then index becomes 0 when Side is 1 and 1 otherwise, and element stays as the base set
        /// it.
        /// </summary>
        public override void SpecifyKOType(out int index, out BHFighterElement element)
        {
            base.SpecifyKOType(out index, out element);
            if (opponent.currentHitAttack != null)
            {
                if (opponent.currentHitAttack.ID == STATE_SUPER_START_UP ||
                    opponent.currentHitAttack.ID == STATE_SUPER_START_SUCCESS)
                {
                    index = Side == 1 ? 0 : 1;
                }
            }
        }

        /// <summary>
        /// Runs the normal attack update first; while airborne, reaching frame 9 forces a landing:
        /// a jump sound and dust, horizontal motion and friction zeroed, the fighter snapped to
        /// landingY, and a switch to crouching.
        /// </summary>
        public override void UpdateOverhead(BHAttackParameters atk)
        {
            UpdateAttack(atk);
            if (grounded == 0)
            {
                if (animCurrentFrame >= 9)
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[1],
                        BHSaveLoad.GameData.SFXVol * 0.01f, 0, Match.DeterminePanning(ref Position));
                    Match.TriggerParticleInCam("Dust", Position);
                    speed.X = 0;
                    friction = 0;
                    grounded = 1;
                    selfAttackState = 1;
                    Position.Y = landingY;

                    fsm.ChangeState(STATE_CROUCH);
                }
            }
        }
        /// <summary>
        /// Lifts the fighter with an upward speed of 6 and a forward drift of 1 in the facing
        /// direction before starting the attack. Grounded is cleared here so UpdateOverhead's
        /// landing check applies.
        /// </summary>
        public override void EnterOverhead(string animation, float rate, int nextState)
        {
            blockState = 0;
            friction = 0;
            speed.X = Side;
            speed.Y = -6;
            gravity = DEF_GRAVITY;
            grounded = 0;
            EnterAttack(animation, rate, nextState);
        }

        /// <summary>
        /// Phase 0 waits for frame 5, then launches the rush: light uses speed 12.5 and friction
        /// 0.1, heavy uses speed 18 and friction 0.125, both signed by Side, so a heavy rush facing
        /// Side -1 moves at -18. Phase 1 waits for frame 12 and raises friction to 0.5 to brake.
        /// The energy sound plays on every other launch through the shared SFXToggle. The base
        /// attack update runs on every call.
        /// </summary>
        public void UpdateRush(bool light, BHAttackParameters atk)
        {
            if (selfAttackState == 0)
            {
                if (animCurrentFrame >= 5)
                {
                    if (SFXToggle)
                        PlaySFX("PriEnergyPunch", false);
                    SFXToggle = !SFXToggle;
                    speed.X = Side * (light ? (12.5f) : (18));
                    friction = (light ? 0.1f : 0.125f);
                    selfAttackState = 1;
                    // Corner push-back stays off until ExitAttack, as with the laser.
                    oppCanCornerPushBack = false;
                }
            }
            else if (selfAttackState == 1)
            {
                if (animCurrentFrame >= 12)
                {
                    selfAttackState = 2;
                    friction = 0.5f;
                }
            }

            base.UpdateAttack(atk);
        }
        /// <summary>
        /// Switches attackState per frame so the flurry becomes separate hits: frames 7, 9, 12 and
        /// 15 turn it to 2 and frames 6, 8, 10, 11, 13 and 14 turn it back to 0, so each punch
        /// counts as a new hit window.
        /// </summary>
        public void UpdateRapidPunch(BHAttackParameters atk)
        {
            switch (animCurrentFrame)
            {
                case 6:
                case 8:
                case 10:
                    if (attackState != 0)
                        attackState = 0;
                    break;
                case 7:
                case 9:
                    if (attackState == 0)
                        attackState = 2;
                    break;
                case 11:
                case 13:
                case 14:
                    if (attackState != 0)
                        attackState = 0;
                    break;
                case 12:
                case 15:
                    if (attackState == 0)
                        attackState = 2;
                    break;
            }

            // The frame is whole-numbered (it is switched on integer cases), so this window is
            // frame 14 only; a fresh rapid input there rewinds to frame 4 and resets SFXState,
            // extending the flurry without leaving the state.
            if (animCurrentFrame > 13 && animCurrentFrame < 15)
            {
                if (TestRapidInput(false))
                {
                    animCurrentFrame = 4;
                    SFXState = 0;
                }
            }
            else if (animCurrentFrame >= 15)
            {
                fsm.ChangeState(nextState);
                return;
            }

            base.UpdateAttack(atk);
        }
        /// <summary>
        /// Empty on purpose of the override: the base get-up update does not run for this fighter.
        /// </summary>
        public override void UpdateGetUp()
        {
        }

        /// <summary>
        /// Any block, even one that follows, clears the chance of achievement 8.
        /// </summary>
        public override void EnterBlock(string anim, int nextState)
        {
            usedBlocking = true;
            base.EnterBlock(anim, nextState);
        }
        #endregion State Enter Functions

        #region Finite State Machine Checks
        /// <summary>
        /// Specials are tried before normal attacks; a special that starts counts against
        /// achievement 7.
        /// </summary>
        protected override bool StandingAttackCheck()
        {
            if (StandingSpecialCheck())
            {
                usedSpecials = true;
                return true;
            }
            return base.StandingAttackCheck();
        }
        /// <summary>
        /// Uses the same special check as standing, so every special listed there can also be
        /// started from a crouch.
        /// </summary>
        protected override bool CrouchingAttackCheck()
        {
            if (StandingSpecialCheck())
            {
                usedSpecials = true;
                return true;
            }
            return base.CrouchingAttackCheck();
        }
        /// <summary>
        /// A jumping special is not recorded in usedSpecials.
        /// </summary>
        protected override bool JumpingAttackCheck()
        {
            if (JumpingSpecialCheck()) return true;
            return base.JumpingAttackCheck();
        }
        protected override bool JumpingSpecialCheck()
        {
            return base.JumpingSpecialCheck();
        }
        /// <summary>
        /// Checks run in a fixed order and the first match wins: the super moves (only while
        /// SuperToken is set), then the charge and laser specials, then rapid punch, then the base
        /// specials. Every match clears the input queues it used so the same presses cannot trigger
        /// a second move.
        /// </summary>
        protected override bool StandingSpecialCheck()
        {
            int state = fsm.State;

            // A matching QCBx2 motion with button 64 or 256 starts the super; Down×3 with button
            // 1024 is tested only when QCBx2 fails, and starts the status-up state. Both consume
            // SuperToken and set Match.activateSuper to this fighter's index.
            if (SuperToken)
            {
                if (input.testDirQueue(BHMatchInput.QCBx2, true))
                {
                    if (input.testBtnQueue(64) || input.testBtnQueue(256))
                    {
                        Match.activateSuper = (byte)FighterIndex;
                        fsm.ChangeState(STATE_SUPER_START_UP);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        ShadowLength = 10000;
                        SuperToken = false;
                        return true;
                    }
                }
                else if (input.testDirQueue(BHMatchInput.Downx3, false) && input.testBtnQueue(1024))
                {
                    Match.activateSuper = (byte)FighterIndex;
                    fsm.ChangeState(STATE_STATUS_UP);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    SuperToken = false;
                    return true;
                }
            }

            // While a laser, charge or rapid punch is running, no special below this point can
            // start, base specials included; the super checks above still run.
            if (state == STATE_LASER_LP || state == STATE_LASER_HP || state == STATE_CHARGE_LP ||
                state == STATE_CHARGE_HP || state == STATE_RAPID_PUNCH_H || state == STATE_RAPID_PUNCH_L)
                return false;

            // The held button is Left when Side is 1 and Right otherwise, and it must be held for
            // 1.5 before the forward charge motion counts.
            if (Side == 1)
            {
                if (input.testButtonHold(BHInputButtons.Left, 1.5f) &&
                    Input.testDirQueue(BHMatchInput.CHARGE_FORWARD, false))
                {
                    // With rushCount above 1 the charge is skipped, but the same held input can
                    // still fire a laser below.
                    if (rushCount <= 1)
                    {
                        if (input.testBtnQueue(64))
                        {
                            fsm.ChangeState(STATE_CHARGE_LP);
                            input.cleanBtnQueue();
                            input.cleanDirQueue();
                            input.cleanHold(BHInputButtons.Left);
                            rushCount++;
                            return true;
                        }
                        else if (input.testBtnQueue(256))
                        {
                            fsm.ChangeState(STATE_CHARGE_HP);
                            input.cleanBtnQueue();
                            input.cleanDirQueue();
                            input.cleanHold(BHInputButtons.Left);
                            rushCount++;
                            return true;
                        }
                    }

                    // Button 32 gives the light laser and 128 the heavy one, the same bits
                    // TestRapidInput checks.
                    if (input.testBtnQueue(32))
                    {
                        fsm.ChangeState(STATE_LASER_LP);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        input.cleanHold(BHInputButtons.Left);
                        return true;
                    }
                    else if (input.testBtnQueue(128))
                    {
                        fsm.ChangeState(STATE_LASER_HP);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        input.cleanHold(BHInputButtons.Left);
                        return true;
                    }
                }
            }
            else
            {
                // Mirror of the Side 1 branch with Right as the held button.
                if (input.testButtonHold(BHInputButtons.Right, 1.5f) &&
                    Input.testDirQueue(BHMatchInput.CHARGE_FORWARD, false))
                {
                    if (rushCount <= 1)
                    {
                        if (input.testBtnQueue(64))
                        {
                            fsm.ChangeState(STATE_CHARGE_LP);
                            input.cleanBtnQueue();
                            input.cleanDirQueue();
                            input.cleanHold(BHInputButtons.Right);
                            rushCount++;
                            return true;
                        }
                        else if (input.testBtnQueue(256))
                        {
                            fsm.ChangeState(STATE_CHARGE_HP);
                            input.cleanBtnQueue();
                            input.cleanDirQueue();
                            input.cleanHold(BHInputButtons.Right);
                            rushCount++;
                            return true;
                        }
                    }

                    if (input.testBtnQueue(32))
                    {
                        fsm.ChangeState(STATE_LASER_LP);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        input.cleanHold(BHInputButtons.Right);
                        return true;
                    }
                    else if (input.testBtnQueue(128))
                    {
                        fsm.ChangeState(STATE_LASER_HP);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        input.cleanHold(BHInputButtons.Right);
                        return true;
                    }
                }
            }

            // Passing true makes a successful rapid input also change state.
            if (TestRapidInput(true)) return true;

            return base.StandingSpecialCheck();
        }

        /// <summary>
        /// Looks at the first four entries of the input's fin queue: light succeeds if bit 32 is in
        /// all four, strong if bit 128 is. When both succeed, light wins because it is checked
        /// first. A match always clears the fin queue; performAction decides whether it also
        /// switches state, which UpdateRapidPunch uses to extend a running flurry.
        /// </summary>
        private bool TestRapidInput(bool performAction)
        {
            int bitLight = 32, bitStrong = 128;

            bool light = true, strong = true;

            for (int i = 0; i < 4; i++)
            {
                if (!input.testFinQueue(bitStrong, i)) strong = false;
                if (!input.testFinQueue(bitLight, i)) light = false;

                // Stops scanning once neither strength can still succeed.
                if (!strong && !light) break;
            }

            if (light)
            {
                input.cleanFinQueue();
                if (performAction)
                    fsm.ChangeState(STATE_RAPID_PUNCH_L);
                return true;
            }

            if (strong)
            {
                input.cleanFinQueue();
                if (performAction)
                    fsm.ChangeState(STATE_RAPID_PUNCH_H);
                return true;
            }

            return false;
        }
        #endregion Finite State Machine Checks

        /// <summary>
        /// Runs the base check first, then refines the result for this fighter's own states. With
        /// assignDanger set, every active projectile lowers ai.dangerPoints to the smaller value on
        /// each axis: a danger X of 500 and a projectile at 320 gives 320.
        /// </summary>
        public override void AIOpponentCheck(BHAIInput ai, ref BHAIOpponentState inState, bool assignDanger) {
            base.AIOpponentCheck(ai, ref inState, assignDanger);

            if (assignDanger) {
                foreach (var proj in Projectiles) {
                    if (proj.Active) {
                        ai.dangerPoints.X = Math.Min(ai.dangerPoints.X, proj.Location.X);
                        ai.dangerPoints.Y = Math.Min(ai.dangerPoints.Y, proj.Location.Y);
                    }
                }
            }

            // While attackState is 1, standing normals, crouching punches, charges and rapid
            // punches report a high attack and crouching kicks a low one; other attack frames
            // report plain Attacking. The super start-up reports a projectile being created. Any
            // other state keeps the value set by the base call.
            switch (fsm.State) {
                case STATE_RAPID_PUNCH_L:
                case STATE_RAPID_PUNCH_H:
                case 124:
                case 125:
                case 126:
                case 127:
                case 132:
                case 133:
                case STATE_CHARGE_LP:
                case STATE_CHARGE_HP:
                    if (attackState == 1) {
                        inState = BHAIOpponentState.AttackHigh;
                    } else {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case STATE_LASER_LP:
                case STATE_LASER_HP:
                    // An active laser also marks the opponent's position as danger, with the same
                    // per-axis minimum as for projectiles.
                    if (attackState == 1) {
                        if (assignDanger) {
                            ai.dangerPoints.X = Math.Min(ai.dangerPoints.X, opponent.Position.X);
                            ai.dangerPoints.Y = Math.Min(ai.dangerPoints.Y, opponent.Position.Y);
                        }
                        inState = BHAIOpponentState.AttackHigh;
                    } else {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case 134:
                case 135:
                    if (attackState == 1) {
                        inState = BHAIOpponentState.AttackLow;
                    } else {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case STATE_SUPER_START_UP:
                    inState = BHAIOpponentState.CreatingProjectile;
                    break;
            }
        }
    }
}
