/*
 * Defines the fighter Jiro on top of the shared fighter base: a ground projectile, an anti-air
 * spike, a dashing smash with a follow-up, a leap-and-slam super throw, a counter and a status-up
 * move. BuildFSM registers each move as a state with the names and argument arrays of its enter,
 * update and exit methods. StandingSpecialCheck reads the direction and button queues and changes
 * into those states. The enter and update methods then run each move frame by frame, using
 * attackState and SFXState as small per-move step counters. smashCount and juggleCount limit how
 * often the smash chain and its juggle can repeat, and several entry points reset them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using BattleHighLibrary.Characters;
using BattleHighLibrary.Animation;
using BattleHighLibraryTwo;
using BattleHighLibraryTwo.Input;
using CydeVex.Menu;

namespace CydeVex.Characters.Individual
{
    /// <summary>
    /// Each special move's state ids, counters and sound choices are kept here, while the match
    /// loop, input queues and common attack handling come from BHFighterBase.
    /// </summary>
    public class BHJiro : BHFighterBase 
    {
        /// <summary>
        /// Rock and spike are single instances, so each projectile can be on screen only once; the
        /// special check refuses a new throw while the matching one is Active.
        /// </summary>
        BHProjectile projectileRock;
        BHProjectile projectileSpike;

        /// <summary>
        /// Direction sequence for the super throw, tested together with the Throw button in
        /// StandingSpecialCheck.
        /// </summary>
        int[] SUPER_MOVE_INPUT;

        const int STATE_START_PROJECTILE_LIGHT = 1030;
        const int STATE_START_PROJECTILE_HEAVY = 1031;
        const int STATE_FORWARD_SMASH_LIGHT = 1032;
        const int STATE_FORWARD_SMASH_HEAVY = 1033;
        const int STATE_FORWARD_SMASH_FOLLOW_UP = 1034;
        const int STATE_ANTI_AIR_SPIKE_LIGHT = 1035;
        const int STATE_ANTI_AIR_SPIKE_HEAVY = 1036;
        const int STATE_SUPER_INTRO = 1050;
        const int STATE_SUPER_APPEAR = 1051;
        const int STATE_SUPER_SUCCESS = 1052;

        //Combo Counters
        int juggleCount;
        /// <summary>
        /// Counts forward smashes in the current chain; StandingSpecialCheck allows a new smash
        /// only while it is below 2, and the follow-up sets it back to 0.
        /// </summary>
        int smashCount;

        //Achievement Testing
        byte terrakinesisCount;

        /// <summary>
        /// Throws if the parameters are not named "Jiro", so these move states are never attached
        /// to another character's data.
        /// </summary>
        public BHJiro(Game game, BHFighterParameters parameters, BHFighterExtras extras,
            BHSpriteSheet spritesheet, Texture2D palTexture, int palIndex, int fighterIndex, BHMatchInput input)
            : base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
        {
            if (parameters.Name != "Jiro")
            {
                throw new Exception("Jiro's parameters must be used for his character");
            }

            SUPER_MOVE_INPUT = new int[] { (int)BHInputButtons.Down, (int)BHInputButtons.Left, (int)BHInputButtons.Down, (int)BHInputButtons.Right };

            BHMatch.LoadParticleAndStore(game, "Jiro_Particle", "ProjPart_Jiro");
            BHMatch.LoadParticleAndStore(game, "Jiro_AA_Particle", "Dust_Land");

            // The rock starts tied to the light projectile state; EnterStartProjectile passes the
            // actual state (light or heavy) when it activates it.
            projectileRock = new BHJiroProjectile(this, STATE_START_PROJECTILE_LIGHT, 1.0f, 5f);
            projectileSpike = new BHJiroAntiAir(this, STATE_ANTI_AIR_SPIKE_LIGHT, 1.0f);

            // Order matters: the rock is element 0, which EnterStartProjectile relies on when it
            // picks the first inactive projectile.
            this.Projectiles = new BHProjectile[] { projectileRock, projectileSpike };

            this._sfxKOString = @"VO\Jiro_DeathScreams";

            // Indices are used directly elsewhere: sfxList[0] (foot stomp) for the spike and
            // sfxList[1] (rock form) for the projectile and the super.
            this.sfxList = new string[] {
                @"Jiro_Foot_Stomp",
                @"Jiro_Rock_Form",
                @"VO\Jiro_DeathScreams",
                @"VO\Jiro_HeavyAttackA",
                @"VO\Jiro_HeavyAttackB",
                @"VO\Jiro_HeavyAttackC",
                @"VO\Jiro_HeavyAttackD",
                @"VO\Jiro_HeavyAttackE",
                @"VO\Jiro_HeavyDamageA",
                @"VO\Jiro_HeavyDamageB",
                @"VO\Jiro_HeavyDamageC",
                @"VO\Jiro_LandslideSmash",
                @"VO\Jiro_MountainUpper",
                @"VO\Jiro_LightAttackA",
                @"VO\Jiro_LightAttackB",
                @"VO\Jiro_LightDamageA",
                @"VO\Jiro_LightDamageB",
                @"VO\Jiro_LightDamageC",
                @"VO\Jiro_RockGeyser",
                @"VO\Jiro_Status_Up",
                @"VO\Jiro_Terrakinesis",
                @"VO\Jiro_TerraTackle",
                @"VO\Jiro_Throw",
                @"VO\Jiro_Win_A",
                @"VO\Jiro_Win_B",
                @"VO\Jiro_Win_C",
                @"VO\Jiro_Win_Versus_Brother",
                @"VO\Jiro_Win_Versus_Kazuo",
                @"VO\Jiro_Win_Versus_Shinji",
                @"VO\Jiro_Win_Versus_Klein"};

            // Row 0 holds light-damage voice lines and row 1 heavy ones, three each.
            this._sfxDamage = new string[2][];
            this._sfxDamage[0] = new string[3] { @"VO\Jiro_LightDamageA", @"VO\Jiro_LightDamageB", @"VO\Jiro_LightDamageC" };
            this._sfxDamage[1] = new string[3] { @"VO\Jiro_HeavyDamageA", @"VO\Jiro_HeavyDamageB", @"VO\Jiro_HeavyDamageC" };

            this.AddSFX(game, "Jiro");

            FighterModifiers modifiers = FighterModifiers.Default;
            // Jiro's status component is built with super armor switched on, over the default
            // modifiers.
            modifiers.superArmorOn = true;
            this.statusComponent = new BHStatusComponent(this, modifiers, new Vector4(.3f, .9f, .3f, 0.0f));

            this.nonRepeatTestList = new List<int>();
        }

        /// <summary>
        /// Clears both smash and juggle limits whenever the combo counter resets, then runs
        /// CheckComboCounter(13, 9) before handing over to the base reset.
        /// </summary>
        public override void ResetComboCounter()
        {
            this.smashCount = 0;
            this.juggleCount = 0;

            this.CheckComboCounter(13, 9);

            base.ResetComboCounter();

        }

        /// <summary>
        /// Only clears smashCount when no combo is running, so the two-smash limit survives idling
        /// mid-combo; juggleCount is left alone here.
        /// </summary>
        public override void EnterIdle(string idleAnimation, float rate)
        {
            if (this.ComboCounter == 0)
            {
                this.smashCount = 0;
            }

            base.EnterIdle(idleAnimation, rate);
        }

        public override void EnterCrouch(string crouchAnimation, float rate)
        {
            if (this.ComboCounter == 0)
            {
                this.smashCount = 0;
            }

            base.EnterCrouch(crouchAnimation, rate);
        }

        /// <summary>
        /// Dashes in either direction clear both counters, so a dash restarts the smash and juggle
        /// limits.
        /// </summary>
        public override void EnterIntAdvanceDash(string forwardDashAnimation, float rate)
        {
            this.smashCount = 0;
            this.juggleCount = 0;

            base.EnterIntAdvanceDash(forwardDashAnimation, rate);
        }

        public override void EnterIntRetreatDash(string backDashAnim, float rate)
        {
            this.smashCount = 0;
            this.juggleCount = 0;

            base.EnterIntRetreatDash(backDashAnim, rate);
        }

        /// <summary>
        /// Each argument array must match the named method's parameter list in order; for example
        /// the light smash array gives EnterForwardSmash rate 3, next state 100, speed 10 and
        /// friction 0.15, while the heavy one gives rate 2, speed 15 and friction 0.25. The
        /// projectile arrays give the light throw a speed of 3 and the heavy one 5. The super intro
        /// passes STATE_SUPER_APPEAR as its next state, chaining intro into appear; the super throw
        /// passes 142 to both EnterSuperThrow and ExitSuperThrow. Jiro's states are added before
        /// base.BuildFSM runs.
        /// </summary>
        protected override void BuildFSM()
        {
            fsm.AddState(STATE_START_PROJECTILE_HEAVY,          "EnterStartProjectile",  new object[] { "jiro_projectile", 2f, 5f },      "ExitStartProjectile", null,                            "UpdateStartProjectile", null);
            fsm.AddState(STATE_START_PROJECTILE_LIGHT,          "EnterStartProjectile",  new object[] { "jiro_projectile", 2.5f, 3f},     "ExitStartProjectile", null,                           "UpdateStartProjectile", null);
            fsm.AddState(STATE_FORWARD_SMASH_LIGHT,            "EnterForwardSmash",        new object[] { "jiro_forward_smash", 3f, 100, 10f, .15f }, "ExitForwardSmash", null,          "UpdateForwardSmash", new object[] { Parameters.GetAttackIndex(STATE_FORWARD_SMASH_LIGHT) });
            fsm.AddState(STATE_FORWARD_SMASH_HEAVY,             "EnterForwardSmash",        new object[] { "jiro_forward_smash", 2f, 100, 15f, .25f }, "ExitForwardSmash", null,          "UpdateForwardSmash", new object[] { Parameters.GetAttackIndex(STATE_FORWARD_SMASH_HEAVY) });
            fsm.AddState(STATE_FORWARD_SMASH_FOLLOW_UP,         "EnterForwardSmashFollowUp",new object[] { "jiro_forward_smash2", 2f, 100 }, "ExitForwardSmash", null,                        "UpdateAttack",       new object[] { Parameters.GetAttackIndex(STATE_FORWARD_SMASH_FOLLOW_UP) });
            fsm.AddState(STATE_ANTI_AIR_SPIKE_LIGHT,            "EnterAntiAirSpike",        new object[] { "jiro_anti_air", 2f, 100 },                                                          "ExitAttack",       null,                       "UpdateAntiAirSpike", new object[] { 2.5f, STATE_ANTI_AIR_SPIKE_LIGHT });
            fsm.AddState(STATE_ANTI_AIR_SPIKE_HEAVY,            "EnterAntiAirSpike",        new object[] { "jiro_anti_air", 2f, 100 },                                                          "ExitAttack",       null,                       "UpdateAntiAirSpike", new object[] { 2.5f, STATE_ANTI_AIR_SPIKE_HEAVY });
            fsm.AddState(STATE_SUPER_INTRO,                     "EnterAttack",              new object[] { "jiro_super_suplex_ground_punch", 2f, STATE_SUPER_APPEAR },                          "ExitSuperIntro",   null,                       "UpdateSuperIntro",     null);
            fsm.AddState(STATE_SUPER_APPEAR,                    "EnterSuperAppearAttack",   new object[] { "jiro_super_suplex_ground_appear", 1.75f, 100 }, "ExitSuperAppear", null, "UpdateSuper", new object[] { Parameters.GetAttackIndex(STATE_SUPER_APPEAR) });
            fsm.AddState(STATE_SUPER_SUCCESS,                   "EnterSuperThrow",          new object[] { "jiro_super_suplex_throw", "jiro_super_suplex_hit", 142, 1f},                        "ExitSuperThrow",   new object[] { 142 },       "UpdateSuperThrow", new object[] { STATE_SUPER_SUCCESS });
            fsm.AddState(STATE_COUNTER_ENTER,                 "EnterCounter",             new object[] { "jiro_counter_charge", 2.5f },                                                       "ExitCounter",      null,                       "UpdateCounter", new object[] {2,11,8});
            fsm.AddState(STATE_COUNTER_PARRY,                   "EnterParry",               new object[] { "jiro_counter_parry", 3f },                                                         "ExitParry",        null,                       "" ,null);
            fsm.AddState(STATE_COUNTER_ATTACK,          "EnterAttack",              new object[] { "jiro_counter_punch", 2f, 100 },                                                     "ExitCounterAttack",null,                       "UpdateAttack", new object[] { Parameters.GetAttackIndex(STATE_COUNTER_ATTACK) });
            fsm.AddState(STATE_STATUS_UP,               "EnterStatusUp",            new object[] { "jiro_win_pose", 1f, 6f },                                                           "ExitStatusUp",     null,                       "UpdateStatusUp", null);

            base.BuildFSM();
        }

        /// <summary>
        /// Releases the opponent's freeze before the normal attack exit.
        /// </summary>
        public void ExitCounterAttack()
        {
            opponent.freeze = 0;
            ExitAttack();
        }

        /// <summary>
        /// Undoes what EnterSuperThrow set: the step counter and the shadow length, which was
        /// raised to double.MaxValue while airborne.
        /// </summary>
        public void ExitSuperThrow(int goalState)
        {
            attackState = 0;
            this.ShadowLength = 0;
            base.ExitThrow(0, goalState);
        }

        /// <summary>
        /// The throw voice line plays only for the ordinary forward and back throws; the super
        /// throw plays its own line in EnterSuperThrow.
        /// </summary>
        public override void EnterThrow(string anim, string opponentAnim, int oppNextState, float rate)
        {
            if (this.CurrentState == STATE_THROW_FORWARD || this.CurrentState == STATE_THROW_BACK)
            {
                PlaySFX(@"VO\Jiro_Throw", true);
            }
            base.EnterThrow(anim, opponentAnim, oppNextState, rate);
        }

        /// <summary>
        /// Both fighters are marked grounded 3 before the base throw starts, and the leap is set up
        /// afterwards. Negative Y speed sends Jiro upward (UpdateSuperThrow treats Position.Y at or
        /// past landingY with positive speed.Y as landing), and -2 * Side drifts him backward.
        /// </summary>
        public void EnterSuperThrow(string anim, string oppAnim, int oppNextState, float rate)
        {
            grounded = 3;
            opponent.grounded = 3;
            EnterThrow(anim, oppAnim, oppNextState, rate);
            attackState = 0;
            speed.Y = -9.5f;
            speed.X = (-2f) * Side;
            gravity = .4f;
            this.ShadowLength = double.MaxValue;

            PlaySFX(@"VO\Jiro_TerraTackle", true); 
        }

        /// <summary>
        /// The three generic win lines are always candidates. Shinji and Kazuo each add their own
        /// line plus the brother line, Klein adds one line, and any other opponent keeps the three.
        /// </summary>
        protected override void PlayWinVO()
        {

            List<String> taunts = new List<String>() { @"VO\Jiro_Win_A", @"VO\Jiro_Win_B", @"VO\Jiro_Win_C" };

            switch (this.opponent.ExtraParameters.CharIndex)
            {
                case BHCharSelect.SHINJI_INDEX:
                    taunts.Add(@"VO\Jiro_Win_Versus_Shinji");
                    taunts.Add(@"VO\Jiro_Win_Versus_Brother");
                    break;
                case BHCharSelect.KAZUO_INDEX:
                    taunts.Add(@"VO\Jiro_Win_Versus_Kazuo");
                    taunts.Add(@"VO\Jiro_Win_Versus_Brother");
                    break;
                case BHCharSelect.KLEIN_INDEX:
                    taunts.Add(@"VO\Jiro_Win_Versus_Klein");
                    break;
            }

            this.PlayRandomSFX(taunts, true);
        }

        //SUPER 1
        public void ExitSuperAppear()
        {
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[1]], BHSaveLoad.GameData.SFXVol * 0.01f, -1f, Match.DeterminePanning(ref this.Position));
            this.ExitAttack();
        }
        /// <summary>
        /// Always switches into the counter state and reports true, without checking any other
        /// condition.
        /// </summary>
        public override bool CheckForParry()
        {
            fsm.ChangeState(STATE_COUNTER_ENTER);
            return true;
        }

        /// <summary>
        /// attackState steps through the super throw. In step 0 Jiro is airborne: he holds
        /// animation frame 4 until he reaches landingY while falling, then stops, drops gravity and
        /// jumps to frame 5 at rate 2. Step 1 deals one 150-based hit that cannot kill. Step 2
        /// waits for frame 18 and deals a 180-based hit that can. Step 3 does nothing more.
        /// </summary>
        public void UpdateSuperThrow(int index)
        {
            UpdateThrow(index);
            switch (attackState)
            {
                case 0:
                    if (Position.Y >= this.landingY && speed.Y > 0)
                    {
                        speed.X = 0;
                        speed.Y = 0;
                        this.gravity = 0;
                        attackState = 1;
                        this.animTime = 0;
                        this.animCurrentFrame = 5;
                        this.animRate = 2f;
                    }
                    else if (this.animCurrentFrame > 3)
                    {
                        this.animCurrentFrame = 4;
                        this.animTime = 0;
                    }
                    break;
                case 1:
                    // Non-lethal first hit: for example, an opponent at 100 health facing 120
                    // damage is left at 1 instead of 0 or below.
                    if (opponent.Health - this.DetermineDamage(150, false) > 0)
                    {
                        opponent.Health -= this.DetermineDamage(150, false);
                    }
                    else opponent.Health = 1;
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["SLAM"], BHSaveLoad.GameData.SFXVol * 0.01f, -0.7f, Match.DeterminePanning(ref this.Position));
                    Match.TriggerParticleInCam("Dust", opponent.Position);
                    attackState = 2;
                    break;
                case 2:
                    if (this.animCurrentFrame == 18)
                    {
                        opponent.Health -= this.DetermineDamage(180, false);
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["SLAM"], BHSaveLoad.GameData.SFXVol * 0.01f, -0.8f, Match.DeterminePanning(ref this.Position));
                        Match.TriggerParticleInCam("Dust", opponent.Position);
                        attackState = 3;
                    }
                    break;
            }

            // Runs on every update of the super throw, so the achievement test repeats on each
            // update while the opponent's health is at or below zero.
            if (opponent.Health <= 0)
            {
                TestAchievement(7);
            }
        }

        /// <summary>
        /// Uses the base KO type, except that a KO during the super throw forces index 2.
        /// </summary>
        public override void SpecifyKOType(out int index, out BHFighterElement element)
        {
            base.SpecifyKOType(out index, out element);
            if (this.CurrentState == STATE_SUPER_SUCCESS)
            {
                index = 2;
            }
        }

        /// <summary>
        /// Returns Jiro to landingY, undoing the Y of -900 that UpdateSuperIntro set to move him
        /// off screen, and stops his drift before the appear state takes over.
        /// </summary>
        public void ExitSuperIntro()
        {
            boundingIndex = 0;
            speed.X = 0;
            this.Position.Y = landingY;
            this.ExitAttack();
        }
        

        /// <summary>
        /// Before frame 8, SFXState is reset to 0, so at frame 8 the sound and dust fire exactly
        /// once. From then on Jiro cannot be hit. From frame 11 he is placed at Y -900, and the
        /// held direction steers him: back gives -12 * Side, forward 12 * Side, and neither 6 *
        /// Side. For example, with Side 1 and forward held, his speed is 12.
        /// </summary>
        public void UpdateSuperIntro()
        {
            if (animCurrentFrame >= 8)
            {
                if (SFXState == 0) 
                {
                    SFXState++;
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[1]], BHSaveLoad.GameData.SFXVol * 0.01f, -1f, Match.DeterminePanning(ref this.Position));
                    Match.TriggerParticleInCam("Dust", this.Position);
                }
                canBeHit = false;
                if (animCurrentFrame >= 11)
                {
                    if (input.isBackDown())
                    {
                        speed.X = -12 * Side;
                    }
                    else if (input.isForwardDown())
                    {
                        speed.X = 12 * Side;
                    }
                    else speed.X = 6 * Side;
                    Position.Y = -900;
                    animRate = 1f;
                }
            }
            else SFXState = 0;
        }


        /// <summary>
        /// Dust is spawned where Jiro reappears, then the attack starts normally.
        /// </summary>
        public void EnterSuperAppearAttack(string animation, float rate, int nextState)
        {
            Match.TriggerParticleInCam("Dust", this.Position);
            EnterAttack(animation, rate, nextState);
        }

        /// <summary>
        /// SFXToggle flips on every entry, so the voice line plays on every other use. Zero speed
        /// and friction keep Jiro in place for the spike.
        /// </summary>
        public void EnterAntiAirSpike(string animation, float rate, int nextState)
        {
            if (SFXToggle)
            {
                PlaySFX(@"VO\Jiro_RockGeyser", true);
            }
            SFXToggle = !SFXToggle;
            speed.X = 0;
            friction = 0;
            EnterAttack(animation, rate, nextState);
        }

        public override void EnterStatusUp(string animation, float rate, float statusTimer)
        {
            PlaySFX(@"VO\Jiro_Status_Up", true);
            base.EnterStatusUp(animation, rate, statusTimer);
        }

        /// <summary>
        /// At frame 4 the spike is launched once, and attackState 1 blocks a repeat.
        /// AIOpponentCheck also reads that step as an active anti-air. The X offset ((-0.5 * Side)
        /// + 0.5) * 90 is 0 for Side 1 and 90 for Side -1, and the spike starts 167 above Jiro.
        /// </summary>
        public void UpdateAntiAirSpike(float rate, int atkState)
        {
            if (attackState == 0)
            {
                if (animCurrentFrame == 4)
                {
                    if (!projectileSpike.Active)
                    {
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[0]], BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref this.Position));
                        (projectileSpike as BHJiroAntiAir).Activate(Vector2.Subtract(Position, new Vector2((((-.5f * Side) + .5f) * 90), 167)), rate, atkState);
                        attackState = 1;
                    }
                }
            }
        }

        /// <summary>
        /// The speed and friction parameters shadow the fields, hence this.speed and this.friction.
        /// Each entry counts toward the two-smash limit. The particle name joins the side number,
        /// giving "Dash1" or "Dash-1".
        /// </summary>
        public void EnterForwardSmash(string animation, float rate, int nextState, float speed, float friction)
        {
            if (SFXToggle)
            {
                PlaySFX(@"VO\Jiro_LandslideSmash", true);
            }
            SFXToggle = !SFXToggle;
            smashCount++;
            EnterAttack(animation, rate, nextState);
            this.speed.X = speed * Side;
            this.friction = friction;
            Match.TriggerParticleInCam("Dash" + Side, Position);
        }
        /// <summary>
        /// The only place terrakinesisCount is cleared, so throws count toward its achievement
        /// across combos until a full reset.
        /// </summary>
        public override void Reset()
        {
            this.smashCount = 0;
            this.juggleCount = 0;
            this.terrakinesisCount = 0;
            base.Reset();
        }

        /// <summary>
        /// From frame 8, once the attack has passed step 1, a queued light or heavy punch cancels
        /// into the follow-up. Clearing the button queue stops the same press from being read
        /// again.
        /// </summary>
        public void UpdateForwardSmash(BHAttackParameters atk)
        {
            UpdateAttack(atk);

            if (animCurrentFrame >= 8 && attackState > 1)
            {
                if (input.testBtnQueue((int)(BHInputButtons.LPunch), 0)
                    || input.testBtnQueue((int)(BHInputButtons.HPunch), 0))
                {
                    fsm.ChangeState(STATE_FORWARD_SMASH_FOLLOW_UP);
                    input.cleanBtnQueue();
                }
            }
        }

        /// <summary>
        /// Zeroing smashCount lets a new smash chain start after the follow-up. An opponent who is
        /// falling or launched is made hittable again, but only while juggleCount is below 2, so at
        /// most two such re-hits happen before a counter reset.
        /// </summary>
        public void EnterForwardSmashFollowUp(string animation, float rate, int nextState)
        {
            if (SFXToggle)
            {
                PlaySFX(@"VO\Jiro_MountainUpper", true);
            }
            SFXToggle = !SFXToggle;
            this.smashCount = 0;
            if (juggleCount < 2)
            {
                if (opponent.fsm.State == STATE_FALLING
                    || opponent.fsm.State == STATE_HIT_LAUNCHED)
                {
                    opponent.canBeHit = true;
                    juggleCount++;
                }
            }
            EnterAttack(animation, rate, nextState);
        }


        public void ExitForwardSmash()
        {
            ExitAttack();
        }
        /// <summary>
        /// SideCheck runs first so Side is current before the spawn point and speed sign are
        /// computed. The X offset -99 * (0.5 * Side - 0.5) is 0 for Side 1 and 99 for Side -1, and
        /// the rock starts 105 above Jiro. The foreach casts every element to BHJiroProjectile, but
        /// entry from StandingSpecialCheck requires the rock (element 0) to be inactive, so the
        /// loop breaks at index 0. The rock-form sound after the loop plays even if nothing
        /// launched.
        /// </summary>
        public void EnterStartProjectile(string animation, float rate, float projSpeed)
        {
            if (SFXToggle)
            {
                PlaySFX(@"VO\Jiro_Terrakinesis", true);
            }
            SFXToggle = !SFXToggle;
            this.SideCheck();
            PlayAnimation(animation);
            animRate = rate;
            nextState = 100;
            attackState = 0;

            foreach (BHJiroProjectile i in this.Projectiles)
            {
                if (!i.Active)
                {
                    Vector2 position = Vector2.Subtract(Position, new Vector2(-99 * (.5f * Side - .5f), 105));
                    i.Activate(position, projSpeed * Side, animRate, fsm.State);
                    Match.TriggerParticleInCam("Jiro_Particle", this.Position + (Vector2.UnitX * Side * 50));
                    terrakinesisCount++;

                    //Achievement triggering
                    if (terrakinesisCount >= 20)
                        TestAchievement(8);

                    break;
                }
            }

            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[1]], BHSaveLoad.GameData.SFXVol * 0.01f, -1f, Match.DeterminePanning(ref this.Position));
        }

        /// <summary>
        /// Plays the ATK1 sound once at frame 12; attackState 1 keeps it from repeating while the
        /// frame holds.
        /// </summary>
        public void UpdateStartProjectile()
        {
            if (this.animCurrentFrame == 12)
            {
                if (attackState == 0)
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK1"], BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref this.Position));
                    attackState = 1;
                }
            }
        }

        /// <summary>
        /// Registered as the exit for both projectile states and does nothing.
        /// </summary>
        public void ExitStartProjectile()
        {

        }

        /// <summary>
        /// Checks run in fixed priority: super throw, then status-up (both need SuperToken and
        /// spend it), then anti-air spike, forward smash and rock projectile. The first match
        /// changes state, clears both input queues so the same input is not reused, and returns
        /// true. The spike and rock checks are skipped while their projectile is Active, and the
        /// smash check is skipped during any smash state or after two smashes.
        /// </summary>
        protected override bool StandingSpecialCheck()
        {
            
            if (SuperToken)
            {
                if (Input.testDirQueue(SUPER_MOVE_INPUT, true) &&
                    Input.testBtnQueue((int)BHInputButtons.Throw, 0))
                {
                    PlaySFX(@"VO\Jiro_Status_Up", true);
                    Match.activateSuper = (byte)this.FighterIndex;
                    fsm.ChangeState(STATE_SUPER_INTRO);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    SuperToken = false;
                    return true;
                }
                else if (Input.testDirQueue(BHMatchInput.Downx3,false) &&
                     Input.testBtnQueue((int)BHInputButtons.JAttack, 0))
                {

                    Match.activateSuper = (byte)this.FighterIndex;
                    fsm.ChangeState(STATE_STATUS_UP);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    SuperToken = false;
                    return true;

                }
            }


            if (!this.projectileSpike.Active && input.testDirQueue(BHMatchInput.Z_BACK[0], false))
            {
                if (Input.testBtnQueue((int)BHInputButtons.LKick, 0))
                {
                    fsm.ChangeState(STATE_ANTI_AIR_SPIKE_LIGHT);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    return true;
                }
                else if (Input.testBtnQueue((int)BHInputButtons.HKick, 0))
                {
                    fsm.ChangeState(STATE_ANTI_AIR_SPIKE_HEAVY);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    return true;
                }
            }

            if (fsm.State != STATE_FORWARD_SMASH_HEAVY
                    && fsm.State != STATE_FORWARD_SMASH_LIGHT
                    && fsm.State != STATE_FORWARD_SMASH_FOLLOW_UP
                    && smashCount < 2 && Input.testDirQueue(BHMatchInput.QCF, true))
            {
                if (Input.testBtnQueue((int)BHInputButtons.LPunch, 0))
                {
                    fsm.ChangeState(STATE_FORWARD_SMASH_LIGHT);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    return true;
                }
                else if (Input.testBtnQueue((int)BHInputButtons.HPunch, 0))
                {
                    fsm.ChangeState(STATE_FORWARD_SMASH_HEAVY);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    return true;
                }
            }

            

            if (!this.projectileRock.Active && Input.testDirQueue(BHMatchInput.QCB,true))
            {
                if (Input.testBtnQueue((int)BHInputButtons.LPunch, 0))
                {
                    fsm.ChangeState(STATE_START_PROJECTILE_LIGHT);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    return true;
                }
                else if (Input.testBtnQueue((int)BHInputButtons.HPunch, 0))
                {
                    fsm.ChangeState(STATE_START_PROJECTILE_HEAVY);
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    return true;
                }
            }
                
            

            return false;
        }

        /// <summary>
        /// Specials are tried first, and the base standing attacks are used only when no special
        /// fired.
        /// </summary>
        protected override bool StandingAttackCheck()
        {
            bool ret = StandingSpecialCheck();

            return ret ? ret : base.StandingAttackCheck();
        }

        /// <summary>
        /// Crouching uses the same special check, so specials can be started from a crouch before
        /// falling back to the base crouching attacks.
        /// </summary>
        protected override bool CrouchingAttackCheck()
        {
            bool ret = StandingSpecialCheck();

            return ret ? ret : base.CrouchingAttackCheck();
        }

        /// <summary>
        /// After the base check, each active projectile pulls the AI's danger point toward it,
        /// taking the minimum per axis. For example, projectiles at (300, 200) and (250, 260) with
        /// danger points (400, 400) give (250, 200). The switch then reports the active step
        /// (attackState 1) as a high, low or anti-air attack, and any other step as plain
        /// attacking. States not listed keep whatever inState the base assigned.
        /// </summary>
        public override void AIOpponentCheck(BHAIInput ai, ref BHAIOpponentState inState, bool assignDanger)
        {
            base.AIOpponentCheck(ai, ref inState, assignDanger);

            if (assignDanger)
            {
                foreach (BHProjectile i in Projectiles)
                {
                    if (i.Active)
                    {
                        ai.dangerPoints.X = Math.Min(ai.dangerPoints.X, i.Location.X);
                        ai.dangerPoints.Y = Math.Min(ai.dangerPoints.Y, i.Location.Y);
                    }
                }
            }

            switch (this.fsm.State)
            {
                case STATE_ANTI_AIR_SPIKE_LIGHT:
                case STATE_ANTI_AIR_SPIKE_HEAVY:
                    if (this.attackState == 1)
                    {
                        inState = BHAIOpponentState.AttackAA;
                    }
                    else inState = BHAIOpponentState.Attacking;
                    break;
                case STATE_ATK_STAND_LP:
                case STATE_ATK_STAND_HP:
                case STATE_ATK_STAND_HK:
                case STATE_ATK_CROUCH_LP:
                case STATE_ATK_CROUCH_HP:
                case STATE_FORWARD_SMASH_LIGHT:
                case STATE_FORWARD_SMASH_HEAVY:
                case STATE_FORWARD_SMASH_FOLLOW_UP:
                    if (this.attackState == 1)
                    {
                        inState = BHAIOpponentState.AttackHigh;
                    }
                    else inState = BHAIOpponentState.Attacking;
                    break;
                case STATE_START_PROJECTILE_LIGHT:
                case STATE_START_PROJECTILE_HEAVY:
                    inState = BHAIOpponentState.CreatingProjectile;
                    break;
                case STATE_SUPER_INTRO:
                case STATE_SUPER_APPEAR:
                case STATE_SUPER_SUCCESS:
                    inState = BHAIOpponentState.Throw;
                    break;
                case STATE_ATK_STAND_LK:
                case STATE_ATK_CROUCH_LK:
                case STATE_ATK_CROUCH_HK:
                    if (this.attackState == 1)
                    {
                        inState = BHAIOpponentState.AttackLow;
                    }
                    else inState = BHAIOpponentState.Attacking;
                    break;
            }
        }

        


    }
}
