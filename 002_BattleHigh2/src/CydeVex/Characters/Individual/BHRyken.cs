/*
 * Builds one playable fighter on top of BHFighterBase. The constructor checks the parameters,
 * creates four projectiles, loads a particle and the voice and sound list, and sets up a status
 * component. BuildFSM then registers every state as the names of its enter, exit and update
 * handlers plus their argument arrays, and starts the fighter in state 99. The handlers below
 * drive the special moves frame by frame from animCurrentFrame, using small byte sub-state
 * counters that EnterAttack resets. StandingSpecialCheck reads the input queues to pick supers and
 * specials, while teslaJuggle and _usedDrill limit juggles and drill use until the combo ends.
 */
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary;
using BattleHighLibrary.Characters;
using BattleHighLibraryTwo;
using BattleHighLibraryTwo.Input;
using BattleHighLibrary.Animation;
using CydeVex.Menu;

namespace CydeVex.Characters.Individual
{
    public class BHRyken : BHFighterBase
    {
        /// <summary>
        /// Ids of this fighter's special states. BuildFSM uses them both as state keys and as the
        /// argument to Parameters.GetAttackIndex, which looks up each move's attack data.
        /// </summary>
        private const int STATE_DEFLECT = 4030, STATE_ABSORB = 4040,
            STATE_ANTI_AIR_LIGHT = 4000, STATE_ANTI_AIR_HEAVY = 4001,
            STATE_EXTEND_LIGHT = 4010, STATE_EXTEND_HEAVY = 4011,
            STATE_RUSH_LIGHT = 4020, STATE_RUSH_HEAVY = 4021,
            STATE_PROJECTILE = 4050, 
            STATE_SUPER_THROW_ATTEMPT = 4500,
            STATE_SUPER_THROW_SUCCESS = 4501;
        #region STATIC INFO
        public BHRyken(Game game, BHFighterParameters parameters, BHFighterExtras extras, BHSpriteSheet spritesheet, Texture2D palTexture, int palIndex, int fighterIndex, BHMatchInput input)
            : base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
        {
            // The states, animations and attack lookups below assume this fighter's own parameter
            // set, so any other set is rejected with an exception.
            if (parameters.Name != "Ryken")
                throw new Exception("ryken's parameters must be used for his character");

            // Every projectile gets a reference back to this fighter. The fields keep typed
            // access, and the Projectiles array built just after gives generic access for the AI
            // danger scan.
            antiAirProjectile = new BHRykenAntiAir(this);
            absorbProjectile = new BHRykenAbsorb(this);
            deflectProjectile = new BHRykenDeflect(this);
            mainProjectile = new BHRykenProjectile(this, 4100, 2f, 5f);

            //list of all Projectiles
            Projectiles = new BHProjectile[] { antiAirProjectile, absorbProjectile, deflectProjectile, mainProjectile };

            #region VISUAL EFFECTS SETUP
            // Loads the fighter's projectile particle once at construction and stores it on the
            // match under the second name.
            BHMatch.LoadParticleAndStore(game, "Ryken_Particle", "ProjPart_Ryken");
            #endregion

            #region AUDIO SETUP
            // Order matters here: UpdateAntiAir, UpdateAbsorb and UpdateDeflect read sfxList[2]
            // directly. Inserting a name before it changes which sound those moves play.
            sfxList = new string[] { "Hyd", "Drill", "Electric","FireBlast","PowerUp","Electrocute",
                "VO\\Ryken_Absorption","VO\\Ryken_DeathScream","VO\\Ryken_Deflection","VO\\Ryken_DrillRush",
                "VO\\Ryken_ElecExeA","VO\\Ryken_ElecExeB","VO\\Ryken_HeavyAttackA","VO\\Ryken_HeavyAttackB",
                "VO\\Ryken_HeavyAttackC","VO\\Ryken_HeavyDamageA","VO\\Ryken_HeavyDamageB","VO\\Ryken_LightAttackA","VO\\Ryken_LightAttackB",
                "VO\\Ryken_LightDamageA","VO\\Ryken_LightDamageB","VO\\Ryken_RoboticStretch","VO\\Ryken_StatusUp",
                "VO\\Ryken_Tesla","VO\\Ryken_Throw","VO\\Ryken_WinA","VO\\Ryken_WinB","VO\\Ryken_WinC",
                "VO\\Ryken_WinD","VO\\Ryken_WinE","VO\\Ryken_Win_Versus_Arvid","VO\\Ryken_Win_Versus_HW_A","VO\\Ryken_Win_Versus_HW_B"};

            // Voice line played on being knocked out. It also appears in sfxList, so AddSFX can
            // load it.
            _sfxKOString = "VO\\Ryken_DeathScream";

            // Damage voices are grouped by strength: the first row holds the light-hit lines and
            // the second the heavy-hit lines.
            _sfxDamage = new string[][]
            {
                new string[]{"VO\\Ryken_LightDamageA","VO\\Ryken_LightDamageB"},
                new string[]{"VO\\Ryken_HeavyDamageA","VO\\Ryken_HeavyDamageB"}
            };

            // Runs after sfxList and the damage and KO names are assigned, so every name above is
            // available when sounds are added.
            AddSFX(game, "Ryken");
            #endregion

            #region STATUS COMPONENT
            // The fighter starts from the default modifiers, raised to charge level 1 and an
            // attack multiplier of 1 + 1/40 = 1.025, which is 2.5% above the default of 1.
            // EnterAbsorb, EnterDeflect and UpdateProjectile branch on chargeLevel read back
            // through modifers.
            FighterModifiers modifierSetup = FighterModifiers.Default;
            modifierSetup.chargeLevel = 1;
            modifierSetup.atkMultiplier = 1f + 1f / 40f;

            statusComponent = new BHStatusComponent(this, modifierSetup,
                new Vector4(-0.5f, 0.8f, 0.8f, 0f));
            #endregion

            // Starts empty for every new instance of the fighter.
            nonRepeatTestList = new List<int>();
        }

