/*
 * Builds one playable fighter on top of BHFighterBase. The constructor checks the parameter set,
 * creates a single whirlwind projectile, fills the sound lists and sets up a status component.
 * BuildFSM then registers every state as a set of enter, exit and update method names with their
 * argument arrays. The input checks turn queued motions and buttons into the extra special states,
 * and each special's Enter/Update pair drives speed, gravity, bounding index and hits frame by
 * frame. The super runs in two stages: an intro dash that grabs on an unblocked hit, then a combo
 * state that steps through superAtkState to land seven hits and a launch. SFXToggle, usedSpecial
 * and lowHealthWin carry state across moves and rounds, feeding alternating voice lines and the
 * achievement tests made on entering the win pose.
 */
using BattleHighLibrary;
using BattleHighLibrary.Characters;
using BattleHighLibrary.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeVex.Menu;

using System;
using System.Collections.Generic;

namespace CydeVex.Characters.Individual
{
    /// <summary>
    /// Water
    /// </summary>
    public class BHKhai : BHFighterBase
    {
        // Extra states
        private const int STATE_JUMP_KNEE_ONE_LIGHT = 2000;
        /// <summary>
        /// Extra state ids start at 2000, clear of the base ids registered in BuildFSM. The light
        /// and heavy knee share one animation and differ only in the launch speeds set in
        /// EnterKneeAttack.
        /// </summary>
        private const int STATE_JUMP_KNEE_ONE_HEAVY = 2001;
        private const int STATE_JUMP_KNEE_TWO = 2002;

        /// <summary>
        /// Both uppercut states spawn the same whirlwind projectile; only the playback rate differs
        /// in BuildFSM.
        /// </summary>
        private const int STATE_UPPERCUT_LIGHT = 2010;
        private const int STATE_UPPERCUT_HEAVY = 2011;

        /// <summary>
        /// Both elbow drop states share one animation; UpdateElbowDrop shifts the light one 50 px
        /// and the heavy one 100 px forward.
        /// </summary>
        private const int STATE_DROP_ELBOW_LIGHT = 2020;
        private const int STATE_DROP_ELBOW_HEAVY = 2021;
        /// <summary>
        /// Step counter for UpdateSuperAttack. EnterSuperAttackSuccess resets it to 0, and it
        /// climbs one step at a time to 9, where no case matches and the update does nothing more.
        /// </summary>
        private byte superAtkState;

        /// <summary>
        /// The intro is the dash that must connect; only a connecting, unblocked intro moves to the
        /// combo state.
        /// </summary>
        private const int STATE_SUPER_INTRO = 2030;
        private const int STATE_SUPER_COMBO = 2031;

        /// <summary>
        /// Passed as an argument to the jump, interrupted dash, air recover and win states so they
        /// share one falling animation.
        /// </summary>
        protected string jump_down_anim = "khai_jump_down";

        /// <summary>
        /// The fighter's only projectile. It is also Projectiles[0], so the Active test in
        /// StandingSpecialCheck looks at this object.
        /// </summary>
        private BHKhaiProjectile whirlwindProjectile;

        /// <summary>
        /// Counts wins entered at 25% health or less; achievement 8 is tested from the second such
        /// win onward.
        /// </summary>
        private byte lowHealthWin;

        /// <summary>
        /// Set by the three attack checks whenever a special starts; if it is still false when the
        /// win pose is entered, achievement 9 is tested.
        /// </summary>
        private bool usedSpecial;

        /// <summary>
        /// Throw hit step, from 0 to 2. EnterThrow resets it, and UpdateThrow uses it so the frame
        /// 3 and frame 11 hit effects each fire once per throw.
        /// </summary>
        private byte throwProgress;

        public BHKhai(Microsoft.Xna.Framework.Game game, BHFighterParameters parameters, BattleHighLibraryTwo.BHFighterExtras extras,
            BHSpriteSheet spritesheet, Texture2D palTexture, int palIndex, int fighterIndex, BHMatchInput input)
            : base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
        {
            // The state table and attack indices are built from these parameters, so a different
            // fighter's parameter set is rejected with an exception before anything is created.
            if (parameters.Name != "Khai")
            {
                throw new Exception("Khai's parameters must be used for his character");
            }

            // Created with this fighter as owner, the light uppercut state id and 2.0f. Placing it
            // in Projectiles exposes it to the base class and to AIOpponentCheck.
            whirlwindProjectile = new BHKhaiProjectile(this, STATE_UPPERCUT_LIGHT, 2.0f);
            Projectiles = new BHProjectile[] { whirlwindProjectile };

            // Entry 0 is played by UpdateUppercut through sfxList[0], so it must stay first. The
            // list is filled before AddSFX is called at the end of setup.
            sfxList = new string[]{   "Tornado",
                                      "VO\\Khai_AquaticTornado",
                                      "VO\\Khai_AtkHeavyA",
                                      "VO\\Khai_AtkHeavyB",
                                      "VO\\Khai_AtkHeavyC",
                                      "VO\\Khai_AtkLightA",
                                      "VO\\Khai_AtkLightB",
                                      "VO\\Khai_AtkLightC",
                                      "VO\\Khai_AtkLightD",
                                      "VO\\Khai_DeathScream",
                                      "VO\\Khai_DeathScreamA",
                                      "VO\\Khai_GeyserKneeHeavy",
                                      "VO\\Khai_GeyserKneeLight",
                                      "VO\\Khai_HailBow",
                                      "VO\\Khai_HitHeavyA",
                                      "VO\\Khai_HitHeavyB",
                                      "VO\\Khai_HitLightA",
                                      "VO\\Khai_HitLightB",
                                      "VO\\Khai_Status",
                                      "VO\\Khai_Super_A",
                                      "VO\\Khai_Super_B", 
                                      "VO\\Khai_Throw", 
                                      "VO\\Khai_Win_A", 
                                      "VO\\Khai_Win_B", 
                                      "VO\\Khai_Win_C", 
                                      "VO\\Khai_Win_D", 
                                      "VO\\Khai_Win_E", 
                                      "VO\\Khai_Win_V_Jada", 
                                      "VO\\Khai_Win_V_Jiro", 
                                      "VO\\Khai_Win_V_Mai" };

            // RollDie(2) picks one of the two death screams; Reset repeats the same draw each
            // round so the KO line can change between rounds.
            _sfxKOString = BHRoot.random.RollDie(2) ? "VO\\Khai_DeathScreamA" : "VO\\Khai_DeathScream";
            // Two pools of hit voice lines, the first for light damage and the second for heavy.
            _sfxDamage = new string[][] { new string[] { "VO\\Khai_HitLightA", "VO\\Khai_HitLightB" },
                                          new string[] { "VO\\Khai_HitHeavyA", "VO\\Khai_HitHeavyB" }};

            AddSFX(game, "Khai");

            // Create new movement modifiers
            FighterModifiers mods = FighterModifiers.Default;
            // Movement modifiers start from the defaults with normal animation speed and 1.5 on
            // both speed axes, then go to the new status component.
            mods.animSpeed = 1.00f;
            mods.speed = new Vector2(1.50f, 1.50f);
            // Create new status module
            statusComponent = new BHStatusComponent(this, mods, new Vector4(-0.5f, -0.5f, 0.5f, 0f));

            // Starts empty each time a fighter is constructed.
            nonRepeatTestList = new List<int>();
        }

