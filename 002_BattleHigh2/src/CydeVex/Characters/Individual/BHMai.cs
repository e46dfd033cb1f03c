/*
 * Builds one fighter on top of BHFighterBase. The constructor loads the sound list, a single
 * projectile and a status component with super armor turned on. BuildFSM registers each numeric
 * state with the names of its enter, exit and update handlers, plus the animation arguments for
 * each. Every frame the standing and crouching attack checks first call StandingSpecialCheck,
 * which reads the queued directions and buttons to choose a super, anti-air, projectile or extend
 * state. The armor super pulls a launched opponent in and hands off to the spikes super. progProj
 * and threwProjectile carry projectile state between UpdateProj, ExitAttack and EnterWin.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;
using BattleHighLibrary.Characters;
using BattleHighLibraryTwo;
using BattleHighLibraryTwo.Input;
using BattleHighLibrary;
using ProjectMercury;
using CydeVex.Menu;

namespace CydeVex.Characters.Individual
{
    public class BHMai : BHFighterBase
    {
        /// <summary>
        /// State IDs for the special moves. Each light/heavy pair shares one animation in BuildFSM
        /// and differs only in its attack index, or for projectiles in speed and sound.
        /// </summary>
        const int STATE_ANTI_AIR_LIGHT = 8000;
        const int STATE_ANTI_AIR_HEAVY = 8001;
        const int STATE_EXTEND_LIGHT = 8010;
        const int STATE_EXTEND_HEAVY = 8011;
        /// <summary>
        /// STATE_PROJ is checked in AIOpponentCheck alongside the two projectile states that
        /// BuildFSM registers.
        /// </summary>
        const int STATE_PROJ = 8020;
        const int STATE_PROJ_LIGHT = 8021;
        const int STATE_PROJ_HEAVY = 8022;
        const int STATE_SUPER_ARMOR = 8030;
        const int STATE_SUPER_SPIKES = 8040;

        /// <summary>
        /// Compared with attackState in AIOpponentCheck; only while it matches does an attack count
        /// to the AI as a live high, low or anti-air threat.
        /// </summary>
        const int ATTACK_ACTIVE = 1;

        /// <summary>
        /// Copy of paletteRow taken after the base constructor has set it; Reset writes it back
        /// before calling base.Reset.
        /// </summary>
        int originalPaletteRow;

        /// <summary>
        /// Set on the first projectile launch and never cleared in this class, so it covers every
        /// launch since construction; EnterWin tests achievement 8 only while it is still false.
        /// </summary>
        bool threwProjectile;

        /// <summary>
        /// Stays 0 until the projectile fires during the current attack, then becomes 1, so later
        /// frames of the same animation cannot fire again; ExitAttack sets it back to 0.
        /// </summary>
        byte progProj;

        /// <summary>
        /// The one projectile object, reused for every throw; StandingSpecialCheck refuses
        /// projectile inputs while it is Active.
        /// </summary>
        BHMaiProjectile proj;

        public BHMai(Game game, BHFighterParameters parameters, BHFighterExtras extras, BHSpriteSheet spritesheet, Texture2D palTexture, int palIndex, int fighterIndex, BHMatchInput input) :
           base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
        {
            // Rejects any parameter set whose Name differs, by throwing before any setup runs.
            if (parameters.Name != "Mai")
            {
                throw new Exception("mai's parameters must be used for his character");
            }
            proj = new BHMaiProjectile(this);
            // Projectiles holds only proj, and AIOpponentCheck walks this array to mark danger
            // points for the AI.
            Projectiles = new BHProjectile[] { proj };

            BHMatch.LoadParticleAndStore(game, "Mai_Proj", "ProjPart_Mai");

            // Saved here because paletteRow can change during a match and must return to this
            // value on Reset.
            originalPaletteRow = paletteRow;

            // Handlers address sounds by position (6 KO, 13 and 17 damage, 19 throw, 22 interrupt
            // dash, 1 transformation), so inserting or reordering entries changes which sound each
            // handler plays.
            sfxList = new string[]
            {
                "Crystal",
                "Transformation",
                @"VO\Mai_AquakineticSpiral",
                @"VO\Mai_AquakineticSpiralAlt",
                @"VO\Mai_GlacialDagger",
                @"VO\Mai_GlacialDaggerAlt",
                @"VO\Mai_DeathScreams",
                @"VO\Mai_IcySpear",
                @"VO\Mai_IcySpearAlt",
                @"VO\Mai_TundraTantrumAlt",
                @"VO\Mai_ColdAsIce",
                @"VO\Mai_ColdAsIceAlt",
                @"VO\Mai_Bro_Taunt",
                @"VO\Mai_HeavyDamage",
                @"VO\Mai_HeavyKick",
                @"VO\Mai_HeavyPunch",
                @"VO\Mai_LightAttacks",
                @"VO\Mai_LightDamage",
                @"VO\Mai_Overhead",
                @"VO\Mai_Throw",
                @"VO\Mai_Win_Laugh_0",
                @"VO\Mai_Win_Laugh_1",
                @"VO\Mai_IntDash",
                @"VO\Mai_Show_Taunt",
                @"VO\Mai_Win_A",
                @"VO\Mai_Win_B",
                @"VO\Mai_Win_Shinji",
                @"VO\Mai_Win_Shinji_B",
                @"VO\Mai_Win_Khai"
            };

            _sfxKOString = sfxList[6];
            // Two damage tiers, each a one-entry array: tier 0 uses sfxList[17] and tier 1 uses
            // sfxList[13].
            _sfxDamage = new string[2][];
            _sfxDamage[0] = new string[] { sfxList[17] };
            _sfxDamage[1] = new string[] { sfxList[13] };

            // The defaults are copied into a local, superArmorOn is set on that copy, and the copy
            // goes to the status component with the given Vector4.
            FighterModifiers modifiers = FighterModifiers.Default;
            modifiers.superArmorOn = true;
            statusComponent = new BHStatusComponent(this, modifiers, new Vector4(0.1f, 0.2f, 0.5f, 0));

            AddSFX(game, "Mai");

            // Lists both super states for the base class's repeat test.
            nonRepeatTestList = new List<int>() { STATE_SUPER_ARMOR, STATE_SUPER_SPIKES };
        }
        protected override void CharUpdate(GameTime gameTime)
        {
            base.CharUpdate(gameTime);
            // Runs after the base update, so it sees this frame's state.
            UpdateSuperArmor();
        }
        private void UpdateSuperArmor()
        {
        }
        /// <summary>
        /// Each AddState takes a state ID, an enter handler name and its arguments, an exit handler
        /// name and its arguments, an update handler name, and extra values passed to the update
        /// handler. In attack entries the third enter argument is the state to return to: 100 is
        /// standing idle, 109 is crouch, and jump attacks pass -2.
        /// </summary>
        protected override void BuildFSM()
        {
            fsm.AddState(100, "EnterIdle", new object[] { "crys_stance", 1f }, "ExitIdle", null, "UpdateIdle");
            // State 99 reuses the idle animation with a freezing update and no exit handler;
            // BuildFSM starts the machine in this state.
            fsm.AddState(99, "EnterIdle", new object[] { "crys_stance", 1f }, "", null, "UpdateIdleFreeze");
            fsm.AddState(101, "EnterAdvance", new object[] { "crys_walk_forward", 1f }, "ExitWalk", null, "UpdateWalk");
            fsm.AddState(102, "EnterRetreat", new object[] { "crys_walk_backward", 1f }, "ExitWalk", null, "UpdateWalk");

            fsm.AddState(105, "EnterVerticalJump", new object[] { "crys_jump_up", 1.5f }, "", null, "UpdateJump", "crys_jump_down");
            fsm.AddState(106, "EnterAdvanceJump", new object[] { "crys_jump_forward", 1.5f }, "", null, "UpdateJump", "crys_jump_down");
            fsm.AddState(107, "EnterRetreatJump", new object[] { "crys_jump_backward", 1.5f }, "", null, "UpdateJump", "crys_jump_down");
            fsm.AddState(103, "EnterAdvanceDash", new object[] { "crys_dash_forward", 2f }, "", null, "UpdateDash");
            fsm.AddState(104, "EnterRetreatDash", new object[] { "crys_dash_backward", 2f }, "", null, "UpdateDash");
            // Negative IDs are the interrupt dashes, which get their own exit handler and a
            // falling animation.
            fsm.AddState(-103, "EnterIntAdvanceDash", new object[] { "crys_dash_forward", 2f }, "ExitIntDash", null, "UpdateIntDash", "crys_jump_down");
            fsm.AddState(-104, "EnterIntRetreatDash", new object[] { "crys_dash_backward", 2f }, "ExitIntDash", null, "UpdateIntDash", "crys_jump_down");

            fsm.AddState(109, "EnterCrouch", new object[] { "crys_crouch", 1f }, "", null, "UpdateCrouch");
            fsm.AddState(108, "EnterCrouchDown", new object[] { "crys_crouch_down", 2f }, "ExitCrouchTransition", null, "UpdateCrouch");
            fsm.AddState(110, "EnterCrouchUp", new object[] { "crys_crouch_up", 2f }, "ExitCrouchTransition", null, "StandingAttackCheck");
            fsm.AddState(124, "EnterAttack", new object[] { "crys_stand_LP", 3f, 100 }, "ExitAttack", null, "UpdateAttack", Parameters.GetAttackIndex(124));
            fsm.AddState(125, "EnterAttack", new object[] { "crys_stand_HP", 2f, 100 }, "ExitAttack", null, "UpdateAttack", Parameters.GetAttackIndex(125));
            fsm.AddState(126, "EnterAttack", new object[] { "crys_stand_LK", 5f, 100 }, "ExitAttack", null, "UpdateAttack", Parameters.GetAttackIndex(126));
            fsm.AddState(127, "EnterAttack", new object[] { "crys_stand_HK", 1.5f, 100 }, "ExitAttack", null, "UpdateAttack", Parameters.GetAttackIndex(127));

            fsm.AddState(132, "EnterAttack", new object[] { "crys_crouch_LP", 3f, 109 }, "ExitAttack", null, "UpdateAttack", Parameters.GetAttackIndex(132));
            fsm.AddState(134, "EnterAttack", new object[] { "crys_crouch_LK", 3f, 109 }, "ExitAttack", null, "UpdateAttack", Parameters.GetAttackIndex(134));
            fsm.AddState(133, "EnterAttack", new object[] { "crys_crouch_HP", 1.6f, 109 }, "ExitAttack", null, "UpdateAttack", Parameters.GetAttackIndex(133));
            fsm.AddState(135, "EnterAttack", new object[] { "crys_crouch_HK", 3f, 109 }, "ExitAttack", null, "UpdateAttack", Parameters.GetAttackIndex(135));

            fsm.AddState(131, "EnterAttack", new object[] { "crys_jump_HK", 3f, -2 }, "ExitAttack", null, "UpdateJumpAttack", Parameters.GetAttackIndex(131));
            fsm.AddState(130, "EnterAttack", new object[] { "crys_jump_LK", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", Parameters.GetAttackIndex(130));
            fsm.AddState(128, "EnterAttack", new object[] { "crys_jump_LP", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", Parameters.GetAttackIndex(128));
            fsm.AddState(129, "EnterAttack", new object[] { "crys_jump_HP", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", Parameters.GetAttackIndex(129));

            fsm.AddState(STATE_ANTI_AIR_LIGHT, "EnterAttack", new object[] { "crys_anti_air", 2f, 100 }, "ExitAttack", null, "UpdateAntiAir", Parameters.GetAttackIndex(STATE_ANTI_AIR_LIGHT));
            fsm.AddState(STATE_ANTI_AIR_HEAVY, "EnterAttack", new object[] { "crys_anti_air", 2f, 100 }, "ExitAttack", null, "UpdateAntiAir", Parameters.GetAttackIndex(STATE_ANTI_AIR_HEAVY));

            fsm.AddState(STATE_EXTEND_LIGHT, "EnterAttack", new object[] { "crys_extend_punch", 2f, 100 }, "ExitAttack", null, "UpdateAttack", Parameters.GetAttackIndex(STATE_EXTEND_LIGHT));
            fsm.AddState(STATE_EXTEND_HEAVY, "EnterAttack", new object[] { "crys_extend_punch", 2f, 100 }, "ExitAttack", null, "UpdateAttack", Parameters.GetAttackIndex(STATE_EXTEND_HEAVY));
            // The projectile states pass their own ID and a light flag, not an attack index;
            // UpdateProj receives these as stateID and light.
            fsm.AddState(STATE_PROJ_LIGHT, "EnterAttack", new object[] { "crys_projectile", 2f, 100 }, "ExitAttack", null, "UpdateProj", STATE_PROJ_LIGHT, true);
            fsm.AddState(STATE_PROJ_HEAVY, "EnterAttack", new object[] { "crys_projectile", 2f, 100 }, "ExitAttack", null, "UpdateProj", STATE_PROJ_HEAVY, false);

            fsm.AddState(STATE_SUPER_ARMOR, "EnterSuperAttack", new object[] { "crys_super_armor", 2.5f, 100 }, "ExitArmorForm", null, "UpdateArmorForm", Parameters.GetAttackIndex(STATE_SUPER_ARMOR));
            fsm.AddState(STATE_SUPER_SPIKES, "EnterSuperSpikes", new object[] { "crys_wake_up", 2f, 100 }, "ExitSuperSpikes", null, "UpdateSuperSpikes", Parameters.GetAttackIndex(STATE_SUPER_SPIKES));

            fsm.AddState(112, "EnterBlock", new object[] { "crys_stand_guard_hit", 100 }, "ExitBlock", null, "UpdateBlock", "crys_stand_guard_hit", "crys_crouch_guard_hit");
            fsm.AddState(113, "EnterBlock", new object[] { "crys_crouch_guard_hit", 109 }, "ExitBlock", null, "UpdateBlock", "crys_stand_guard_hit", "crys_crouch_guard_hit");
            fsm.AddState(121, "EnterHitAir", new object[] { "crys_hit_jump_down" }, "");
            fsm.AddState(119, "EnterHitGround", new object[] { "crys_hit_crouch", "crys_hit_crouch", 109 }, "ExitHit");
            fsm.AddState(115, "EnterHitGround", new object[] { "crys_hit_high", "crys_hit_low", 100 }, "ExitHit");
            fsm.AddState(143, "EnterRecover", new object[] { 100 }, "");
            fsm.AddState(144, "EnterRecover", new object[] { 109 }, "");
            fsm.AddState(145, "EnterAirRecover", new object[] { "crys_jump_down" }, "", null, "UpdateJump", "crys_jump_down");
            fsm.AddState(118, "EnterTrip", new object[] { "crys_fall_sweep", 3f }, "");
            fsm.AddState(146, "EnterFallLand", new object[] { "crys_slam", 2.5f }, "");
            fsm.AddState(147, "EnterFall", new object[] { "crys_fall_jump", 2f }, "", null, "UpdateFall");
            fsm.AddState(140, "EnterGetUp", new object[] { "crys_getup", 2f }, "ExitGetUp", null, "UpdateGetUp");
            fsm.AddState(122, "EnterLaunch", new object[] { "crys_hit_launch", 2.5f }, "", null, "UpdateFall");

            // The throw whiff in state 136 takes attack index 148, and the overhead in state 151
            // takes index 150, so these entries do not match their own state IDs.
            fsm.AddState(136, "EnterAttack", new object[] { "crys_throw_whiff", 2.25f, 100 }, "ExitAttack", null, "UpdateAttack", Parameters.GetAttackIndex(148));

            // Throw states pass the opponent's animation and 146 (the fall-land state) as the
            // opponent's next state; the exit arguments are 50f and 146.
            fsm.AddState(160, "EnterThrow", new object[] { "crys_throw_front", "jiro_throw_front_fall", 146, 2f }, "ExitThrow", new object[] { 50f, 146 }, "UpdateThrow", 160);
            fsm.AddState(161, "EnterThrow", new object[] { "crys_throw_back", "jiro_throw_back_fall", 146, 2f }, "ExitThrow", new object[] { 50f, 146 }, "UpdateThrow", 161);
            fsm.AddState(170, "EnterBeingThrown", (object[])null, "ExitBeingThrown");

            fsm.AddState(142, "EnterLieDown", new object[] { "crys_knock_out" }, "ExitLieDown", null, "UpdateLieDown");
            fsm.AddState(123, "EnterFallBack", new object[] { "crys_fall_stand", 1f }, "", null, "UpdateFallBack");
            fsm.AddState(139, "EnterWin", new object[] { "crys_win_pose", 1f, "crys_jump_down" }, "", null, "UpdateWin", "crys_win_pose");
            fsm.AddState(151, "EnterOverhead", new object[] { "crys_overhead", 2f, 109 }, "ExitAttack", null, "UpdateOverhead", Parameters.GetAttackIndex(150));

            fsm.AddState(190, "EnterStatusUp", new object[] { "crys_win_pose", 1f, 10f }, "ExitStatusUp", null, "UpdateStatusUp");

            fsm.ChangeState(99);

            // Ten 1x1 boxes parked at int.MinValue, so until they are repositioned they cannot
            // overlap anything near the playing area.
            attackBoxes = new Rectangle[]
            {
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
                new Rectangle(int.MinValue, int.MinValue, 1, 1),
            };
        }
        /// <summary>
        /// Undoes the super's side effects: shadow length goes back to 0, and canBeHit is restored
        /// after UpdateArmorForm turned it off during the transformation frames.
        /// </summary>
        public void ExitArmorForm()
        {
            ShadowLength = 0.0f;
            canBeHit = true;
        }
        public override void EnterThrow(string anim, string opponentAnim, int oppNextState, float rate)
        {
            // The throw voice line plays before the base sets up the throw.
            PlaySFX(sfxList[19], true);
            base.EnterThrow(anim, opponentAnim, oppNextState, rate);
        }
        /// <summary>
        /// If the opponent is in the launch state (122) or the fall state (147), it is made
        /// hittable so the super can connect. Then the sound plays, the shadow is stretched to
        /// 1000, and base.EnterAttack runs.
        /// </summary>
        public void EnterSuperAttack(string anim, float rate, int nextState)
        {
            if (opponent.fsm.State == 122 || opponent.fsm.State == 147)
            {
                opponent.canBeHit = true;
            }
            PlaySFX(sfxList[9], true);
            ShadowLength = 1000.0f;
            base.EnterAttack(anim, rate, nextState);
        }
        public override void EnterIntRetreatDash(string backDashAnim, float rate)
        {
            // The interrupt dash voice line plays before the base dash logic runs.
            PlaySFX(sfxList[22], true);
            base.EnterIntRetreatDash(backDashAnim, rate);
        }
        /// <summary>
        /// Builds four voice candidates. For three opponents the last one added, sfxList[12], is
        /// removed: Count is 4, so RemoveAt(3) drops it and the pick comes from entries 10, 11 and
        /// 23.
        /// </summary>
        public override void EnterStatusUp(string animation, float rate, float statusTimer)
        {
            List<string> voiceChoices = new List<string>();
            voiceChoices.Add(sfxList[10]);
            voiceChoices.Add(sfxList[11]);
            voiceChoices.Add(sfxList[23]);
            voiceChoices.Add(sfxList[12]);

            switch (opponent.ExtraParameters.CharIndex)
            {
                case BHCharSelect.ARVID_INDEX:
                case BHCharSelect.MICHELLE_INDEX:
                case BHCharSelect.JIRO_INDEX:
                    voiceChoices.RemoveAt(voiceChoices.Count - 1);
                    break;
            }

            PlaySFX(BHRoot.random.RandomChoiceFromList(voiceChoices), true);

            base.EnterStatusUp(animation, rate, statusTimer);
        }
        /// <summary>
        /// Runs each frame of the armor super. On frames 4 through 14 the fighter cannot be hit,
        /// and the transformation sound plays once, guarded by SFXState. When attackState reaches 3
        /// against a launched, falling or falling-back opponent, base.UpdateAttack is skipped for
        /// that frame. The opponent is pulled horizontally by one sixtieth of the gap; for example
        /// a gap of 120 gives speed.X of 2. If the opponent is descending (speed.Y &gt; 0) and less
        /// than 225 units above this fighter, the state switches to the spikes super. Otherwise,
        /// past frame 10 the animation loops back to frame 7 and holds.
        /// </summary>
        public void UpdateArmorForm(BHAttackParameters atk)
        {
            if (animCurrentFrame >= 4 && animCurrentFrame < 15)
            {
                if (SFXState == 0)
                {
                    SFXState = 1;
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[1]], BHSaveLoad.GameData.SFXVol * .01f, -0f, Match.DeterminePanning(ref Position));
                }
                canBeHit = false;
            }
            Console.WriteLine(opponent.CurrentState);
            if (attackState == 3)
            {
                if (opponent.CurrentState == 147 || opponent.CurrentState == 122 || opponent.CurrentState == 123)
                {
                    opponent.speed.X = (Position.X - opponent.Position.X) / 60.0f;
                    if (opponent.Position.Y > Position.Y - 225 && opponent.speed.Y > 0)
                    {
                        fsm.ChangeState(STATE_SUPER_SPIKES);
                        return;
                    }
                    else if (animCurrentFrame > 10)
                    {
                        animCurrentFrame = 7;
                        return;
                    }
                    return;
                }
            }
            base.UpdateAttack(atk);
        }
        /// <summary>
        /// Whatever KO type the base chose, KOs during either super use index 2; the element is
        /// left as the base set it.
        /// </summary>
        public override void SpecifyKOType(out int index, out BHFighterElement element)
        {
            base.SpecifyKOType(out index, out element);

            if (CurrentState == STATE_SUPER_ARMOR || CurrentState == STATE_SUPER_SPIKES)
            {
                index = 2;
            }
        }
        /// <summary>
        /// Checks moves in priority order: supers first (only with SuperToken), then anti-air, then
        /// quarter-circle-back specials. Every accepted move clears both input queues, so the same
        /// motion cannot fire again next frame, and returns true so the caller skips normal
        /// attacks.
        /// </summary>
        protected override bool StandingSpecialCheck()
        {
            if (SuperToken)
            {
                // A QCB_HCF motion with either kick starts the armor super. Match.activateSuper
                // records which fighter triggered it, and the token is spent.
                if (input.testDirQueue(BHMatchInput.QCB_HCF, true))
                {
                    if (input.testBtnQueue((int)BHInputButtons.LKick, 0) || input.testBtnQueue((int)BHInputButtons.HKick, 0))
                    {
                        BHFighterBase.Match.activateSuper = (byte)FighterIndex;
                        fsm.ChangeState(STATE_SUPER_ARMOR);
                        input.cleanBtnQueue();
                        input.cleanDirQueue();
                        SuperToken = false;
                        return true;
                    }
                }
                else if (input.testDirQueue(BHMatchInput.Downx3, false) && input.testBtnQueue((int)BHInputButtons.JAttack, 0))
                {
                    BHFighterBase.Match.activateSuper = (byte)FighterIndex;
                    fsm.ChangeState(190);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    SuperToken = false;
                    return true;
                }
            }
            // Forward motion with light or heavy punch starts an anti-air. This is refused while
            // already in an anti-air state, so the move cannot restart itself mid-animation.
            if (fsm.State != STATE_ANTI_AIR_LIGHT && fsm.State != STATE_ANTI_AIR_HEAVY && input.testDirQueue(BHMatchInput.Z_FORWARD[0], false))
            {
                if (input.testBtnQueue((int)BHInputButtons.LPunch, 0))
                {
                    fsm.ChangeState(STATE_ANTI_AIR_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue((int)BHInputButtons.HPunch, 0))
                {
                    fsm.ChangeState(STATE_ANTI_AIR_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }
            // A QCB punch throws the projectile only when none is active and no anti-air is
            // running. A QCB kick starts an extend punch, which cannot chain from another extend.
            if (input.testDirQueue(BHMatchInput.QCB, true))
            {
                if (input.testBtnQueue((int)BHInputButtons.LPunch, 0) && !proj.Active && fsm.State != STATE_ANTI_AIR_LIGHT && fsm.State != STATE_ANTI_AIR_HEAVY)
                {
                    fsm.ChangeState(STATE_PROJ_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue((int)BHInputButtons.HPunch, 0) && !proj.Active && fsm.State != STATE_ANTI_AIR_LIGHT && fsm.State != STATE_ANTI_AIR_HEAVY)
                {
                    fsm.ChangeState(STATE_PROJ_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue((int)BHInputButtons.LKick, 0) && fsm.State != STATE_EXTEND_LIGHT && fsm.State != STATE_EXTEND_HEAVY)
                {
                    fsm.ChangeState(STATE_EXTEND_LIGHT);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
                else if (input.testBtnQueue((int)BHInputButtons.HKick, 0) && fsm.State != STATE_EXTEND_LIGHT && fsm.State != STATE_EXTEND_HEAVY)
                {
                    fsm.ChangeState(STATE_EXTEND_HEAVY);
                    input.cleanBtnQueue();
                    input.cleanDirQueue();
                    return true;
                }
            }
            return false;
        }
        public override void Reset()
        {
            paletteRow = originalPaletteRow;
            base.Reset();
        }
        /// <summary>
        /// Fires once per attack on the first frame at or past 6. The projectile spawns at topLeft
        /// plus (22*Side, 15) and moves at 4*Side when light or 6*Side when heavy. For example, a
        /// heavy throw with Side -1 spawns 22 units left and moves at -6. The transformation sound
        /// gets 1.0 or 0.75 in its fourth argument. The voice line plays only on every other throw,
        /// because SFXToggle flips after each one.
        /// </summary>
        public void UpdateProj(int stateID, bool light)
        {
            if (animCurrentFrame >= 6 && progProj == 0)
            {
                threwProjectile = true;
                proj.Activate(topLeft + new Vector2(22 * Side, 15), light ? 4 * Side : 6 * Side, light ? STATE_PROJ_LIGHT : STATE_PROJ_HEAVY, Side);
                progProj++;
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[1]], BHSaveLoad.GameData.SFXVol * .01f, light ? 1.0f : 0.75f, Match.DeterminePanning(ref Position));
                if (SFXToggle)
                    PlaySFX(BHRoot.random.RandChoiceFromArray<string>(new string[] { sfxList[2], sfxList[3] }), true);
                SFXToggle = !SFXToggle;
            }
        }
        /// <summary>
        /// Mirrors EnterSuperAttack with a different sound: it makes a launched or falling opponent
        /// hittable, stretches the shadow, then enters the attack.
        /// </summary>
        public void EnterSuperSpikes(string animation, float rate, int nextState)
        {
            if (opponent.fsm.State == 147 || opponent.fsm.State == 122)
            {
                opponent.canBeHit = true;
            }
            PlaySFX(sfxList[21], true);
            ShadowLength = 1000.0f;
            base.EnterAttack(animation, rate, nextState);
        }
        public void ExitSuperSpikes()
        {
            // Shadow is reset before base.ExitAttack so the super's long shadow does not carry
            // into the next state.
            ShadowLength = 0.0f;
            base.ExitAttack();
        }
        /// <summary>
        /// Three general win lines, plus extra candidates for two specific opponents; one is picked
        /// at random from the combined list.
        /// </summary>
        protected override void PlayWinVO()
        {
            List<string> choices = new List<string>()
            {
                sfxList[20],
                sfxList[24],
                sfxList[25]
            };

            switch (opponent.ExtraParameters.CharIndex)
            {
                case BHCharSelect.SHINJI_INDEX:
                    choices.Add(sfxList[26]);
                    choices.Add(sfxList[27]);
                    break;
                case BHCharSelect.KHAI_INDEX:
                    choices.Add(sfxList[28]);
                    break;
            }

            PlaySFX(BHRoot.random.RandomChoiceFromList(choices), true);
        }
        /// <summary>
        /// Achievement 7 is tested when the status component is active at the win, and achievement
        /// 8 when no projectile was ever thrown.
        /// </summary>
        public override void EnterWin(string anim, float rate, string animJump)
        {
            if (statusComponent.active)
            {
                TestAchievement(7);
            }
            if (!threwProjectile)
            {
                TestAchievement(8);
            }
            base.EnterWin(anim, rate, animJump);
        }
        /// <summary>
        /// Runs the normal attack update first. Each time attackState reaches 3, both fighters
        /// freeze for 0.152, and attackState is set to 0 so the freeze applies once per hit. A
        /// launched or falling opponent stays hittable for the next hit.
        /// </summary>
        public void UpdateSuperSpikes(BHAttackParameters atk)
        {
            UpdateAttack(atk);
            if (attackState == 3)
            {
                freeze = 0.152f;
                opponent.freeze = 0.152f;
                attackState = 0;
                if (opponent.fsm.State == 147 || opponent.fsm.State == 122)
                {
                    opponent.canBeHit = true;
                }
            }
        }
        public void UpdateAntiAir(BHAttackParameters atk)
        {
            base.UpdateAttack(atk);
        }
        public override void ExitAttack()
        {
            // Every attack state registered here exits through this method, so clearing progProj
            // lets the next projectile state fire again.
            progProj = 0;
            base.ExitAttack();
        }
        /// <summary>
        /// Specials are checked before normal attacks, so a valid special motion takes priority
        /// over a button-only attack.
        /// </summary>
        protected override bool StandingAttackCheck()
        {
            if (StandingSpecialCheck())
            {
                return true;
            }
            return base.StandingAttackCheck();
        }
        /// <summary>
        /// Uses the same standing special list, so every special listed there can also start from a
        /// crouch.
        /// </summary>
        protected override bool CrouchingAttackCheck()
        {
            if (StandingSpecialCheck())
            {
                return true;
            }
            return base.CrouchingAttackCheck();
        }
        public override void ResetComboCounter()
        {
            // The combo check runs with 8 and 8 before base.ResetComboCounter, so it sees the
            // counter as it stands.
            CheckComboCounter(8, 8);
            base.ResetComboCounter();
        }
        /// <summary>
        /// Base classification runs first. When danger is assigned, each active projectile lowers
        /// the AI's danger point to the smaller X and Y of its location. The current state then
        /// overrides inState: active frames count as high, low or anti-air attacks and other frames
        /// as Attacking, while projectile states always count as CreatingProjectile. States not
        /// listed keep the base's result.
        /// </summary>
        public override void AIOpponentCheck(BHAIInput ai, ref BHAIOpponentState inState, bool assignDanger)
        {
            base.AIOpponentCheck(ai, ref inState, assignDanger);

            if (assignDanger)
            {
                foreach (BHProjectile p in Projectiles)
                {
                    if (p.Active)
                    {
                        ai.dangerPoints.X = Math.Min(ai.dangerPoints.X, p.Location.X);
                        ai.dangerPoints.Y = Math.Min(ai.dangerPoints.Y, p.Location.Y);
                    }
                }
            }
            switch (fsm.State)
            {
                case 124:
                case 127:
                case 125:
                case 132:
                case 133:
                case STATE_EXTEND_LIGHT:
                case STATE_EXTEND_HEAVY:
                    if (attackState == ATTACK_ACTIVE)
                    {
                        inState = BHAIOpponentState.AttackHigh;
                    }
                    else
                    {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case 126:
                case 134:
                case 135:
                    if (attackState == ATTACK_ACTIVE)
                    {
                        inState = BHAIOpponentState.AttackLow;
                    }
                    else
                    {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case STATE_ANTI_AIR_LIGHT:
                case STATE_ANTI_AIR_HEAVY:
                    if (attackState == ATTACK_ACTIVE)
                    {
                        inState = BHAIOpponentState.AttackAA;
                    }
                    else
                    {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case STATE_PROJ_LIGHT:
                case STATE_PROJ_HEAVY:
                case STATE_PROJ:
                    inState = BHAIOpponentState.CreatingProjectile;
                    break;
                case STATE_SUPER_SPIKES:
                case STATE_SUPER_ARMOR:
                    if (attackState == ATTACK_ACTIVE)
                    {
                        inState = BHAIOpponentState.AttackHigh;
                    }
                    else
                    {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;
            }
        }
        internal override void AIUpdate(List<string> aiDecisions, BHAIInput ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            base.AIUpdate(aiDecisions, ai, fakeInput, gameTime);
        }
    }
}