        /// <summary>
        /// Builds the pool of win lines afresh on each call. The five general lines are always in
        /// it, and lines specific to the opponent's character index are added on top. Against
        /// HW_INDEX, for example, the pool grows to seven, so each of those lines has a 2-in-7
        /// combined chance instead of none.
        /// </summary>
        protected override void PlayWinVO()
        {
            List<string> vos = new List<string>()
            {
                "VO\\Ryken_WinA",
                "VO\\Ryken_WinB",
                "VO\\Ryken_WinC",
                "VO\\Ryken_WinD",
                "VO\\Ryken_WinE"
            };

            switch(opponent.ExtraParameters.CharIndex)
            {
                case BHCharSelect.ARVID_INDEX: //Arvid
                    {
                        vos.Add("VO\\Ryken_Win_Versus_Arvid");
                    }
                    break;
                case BHCharSelect.HW_INDEX: //Hong Wei
                    {
                        vos.Add("VO\\Ryken_Win_Versus_HW_A");
                        vos.Add("VO\\Ryken_Win_Versus_HW_B");
                    }
                    break;
            }

            // Picks one line at random from the pool assembled above.
            PlayRandomSFX(vos, true);
        }

        /// <summary>
        /// Each AddState call takes a state id, an enter handler name with its arguments, an exit
        /// handler name with its arguments, and an update handler name with its arguments. An empty
        /// string means that phase has no handler. Because the handlers are named by string,
        /// renaming a method below also means editing the matching string here.
        /// </summary>
        protected override void BuildFSM()
        {
            #region NEUTRAL
            // States 100 and 99 share the stance entry. State 100 is the normal idle with an exit
            // and UpdateIdle. State 99 uses UpdateIdleFreeze and has no exit handler, and it is
            // the state the machine starts in at the end of this method.
            fsm.AddState(100, "EnterIdle", new object[] { "ryken_stance", 1f }, "ExitIdle", null, "UpdateIdle", null);
            fsm.AddState(99, "EnterIdle", new object[] { "ryken_stance", 1f }, "", null, "UpdateIdleFreeze", null);
            fsm.AddState(STATE_ADVANCE, "EnterAdvance", new object[] { "ryken_walk_forward", 1f }, "ExitWalk", null, "UpdateWalk", null);
            fsm.AddState(STATE_RETREAT, "EnterRetreat", new object[] { "ryken_walk_backward", 1f }, "ExitWalk", null, "UpdateWalk", null);

            // Each jump passes the falling animation to UpdateJump as its update argument.
            fsm.AddState(105, "EnterVerticalJump", new object[] { "ryken_jump_up", 1.5f }, "", null, "UpdateJump", new object[] { "ryken_jump_down" });
            fsm.AddState(106, "EnterAdvanceJump", new object[] { "ryken_jump_forward", 1.5f }, "", null, "UpdateJump", new object[] { "ryken_jump_down" });
            fsm.AddState(107, "EnterRetreatJump", new object[] { "ryken_jump_backward", 1.5f }, "", null, "UpdateJump", new object[] { "ryken_jump_down" });

            // The negative ids are the interrupt dashes. Their enter handlers are overridden below
            // so that dashing clears teslaJuggle and _usedDrill.
            fsm.AddState(-103, "EnterIntAdvanceDash", new object[] { "ryken_dash_forward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "ryken_jump_down" });
            fsm.AddState(-104, "EnterIntRetreatDash", new object[] { "ryken_dash_backward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "ryken_jump_down" });
            fsm.AddState(STATE_DASH_ADVANCE, "EnterAdvanceDash", new object[] { "ryken_dash_forward", 2f }, "ExitIntDash", null, "UpdateDash", null);
            fsm.AddState(STATE_DASH_RETREAT, "EnterRetreatDash", new object[] { "ryken_dash_backward", 2f }, "ExitIntDash", null, "UpdateDash", null);

            fsm.AddState(109, "EnterCrouch", new object[] { "ryken_crouch", 1f }, "", null, "UpdateCrouch", null);
            fsm.AddState(108, "EnterCrouchDown", new object[] { "ryken_crouch_down", 2f }, "ExitCrouchTransition", null, "UpdateCrouch", null);
            // The crouch-up transition uses StandingAttackCheck as its update handler, so specials
            // and normals can be input while standing back up.
            fsm.AddState(110, "EnterCrouchUp", new object[] { "ryken_crouch_up", 2f }, "ExitCrouchTransition", null, "StandingAttackCheck", null);
            #endregion

            #region ATTACK (Normal Attacks)
            // Normal attack arguments are animation, playback rate and the state to return to: 100
            // for standing, 109 for crouching and -2 for jump attacks. The update argument is the
            // attack data found for the same id.
            fsm.AddState(124, "EnterAttack", new object[] { "ryken_stand_LP", 3f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(124) });
            fsm.AddState(125, "EnterAttack", new object[] { "ryken_stand_HP", 2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(125) });
            fsm.AddState(126, "EnterAttack", new object[] { "ryken_stand_LK", 3.2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(126) });
            fsm.AddState(127, "EnterAttack", new object[] { "ryken_stand_HK", 2.5f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(127) });

            fsm.AddState(132, "EnterAttack", new object[] { "ryken_crouch_LP", 3f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(132) });
            fsm.AddState(134, "EnterAttack", new object[] { "ryken_crouch_LK", 3f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(134) });
            fsm.AddState(133, "EnterAttack", new object[] { "ryken_crouch_HP", 2.5f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(133) });
            fsm.AddState(135, "EnterAttack", new object[] { "ryken_crouch_HK", 3f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(135) });

            fsm.AddState(131, "EnterAttack", new object[] { "ryken_jump_LK", 1.75f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(131) });
            fsm.AddState(130, "EnterAttack", new object[] { "ryken_jump_HK", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(130) });
            // States 128 and 129 play the same jump_HP animation. They differ only in rate (4
            // against 1.25) and in the attack data looked up for each id.
            fsm.AddState(128, "EnterAttack", new object[] { "ryken_jump_HP", 4f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(128) });
            fsm.AddState(129, "EnterAttack", new object[] { "ryken_jump_HP", 1.25f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { Parameters.GetAttackIndex(129) });
            #endregion

            #region ATTACK (Special Tesla)
            // Light and heavy anti-air share the animation and handlers and differ only in rate
            // and attack data. UpdateAntiAir spawns and removes the tesla projectile.
            fsm.AddState(STATE_ANTI_AIR_LIGHT, "EnterAntiAir", new object[] { "ryken_anti_air", 3f, 100 }, "ExitAntiAir", null, "UpdateAntiAir", new object[] { Parameters.GetAttackIndex(STATE_ANTI_AIR_LIGHT) });
            fsm.AddState(STATE_ANTI_AIR_HEAVY, "EnterAntiAir", new object[] { "ryken_anti_air", 2f, 100 }, "ExitAntiAir", null, "UpdateAntiAir", new object[] { Parameters.GetAttackIndex(STATE_ANTI_AIR_HEAVY) });
            #endregion
            #region ATTACK (Special Robo Extend)
            // Both extend states use the same animation and rate. Only the attack data selected by
            // the id differs.
            fsm.AddState(STATE_EXTEND_LIGHT, "EnterAttack", new object[] { "ryken_extend_punch", 3.2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_EXTEND_LIGHT) });
            fsm.AddState(STATE_EXTEND_HEAVY, "EnterAttack", new object[] { "ryken_extend_punch", 3.2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_EXTEND_HEAVY) }); 
            #endregion
            #region ATTACK (Special Drill Rush)
            // Only the light rush enters through EnterDrillAttack, which sets _usedDrill. The
            // heavy rush uses the plain EnterAttack. Both run UpdateRushAttack.
            fsm.AddState(STATE_RUSH_LIGHT, "EnterDrillAttack", new object[] { "ryken_forward_HP", 3.5f, 100 }, "ExitAttack", null, "UpdateRushAttack", new object[] { Parameters.GetAttackIndex(STATE_RUSH_LIGHT) });
            fsm.AddState(STATE_RUSH_HEAVY, "EnterAttack", new object[] { "ryken_forward_HP", 3.5f, 100 }, "ExitAttack", null, "UpdateRushAttack", new object[] { Parameters.GetAttackIndex(STATE_RUSH_HEAVY) });  
            #endregion
            #region ATTACK (Special Deflect/Absorb)
            // Absorb and deflect share ExitAbsorbDeflect, which removes both projectiles however
            // the state is left.
            fsm.AddState(STATE_ABSORB, "EnterAbsorb", new object[] { "ryken_projectile_absorb", 2f, 100 }, "ExitAbsorbDeflect", null, "UpdateAbsorb", null);
            fsm.AddState(STATE_DEFLECT, "EnterDeflect", new object[] { "ryken_projectile_deflect", 2f, 100 }, "ExitAbsorbDeflect", null, "UpdateDeflect", null);
            // The projectile state carries no attack data argument. EnterAbsorb and EnterDeflect
            // switch into it when charged, and UpdateDeflect switches into it after a successful
            // deflect.
            fsm.AddState(STATE_PROJECTILE, "EnterAttack", new object[] { "ryken_projectile", 2f, 100 }, "ExitAttack", null, "UpdateProjectile", null);
            #endregion
            #region ATTACK (Supers)
            // The super throw attempt runs as an ordinary attack. The success state, registered
            // with the other throws, holds the multi-hit sequence.
            fsm.AddState(STATE_SUPER_THROW_ATTEMPT, "EnterAttack", new object[] { "ryken_super_throw_whiff", 2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_SUPER_THROW_ATTEMPT) });
            #endregion
            #region HIT
            // Block states pass the guard animation and the state to return to, plus both the
            // standing and crouching guard animations for UpdateBlock to choose from.
            fsm.AddState(STATE_BLOCK_MID, "EnterBlock", new object[] { "ryken_stand_guard_hit", 100 }, "ExitBlock", null, "UpdateBlock", new object[] { "ryken_stand_guard_hit", "ryken_crouch_guard_hit" });
            fsm.AddState(STATE_BLOCK_LOW, "EnterBlock", new object[] { "ryken_crouch_guard_hit", 109 }, "ExitBlock", null, "UpdateBlock", new object[] { "ryken_stand_guard_hit", "ryken_crouch_guard_hit" });
            fsm.AddState(STATE_HIT_AIR_RECOVER, "EnterHitAir", new object[] { "ryken_hit_jump_down" }, "", null, "", null);
            fsm.AddState(STATE_HIT_CROUCH, "EnterHitGround", new object[] { "ryken_hit_crouch", "ryken_hit_crouch", 109 }, "ExitHit", null, "", null);
            fsm.AddState(STATE_HIT_STAND, "EnterHitGround", new object[] { "ryken_hit_high", "ryken_hit_low", 100 }, "ExitHit", null, "", null);
            #endregion
            #region RECOVER (Get Up, Landing...)
            fsm.AddState(STATE_RECOVER_STAND, "EnterRecover", new object[] { 100 }, "", null, "", null);
            fsm.AddState(STATE_RECOVER_CROUCH, "EnterRecover", new object[] { 109 }, "", null, "", null);
            fsm.AddState(STATE_RECOVER_AIR, "EnterAirRecover", new object[] { "ryken_jump_down" }, "", null, "UpdateJump", new object[] { "ryken_jump_down" });
            #endregion
            #region KNOCKED DOWN (Any  - Leaving Ground)
            fsm.AddState(STATE_TRIPPED, "EnterTrip", new object[] { "ryken_fall_sweep", 3f }, "", null, "", null);
            fsm.AddState(STATE_FALL_LAND, "EnterFallLand", new object[] { "ryken_slam", 2.5f }, "", null, "", null);
            fsm.AddState(STATE_FALLING, "EnterFall", new object[] { "ryken_fall_jump", 2f }, "", null, "UpdateFall", null);
            fsm.AddState(STATE_GETUP, "EnterGetUp", new object[] { "ryken_getup", 2f }, "ExitGetUp", null, "UpdateGetUp", null);
            fsm.AddState(STATE_HIT_LAUNCHED, "EnterLaunch", new object[] { "ryken_hit_launch", 2.5f }, "", null, "UpdateFall", null);
            #endregion
            #region THROW
            // The throw attempt reads the attack data stored for id 148 rather than for its own
            // state id.
            fsm.AddState(STATE_ATK_THROW_ATTEMPT, "EnterAttack", new object[] { "ryken_throw_whiff",2.25f,100}, "ExitAttack", null, "UpdateAttack", new object[] { Parameters.GetAttackIndex(148) });
            // EnterThrow takes this fighter's animation, the opponent's animation, the state the
            // opponent moves to next, and the rate. ExitThrow takes a float and a state. Normal
            // throws pass 50f as that float; the super throw passes 0f.
            fsm.AddState(STATE_THROW_FORWARD, "EnterThrow", new object[] { "ryken_throw_front", "ryken_throw_front_fall", 146, 2f }, "ExitThrow", new object[] { 50f, 146 }, "UpdateThrow", new object[] { STATE_THROW_FORWARD });
            fsm.AddState(STATE_THROW_BACK, "EnterThrow", new object[] { "ryken_throw_back", "ryken_throw_back_fall", 123, 2f }, "ExitThrow", new object[] { 50f, 146 }, "UpdateThrow", new object[] { STATE_THROW_BACK });
            // The successful super throw enters through EnterThrow, which skips the throw voice in
            // this state, and updates through UpdateSuperThrow for the damage ticks.
            fsm.AddState(STATE_SUPER_THROW_SUCCESS, "EnterThrow", new object[] { "ryken_super_zap", "ryken_super_zap_fall", 123, 2f }, "ExitThrow", new object[] { 0f, 146 },
                "UpdateSuperThrow", new object[] { STATE_SUPER_THROW_SUCCESS });
            fsm.AddState(STATE_BEING_THROWN, "EnterBeingThrown", null, "ExitBeingThrown", null, "", null);
            #endregion
            #region OTHER
            fsm.AddState(STATE_LIE_DOWN, "EnterLieDown", new object[] { "ryken_knock_out" }, "ExitLieDown", null, "UpdateLieDown", null);
            fsm.AddState(STATE_HIT_FALL, "EnterFallBack", new object[] { "ryken_fall_stand", 1f }, "", null, "UpdateFallBack", null);
            fsm.AddState(STATE_WIN, "EnterWin", new object[] { "ryken_win_pose", 1f, "ryken_jump_down" }, "", null, "UpdateWin", new object[] { "ryken_win_pose" });
            // The overhead reads the attack data stored for id 150.
            fsm.AddState(STATE_OVERHEAD, "EnterOverhead", new object[] { "ryken_overhead", 2f,109 }, "ExitAttack", null, "UpdateOverhead", new object[] { Parameters.GetAttackIndex(150) });
            #endregion
            #region STATUS
            // Status up reuses the win pose animation, and 10f is passed as the statusTimer
            // argument of EnterStatusUp.
            fsm.AddState(STATE_STATUS_UP, "EnterStatusUp", new object[] { "ryken_win_pose", 1f,10f }, "ExitStatusUp", null, "UpdateStatusUp", null);
            #endregion
            // The fighter starts in the frozen idle state, 99.
            fsm.ChangeState(99);

            // Ten attack boxes start as 1x1 rectangles at Int32.MinValue, far outside any
            // on-screen area, until an attack moves them.
            attackBoxes = new Rectangle[]
            {
                new Rectangle(Int32.MinValue,Int32.MinValue,1,1),
                new Rectangle(Int32.MinValue,Int32.MinValue,1,1),
                new Rectangle(Int32.MinValue,Int32.MinValue,1,1),
                new Rectangle(Int32.MinValue,Int32.MinValue,1,1),
                new Rectangle(Int32.MinValue,Int32.MinValue,1,1),
                new Rectangle(Int32.MinValue,Int32.MinValue,1,1),
                new Rectangle(Int32.MinValue,Int32.MinValue,1,1),
                new Rectangle(Int32.MinValue,Int32.MinValue,1,1),
                new Rectangle(Int32.MinValue,Int32.MinValue,1,1),
                new Rectangle(Int32.MinValue,Int32.MinValue,1,1),
            };
        }
        #endregion
        /// <summary>
        /// Wrapper that calls the base UpdateThrow with the back-throw state fixed as its argument.
        /// </summary>
        public void UpdateBackThrow()
        {
            base.UpdateThrow(STATE_THROW_BACK);
        }

        #region OVERRIDE
        #region ENTER MOVEMENT
        /// <summary>
        /// Dashing out of an attack clears the tesla juggle count and the drill flag before the
        /// base dash runs. A dash-cancel therefore makes both available again.
        /// </summary>
        public override void EnterIntAdvanceDash(string forwardDashAnimation, float rate)
        {
            teslaJuggle = 0;
            _usedDrill = false;
            base.EnterIntAdvanceDash(forwardDashAnimation, rate);
        }

        public override void EnterIntRetreatDash(string backDashAnim, float rate)
        {
            teslaJuggle = 0;
            _usedDrill = false;
            base.EnterIntRetreatDash(backDashAnim, rate);
        }
        #endregion
        #region ENTER STATE
        /// <summary>
        /// Undoes what EnterSuperThrow sets: attackState back to 0 and ShadowLength back to 0. It
        /// then exits the throw with 0f, the same float the super throw registers in BuildFSM.
        /// </summary>
        public void ExitSuperThrow(int goalState)
        {
            attackState = 0;
            ShadowLength = 0d;
            base.ExitThrow(0f, goalState);
        }

        /// <summary>
        /// Both fighters get grounded set to 3 before the throw starts. EnterThrow also resets
        /// superThrowState to 0. attackState is cleared after EnterThrow, since that call goes
        /// through the base throw entry. The fighter is then sent upward (negative Y) and backward
        /// against Side, with gravity 0.4 and an unlimited shadow length.
        /// </summary>
        public void EnterSuperThrow(string anim, string oppAnim, int oppNextState, float rate)
        {
            PlaySFX("VO\\Ryken_ElecExeA", true);
            grounded = 3;
            opponent.grounded = 3;
            EnterThrow(anim, oppAnim, oppNextState, rate);
            attackState = 0;

            speed.Y = -9.5f;
            speed.X = -2f * Side;
            gravity = 0.4f;
            ShadowLength = double.MaxValue;
        }

        /// <summary>
        /// Empty override, so this fighter runs no base get-up update logic while getting up.
        /// </summary>
        public override void UpdateGetUp()
        {
        }

        /// <summary>
        /// Clears both per-combo limits when the combo counter resets. CheckComboCounter(15, 8)
        /// runs before the base method is called.
        /// </summary>
        public override void ResetComboCounter()
        {
            teslaJuggle = 0;
            _usedDrill = false;
            CheckComboCounter(15, 8);
            base.ResetComboCounter();
        }

        /// <summary>
        /// The throw voice is skipped while in the super throw success state, because BuildFSM
        /// routes that state through this same method. superThrowState is reset here so that
        /// UpdateSuperThrow counts its ticks from 0.
        /// </summary>
        public override void EnterThrow(string anim, string opponentAnim, int oppNextState, float rate)
        {
            if (CurrentState != STATE_SUPER_THROW_SUCCESS)
                PlaySFX("VO\\Ryken_Throw", true);
            superThrowState = 0;
            base.EnterThrow(anim, opponentAnim, oppNextState, rate);
        }

        /// <summary>
        /// The limits are cleared only when no combo is running. Returning to idle mid-combo keeps
        /// teslaJuggle and _usedDrill as they are.
        /// </summary>
        public override void EnterIdle(string idleAnimation, float rate)
        {
            if (ComboCounter == 0)
            {
                _usedDrill = false;
                teslaJuggle = 0;
            }
            base.EnterIdle(idleAnimation, rate);
        }

        /// <summary>
        /// At charge level 0 this is the real absorb move. The voice plays only when SFXToggle is
        /// set, and SFXToggle flips on every use, so the line plays on alternate uses. At any
        /// higher charge level the move turns into the projectile state, but only while the main
        /// projectile is not already active.
        /// </summary>
        public void EnterAbsorb(string anim, float rate, int nextState)
        {
            if (modifers.chargeLevel == 0)
            {
                // SFXToggle is shared by anti-air, drill, absorb and deflect. An absorb that plays
                // its voice therefore silences the next of any of these moves. For example, with
                // the toggle set, absorb speaks and flips it off, so a following drill stays
                // silent and flips it back on.
                if(SFXToggle)
                    PlaySFX("VO\\Ryken_Absorption", true);
                SFXToggle = !SFXToggle;
                EnterAttack(anim, rate, nextState);
            }
            else
            {
                if(!mainProjectile.Active)
                    fsm.ChangeState(STATE_PROJECTILE);
            }
        }

        /// <summary>
        /// Same split as EnterAbsorb. At charge level 0 this is the deflect, with its voice on
        /// alternate uses; otherwise it becomes the projectile state if no main projectile is
        /// active.
        /// </summary>
        public void EnterDeflect(string anim, float rate, int nextState)
        {
            if (modifers.chargeLevel == 0)
            {
                if (SFXToggle)
                    PlaySFX("VO\\Ryken_Deflection", true);
                SFXToggle = !SFXToggle;
                EnterAttack(anim, rate, nextState);
            }
            else
            {
                if (!mainProjectile.Active)
                    fsm.ChangeState(STATE_PROJECTILE);
            }
        }

        /// <summary>
        /// Sets _usedDrill so that StandingSpecialCheck refuses another light rush until an idle
        /// with zero combo, an interrupt dash or a combo reset clears it.
        /// </summary>
        public void EnterDrillAttack(string anim, float rate, int nextState)
        {
            if(SFXToggle)
                PlaySFX("VO\\Ryken_DrillRush", true);
            SFXToggle = !SFXToggle;
            _usedDrill = true;
            EnterAttack(anim, rate, nextState);
        }

        /// <summary>
        /// Plays the status-up voice, then lets the base method start the status effect with the
        /// given timer.
        /// </summary>
        public override void EnterStatusUp(string animation, float rate, float statusTimer)
        {
            PlaySFX("VO\\Ryken_StatusUp", true);
            base.EnterStatusUp(animation, rate, statusTimer);
        }

        #endregion
        #region UPDATE STATE
        /// <summary>
        /// Runs the normal throw update first, then deals up to 8 damage ticks. A tick fires when
        /// superThrowState is at most animCurrentFrame - 5. Because the counter grows by one per
        /// tick, ticks start at frame 5 and come at most one per update. For example, frame 5 with
        /// count 0 ticks and the count becomes 1; frame 6 with count 1 ticks again; and so on until
        /// the count reaches 8.
        /// </summary>
        public void UpdateSuperThrow(int index)
        {
            UpdateThrow(index);
            if (superThrowState < 8 && superThrowState <= animCurrentFrame - 5)
            {
                //SFX
                PlaySFX(2, 0f, false);
                PlaySFX(5, BHRoot.random.RandFloat(-1f, 1f), false);
                BHFighterBase.Match.TriggerParticleInCam("Heavy", opponent.Position + BHRoot.random.RandVec2(new Vector2(-15f, -120f), new Vector2(15f, -50f)));

                // The count is checked before the increment, so this voice line plays on the
                // second tick.
                if (superThrowState == 1)
                    PlaySFX("VO\\Ryken_ElecExeB", true);

                superThrowState++;

                // Each tick deals DetermineDamage(41.25f, false) and adds one to the combo
                // counter, so all 8 ticks add 8 hits. Achievement 7 is tested whenever a tick
                // brings the opponent's health to 0 or below.
                opponent.Health -= this.DetermineDamage(41.25f, false);
                if (opponent.Health <= 0)
                    TestAchievement(7);
                ComboCounter += 1;

                // Hit freeze shrinks as the ticks go on. It is computed after the increment, so
                // the first tick freezes both fighters for 11 × DEF_FREEZE and the eighth for 4 ×
                // DEF_FREEZE.
                freeze = (12 - superThrowState) * DEF_FREEZE;
                opponent.freeze = freeze;
            }

        }

        /// <summary>
        /// The base method chooses the KO index and element. A KO landed during the successful
        /// super throw replaces the index with 2 and keeps the base element.
        /// </summary>
        public override void SpecifyKOType(out int index, out BHFighterElement element)
        {
            base.SpecifyKOType(out index, out element);

            if (CurrentState == STATE_SUPER_THROW_SUCCESS )
                index = 2;
        }

        /// <summary>
        /// Returns the fighter to normal after the super intro: bounding index 0, no horizontal
        /// speed, and Y reset to landingY, undoing the -900 set in UpdateSuperIntro. It then runs
        /// the normal attack exit.
        /// </summary>
        public void ExitSuperIntro()
        {
            boundingIndex = 0;
            speed.X = 0f;
            Position.Y = landingY;
            ExitAttack();
        }

        /// <summary>
        /// From frame 8 the fighter can no longer be hit. From frame 11 it moves at 6 along Side,
        /// is placed at Y -900, and its animation rate is set to 1.
        /// </summary>
        public void UpdateSuperIntro()
        {
            if(animCurrentFrame >=8)
            {
                canBeHit = false;
                if (animCurrentFrame >= 11)
                {
                    speed.X = 6f * Side;
                    Position.Y = -900f;
                    animRate = 1f;
                }
            }
        }

        /// <summary>
        /// Every special's sub-state counter goes back to 0 before the base attack entry. Each
        /// update handler below therefore starts from its first step, whichever special ran before.
        /// The special enter handlers reach this through EnterAttack.
        /// </summary>
        public override void EnterAttack(string animation, float rate, int nextState)
        {
            antiAirState = 0;
            rushState = 0;
            deflectState = 0;
            absorbState = 0;
            projState = 0;

            base.EnterAttack(animation, rate, nextState);
        }

        /// <summary>
        /// Alternates the tesla voice through the shared SFXToggle, then enters the attack
        /// normally.
        /// </summary>
        public void EnterAntiAir(string anim, float rate, int nextState)
        {
            if (SFXToggle)
                PlaySFX("VO\\Ryken_Tesla", true);
            SFXToggle = !SFXToggle;
            EnterAttack(anim, rate, nextState);
        }

        /// <summary>
        /// Sub-state 0 waits for frame 4 to fire the tesla, sub-state 1 waits for frame 13 to
        /// remove it, and sub-state 2 does nothing more. An interrupt dash ends the move early: it
        /// jumps to sub-state 2 and removes the projectile at once.
        /// </summary>
        public void UpdateAntiAir(BHAttackParameters atk)
        {
            #region INTERRUPTS
            if(CheckForIntDash())
            {
                antiAirState = 2;
                antiAirProjectile.Destroy(false);
                return;
            }
            #endregion
            
            if(antiAirState == 0)
            {
                if(animCurrentFrame >= 4)
                {
                    if(opponent.fsm.State == STATE_FALLING || 
                        opponent.fsm.State == STATE_HIT_LAUNCHED)
                    {
                        // While the opponent is falling or launched, the tesla can make it
                        // hittable again only once, because teslaJuggle must be below 1. The count
                        // is cleared only by an idle with zero combo, an interrupt dash or
                        // ResetComboCounter.
                        if (teslaJuggle < 1)
                        {
                            opponent.canBeHit = true;
                            teslaJuggle++;
                        }
                    }

                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[2]],
                        BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
                    antiAirState = 1;
                    // The tesla is placed 90 pixels toward Side and 25 down from topLeft, and
                    // carries the attack's ID.
                    antiAirProjectile.Activate(Vector2.Add(topLeft, new Vector2((float)(Side * 90), 25f)), atk.ID);
                }
            }
            else if (antiAirState == 1)
            {
                if(animCurrentFrame >= 13)
                {
                    antiAirState = 2;
                    antiAirProjectile.Destroy(false);
                }
            }
        }

        /// <summary>
        /// Fires the main projectile once, at frame 6. When charged it is marked easyDestroy and
        /// flies at 10 per update instead of 5, in the direction of Side.
        /// </summary>
        public void UpdateProjectile()
        {
            if(projState == 0)
            {
                if(animCurrentFrame >= 6)
                {
                    projState = 1;
                    mainProjectile.easyDestroy = modifers.chargeLevel > 0;
                    // The x offset is 25 * Side + (Side * 0.5 - 0.5) * 46. For Side = 1 it is 25 +
                    // 0 = 25; for Side = -1 it is -25 - 46 = -71. The y offset is -114 from
                    // Position.
                    Vector2 loc = Position + new Vector2(25 * Side + (Side * 0.5f - 0.5f) * 46f, -114f);
                    mainProjectile.RealActivate(loc,
                        modifers.chargeLevel == 0? 5f * Side : 10f * Side);
                }
            }
        }

        /// <summary>
        /// Removes the tesla however the anti-air state is left, including on being hit before
        /// frame 13.
        /// </summary>
        public void ExitAntiAir()
        {
            base.ExitAttack();
            antiAirProjectile.Destroy(false);
        }

        /// <summary>
        /// Unlike the tesla, the rush makes a falling or launched opponent hittable on every
        /// update, with no juggle count.
        /// </summary>
        public void UpdateRushAttack(BHAttackParameters atk)
        {
            UpdateAttack(atk);

            if(opponent.fsm.State == STATE_HIT_LAUNCHED || opponent.fsm.State == STATE_FALLING)
                opponent.canBeHit = true;

            if (rushState == 0)
            {
                // At frame 6 the rush starts sliding forward at 4 along Side, with friction 0.09.
                if(animCurrentFrame >= 6)
                {
                    rushState = 1;
                    speed.X = 4 * Side;
                    friction = 0.09f;
                }
            }
            else
            {
                // Once attackState has reached 3, it is set back to 0 when the frame passes 8, and
                // again when it passes 10, so UpdateAttack sees attackState 0 again. rushState
                // stops at 3, so this happens at most twice per rush.
                if (rushState == 1)
                {
                    if(attackState ==3)
                        if(animCurrentFrame >= 8)
                        {
                            rushState = 2;
                            attackState = 0;
                        }
                }
                else
                {
                    if(rushState == 2 && attackState == 3)
                        if (animCurrentFrame >= 10)
                        {
                            rushState = 3;
                            attackState = 0;
                        }
                }
            }
        }

        /// <summary>
        /// At frame 2, plays sfxList[2] and opens the absorb projectile once, at topLeft, facing
        /// Side.
        /// </summary>
        public void UpdateAbsorb()
        {
            if(absorbState == 0)
            {
                if(animCurrentFrame >= 2)
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[2]],
                        BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
                    absorbState = 1;
                    absorbProjectile.Activate(topLeft, STATE_ABSORB, Side);
                }
            }
        }