        #region BHFighter
        #region Base Overrides
        /// <summary>
        /// Each AddState call pairs a state id with the names of its enter, exit and update methods
        /// and the argument array for each; an empty name leaves that hook unset.
        /// </summary>
        protected override void BuildFSM()
        {
            #region States
            // Stance, Movement and Turn Around
            fsm.AddState(100, "EnterIdle", new object[] { "khai_stance", 1.00f}, "ExitIdle", null, "UpdateIdle", null);
            // State 99 reuses the idle enter but updates through UpdateIdleFreeze and has no exit.
            // It is the state the machine is put into after the base states are added.
            fsm.AddState(99, "EnterIdle", new object[] { "khai_stance", 1.00f }, "", null, "UpdateIdleFreeze", null);

            fsm.AddState(101, "EnterAdvance", new object[] { "khai_walk_forward", 1.0f }, "ExitWalk", null, "UpdateWalk", null);
            fsm.AddState(102, "EnterRetreat", new object[] { "khai_walk_backward", 1.0f }, "ExitWalk", null, "UpdateWalk", null);

            // The three jump states get the shared falling animation as their update argument.
            fsm.AddState(105, "EnterVerticalJump", new object[] { "khai_jump_up", 1.50f }, "", null, "UpdateJump", new object[] { jump_down_anim });
            fsm.AddState(106, "EnterAdvanceJump", new object[] { "khai_jump_forward", 1.50f }, "", null, "UpdateJump", new object[] { jump_down_anim });
            fsm.AddState(107, "EnterRetreatJump", new object[] { "khai_jump_backward", 1.50f}, "", null, "UpdateJump", new object[] { jump_down_anim });

            fsm.AddState(103, "EnterAdvanceDash", new object[] { "khai_dash_forward", 2.0f }, "", null, "UpdateDash", null);
            fsm.AddState(104, "EnterRetreatDash", new object[] { "khai_dash_backward", 2.0f }, "", null, "UpdateDash", null);
            // The negative ids reuse the dash animations with separate interrupt-dash enter, exit
            // and update hooks, which also receive the falling animation.
            fsm.AddState(-103, "EnterIntAdvanceDash", new object[] { "khai_dash_forward", 2.0f }, "ExitIntDash", null, "UpdateIntDash", new object[] { jump_down_anim });
            fsm.AddState(-104, "EnterIntRetreatDash", new object[] { "khai_dash_backward", 2.0f }, "ExitIntDash", null, "UpdateIntDash", new object[] { jump_down_anim });

            fsm.AddState(109, "EnterCrouch", new object[] { "khai_crouch", 1.0f }, "", null, "UpdateCrouch", null);
            fsm.AddState(108, "EnterCrouchDown", new object[] { "khai_crouch_down", 2.0f }, "ExitCrouchTransition", null, "UpdateCrouch", null);
            fsm.AddState(110, "EnterCrouchUp", new object[] { "khai_crouch_up", 2.0f }, "ExitCrouchTransition", null, "UpdateIdle", null);

            // Standing Attacks
            fsm.AddState(124, "EnterAttack", new object[] { "khai_stand_LP1", 5.0f, 100, }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(124) });
            // Attack entries pass the animation, rate and the state to return to: 100 for
            // standing, 109 for crouching, -2 for the air moves. The update receives the attack
            // parameters looked up by the state id.
            fsm.AddState(125, "EnterAttack", new object[] { "khai_stand_HP1", 2.25f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(125) });
            fsm.AddState(126, "EnterAttack", new object[] { "khai_stand_LK1", 3.25f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(126) });
            fsm.AddState(127, "EnterAttack", new object[] { "khai_stand_HK1", 3.6f,  100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(127) });

