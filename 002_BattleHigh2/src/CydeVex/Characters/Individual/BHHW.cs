/*
 * Defines the fighter "HW": his constructor stat modifiers and voice lines, his state machine
 * table, and the special moves he can cancel into. BuildFSM registers each state id with its
 * enter, exit and update handlers and their argument arrays; the handlers below then drive each
 * move from animation frames. The byte fields progAntiAir, progLowDash, progBuster and
 * progSuperBuster track how far a move has run. ExitAttack zeroes them, so every new entry starts
 * at step 0. StandingSpecialCheck reads the input queues and picks the special; the standing,
 * crouching and crouch-heavy-punch checks all route through it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary;
using BattleHighLibrary.Characters;
using BattleHighLibrary.Animation;
using BattleHighLibraryTwo;
using BattleHighLibraryTwo.Input;

namespace CydeVex.Characters.Individual {
	public class BHHW : BHFighterBase {
		
		/// <summary>
		/// State ids for the special moves. Each id is also the key passed to
		/// Parameters.GetAttackIndex for that move's hit data. The intro states chain into the
		/// matching buster state.
		/// </summary>
		private const int STATE_ANTI_AIR_LIGHT = 5000;
		private const int STATE_ANTI_AIR_HEAVY = 5001;
		private const int STATE_LOW_DASH_LIGHT = 5010;
		private const int STATE_LOW_DASH_HEAVY = 5011;
		private const int STATE_DASH_FOLLOW_UP = 5020;
		private const int STATE_BUSTER_INTRO_LIGHT = 5028;
		private const int STATE_BUSTER_INTRO_HEAVY = 5029;
		private const int STATE_BUSTER_LIGHT = 5030;
		private const int STATE_BUSTER_HEAVY = 5031;
		private const int STATE_SUPER_BUSTER = 5040;
		private const int STATE_BUSTER_INTRO = 5100;
		private const int STATE_SUPER_BUSTER_INTRO = 5101;
		/// <summary>
		/// Step counters for the multi-phase moves, advanced by their Update handlers and reset to
		/// 0 in ExitAttack.
		/// </summary>
		private byte progAntiAir;
		private byte progLowDash;
		private byte progBuster;
		private byte progSuperBuster;
		/// <summary>
		/// Counts low dashes started by this instance. It never resets here, so every dash from the
		/// 25th on calls TestAchievement(8).
		/// </summary>
		private int achDashCount;
		/// <summary>
		/// Lets the forward throw's hit effect fire once per throw; EnterThrow resets it.
		/// </summary>
		private byte forwardThrowProg;

		public BHHW(Game game, BHFighterParameters parameters, BHFighterExtras extras, BHSpriteSheet spritesheet, Texture2D palTexture,
			int palIndex, int fighterIndex, BHMatchInput input) : base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input) {
			
			// The fighter refuses any other character's parameter set and throws before loading
			// sounds or building the status component.
			if(parameters.Name != "HW") {
				throw new Exception("hw's parameters must be used for his character");
			}

			// The status modifiers double chip damage, scale attacks by 1.5 and turn off blocking.
			// They are handed to the BHStatusComponent below.
			FighterModifiers fm = FighterModifiers.Default;

			fm.atkChipMultiplier = 2;
			fm.atkMultiplier = 1.5f;
			fm.canBlock = false;

			sfxList = new string[] {"VO\\HW_BlazingDash","VO\\HW_BlazingPunch","VO\\HW_DamHeavyA","VO\\HW_DamHeavyB","VO\\HW_DamLightA","VO\\HW_DamLightB","VO\\HW_DeathScream",
			"VO\\HW_ExplodingPunch","VO\\HW_HeavyA","VO\\HW_HeavyB","VO\\HW_LightA","VO\\HW_LightB","VO\\HW_Status","VO\\HW_Super","VO\\HW_Throw",
			"VO\\HW_Uppercut","VO\\HW_WinA","VO\\HW_WinB","VO\\HW_WinC","VO\\HW_WinD","VO\\HW_Win_Versus_Jada","VO\\HW_Win_Versus_Ryken","VO\\HW_Win_Versus_Shinji",
			"HWExplosion"};

			// Damage voice pools: index 0 holds the two light-hit lines and index 1 the two
			// heavy-hit lines.
			_sfxDamage = new string[][] { new string[] { "VO\\HW_DamLightA", "VO\\HW_DamLightB" }, new string[] { "VO\\HW_DamHeavyA", "VO\\HW_DamHeavyB" } };
			_sfxKOString = "VO\\HW_DeathScream";
			AddSFX(game, "HW");

			statusComponent = new BHStatusComponent(this, fm, new Vector4(0.8f, 0, 0, 0));

			// Attack ids 5041 to 5043 are the later hits of the super buster, listed here
			// alongside 5040 in its BuildFSM entry.
			this.nonRepeatTestList = new List<int>() { 5041, 5042, 5043 };
		}

		/// <summary>
		/// Picks a random win line from the four generic ones. An extra line joins the pool when
		/// the opponent's CharIndex is 1, 5 or 11, so against those three it is one of five
		/// choices.
		/// </summary>
		protected override void PlayWinVO() {
			List<string> list = new List<string>() { "VO\\HW_WinA", "VO\\HW_WinB",
				"VO\\HW_WinC","VO\\HW_WinD" };
			switch(opponent.ExtraParameters.CharIndex) {
				case 1:
					list.Add("VO\\HW_Win_Versus_Shinji");
					break;
				case 5:
					list.Add("VO\\HW_Win_Versus_Ryken");
					break;
				case 11:
					list.Add("VO\\HW_Win_Versus_Jada");
					break;
			}

			this.PlayRandomSFX(list, true);
		}

		/// <summary>
		/// AddState takes the state id, the enter handler name and its arguments, the exit handler
		/// and its arguments, the update handler, and the update arguments. For EnterAttack the
		/// arguments are animation, rate and a state id: 100 for standing moves, 109 for crouching
		/// ones, -2 for jumping ones.
		/// </summary>
		protected override void BuildFSM() {
			this.fsm.AddState(100, "EnterIdle", new object[] { "hw_stance", 1f }, "ExitIdle", null, "UpdateIdle");
			this.fsm.AddState(99, "EnterIdle", new object[] { "hw_stance", 1f }, "", null, "UpdateIdleFreeze");
			this.fsm.AddState(101, "EnterAdvance", new object[] { "hw_walk_forward", 1f }, "ExitWalk", null, "UpdateWalk");
			this.fsm.AddState(102, "EnterRetreat", new object[] { "hw_walk_backward", 1.15f }, "ExitWalk", null, "UpdateWalk");
			this.fsm.AddState(105, "EnterVerticalJump", new object[] { "hw_jump_up", 1.5f }, "", null, "UpdateJump", new object[] { "hw_jump_down" });
			this.fsm.AddState(106, "EnterAdvanceJump", new object[] { "hw_jump_forward", 1.5f }, "", null, "UpdateJump", new object[] { "hw_jump_down" });
			this.fsm.AddState(107, "EnterRetreatJump", new object[] { "hw_jump_backward", 1.5f }, "", null, "UpdateJump", new object[] { "hw_jump_down" });
			this.fsm.AddState(103, "EnterAdvanceDash", new object[] { "hw_dash_forward", 2f }, "", null, "UpdateDash");
			this.fsm.AddState(104, "EnterRetreatDash", new object[] { "hw_dash_backward", 2f }, "", null, "UpdateDash");
			this.fsm.AddState(-103, "EnterIntAdvanceDash", new object[] { "hw_dash_forward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "hw_jump_down" });
			this.fsm.AddState(-104, "EnterIntRetreatDash", new object[] { "hw_dash_backward", 2f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "hw_jump_down" });
			this.fsm.AddState(109, "EnterCrouch", new object[] { "hw_crouch", 1f }, "", null, "UpdateCrouch");
			this.fsm.AddState(108, "EnterCrouchDown", new object[] { "hw_crouch_down", 2f }, "ExitCrouchTransition", null, "UpdateCrouch");
			this.fsm.AddState(110, "EnterCrouchUp", new object[] { "hw_crouch_up", 2f }, "ExitCrouchTransition", null, "UpdateIdle");

			this.fsm.AddState(124, "EnterAttack", new object[] { "hw_stand_LP1", 3f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { this.Parameters.GetAttackIndex(124) });
			this.fsm.AddState(125, "EnterAttack", new object[] { "hw_stand_HP", 2.25f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { this.Parameters.GetAttackIndex(125) });
			this.fsm.AddState(126, "EnterAttack", new object[] { "hw_stand_LK1", 3.2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { this.Parameters.GetAttackIndex(126) });
			this.fsm.AddState(127, "EnterAttack", new object[] { "hw_stand_HK", 2.75f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { this.Parameters.GetAttackIndex(127) });
			this.fsm.AddState(132, "EnterAttack", new object[] { "hw_crouch_LP", 3f, 109 }, "ExitAttack", null, "UpdateAttack", new object[1] { this.Parameters.GetAttackIndex(132) });
			this.fsm.AddState(134, "EnterAttack", new object[] { "hw_crouch_LK", 3f, 109 }, "ExitAttack", null, "UpdateAttack", new object[1] { this.Parameters.GetAttackIndex(134) });
			this.fsm.AddState(133, "EnterAttack", new object[] { "hw_crouch_HP", 1.86f, 109 }, "ExitAttack", null, "UpdateCrouchHP", new object[1] { this.Parameters.GetAttackIndex(133) });
			this.fsm.AddState(135, "EnterAttack", new object[] { "hw_crouch_HK", 2.5f, 109 }, "ExitAttack", null, "UpdateAttack", new object[1] { this.Parameters.GetAttackIndex(135) });
			this.fsm.AddState(131, "EnterAttack", new object[] { "hw_jump_LK", 3f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[1] { this.Parameters.GetAttackIndex(131) });
			this.fsm.AddState(130, "EnterAttack", new object[] { "hw_jump_HK", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[1] { this.Parameters.GetAttackIndex(130) });
			this.fsm.AddState(128, "EnterAttack", new object[] { "hw_jump_LP", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[1] { this.Parameters.GetAttackIndex(128) });
			this.fsm.AddState(129, "EnterAttack", new object[] { "hw_jump_HP", 2f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[1] { this.Parameters.GetAttackIndex(129) });
			// The anti-air entries share one animation; the bool tells UpdateAntiAir which launch
			// speed and recovery rate to use.
			this.fsm.AddState(STATE_ANTI_AIR_LIGHT, "EnterAttack", new object[] { "hw_anti_air", 3f,100 }, "ExitAttack", null, "UpdateAntiAir", new object[] { true, this.Parameters.GetAttackIndex(STATE_ANTI_AIR_LIGHT) });
			this.fsm.AddState(STATE_ANTI_AIR_HEAVY, "EnterAttack", new object[] { "hw_anti_air", 2.5f,100 }, "ExitAttack", null, "UpdateAntiAir", new object[] { false, this.Parameters.GetAttackIndex(STATE_ANTI_AIR_HEAVY) });
			// The low dash update gets a horizontal speed (7 for light, 9 for heavy) and a
			// friction of 0.005 instead of attack data. Its hits come from the dash follow-up
			// state.
			this.fsm.AddState(STATE_LOW_DASH_LIGHT, "EnterAttack", new object[] { "hw_bobweave", 2f,100 }, "ExitAttack", null, "UpdateLowDash", new object[] { 7f, 0.005f });
			this.fsm.AddState(STATE_LOW_DASH_HEAVY, "EnterAttack", new object[] { "hw_bobweave", 2f,100 }, "ExitAttack", null, "UpdateLowDash", new object[] { 9f, 0.005f });
			this.fsm.AddState(STATE_DASH_FOLLOW_UP, "EnterAttack", new object[] { "hw_buster", 2f,100 }, "ExitAttack", null, "UpdateDashFollowUp", new object[] { this.Parameters.GetAttackIndex(STATE_DASH_FOLLOW_UP) });
			this.fsm.AddState(STATE_BUSTER_LIGHT, "EnterBuster", new object[] { "hw_super_rapidfire_dash", 2f, 100, 8f }, "ExitAttack", null, "UpdateBuster", new object[] { this.Parameters.GetAttackIndex(STATE_BUSTER_LIGHT) });
			this.fsm.AddState(STATE_BUSTER_HEAVY, "EnterBuster", new object[] { "hw_super_rapidfire_dash", 2f, 100, 10f }, "ExitAttack", null,
				"UpdateBuster",new object[] {this.Parameters.GetAttackIndex(STATE_BUSTER_HEAVY) });
			// The super buster update receives four attack records in hit order (5040 to 5043).
			// UpdateSuperBuster selects among them with its progress counter.
			this.fsm.AddState(STATE_SUPER_BUSTER, "EnterSuperBuster", new object[] { "hw_super_rapidfire", 2f, 100 }, "ExitSuperBuster",
				null, "UpdateSuperBuster", new object[] { new BHAttackParameters[] { this.Parameters.GetAttackIndex(STATE_SUPER_BUSTER),
				this.Parameters.GetAttackIndex(5041), this.Parameters.GetAttackIndex(5042), this.Parameters.GetAttackIndex(5043)} });

			// The intros give a buster state as the third EnterAttack argument, where ordinary
			// ground attacks give 100 or 109.
			this.fsm.AddState(STATE_SUPER_BUSTER_INTRO, "EnterAttack", new object[] {
				"hw_super_rapidfire_start", 3.5f, STATE_SUPER_BUSTER }, "ExitAttack");
			this.fsm.AddState(STATE_BUSTER_INTRO_LIGHT, "EnterBusterIntro", new object[] { "hw_super_rapidfire_start",
				4f, STATE_BUSTER_LIGHT }, "ExitAttack");
			this.fsm.AddState(STATE_BUSTER_INTRO_HEAVY, "EnterBusterIntro", new object[] { "hw_super_rapidfire_start",
				3f, STATE_BUSTER_HEAVY }, "ExitAttack");

			this.fsm.AddState(112, "EnterBlock", new object[2] { "hw_stand_guard_hit", 100 }, "ExitBlock", null, "UpdateBlock", new object[2] { "hw_stand_guard_hit", "hw_crouch_guard_hit" });
			this.fsm.AddState(113, "EnterBlock", new object[2] { "hw_crouch_guard_hit", 109 }, "ExitBlock", null, "UpdateBlock", new object[2] { "hw_stand_guard_hit", "hw_crouch_guard_hit" });
			this.fsm.AddState(121, "EnterHitAir", new object[1] { "hw_hit_jump_down" }, "", null, "");
			this.fsm.AddState(119, "EnterHitGround", new object[3] { "hw_hit_crouch", "hw_hit_crouch", 109 }, "ExitHit", null, "");
			this.fsm.AddState(115, "EnterHitGround", new object[3] { "hw_hit_high", "hw_hit_low", 100 }, "ExitHit", null, "");
			this.fsm.AddState(143, "EnterRecover", new object[1] { 100 }, "", null, "");
			this.fsm.AddState(144, "EnterRecover", new object[1] { 109 }, "", null, "");
			this.fsm.AddState(145, "EnterAirRecover", new object[1] { "hw_jump_down" }, "", null, "UpdateJump", new object[1] { "hw_jump_down" });
			this.fsm.AddState(118, "EnterTrip", new object[2] { "hw_fall_sweep", 3f }, "", null, "");
			this.fsm.AddState(146, "EnterFallLand", new object[2] { "hw_slam", 2.5f }, "", null, "");
			this.fsm.AddState(147, "EnterFall", new object[2] { "hw_fall_jump", 2f }, "", null, "UpdateFall");
			this.fsm.AddState(140, "EnterGetUp", new object[2] { "hw_getup", 2f }, "ExitGetUp", null, "UpdateGetUp");
			this.fsm.AddState(122, "EnterLaunch", new object[2] { "hw_hit_launch", 2.5f }, "", null, "UpdateFall");
			// The whiff throw uses the attack data stored under id 148.
			this.fsm.AddState(136, "EnterAttack", new object[3] { "hw_throw_whiff", 2.25f, 100 }, "ExitAttack", null, "UpdateAttack", new object[1] { (this.Parameters.GetAttackIndex(148)) });
			// Throw entries pass the throw animation, the opponent's animation, the opponent's
			// next state (146) and the rate. The exit handler gets 50f and 146.
			this.fsm.AddState(160, "EnterThrow", new object[4] { "hw_throw_front", "hw_throw_front_fall", 146, 2f }, 
				"ExitThrow", new object[2] { 50f, 146 }, "UpdateThrow", new object[] { 160 });
			this.fsm.AddState(161, "EnterThrow", new object[4] { "hw_throw_back", "hw_throw_back_fall", 146, 2f }, 
				"ExitThrow", new object[2] { 50f, 146 }, "UpdateThrow", new object[] { 161 });
			this.fsm.AddState(170, "EnterBeingThrown", (object[])null, "ExitBeingThrown");
			this.fsm.AddState(142, "EnterLieDown", new object[] { "hw_knock_out" }, "ExitLieDown", null, "UpdateLieDown");
			this.fsm.AddState(123, "EnterFallBack", new object[] { "hw_fall_stand", 1f }, "", null, "UpdateFallBack");
			this.fsm.AddState(139, "EnterWin", new object[3] { "hw_win_pose", 1f, "hw_jump_down" }, "", null, "UpdateWin", new object[] { "hw_win_pose" });
			this.fsm.AddState(151, "EnterOverhead", new object[3] { "hw_overhead", 2f, 109 }, "ExitAttack", null, "UpdateOverhead", new object[] { this.Parameters.GetAttackIndex(150) });
			this.fsm.AddState(190, "EnterStatusUp", new object[3] { "hw_win_pose", 1f, 15f }, "ExitStatusUp", null, "UpdateStatusUp");

			// Starts in state 99, which uses the idle animation with the UpdateIdleFreeze handler.
			this.fsm.ChangeState(99);
			// Ten 1x1 attack boxes parked at int.MinValue coordinates.
			this.attackBoxes = new Rectangle[] { new Rectangle(int.MinValue, int.MinValue, 1, 1), new Rectangle(int.MinValue, int.MinValue, 1, 1),
			new Rectangle(int.MinValue, int.MinValue, 1, 1), new Rectangle(int.MinValue, int.MinValue, 1, 1), new Rectangle(int.MinValue, int.MinValue, 1, 1),
			new Rectangle(int.MinValue, int.MinValue, 1, 1), new Rectangle(int.MinValue, int.MinValue, 1, 1), new Rectangle(int.MinValue, int.MinValue, 1, 1),
			new Rectangle(int.MinValue, int.MinValue, 1, 1), new Rectangle(int.MinValue, int.MinValue, 1, 1) };
		}

		public override void UpdateGetUp() { //no stun getup for this chap!
		}

		/// <summary>
		/// Resets the throw effect latch before the forward throw's update can run. On the back
		/// throw it sets this fighter's Depth to 0.4 and the opponent's to 0.6.
		/// </summary>
		public override void EnterThrow(string anim, string opponentAnim, int oppNextState, float rate) {
			base.EnterThrow(anim, opponentAnim, oppNextState, rate);
			this.forwardThrowProg = 0;
			this.PlaySFX("VO\\HW_Throw",true);
			if (anim == "hw_throw_back") {
				base.Depth = 0.4f;
				this.opponent.Depth = 0.6f;
			}
		}

		public override void EnterStatusUp(string animation, float rate, float statusTimer) {
			this.PlaySFX("VO\\HW_Super",true);
			base.EnterStatusUp(animation, rate, statusTimer);
		}

		/// <summary>
		/// Only the forward throw (160) adds behaviour. On the first update where frame 3 shows, it
		/// plays ATK3 once and spawns a heavy particle 82.5 units up from the opponent's position.
		/// Once the opponent's animation passes frame 5, the opponent is forced into state 146 on
		/// every update.
		/// </summary>
		public override void UpdateThrow(int index) {
			base.UpdateThrow(index);
			if (this.fsm.State == 160) {
				if (this.forwardThrowProg == 0 && this.animCurrentFrame == 3) {
					this.forwardThrowProg += 1;
					this.PlaySFX("ATK3",false);
					Match.TriggerParticleInCam("Heavy", (this.opponent.Position + Vector2.UnitY * -82.5f));
				}
				//in here, the throw's gonna WHIFF if the guy lands.  funny
				if (this.opponent.animCurrentFrame > 5) {
					this.opponent.fsm.ChangeState(146);
				}
			}
		}

		/// <summary>
		/// During attackState 2 or 3 of the crouching heavy punch, the move can cancel into a
		/// special if the opponent is in state 147 or 122. This fighter registers those ids for
		/// falling and launch. When no special is taken, the normal attack update runs.
		/// </summary>
		public void UpdateCrouchHP(BHAttackParameters atk) {
			if (this.attackState == 2 || this.attackState == 3) {
				if (this.opponent.fsm.State == 147 || this.opponent.fsm.State == 122) {
					if (this.StandingSpecialCheck()) {
						return;
					}
				}
			}
			this.UpdateAttack(atk);
		}

		/// <summary>
		/// Clears all four move counters before the base exit, so a move that is interrupted and
		/// later re-entered starts from its first phase.
		/// </summary>
		public override void ExitAttack() {
			this.progAntiAir = 0;
			this.progBuster = 0;
			this.progSuperBuster = 0;
			this.progLowDash = 0;
			base.ExitAttack();
		}

		/// <summary>
		/// If the opponent is falling or launched (147 or 122), it is made hittable again so the
		/// rush can connect as a juggle. The move then launches this fighter forward at 12.5 per
		/// frame with a slight upward speed of -1.5. Gravity is cut to one twentieth and grounded
		/// is cleared, so the rush skims almost level.
		/// </summary>
		public void EnterSuperBuster(string anim, float rate, int nextState) {
			if (this.opponent.fsm.State == 147 || this.opponent.fsm.State == 122) {
				this.opponent.canBeHit = true;
			}
			this.EnterAttack(anim, rate, nextState);
			this.ShadowLength = 25;
			this.friction = 0;
			this.speed.X = this.Side * 12.5f;
			this.speed.Y = -1.5f;
			this.grounded = 0;
			this.gravity = BHFighterBase.DEF_GRAVITY/20;
			Match.TriggerParticleInCam("Dash"+this.Side, this.Position);
		}

		/// <summary>
		/// If the super ends at or below landingY, the fighter is snapped onto the floor and all
		/// motion stopped. If it ends in the air, speed and gravity stay as they are. The shared
		/// ExitAttack then resets the progress counters.
		/// </summary>
		public void ExitSuperBuster() {
			this.ShadowLength = 0;
			this.friction = 0;
			if (this.Position.Y >= this.landingY) {
				this.Position.Y = this.landingY;
				this.speed.X = 0;
				this.grounded = 1;
				this.speed.Y = 0;
				this.gravity = 0;
			}
			this.ExitAttack();
		}

		/// <summary>
		/// A dash cancel checked after the attack update takes priority over the rest. Without one,
		/// all motion and friction stop from frame 5 so the follow-up does not keep sliding.
		/// </summary>
		public void UpdateDashFollowUp(BHAttackParameters attack) {
			this.UpdateAttack(attack);
			if (this.CheckForIntDash()) {
				return;
			}
			if (this.animCurrentFrame >= 5) {
				this.speed.X = 0;
				this.speed.Y = 0;
				this.friction = 0;
			}
		}

		/// <summary>
		/// Loops the animation twice through four hit windows. Hits end at frames 4, 8, 12 and 16,
		/// and progSuperBuster % 4 picks the attack record. Each window end clears attackState and
		/// allows another hit. It re-enables hits on a falling or launched opponent and plays the
		/// explosion. For example, counter 3 at frame 16 becomes 4, the frame resets to 0, and
		/// index 0 uses attacks[0] again. At the eighth step (7 to 8), normal gravity returns
		/// instead of a reset, so the animation runs past frame 17.
		/// </summary>
		public void UpdateSuperBuster(BHAttackParameters[] attacks) {
			int index = this.progSuperBuster % 4;
			this.UpdateAttack(attacks[index]);
			// After eight steps, once the animation passes frame 17, it holds on frame 17 while
			// airborne. Gravity grows by 0.6 each update until the fighter reaches landingY. At
			// that point it is grounded and motion stops.
			if (this.progSuperBuster >= 8) {
				if (this.animCurrentFrame > 17) {
					if (this.Position.Y < this.landingY) {
						this.animCurrentFrame = 17;
						this.gravity += 0.6f;
					} else {
						this.Position.Y = this.landingY;
						this.friction = 0;
						this.speed.X = 0;
						this.grounded = 1;
						this.speed.Y = 0;
						this.gravity = 0;
					}
					return;
				}
			} else {
				switch (index) {
					case 0:
						// Only the very first connecting hit (counter 0, attackState 3) adds a
						// 0.25 hit freeze to both fighters and sets attackState to 5. Later loops
						// through index 0 skip this.
						if (this.progSuperBuster == 0 && this.attackState == 3) {
							this.freeze = 0.25f;
							this.opponent.freeze = this.freeze;
							this.attackState = 5;
						}
						if (this.animCurrentFrame >= 4) {
							this.progSuperBuster += 1;
							this.attackState = 0;
							if (this.opponent.fsm.State == 147 || this.opponent.fsm.State == 122) {
								this.opponent.canBeHit = true;
							}
							BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["HWExplosion"], CydeVex.Menu.BHSaveLoad.GameData.SFXVol*0.01f, 0, Match.DeterminePanning(ref this.Position));
						}
						break;
					case 1:
						if (this.animCurrentFrame >= 8) {
							this.progSuperBuster += 1;
							this.attackState = 0;
							if (this.opponent.fsm.State == 147 || this.opponent.fsm.State == 122) {
								this.opponent.canBeHit = true;
							}
							BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["HWExplosion"], CydeVex.Menu.BHSaveLoad.GameData.SFXVol*0.01f, 0, Match.DeterminePanning(ref this.Position));
						}
						break;
					case 2:
						if (this.animCurrentFrame >= 12) {
							this.progSuperBuster += 1;
							this.attackState = 0;
							if (this.opponent.fsm.State == 147 || this.opponent.fsm.State == 122) {
								this.opponent.canBeHit = true;
							}
							BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["HWExplosion"], CydeVex.Menu.BHSaveLoad.GameData.SFXVol*0.01f, 0, Match.DeterminePanning(ref this.Position));
						}
						break;
					case 3:
						if (this.animCurrentFrame >= 16) {
							this.progSuperBuster += 1;
							if (this.progSuperBuster >= 8) {
								this.gravity = BHFighterBase.DEF_GRAVITY;
							} else {
								this.animCurrentFrame = 0;
								this.attackState = 0;
								if (this.opponent.fsm.State == 147 || this.opponent.fsm.State == 122) {
									this.opponent.canBeHit = true;
								}
								BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["HWExplosion"], CydeVex.Menu.BHSaveLoad.GameData.SFXVol*0.01f, 0, Match.DeterminePanning(ref this.Position));
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// Runs CheckComboCounter(12, 7) before the base reset.
		/// </summary>
		public override void ResetComboCounter() {
			this.CheckComboCounter(12, 7);
			base.ResetComboCounter();
		}

		/// <summary>
		/// Phase 0 waits for frame 5, then launches upward. The light version uses (3 * Side, -7.5)
		/// and the heavy one (4 * Side, -10), both with normal gravity. Phase 1 pins the animation
		/// on frame 15 with rate 0 once it passes frame 14, holding the pose for as long as the
		/// fighter is airborne. On landing it snaps to landingY, stops, and resumes the animation
		/// at 2.5 for light or 2.25 for heavy in phase 2.
		/// </summary>
		public void UpdateAntiAir(bool light, BHAttackParameters atk) {
			this.UpdateAttack(atk);
			if (this.progAntiAir == 0) {
				if (this.animCurrentFrame >= 5) {
					if (light) {
						this.speed.X = 3 * this.Side;
						this.speed.Y = -7.5f;
						this.gravity = BHFighterBase.DEF_GRAVITY;
					} else {
						this.speed.X = 4 * this.Side;
						this.speed.Y = -10;
						this.gravity = BHFighterBase.DEF_GRAVITY;
					}
					this.friction = 0;
					this.progAntiAir = 1;
					this.grounded = 0;
					Match.TriggerParticleInCam("Dash" + this.Side, this.Position);
				}
			} else if (this.progAntiAir == 1) {
				if (this.animCurrentFrame > 14) {
					this.animCurrentFrame = 15;
					this.animRate = 0;
					if (this.Position.Y >= this.landingY) {
						this.Position.Y = this.landingY;
						this.speed.Y = 0;
						this.speed.X = 0;
						this.gravity = 0;
						this.progAntiAir = 2;
						this.grounded = 1;
						this.animRate = light ? 2.5f : 2.25f;
					}
				}
			}
		}

		public override void EnterWin(string anim, float rate, string animJump) {
			// Winning while the status component is active tests achievement 9.
			if (this.statusComponent.active) {
				this.TestAchievement(9);
			}
			base.EnterWin(anim, rate, animJump);
		}

		/// <summary>
		/// Phase 0 waits for frame 1. It then logs the state in the challenge combo list,
		/// alternates voice by strength, starts the slide and counts the dash. Phase 1 makes the
		/// fighter unhittable from frame 3. Phase 2 is the window for a follow-up. A light or heavy
		/// punch in the queue halves the speed, restores hittability and switches to
		/// STATE_DASH_FOLLOW_UP. Otherwise motion stops from frame 7, and at frame 9 the fighter
		/// becomes hittable again. Phase 3 has no branch, so the rest of the animation plays with
		/// no further changes.
		/// </summary>
		public void UpdateLowDash(float speedX, float fric) {
			if (this.progLowDash == 0) {
				if (this.animCurrentFrame >= 1) {
					BHComboCounter.ChallengeComboList[FighterIndex].Add(this.fsm.State);
					if (this.CurrentState == STATE_LOW_DASH_LIGHT) {
						this.PlaySFX("VO\\HW_BlazingPunch",true);
					} else {
						this.PlaySFX("VO\\HW_BlazingDash",true);
					}
					BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK2"], CydeVex.Menu.BHSaveLoad.GameData.SFXVol*0.01f, 0, Match.DeterminePanning(ref this.Position));
					this.speed.X = speedX * this.Side;
					this.friction = fric;
					this.progLowDash = 1;
					if (++achDashCount >= 25) {
						TestAchievement(8);
					}
				}
			} else if (this.progLowDash == 1) {
				if (this.animCurrentFrame >= 3) {
					this.canBeHit = false;
					this.progLowDash = 2;
				}
			} else if (this.progLowDash == 2) {
				// canBeHit is restored before the state change because ExitAttack does not touch
				// it.
				if (this.input.testBtnQueue((int)BHInputButtons.LPunch, 0) || this.input.testBtnQueue((int)BHInputButtons.HPunch, 0)) {
					this.input.cleanBtnQueue();
					this.speed.X *= 0.5f;
					this.speed.Y *= 0.5f;
					this.canBeHit = true;
					this.fsm.ChangeState(STATE_DASH_FOLLOW_UP);
					return;
				} else if (this.animCurrentFrame >= 7) {
					this.speed.X = 0;
					this.speed.Y = 0;
					this.friction = 0;
				}
				if (this.animCurrentFrame >= 9) {
					this.canBeHit = true;
					this.progLowDash = 3;
				}
			}
		}

		/// <summary>
		/// SFXToggle flips on every entry, and the voice line plays only when it was true.
		/// Successive busters therefore speak on every other use.
		/// </summary>
		public void EnterBusterIntro(string anim, float rate, int nextState) {
			if (this.SFXToggle) {
				this.PlaySFX("VO\\HW_ExplodingPunch",true);
			}
			this.SFXToggle = !this.SFXToggle;
			base.EnterAttack(anim, rate, nextState);
		}

		/// <summary>
		/// Starts a short hop-rush: horizontal speed 8 (light) or 10 (heavy) toward Side, upward
		/// speed -3 and half gravity. A falling or launched opponent is made hittable first so the
		/// rush can juggle.
		/// </summary>
		public void EnterBuster(string anim, float rate, int nextState, float speedX) {
			Match.TriggerParticleInCam("Dash" + this.Side, this.Position); 
			if (this.opponent.fsm.State == 147 || this.opponent.fsm.State == 122) {
				this.opponent.canBeHit = true;
			}
			this.EnterAttack(anim, rate, nextState);
			this.speed.X = speedX * this.Side;
			this.speed.Y = -3;
			this.gravity = BHFighterBase.DEF_GRAVITY/2;
			this.friction = 0;
			this.grounded = 0;
			this.PlaySFX("HWExplosion",false);
		}

		/// <summary>
		/// At frame 8, the single phase of the buster lands the fighter in place by zeroing speed
		/// and gravity. progBuster then blocks the step from repeating.
		/// </summary>
		public void UpdateBuster(BHAttackParameters atk) {
			this.UpdateAttack(atk);
			if (this.progBuster == 0) {
				if (this.animCurrentFrame >= 8) {
					this.grounded = 1;
					this.speed.X = 0;
					this.speed.Y = 0;
					this.gravity = 0;
					this.progBuster = 1;
				}
			}
		}

		/// <summary>
		/// Tests inputs in fixed priority, and the first match clears both input queues and changes
		/// state. With a super token, the order is: a double quarter-circle-back plus a kick for
		/// the super buster, or three downs plus the J attack for the status-up. Then come the
		/// forward motion plus a punch for the anti-air, a quarter-circle-back plus a punch for the
		/// buster, and a quarter-circle-forward plus a kick for the low dash. The super and
		/// status-up paths set Match.activateSuper to this fighter's index and spend the token. If
		/// the double motion is present without a kick, the status-up test is skipped and the lower
		/// specials are still tested.
		/// </summary>
		protected override bool StandingSpecialCheck() {
			if (this.SuperToken && this.input.testDirQueue(BHMatchInput.QCBx2, true)) {
				if (this.input.testBtnQueue((int)BHInputButtons.LKick, 0) || this.input.testBtnQueue((int)BHInputButtons.HKick, 0)) {
					Match.activateSuper = (byte)this.FighterIndex;
					this.input.cleanBtnQueue();
					this.input.cleanDirQueue();
					this.PlaySFX("VO\\HW_Status",true);
					this.fsm.ChangeState(STATE_SUPER_BUSTER_INTRO);
					this.SuperToken = false;
					return true;
				}
			} else if (this.SuperToken && this.input.testDirQueue(BHMatchInput.Downx3, false) && this.input.testBtnQueue((int)BHInputButtons.JAttack, 0)) {
				Match.activateSuper = (byte)this.FighterIndex;
				this.fsm.ChangeState(190);
				this.input.cleanBtnQueue();
				this.input.cleanDirQueue();
				this.SuperToken = false;
				return true;
			}
			// This test reads the Input member, while the other tests read the input field.
			if (Input.testDirQueue(BHMatchInput.Z_FORWARD[0], false)) {
				if (this.input.testBtnQueue((int)BHInputButtons.LPunch, 0)) {
					this.input.cleanBtnQueue();
					this.input.cleanDirQueue();
					this.fsm.ChangeState(STATE_ANTI_AIR_LIGHT);
					return true;
				} else if (this.input.testBtnQueue((int)BHInputButtons.HPunch, 0)) {
					this.input.cleanBtnQueue();
					this.input.cleanDirQueue();
					this.fsm.ChangeState(STATE_ANTI_AIR_HEAVY);
					return true;
				}
			}
			if (this.input.testDirQueue(BHMatchInput.QCB, true)) {
				if (this.input.testBtnQueue((int)BHInputButtons.LPunch, 0)) {
					this.input.cleanBtnQueue();
					this.input.cleanDirQueue();
					this.fsm.ChangeState(STATE_BUSTER_INTRO_LIGHT);
					return true;
				} else if (this.input.testBtnQueue((int)BHInputButtons.HPunch, 0)) {
					this.input.cleanBtnQueue();
					this.input.cleanDirQueue();
					this.fsm.ChangeState(STATE_BUSTER_INTRO_HEAVY);
					return true;
				}
			}
			if (this.input.testDirQueue(BHMatchInput.QCF, true)) {
				if (this.input.testBtnQueue((int)BHInputButtons.LKick, 0)) {
					this.input.cleanBtnQueue();
					this.input.cleanDirQueue();
					this.fsm.ChangeState(STATE_LOW_DASH_LIGHT);
					return true;
				} else if (this.input.testBtnQueue((int)BHInputButtons.HKick, 0)) {
					this.input.cleanBtnQueue();
					this.input.cleanDirQueue();
					this.fsm.ChangeState(STATE_LOW_DASH_HEAVY);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The standing and crouching checks both try specials first, so HW's specials come out
		/// from either stance before any base normal is chosen.
		/// </summary>
		protected override bool StandingAttackCheck() {
			if (this.StandingSpecialCheck()) {
				return true;
			}
			return base.StandingAttackCheck();
		}

		protected override bool CrouchingAttackCheck() {
			if (this.StandingSpecialCheck()) {
				return true;
			}
			return base.CrouchingAttackCheck();
		}

		/// <summary>
		/// After the base picks the KO type, a KO during the super buster or its intro overrides
		/// index to 0 when Side is 1, and to 1 otherwise.
		/// </summary>
		public override void SpecifyKOType(out int index, out BHFighterElement element) {
			base.SpecifyKOType(out index, out element);
			if (this.CurrentState == STATE_SUPER_BUSTER || this.CurrentState == STATE_SUPER_BUSTER_INTRO) {
				index = this.Side == 1 ? 0 : 1;
			}
		}

		/// <summary>
		/// Refines the base's read of this fighter for the AI. Standing normals, the crouching
		/// heavy punch, the dash moves and the buster states report AttackHigh. The other crouching
		/// normals report AttackLow, and the anti-airs report AttackAA. These values apply while
		/// attackState is 1; otherwise the listed states report Attacking. Any state not listed
		/// keeps the base's value.
		/// </summary>
		public override void AIOpponentCheck(BHAIInput ai, ref BHAIOpponentState inState, bool assignDanger) {
			base.AIOpponentCheck(ai, ref inState, assignDanger);
			switch (this.fsm.State) {
				case 124:
				case 125:
				case 126:
				case 127:
				case 133:
				case STATE_LOW_DASH_LIGHT:
				case STATE_LOW_DASH_HEAVY:
				case STATE_DASH_FOLLOW_UP:
				case STATE_BUSTER_INTRO_LIGHT:
				case STATE_BUSTER_INTRO_HEAVY:
				case STATE_BUSTER_LIGHT:
				case STATE_BUSTER_HEAVY:
				case STATE_SUPER_BUSTER:
				case STATE_BUSTER_INTRO:
				case STATE_SUPER_BUSTER_INTRO:
					if (this.attackState == 1) {
						inState = BHAIOpponentState.AttackHigh;
					} else {
						inState = BHAIOpponentState.Attacking;
					}
					break;
				case 132:
				case 134:
				case 135:
					if (this.attackState == 1) {
						inState = BHAIOpponentState.AttackLow;
					} else {
						inState = BHAIOpponentState.Attacking;
					}
					break;
				case STATE_ANTI_AIR_LIGHT:
				case STATE_ANTI_AIR_HEAVY:
					if (this.attackState == 1) {
						inState = BHAIOpponentState.AttackAA;
					} else {
						inState = BHAIOpponentState.Attacking;
					}
					break;
			}
		}
	}
}