        /// <summary>
        /// At frame 4 the deflect projectile is opened once. In sub-state 1 its success flag is
        /// polled every update. On success the fighter switches straight into the projectile state,
        /// which runs ExitAbsorbDeflect and removes the deflector.
        /// </summary>
        public void UpdateDeflect()
        {
            if (deflectState == 0)
            {
                if (animCurrentFrame >= 4)
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[2]],
                        BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
                    deflectState = 1;
                    deflectProjectile.Activate(topLeft, STATE_ABSORB, Side);
                }
            }
            else
            {
                if(deflectState == 1)
                {
                    if(deflectProjectile.success)
                    {
                        fsm.ChangeState(STATE_PROJECTILE);
                        deflectState = 2;
                    }
                }
            }
        }

        /// <summary>
        /// Destroys both projectiles, since this exit is shared by the two states, then runs the
        /// normal attack exit.
        /// </summary>
        public void ExitAbsorbDeflect()
        {
            absorbProjectile.Destroy(false);
            deflectProjectile.Destroy(false);
            base.ExitAttack();
        }
        #endregion
        #endregion
        #region INPUT
        /// <summary>
        /// Specials are checked before normals, so a special input wins over a normal attack
        /// pressed at the same time.
        /// </summary>
        protected override bool StandingAttackCheck()
        {
            if (StandingSpecialCheck())
                return true;

            return base.StandingAttackCheck();
        }

        /// <summary>
        /// Crouching uses the same special check as standing, so every special and super also comes
        /// out of a crouch.
        /// </summary>
        protected override bool CrouchingAttackCheck()
        {
            if (StandingSpecialCheck())
                return true;

            return base.CrouchingAttackCheck();
        }

        /// <summary>
        /// Order of tests: the two supers (only while SuperToken is set), then anti-air, then the
        /// QCB moves. Each accepted move clears both input queues so the same input is not read
        /// again on the next update, and returns true. If the HCBx2 motion matches but Throw is not
        /// pressed, the Downx3 status-up test is skipped for that update, because it sits in the
        /// else branch.
        /// </summary>
        protected override bool StandingSpecialCheck()
        {
            if (SuperToken)
            {
                if (input.testDirQueue(BHMatchInput.HCBx2, true))
                {
                    if (input.testBtnQueue((int)BHInputButtons.Throw, 0))
                    {
                        PlaySFX("VO\\Ryken_StatusUp", true);
                        // Marks this fighter as the super's owner on the match, using its fighter
                        // index.
                        Match.activateSuper = (byte)FighterIndex;
                        fsm.ChangeState(STATE_SUPER_THROW_ATTEMPT);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        SuperToken = false;
                        return true;
                    }
                }
                else if(input.testDirQueue(BHMatchInput.Downx3,false))
                {
                    if(input.testBtnQueue((int)BHInputButtons.JAttack,0))
                    {
                        Match.activateSuper = (byte)FighterIndex;
                        fsm.ChangeState(STATE_STATUS_UP);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        SuperToken = false;
                        return true;
                    }
                }
            }

            if (input.testDirQueue(BHMatchInput.Z_FORWARD[0], false))
            {
                if(input.testBtnQueue((int)BHInputButtons.LPunch, 0))
                {
                    fsm.ChangeState(STATE_ANTI_AIR_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                if(input.testBtnQueue((int)BHInputButtons.HPunch,0))
                {
                    fsm.ChangeState(STATE_ANTI_AIR_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }
            // On QCB: LKick gives the extend unless already in the light extend. HKick gives the
            // light rush unless already in it or the drill was used this combo. LPunch or HPunch
            // gives absorb or deflect, but only while the main projectile is inactive.
            if (input.testDirQueue(BHMatchInput.QCB, false))
            {
                if (input.testBtnQueue((int)BHInputButtons.LKick, 0))
                {
                    if (fsm.State != STATE_EXTEND_LIGHT)
                    {
                        fsm.ChangeState(STATE_EXTEND_LIGHT);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        return true;
                    }
                }

                if (input.testBtnQueue((int)BHInputButtons.HKick, 0))
                {
                    if(fsm.State != STATE_RUSH_LIGHT)
                        if (!_usedDrill)
                        {
                            fsm.ChangeState(STATE_RUSH_LIGHT);
                            input.cleanBtnQueue();
                            input.cleanDirQueue();
                            return true;
                        }
                }

                if (!mainProjectile.Active)
                {
                    if(input.testBtnQueue((int)BHInputButtons.LPunch, 0))
                    {
                        fsm.ChangeState(STATE_ABSORB);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        return true;
                    }
                    if (input.testBtnQueue((int)BHInputButtons.HPunch, 0))
                    {
                        fsm.ChangeState(STATE_DEFLECT);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
        #region AI
        /// <summary>
        /// After the base check, the AI's danger point is pulled toward every active projectile,
        /// taking the smaller X and smaller Y separately. The current state is then mapped to the
        /// kind of threat, with attackState 1 selecting the specific high, anti-air, low or throw
        /// kind and any other value reporting plain Attacking.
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
                        ai.dangerPoints.X = (float)Math.Min(
                            (double)ai.dangerPoints.X,
                            (double)proj.Location.X);
                        ai.dangerPoints.Y = (float)Math.Min(
                            (double)ai.dangerPoints.Y,
                            (double)proj.Location.Y);
                    }
                }
            }
            // States not listed here keep whatever the base method assigned to inState.
            switch (fsm.State)
            {
                case 124:
                case 125:
                case 127:
                case 132:
                case 133:
                case STATE_EXTEND_LIGHT:
                case STATE_EXTEND_HEAVY:
                case STATE_RUSH_LIGHT:
                case STATE_RUSH_HEAVY:
                    {
                        if (attackState == 1)
                        {
                            inState = BHAIOpponentState.AttackHigh;
                        }
                        else
                        {
                            inState = BHAIOpponentState.Attacking;
                        }
                    }
                    break;
                case STATE_ANTI_AIR_LIGHT:
                case STATE_ANTI_AIR_HEAVY:
                    {
                        if (attackState == 1)
                            inState = BHAIOpponentState.AttackAA;
                        else
                            inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case 126:
                case 134:
                case 135:
                    {
                        if(attackState == 1)
                            inState = BHAIOpponentState.AttackLow;
                        else
                            inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case STATE_ABSORB:
                case STATE_DEFLECT:
                    {
                        inState = BHAIOpponentState.CreatingProjectile;
                    }
                    break;
                case STATE_SUPER_THROW_ATTEMPT:
                case STATE_SUPER_THROW_SUCCESS:
                    {
                        if(attackState == 1)
                            inState = BHAIOpponentState.Throw;
                        else
                            inState = BHAIOpponentState.Attacking;
                    }
                    break;
            }
        }
        #endregion

        #region BHRYKENACH

        /// <summary>
        /// Counts absorb and deflect events. Achievement 8 is tested on the tenth call and on every
        /// later call while the count stays at 10 or more. In an unchecked context the byte wraps
        /// to 0 after 255.
        /// </summary>
        internal void AddAchAbsorption()
        {
            if (++achAbsorbDeflect >= 10)
                TestAchievement(8);
        }
        #endregion

        /// <summary>
        /// Incremented here only by AddAchAbsorption.
        /// </summary>
        public byte achAbsorbDeflect;
        #region STATIC VARIABLES
        BHRykenAntiAir antiAirProjectile;
        BHRykenAbsorb absorbProjectile;
        BHRykenDeflect deflectProjectile;
        BHRykenProjectile mainProjectile;

        /// <summary>
        /// teslaJuggle counts tesla re-hits on a falling opponent (limit 1). _usedDrill blocks a
        /// second light rush. Both are per-combo and are cleared together.
        /// </summary>
        int teslaJuggle;
        bool _usedDrill;

        #endregion

        #region INTERNAL STATES
        /// <summary>
        /// Step counters for the multi-frame specials. Each advances only forward within one
        /// attack, and EnterAttack resets all of them except superThrowState, which EnterThrow
        /// resets.
        /// </summary>
        byte superThrowState;
        byte antiAirState;
        byte deflectState;
        byte absorbState;
        byte rushState;
        byte projState;
        #endregion
    }
}