            // Crouching Attacks
            fsm.AddState(132, "EnterAttack", new object[] { "khai_crouch_LP", 3.0f, 109}, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(132) });
            fsm.AddState(134, "EnterAttack", new object[] { "khai_crouch_LK", 3.0f, 109}, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(134) });
            fsm.AddState(133, "EnterAttack", new object[] { "khai_crouch_HP", 3.0f, 109}, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(133) });
            fsm.AddState(135, "EnterAttack", new object[] { "khai_crouch_HK", 2.50f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(135) });

            // Air Attacks
            fsm.AddState(131, "EnterAttack", new object[] { "khai_jump_LK", 2.50f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(131) });
            fsm.AddState(130, "EnterAttack", new object[] { "khai_jump_HK", 5.25f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(130) });
            fsm.AddState(128, "EnterAttack", new object[] { "khai_jump_HP", 2.00f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(128) });
            fsm.AddState(129, "EnterAttack", new object[] { "khai_jump_LP", 2.00f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(129) });

            // The overhead is registered as state 151 but reads attack parameters stored under
            // 150.
            fsm.AddState(151, "EnterOverhead", new object[] { "khai_overhead", 0.9875f, -2 }, "ExitAttack", null, "UpdateOverhead", new object[] { Parameters.GetAttackIndex(150) });

            // Blocking
            fsm.AddState(112, "EnterBlock", new object[] { "khai_stand_guard_hit", 100 }, "ExitBlock", null, "UpdateBlock", new object[] { "khai_stand_guard_hit", "khai_crouch_guard_hit" });
            // Both guard states give UpdateBlock the standing and crouching guard animations so it
            // can switch between them.
            fsm.AddState(113, "EnterBlock", new object[] { "khai_crouch_guard_hit", 109 }, "ExitBlock", null, "UpdateBlock", new object[] { "khai_stand_guard_hit", "khai_crouch_guard_hit" });

            // Hit, Knocked Down and Getting Up
            fsm.AddState(121, "EnterHitAir", new object[] { "khai_hit_jump_down"}, "", null, "", null);
            // Crouching hits use the same animation twice and return to crouch (109); standing
            // hits pick high or low and return to 100.
            fsm.AddState(119, "EnterHitGround", new object[] { "khai_hit_crouch", "khai_hit_crouch", 109 }, "ExitHit", null, "", null);
            fsm.AddState(115, "EnterHitGround", new object[] { "khai_hit_high", "khai_hit_low", 100 }, "ExitHit", null, "", null);

            fsm.AddState(143, "EnterRecover", new object[] { 100 }, "", null, "", null);
            fsm.AddState(144, "EnterRecover", new object[] { 109 }, "", null, "", null);
            fsm.AddState(145, "EnterAirRecover", new object[] { jump_down_anim }, "", null, "UpdateJump", new object[] { jump_down_anim });

            fsm.AddState(118, "EnterTrip", new object[] { "khai_fall_sweep", 3.0f}, "", null, "", null);

            fsm.AddState(146, "EnterFallLand", new object[] { "khai_slam", 2.5f }, "", null, "", null);
            fsm.AddState(147, "EnterFall", new object[] { "khai_fall_jump", 2f }, "", null, "UpdateFall", null);
            fsm.AddState(140, "EnterGetUp", new object[] { "khai_getup", 2f}, "ExitGetUp", null, "UpdateGetUp", null);

            fsm.AddState(122, "EnterLaunch", new object[] { "khai_hit_launch", 2.50f }, "", null, "UpdateFall", null);

            // Throw
            fsm.AddState(136, "EnterAttack", new object[] { "khai_throw_whiff", 2.25f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(148) });
            // The two throw states are identical except for the id handed to UpdateThrow; the
            // opponent is sent to state 123, and the exit receives 50.0f and state 146.
            fsm.AddState(160, "EnterThrow", new object[] { "khai_throw_front", "khai_throw_front_fall", 123, 2.0f }, "ExitThrow", new object[] { 50.0f, 146 }, "UpdateThrow", new object[] { 160 });
            fsm.AddState(161, "EnterThrow", new object[] { "khai_throw_front", "khai_throw_front_fall", 123, 2.0f }, "ExitThrow", new object[] { 50.0f, 146 }, "UpdateThrow", new object[] { 161 });
            // The opponent's held state while thrown. UpdateThrow only runs its logic while the
            // opponent is here, and the super intro also sends the opponent here.
            fsm.AddState(170, "EnterBeingThrown", null, "ExitBeingThrown", null, "", null);

            // Knocked Out / Win Pose
            fsm.AddState(142, "EnterLieDown", new object[] { "khai_knock_out" }, "ExitLieDown", null, "UpdateLieDown", null);
            fsm.AddState(123, "EnterFallBack", new object[] { "khai_fall_stand", 1.0f }, "", null, "UpdateFallBack", null);
            fsm.AddState(139, "EnterWin", new object[] { "khai_win_pose", 1.00f, jump_down_anim }, "", null, "UpdateWin", new object[] { "khai_win_pose" });

            // Entered after every base state exists; the special states are added afterward.
            fsm.ChangeState(99);

            // Specials
            fsm.AddState(STATE_JUMP_KNEE_ONE_LIGHT, "EnterKneeAttack", new object[] { "khai_anti_air1", 5.5f, -2 }, "ExitAttack", null, "UpdateKneeAttack", new object[] { Parameters.GetAttackIndex(STATE_JUMP_KNEE_ONE_LIGHT) });
            fsm.AddState(STATE_JUMP_KNEE_ONE_HEAVY, "EnterKneeAttack", new object[] { "khai_anti_air1", 5.5f, -2 }, "ExitAttack", null, "UpdateKneeAttack", new object[] { Parameters.GetAttackIndex(STATE_JUMP_KNEE_ONE_HEAVY) });
            fsm.AddState(STATE_JUMP_KNEE_TWO, "EnterKneeTwo", new object[] { "khai_anti_air2", 3.0f, -2 }, "ExitAttack", null, "UpdateKneeTwo", new object[] { Parameters.GetAttackIndex(STATE_JUMP_KNEE_TWO) });

            // The uppercut update receives the state id itself rather than attack parameters,
            // because UpdateUppercut passes it straight on to the projectile's Activate.
            fsm.AddState(STATE_UPPERCUT_LIGHT, "EnterUppercutAttack", new object[] { "khai_whirl_wind", 6.0f, 100 }, "ExitAttack", null, "UpdateUppercut", new object[] { STATE_UPPERCUT_LIGHT });
            fsm.AddState(STATE_UPPERCUT_HEAVY, "EnterUppercutAttack", new object[] { "khai_whirl_wind", 5.0f, 100 }, "ExitAttack", null, "UpdateUppercut", new object[] { STATE_UPPERCUT_HEAVY });

            fsm.AddState(STATE_DROP_ELBOW_LIGHT, "EnterDropElbow", new object[] { "khai_elbow_drop", 3.0f, -2 }, "ExitAttack", null, "UpdateElbowDrop", new object[] { Parameters.GetAttackIndex(STATE_DROP_ELBOW_LIGHT) });
            fsm.AddState(STATE_DROP_ELBOW_HEAVY, "EnterDropElbow", new object[] { "khai_elbow_drop", 3.0f, -2 }, "ExitAttack", null, "UpdateElbowDrop", new object[] { Parameters.GetAttackIndex(STATE_DROP_ELBOW_HEAVY) });

            // The intro exits through ExitSuperAttack, which clears the shadow trail the enter
            // set.
            fsm.AddState(STATE_SUPER_INTRO, "EnterSuperAttack", new object[] { "khai_super_cyclone_check", 3.0f, 100 }, "ExitSuperAttack", null, "UpdateSuperIntro", new object[] { Parameters.GetAttackIndex(STATE_SUPER_INTRO) });
            fsm.AddState(STATE_SUPER_COMBO, "EnterSuperAttackSuccess", new object[] { "khai_super_cyclone_masher", 1.50f, 100 }, "ExitSuperAttackCombo", null, "UpdateSuperAttack", null);

            // Lawl
            fsm.AddState(190, "EnterStatusUp", new object[] { "khai_win_pose", 1.0f, 12.5f }, "ExitStatusUp", null, "UpdateStatusUp", null);

            #endregion

            #region Bounding Initialization
            // Ten 1x1 boxes parked at int.MinValue, far outside the stage, so none can overlap
            // anything until an animation places them.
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
            #endregion
        }
        /// <summary>
        /// Empty override: state 140 runs no per-frame getup logic here, and the base version is
        /// not called.
        /// </summary>
        public override void UpdateGetUp()
        {
        }
        #endregion

        #region Specials & Helpers
        /// <summary>
        /// SFXToggle is shared with the elbow drop and both knees. The voice line plays only when
        /// it is true, and it flips on every use, so these specials speak on alternate uses (true
        /// plays and becomes false; the next use is silent).
        /// </summary>
        public void EnterUppercutAttack(string anim, float rate, int nextState)
        {
            if (SFXToggle)
            {
                PlaySFX("VO\\Khai_AquaticTornado", true);
            }
            SFXToggle = !SFXToggle;
            EnterAttack(anim, rate, nextState);
        }

        /// <summary>
        /// Same alternating voice logic as the uppercut.
        /// </summary>
        public void EnterDropElbow(string anim, float rate, int nextState)
        {
            if (SFXToggle)
            {
                PlaySFX("VO\\Khai_HailBow", true);
            }
            SFXToggle = !SFXToggle;
            EnterAttack(anim, rate, nextState);
            // Speed, gravity and friction are zeroed after EnterAttack so these values win over
            // whatever it set; the fighter hangs in the air until UpdateElbowDrop restores gravity
            // on frame 12.
            speed.X = 0.0f;
            speed.Y = 0.0f;
            gravity = 0.0f;
            friction = 0.0f;
        }

        /// <summary>
        /// CheckComboCounter runs before the base reset so it still sees the finished combo's
        /// count.
        /// </summary>
        public override void ResetComboCounter()
        {
            CheckComboCounter(10, 7);
            base.ResetComboCounter();
        }

        public override void EnterOverhead(string animation, float rate, int nextState)
        {
            base.EnterOverhead(animation, rate, nextState);
            // Set after the base call so this upward launch (negative Y, as with the knee
            // launches) replaces any vertical speed the base assigned.
            speed.Y = -6.25f;
        }

        /// <summary>
        /// Switches hit boxes by frame, warps forward and starts the fall on frame 12, then leaves
        /// the rest to UpdateJumpAttack.
        /// </summary>
        public void UpdateElbowDrop(BHAttackParameters atk)
        {
            // Frames 5 through 12 use bounding set 2; all other frames use set 1.
            if (animCurrentFrame >= 5 && animCurrentFrame <= 12)
            {
                boundingIndex = 2;
            }
            else
            {
                boundingIndex = 1;
            }

            // On frame 12 the height is clamped to at most 200 and the fighter jumps forward by
            // Side times the distance. For example, a heavy drop facing left (Side -1) from X 600
            // lands at X 500. SideCheck then re-faces the opponent before a slight downward speed
            // and normal gravity resume the fall.
            if (animCurrentFrame == 12)
            {
                Position.Y = Math.Min(200f, Position.Y);

                if (fsm.State == STATE_DROP_ELBOW_LIGHT)
                {
                    Position.X += 50f * Side;
                }
                else
                {
                    Position.X += 100f * Side;
                }

                SideCheck();
                speed.Y = 0.2f; 
                gravity = DEF_GRAVITY;
            }

            UpdateJumpAttack(atk);
        }

        /// <summary>
        /// Two phases driven by attackState. At 0, once the animation reaches frame 5, the
        /// whirlwind is launched 25 px in front with 3f and atkParameterIndex, and the tornado
        /// sound is panned by position. Moving to 1 makes that happen once.
        /// </summary>
        public void UpdateUppercut(int atkParameterIndex)
        {
            if (animCurrentFrame >= 5 && attackState == 0)
            {
                attackState = 1;
                whirlwindProjectile.Activate(Position + new Vector2(25f * Side, 0), 3f, atkParameterIndex);
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                    BHRoot.GlobalSFXList.Attacks[sfxList[0]],
                    BHSaveLoad.GameData.SFXVol * 0.01f, -0f, Match.DeterminePanning(ref Position));
            }
            else if (attackState == 1)
            {
                // From then on every update lets an interrupt dash or a new standing attack or
                // special cancel the rest of the animation.
                CheckForIntDash();
                StandingAttackCheck();
            }
        }

        public override void Reset()
        {
            // Re-rolls the KO scream before the base reset so each round may use a different one.
            _sfxKOString = BHRoot.random.RollDie(2) ? "VO\\Khai_DeathScreamA" : "VO\\Khai_DeathScream";
            base.Reset();
        }

        #region Super
        /// <summary>
        /// The intro plays its voice line and, if the opponent is launched (122) or falling (147),
        /// makes them hittable so the intro can still connect. It then stops horizontal motion and
        /// friction and starts a shadow trail.
        /// </summary>
        public void EnterSuperAttack(string anim, float rate, int nextState)
        {
            PlaySFX("VO\\Khai_Super_A", true);
            if (opponent.fsm.State == 122 || opponent.fsm.State == 147)
            {
                // Hack, enable opponent to receive hits during launching so that intro can trigger
                opponent.canBeHit = true;
            }
            EnterAttack(anim, rate, nextState);
            speed.X = 0.0f;
            friction = 0.0f;
            // attackState restarts at 0 here, after EnterAttack; UpdateSuperIntro waits for it to
            // reach 3.
            attackState = 0;

            ShadowLength = 10;
        }

        public void ExitSuperAttack()
        {
            ShadowLength = 0;
            ExitAttack();
        }

        public void ExitSuperAttackCombo()
        {
            // Moves 52 px forward and flips facing, so the fighter ends on the far side of the
            // opponent. For example, Side 1 at X 400 becomes Side -1 at X 452.
            Position.X += 52 * Side;
            Side *= -1;
            ShadowLength = 0;
            ExitAttack();
        }
        #endregion
        #region Event Handling
        public override void EnterWin(string anim, float rate, string animJump)
        {
            // usedSpecial is never set back to false here, so achievement 9 is tested only while
            // no special has started since the field was created.
            if (!usedSpecial)
            {
                TestAchievement(9);
            }

            if (HealthPercent <= 0.25f)
            {
                if (++lowHealthWin >= 2)
                {
                    TestAchievement(8);
                }
            }

            base.EnterWin(anim, rate, animJump);
        }

        /// <summary>
        /// Five general win lines always qualify, and one extra line joins the pool when the
        /// opponent's CharIndex is 0, 7 or 11; PlayRandomSFX picks from the resulting pool.
        /// </summary>
        protected override void PlayWinVO()
        {
            List<string> winVOList = new List<string>()
            {
                "VO\\Khai_Win_A",
                "VO\\Khai_Win_B",
                "VO\\Khai_Win_C",
                "VO\\Khai_Win_D",
                "VO\\Khai_Win_E",
            };

            switch (opponent.ExtraParameters.CharIndex)
            {
                case 0: // Jiro
                    winVOList.Add("VO\\Khai_Win_V_Jiro");
                    break;
                case 7: // Mai
                    winVOList.Add("VO\\Khai_Win_V_Mai");
                    break;
                case 11: // Jada
                    winVOList.Add("VO\\Khai_Win_V_Jada");
                    break;
            }
            PlayRandomSFX(winVOList, true);
        }

        public override void EnterThrow(string anim, string opponentAnim, int oppNextState, float rate)
        {
            // Reset before the base call so UpdateThrow starts waiting for the first hit effect.
            throwProgress = 0;
            PlaySFX("VO\\Khai_Throw", true);

            base.EnterThrow(anim, opponentAnim, oppNextState, rate);
        }

        public override void EnterStatusUp(string animation, float rate, float statusTimer)
        {
            PlaySFX("VO\\Khai_Status", true);

            base.EnterStatusUp(animation, rate, statusTimer);
        }

        /// <summary>
        /// Starts the combo: it resets the step counter and starts the attack, forces both fighters
        /// to grounded 3, puts both on the same height, pulls the opponent off the stage edges and
        /// places the fighter right beside them. All motion is then zeroed.
        /// </summary>
        public void EnterSuperAttackSuccess(string anim, float rate, int nextState)
        {
            PlaySFX("VO\\Khai_Super_B", true);

            ShadowLength = 10;

            superAtkState = 0;
            EnterAttack(anim, rate, nextState);

            // Simulate Bounce
            grounded = 3;
            opponent.grounded = 3;

            // Align opponent
            opponent.Position.Y = Position.Y;

            // Keeps the opponent at least 150 px inside either stage edge. For a stage 1280 wide,
            // an opponent at X 1200 moves to 1130, and with Side 1 the fighter is then placed 16
            // px to its left at 1114.
            if (opponent.Position.X > BHMatch.STAGE_RECT.Width - 150)
            {
                opponent.Position.X = BHMatch.STAGE_RECT.Width - 150;
            }
            else if (opponent.Position.X < 150)
            {
                opponent.Position.X = 150;
            }
            Position.X = opponent.Position.X - (16 * Side);

            // Reset movement
            speed.X = 0f;
            speed.Y = 0f;
            friction = 0f;
            opponent.speed = Vector2.Zero;

            // UpdateSuperAttack ignores attackState, but resetting it keeps the AI classification
            // in its non-active branch.
            attackState = 0;
        }
        #endregion
        #region Annoying Strings
        /// <summary>
        /// Both freezes are cleared on every call, so a hit-stop only comes from the freeze written
        /// on the update where a hit lands. Each case moves superAtkState forward by one, so if the
        /// frame jumps past several thresholds at once, the hits land on successive updates rather
        /// than together.
        /// </summary>
        public void UpdateSuperAttack()
        {
            opponent.freeze = 0;
            freeze = 0;
            Color laced = new Color(60, 30, 5);

            switch (superAtkState)
            {
                // Hit 1 lands as soon as the state runs, with no particle or sound. Every hit
                // counts toward the combo and passes 30 * 1.6 = 48 to DetermineDamage.
                case 0:
                    if (animCurrentFrame >= 0)
                    {
                        superAtkState++;
                        ComboCounter++;
                        opponent.Health -= DetermineDamage(30 * 1.6f, false);
                        freeze = 0.083333336f;
                        opponent.freeze = freeze;
                    }
                    break;
                // Hits 2 to 6 follow on frames 3, 6, 9, 12 and 15, with hit-stops shrinking from
                // 0.075 down to about 0.042, so the strikes speed up as the combo goes on.
                case 1:
                    if (animCurrentFrame >= 3)
                    {
                        CreateSuperHitParticleKhai();
                        superAtkState++;
                        ComboCounter++;
                        opponent.Health -= DetermineDamage(30 * 1.6f, false);
                        freeze = 0.075f;
                        opponent.freeze = freeze;

                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                            BHRoot.GlobalSFXList.Attacks["ATK3"],
                            BHSaveLoad.GameData.SFXVol * 0.01f, 0.00f, Match.DeterminePanning(ref Position));
                    }
                    break;
                case 2:
                    if (animCurrentFrame >= 6)
                    {
                        CreateSuperHitParticleKhai();
                        superAtkState++;
                        ComboCounter++;
                        opponent.Health -= DetermineDamage(30 * 1.6f, false);
                        freeze = 0.06666667f;
                        opponent.freeze = freeze;

                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                            BHRoot.GlobalSFXList.Attacks["ATK3"],
                            BHSaveLoad.GameData.SFXVol * 0.01f, 0.00f, Match.DeterminePanning(ref Position));
                    }
                    break;
                case 3:
                    if (animCurrentFrame >= 9)
                    {
                        CreateSuperHitParticleKhai();
                        superAtkState++;
                        ComboCounter++;
                        opponent.Health -= DetermineDamage(30 * 1.6f, false);
                        freeze = 0.058333334f;
                        opponent.freeze = freeze;

                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                            BHRoot.GlobalSFXList.Attacks["ATK3"],
                            BHSaveLoad.GameData.SFXVol * 0.01f, 0.00f, Match.DeterminePanning(ref Position));
                    }
                    break;
                case 4:
                    if (animCurrentFrame >= 12)
                    {
                        CreateSuperHitParticleKhai();
                        superAtkState++;
                        ComboCounter++;
                        opponent.Health -= DetermineDamage(30 * 1.6f, false);
                        freeze = 0.05f;
                        opponent.freeze = freeze;

                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                            BHRoot.GlobalSFXList.Attacks["ATK3"],
                            BHSaveLoad.GameData.SFXVol * 0.01f, 0.00f, Match.DeterminePanning(ref Position));
                    }
                    break;
                case 5:
                    if (animCurrentFrame >= 15)
                    {
                        superAtkState++;
                        ComboCounter++;
                        opponent.Health -= DetermineDamage(30 * 1.6f, false);
                        freeze = 0.041666668f;
                        opponent.freeze = freeze;
                        CreateSuperHitParticleKhai();

                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                            BHRoot.GlobalSFXList.Attacks["ATK3"],
                            BHSaveLoad.GameData.SFXVol * 0.01f, 0.00f, Match.DeterminePanning(ref Position));
                    }
                    break;
                // Hit 7 on frame 18 uses the default freeze, which is the last damaging step.
                case 6:
                    if (animCurrentFrame >= 18)
                    {
                        superAtkState++;
                        ComboCounter++;
                        opponent.Health -= DetermineDamage(30 * 1.6f, false);
                        freeze = DEF_FREEZE;
                        opponent.freeze = freeze;
                        CreateSuperHitParticleKhai();

                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                            BHRoot.GlobalSFXList.Attacks["ATK3"],
                            BHSaveLoad.GameData.SFXVol * 0.01f, 0.00f, Match.DeterminePanning(ref Position));
                    }
                    break;
                // Runs on the next update with no frame check. It sends the opponent into state
                // 123 and launches them upward and along their own Side at 6.5 px, with normal
                // gravity.
                case 7:
                    CreateSuperHitParticleKhai();
                    opponent.fsm.ChangeState(123);
                    opponent.grounded = 3;
                    opponent.speed.X = opponent.Side * 6.5f;
                    opponent.speed.Y = -8f;
                    opponent.gravity = DEF_GRAVITY;
                    superAtkState++;
                    break;
                // At frame 27 the fighter returns to bounding set 0 and grounded 1; the counter
                // moves to 9, after which no case matches.
                case 8:
                    if (animCurrentFrame >= 27)
                    {
                        boundingIndex = 0;
                        grounded = 1;
                        superAtkState++;
                    }
                    break;
            }
        }
        /// <summary>
        /// Spawns a heavy hit particle at a random offset from the fighter, within the box from
        /// (-50, -100) to (50, -25), so the spark stays above the fighter's origin.
        /// </summary>
        private void CreateSuperHitParticleKhai()
        {
            Match.TriggerParticleInCam("Heavy", Position + BHRoot.random.RandVec2(new Vector2(-50, -100), new Vector2(50, -25)));
        }
        #endregion
        public override void SpecifyKOType(out int index, out BHFighterElement element)
        {
            base.SpecifyKOType(out index, out element);

            if (CurrentState == STATE_SUPER_COMBO)
            {
                // When a KO lands during the super combo, the KO variant depends on facing: index
                // 0 for Side 1, otherwise 1.
                index = Side == 1 ? 0 : 1;
            }
        }

        public override void UpdateThrow(int index)
        {
            // All throw logic runs only while the opponent is in the held state 170; the
            // opponent's thrown update is driven from here each call.
            if (opponent.fsm.State == 170)
            {
                opponent.UpdateBeingThrown(index);

                // On frame 12 the opponent is released into state 123.
                if (animCurrentFrame == 12)
                {
                    opponent.fsm.ChangeState(123);
                }

                // The two hit effects play on frames 3 and 11, 66 px above the opponent's
                // position. throwProgress lets each one fire only once, and only in order.
                if (throwProgress == 0)
                {
                    if (animCurrentFrame == 3)
                    {
                        PlaySFX("ATK3", false);
                        Match.TriggerParticleInCam("Heavy", opponent.Position + Vector2.UnitY * -66f);
                        throwProgress++;
                    }
                }
                else if (throwProgress == 1)
                {
                    if (animCurrentFrame == 11)
                    {
                        PlaySFX("ATK3", false);
                        Match.TriggerParticleInCam("Heavy", opponent.Position + Vector2.UnitY * -66f);
                        throwProgress++;
                    }
                }
            }
        }
        #endregion
        #region Specials
        /// <summary>
        /// Sets airborne state and bounding set 1 before EnterAttack. fsm.State already holds the
        /// new knee state here, which selects between the two launches.
        /// </summary>
        public void EnterKneeAttack(string anim, float rate, int nextState)
        {
            Match.TriggerParticleInCam("Dash" + Side, Position);
            grounded = 0;
            boundingIndex = 1;
            EnterAttack(anim, rate, nextState);

            if (fsm.State == STATE_JUMP_KNEE_ONE_LIGHT)
            {
                if (SFXToggle)
                {
                    PlaySFX("VO\\Khai_GeyserKneeLight", true);
                }
                SFXToggle = !SFXToggle;
                // Light knee: a steep launch with speed Y -10 and X 2. The heavy one below
                // launches lower (-8) but twice as far forward (4).
                speed.Y = -10f;
                speed.X = 2f * Side;
            }
            else
            {
                if (SFXToggle)
                {
                    PlaySFX("VO\\Khai_GeyserKneeHeavy", true);
                }
                SFXToggle = !SFXToggle;
                speed.Y = -8f;
                speed.X = 4f * Side;
            }
            // Friction is removed and normal gravity restored so the launch becomes a jump arc.
            friction = 0f;
            gravity = DEF_GRAVITY;
        }

        public void EnterKneeTwo(string anim, float rate, int nextState)
        {
            // Same launched-opponent allowance as the super intro, so the second knee can connect
            // on a falling or launched opponent.
            if (opponent.fsm.State == 147 || opponent.fsm.State == 122)
            {
                // Hack, enable opponent to receive hits during launching so that intro can trigger
                opponent.canBeHit = true;
            }
            friction = 0f;
            grounded = 0;
            boundingIndex = 1;
            // Only vertical speed is cleared, so the forward drift from the first knee carries
            // into the second.
            speed.Y = 0.0f;
            EnterAttack(anim, rate, nextState);
            gravity = DEF_GRAVITY;
        }

        public void UpdateKneeAttack(BHAttackParameters atk)
        {
            // After frame 8, the same buttons that start the knee (64 or 256) chain into the
            // second knee. The return skips UpdateJumpAttack for the state just left.
            if (animCurrentFrame > 8)
            {
                if (input.testBtnQueue(64, 0) || input.testBtnQueue(256, 0))
                {
                    fsm.ChangeState(STATE_JUMP_KNEE_TWO);
                    return;
                }
            }

            UpdateJumpAttack(atk);
        }

        public void UpdateKneeTwo(BHAttackParameters atk)
        {
            UpdateJumpAttack(atk);
        }

        public void ExitSuperIntro()
        {
            boundingIndex = 0;
            speed.X = 0;
            Position.Y = landingY;
            ExitAttack();
        }
        /// <summary>
        /// The base attack update runs first, then the intro's own dash and grab logic.
        /// </summary>
        public void UpdateSuperIntro(BHAttackParameters atk)
        {
            UpdateAttack(atk);

            // On frame 5, while still stationary, it starts the dash: slower animation, 7 px per
            // update toward the facing side and light friction. Once speed.X is nonzero this block
            // does not run again.
            if (speed.X == 0 && animCurrentFrame == 5)
            {
                animRate = 0.75f;
                speed.X = 7f * Side;
                friction = 0.0125f;
                Match.TriggerParticleInCam("Dash" + Side, Position);
            }

            // The grab triggers when attackState is 3, the opponent's current hit is this attack
            // and they are not blocking. The opponent goes to the held state and this fighter to
            // the combo; super armor cancels the grab and leaves the intro running.
            if (attackState == 3 && opponent.currentHitAttack == atk && opponent.blockState == 0)
            {
                if (opponent.modifers.superArmorOn)
                {
                    return;
                }
                opponent.fsm.ChangeState(170);
                fsm.ChangeState(STATE_SUPER_COMBO);
            }
        }

        /// <summary>
        /// Checked in priority order. With SuperToken, a QCF_HCB motion plus 256 or 64 starts the
        /// super, while otherwise a Downx3 motion plus 1024 starts the status-up. If the super
        /// motion matches but no button does, the status-up is not tested. Both spend the token,
        /// mark this fighter in Match.activateSuper and clear the queues so the same input is not
        /// read again.
        /// </summary>
        protected override bool StandingSpecialCheck()
        {
            if (SuperToken)
            {
                if (Input.testDirQueue(BHMatchInput.QCF_HCB, true))
                {
                    if (Input.testBtnQueue(256, 0) || Input.testBtnQueue(64, 0))
                    {
                        // Super start-up
                        Match.activateSuper = (byte)FighterIndex;
                        fsm.ChangeState(STATE_SUPER_INTRO);
                        Input.cleanBtnQueue();
                        Input.cleanDirQueue();
                        SuperToken = false;
                        return true;
                    }
                }
                else if (input.testDirQueue(BHMatchInput.Downx3, false) && input.testBtnQueue(1024, 0))
                {
                    // Status-up start-up
                    Match.activateSuper = (byte)FighterIndex;
                    fsm.ChangeState(190);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    SuperToken = false;
                    return true;
                }
            }
            // A forward motion then gives the uppercut with 32 (light) or 128 (heavy), but only
            // while the whirlwind is inactive. With 64 or 256 it gives the knee whether or not the
            // whirlwind is active. Anything else falls through to the base checks.
            if (Input.testDirQueue(BHMatchInput.Z_FORWARD[0], false))
            {
                if (!Projectiles[0].Active)
                {
                    if (Input.testBtnQueue(32, 0))
                    {
                        fsm.ChangeState(STATE_UPPERCUT_LIGHT);
                        Input.cleanBtnQueue();
                        Input.cleanDirQueue();
                        return true;
                    }
                    else if (Input.testBtnQueue(128, 0))
                    {
                        fsm.ChangeState(STATE_UPPERCUT_HEAVY);
                        Input.cleanBtnQueue();
                        Input.cleanDirQueue();
                        return true;
                    }
                }
                if (Input.testBtnQueue(64, 0))
                {
                    fsm.ChangeState(STATE_JUMP_KNEE_ONE_LIGHT);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue(256, 0))
                {
                    fsm.ChangeState(STATE_JUMP_KNEE_ONE_HEAVY);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    return true;
                }
            }

            return base.StandingSpecialCheck();
        }
        private void KhaiSpecialCheck()
        {
        }

        /// <summary>
        /// In the air, a QCB motion with 32 or 128 starts the light or heavy elbow drop and clears
        /// both queues; otherwise the base air specials are tried.
        /// </summary>
        protected override bool JumpingSpecialCheck()
        {
            if (input.testDirQueue(BHMatchInput.QCB, false))
            {
                if (input.testBtnQueue(32, 0))
                {
                    fsm.ChangeState(STATE_DROP_ELBOW_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue(128, 0))
                {
                    fsm.ChangeState(STATE_DROP_ELBOW_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }
            return base.JumpingSpecialCheck();
        }
        #endregion
        #region Checks
        /// <summary>
        /// Specials are tried before normal attacks, and any special that starts marks usedSpecial
        /// for the win check.
        /// </summary>
        protected override bool JumpingAttackCheck()
        {
            if (JumpingSpecialCheck())
            {
                usedSpecial = true;
                return true;
            }
            return base.JumpingAttackCheck();
        }

        protected override bool StandingAttackCheck()
        {
            if (StandingSpecialCheck())
            {
                usedSpecial = true;
                return true;
            }
            return base.StandingAttackCheck();
        }

        /// <summary>
        /// Crouching uses the standing special table, so every standing special can also start from
        /// a crouch.
        /// </summary>
        protected override bool CrouchingAttackCheck()
        {
            if (StandingSpecialCheck())
            {
                usedSpecial = true;
                return true;
            }
            return base.CrouchingAttackCheck();
        }
        #endregion
        #region AI Methods
        /// <summary>
        /// The base classification runs first, then this fighter's projectile threat and its own
        /// states refine what the AI sees.
        /// </summary>
        public override void AIOpponentCheck(BHAIInput ai, ref BHAIOpponentState inState, bool assignDanger)
        {
            base.AIOpponentCheck(ai, ref inState, assignDanger);

            if (assignDanger)
            {
                // Each active projectile pulls the danger point toward it on each axis separately.
                // For example, a danger point of (300, 200) and a projectile at (250, 220) give
                // (250, 200).
                foreach (BHProjectile proj in Projectiles)
                {
                    if (proj.Active)
                    {
                        ai.dangerPoints.X = Math.Min(ai.dangerPoints.X, proj.Location.X);
                        ai.dangerPoints.Y = Math.Min(ai.dangerPoints.Y, proj.Location.Y);
                    }
                }
            }

            // States listed here report a specific threat only while attackState is 1 and a
            // generic Attacking otherwise. States not listed keep whatever the base set. The light
            // knee counts as anti-air while the heavy knee counts as a high attack.
            switch (fsm.State)
            {
                // High attacks
                case 124:
                case 125:
                case 127:
                case 132:
                case 133:
                case STATE_JUMP_KNEE_ONE_HEAVY:
                case STATE_JUMP_KNEE_TWO:
                case STATE_SUPER_INTRO:
                case STATE_SUPER_COMBO:
                    if (attackState == 1)
                    {
                        inState = BHAIOpponentState.AttackHigh;
                    }
                    else
                    {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;

                // Low attacks
                case 126:
                case 134:
                case 135:
                    if (attackState == 1)
                    {
                        inState = BHAIOpponentState.AttackLow;
                    }
                    else
                    {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;

                // AA moves with hit boxes
                case STATE_JUMP_KNEE_ONE_LIGHT:
                case STATE_UPPERCUT_LIGHT:
                case STATE_UPPERCUT_HEAVY:
                    if (attackState == 1)
                    {
                        inState = BHAIOpponentState.AttackAA;
                    }
                    else
                    {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;

                // Special moves that don't have hit boxes
                case STATE_DROP_ELBOW_LIGHT:
                case STATE_DROP_ELBOW_HEAVY:
                    if (attackState == 1)
                    {
                        inState = BHAIOpponentState.AttackO;
                    }
                    else
                    {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;
            }
        }
        #endregion
        #endregion
    }
}
