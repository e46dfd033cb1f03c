/*
 * Adds a fighter with ground slashes, an air slash, a projectile, a three-hit super and a charged
 * "status up" mode on top of BHFighterBase. The constructor loads sounds and the single
 * projectile. BuildFSM registers every state with the names of its enter, exit and update methods,
 * each followed by the arguments passed to it. StandingSpecialCheck and JumpingSpecialCheck read
 * the direction and button queues, change state and clear both queues. The per-move update methods
 * step through phases by animation frame using the shared counter slashState, set speed, friction,
 * gravity and grounded at each phase change, and then call base.UpdateAttack. modifers.chargeLevel
 * picks voice lines, doubles projectile speed and unlocks the follow-up slashes, while
 * statusComponent turns the charged mode on and off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Characters;
using BattleHighLibrary.Animation;
using BattleHighLibraryTwo;
using BattleHighLibraryTwo.Input;
using CydeVex.Menu;

namespace CydeVex.Characters.Individual
{
	/// <summary>
	/// Special-move state ids sit in the 11000 range. The L and H ids of each move share the same
	/// enter and update methods and differ only in the arguments BuildFSM passes to them.
	/// </summary>
	public class BHMichelle : BHFighterBase
	{

		/*Special Moves State List */

		const int STATE_AIR_SLASH_0_L          = 11000;
		/// <summary>
		/// The 0 ids are the first strike of each move. The 1 ids are follow-ups that are entered
		/// only from UpdateSlashA, UpdateSlashB or UpdateAirSlash while chargeLevel is above 0.
		/// </summary>
		const int STATE_AIR_SLASH_0_H          = 11001;

		const int STATE_AIR_SLASH_1_L          = 11002;
		const int STATE_AIR_SLASH_1_H          = 11003;

		const int STATE_SLASH_0A_L             = 11010;
		const int STATE_SLASH_0A_H             = 11011;

		const int STATE_SLASH_1A_L             = 11012;
		const int STATE_SLASH_1A_H             = 11013;

		const int STATE_SLASH_0B_L             = 11020;
		const int STATE_SLASH_0B_H             = 11021;
		
		const int STATE_SLASH_1B_L             = 11022;
		const int STATE_SLASH_1B_H             = 11023;

		const int STATE_FIRE_PROJECTILE_L      = 11030;
		const int STATE_FIRE_PROJECTILE_H      = 11031;

		/// <summary>
		/// Only A is registered as a state in BuildFSM. B and C serve as keys for the second and
		/// third hits' attack parameters, and they appear in the same id checks as A.
		/// </summary>
		const int STATE_SUPER_FIRE_COMBO_A     = 11040;
		const int STATE_SUPER_FIRE_COMBO_B     = 11041;
		const int STATE_SUPER_FIRE_COMBO_C     = 11042;

		/// <summary>
		/// Phase counter shared by the air slash, ground slashes, projectile and super. Each of
		/// their Enter methods resets it to 0, and the update methods advance it as animation
		/// frames pass.
		/// </summary>
		int slashState;
		/// <summary>
		/// Counts air slashes started since the last jump, interruptible dash, combo reset or
		/// Reset. JumpingSpecialCheck allows a new air slash only while it is 0, so there is one
		/// per jump.
		/// </summary>
		byte airLink;

		/// <summary>
		/// Indexes the three-entry attack parameter array given to UpdateSuperMic. It is 0 until
		/// frame 7, 1 until frame 14 and 2 after that.
		/// </summary>
		int superAttackIndex;

		/// <summary>
		/// The one projectile instance, reused for every shot. Both special checks require
		/// !projectile.Active before firing, so at most one is out at a time.
		/// </summary>
		BHMichelleProjectile projectile;

		/// <summary>
		/// Set by EnterStatusUp and ExitSuperAttack and read by EnterWin. Reset() does not clear
		/// it.
		/// </summary>
		bool transformedDuringMatch;
		/// <summary>
		/// Counts shots fired and is cleared in Reset. It is a byte, so past 255 it wraps back to 0
		/// in the default unchecked context.
		/// </summary>
		byte projectileLaunched;

		public BHMichelle(
			Game game,
			BHFighterParameters parameters,
			BHFighterExtras extras,
			BHSpriteSheet spritesheet,
			Microsoft.Xna.Framework.Graphics.Texture2D palTexture,
			int palIndex,
			int fighterIndex,
			BHMatchInput input)
			: base(
			game,
			parameters,
			extras,
			spritesheet,
			palTexture,
			palIndex,
			fighterIndex,
			input
			)
		{
			// Refuses parameters whose Name differs, so this class cannot be built with another
			// fighter's data.
			if (parameters.Name != "Michelle")
				throw new Exception("Michelle's parameters must be used for his character");
			var defMods = FighterModifiers.Default;

			// Replaces the base status component with this fighter's own. Its modifer is what
			// PlayWinVO reads and what ExitSuperAttack copies into modifers.
			statusComponent = new BHMichelleStatusCom(this);

			BHMatch.LoadParticleAndStore(
				game,
				"Michelle_Smoke",
				"SmokeA");

			// Every name later passed to PlaySFX or PlayRandomSFX in this class is in this list.
			// The list is filled before AddSFX is called below.
			sfxList = new string[]{ 
				@"VO\Michelle_Air_Slash_A",
				@"VO\Michelle_Air_Slash_B",
				@"VO\Michelle_DeathScream",
				@"VO\Michelle_ScornfulLunge",
				@"VO\Michelle_EnragedLungeB",
				@"VO\Michelle_InfernalRage",
				@"VO\Michelle_Overhead",
				@"VO\Michelle_Overhead_Anger",
				@"VO\Michelle_Projectile",
				@"VO\Michelle_Projectile_Anger",
				@"VO\Michelle_ScornfulSlashA",
				@"VO\Michelle_ScornfulSlashA_Anger",
				@"VO\Michelle_ScornfulSlashB",
				@"VO\Michelle_ScornfulSlashB_Anger",
				@"VO\Michelle_StatusUp",
				@"VO\Michelle_Throw",
				@"VO\Michelle_Throw_Anger",
				@"VO\Michelle_Win_Anger_A",
				@"VO\Michelle_Win_Anger_B",
				@"VO\Michelle_Win_Anger_JS",
				@"VO\Michelle_WinA",
				@"VO\Michelle_WinB",
				//standard voice calls
				@"VO\Michelle_HeavyAttacksA",
				@"VO\Michelle_HeavyAttacksB",
				@"VO\Michelle_HeavyDamageA",
				@"VO\Michelle_HeavyDamageB",
				@"VO\Michelle_HeavyDamageC",
				@"VO\Michelle_LightAttacksA",
				@"VO\Michelle_LightAttacksB",
				@"VO\Michelle_LightAttacksC",
				@"VO\Michelle_LightDamageA",
				@"VO\Michelle_LightDamageB",
				@"VO\Michelle_LightDamageC",
				@"MicProjectile",
				@"MicProjectileB",
				@"MicProjectileDie",
			};
			_sfxKOString = @"VO\Michelle_DeathScream";
			// Two pools of three damage voices, light first and heavy second.
			_sfxDamage = new string[][]
			{
				new string[]
				{
					@"VO\Michelle_LightDamageA",
					@"VO\Michelle_LightDamageB",
					@"VO\Michelle_LightDamageC"
				},
				new string[]
				{
					@"VO\Michelle_HeavyDamageA",
					@"VO\Michelle_HeavyDamageB",
					@"VO\Michelle_HeavyDamageC"
				}
			};

			AddSFX(game, "Michelle");

			// The name carries fighterIndex, so two instances of this fighter in one match get
			// different projectile names. Placing it in Projectiles exposes it to AIOpponentCheck.
			projectile = new BHMichelleProjectile(game, this, "MichelleParticle_" + fighterIndex);
			Projectiles = new BHProjectile[] { projectile };
				
			nonRepeatTestList = new List<int>()
			{
				STATE_SUPER_FIRE_COMBO_A,
				STATE_SUPER_FIRE_COMBO_B,
				STATE_SUPER_FIRE_COMBO_C
			};
		}

		/// <summary>
		/// Picks a voice pool from statusComponent.modifer.chargeLevel and plays one entry at
		/// random through PlayRandomSFX.
		/// </summary>
		protected override void PlayWinVO()
		{
			List<string> soundFX;
			if (statusComponent.modifer.chargeLevel > 0)
			{
				soundFX = new List<string>()
				{
					@"VO\Michelle_Win_Anger_A",
					@"VO\Michelle_Win_Anger_B"
				};
				// The charged pool gains a third line only against opponents whose CharIndex is 0
				// or 1.
				if (opponent.ExtraParameters.CharIndex == 0 || opponent.ExtraParameters.CharIndex == 1)
					soundFX.Add("VO\\Michelle_Win_Anger_JS");
			}
			else
			{
				soundFX = new List<string>()
				{
					@"VO\Michelle_WinA",
					@"VO\Michelle_WinB",
				};
			}

			PlayRandomSFX(soundFX, true);
		}

		/// <summary>
		/// Each AddState call gives a state id, then an enter, exit and update method name, each
		/// followed by its argument array or null. The arrays line up with the parameter lists of
		/// the same-named methods below. For example, EnterAirSlash(anim, rate, nextState, alt)
		/// receives {"mic_special_air_forward", 2.0f, -2, false}.
		/// </summary>
		protected override void BuildFSM()
		{
			fsm.AddState(STATE_IDLE,                    "EnterIdle",               new object[]{"mic_stance",                   1.0f},
						                                "ExitIdle",                null,
						                                "UpdateIdle",              null);
			fsm.AddState(STATE_IDLE_FREEZE,          "EnterIdle",               new object[]{"mic_stance",                   1.0f},
				                                        "",                        null,
				                                        "UpdateIdleFreeze",        null);
			fsm.AddState(STATE_ADVANCE,                 "EnterAdvance",            new object[]{"mic_walk_forward",             1.0f},
						                                "ExitWalk",                null,
						                                "UpdateWalk",              null);
			fsm.AddState(STATE_RETREAT,                 "EnterRetreat",            new object[]{"mic_walk_backward",            1.0f},
						                                "ExitWalk",                null,
						                                "UpdateWalk",              null);

			fsm.AddState(STATE_JMP,           "EnterVerticalJump",       new object[]{"mic_jump_up",                  1.5f},
				                                        "",                        null,
						                                "UpdateJump",              new object[]{"mic_jump_down"});
			fsm.AddState(STATE_JMP_ADVANCE,            "EnterAdvanceJump",        new object[]{"mic_jump_forward",             1.5f},
				                                        "",                        null,
						                                "UpdateJump",              new object[]{"mic_jump_down"});
			fsm.AddState(STATE_JMP_RETREAT,            "EnterRetreatJump",        new object[]{"mic_jump_backward",            1.5f},
				                                        "",                        null,
						                                "UpdateJump",              new object[]{"mic_jump_down"});

			fsm.AddState(STATE_DASH_ADVANCE,            "EnterAdvanceDash",        new object[]{"mic_dash_forward",             2.0f},
				                                        "",                        null,
						                                "UpdateDash",              null);
			fsm.AddState(STATE_DASH_RETREAT,            "EnterRetreatDash",        new object[]{"mic_dash_backward",            2.0f},
				                                        "",                        null,
						                                "UpdateDash",              null);
			// The negated dash ids register the interruptible dashes. Their enter methods are
			// overridden below to clear airLink, so dashing in the air allows another air slash.
			fsm.AddState(-STATE_DASH_ADVANCE,           "EnterIntAdvanceDash",     new object[]{"mic_dash_forward",             2.0f},
						                                "ExitIntDash",             null,
						                                "UpdateIntDash",           new object[]{"mic_jump_down"});
			fsm.AddState(-STATE_DASH_RETREAT,           "EnterIntRetreatDash",     new object[]{"mic_dash_backward",            2.0f},
						                                "ExitIntDash",             null,
						                                "UpdateIntDash",           new object[]{"mic_jump_down"});

			fsm.AddState(STATE_CROUCH,                  "EnterCrouch",             new object[]{"mic_crouch",                   1.0f},
				                                        "",                        null,
						                                "UpdateCrouch",            null);
			fsm.AddState(STATE_CROUCH_ENTER,             "EnterCrouchDown",         new object[]{"mic_crouch_dn",                2.0f},
						                                "ExitCrouchTransition",    null,
						                                "UpdateCrouch",            null);
			fsm.AddState(STATE_CROUCH_EXIT,               "EnterCrouchUp",           new object[]{"mic_crouch_up",                2.0f},
						                                "ExitCrouchTransition",    null,
				                                        "StandingAttackCheck",     null);

			// Normal attacks pass an animation, a rate and the state to return to. Their update
			// receives the attack parameters that Parameters looks up under the same state id.
			fsm.AddState(STATE_ATK_STAND_LP,                "EnterAttack",             new object[]{"mic_stand_LP",         2.75f,  STATE_IDLE},
						                                "ExitAttack",              null,
						                                "UpdateAttack",            new object[]{ Parameters.GetAttackIndex(STATE_ATK_STAND_LP)           });
			fsm.AddState(STATE_ATK_STAND_HP,                "EnterAttack",             new object[]{"mic_stand_HP",         2.08f,  STATE_IDLE},
						                                "ExitAttack",              null,
						                                "UpdateAttack",            new object[]{ Parameters.GetAttackIndex(STATE_ATK_STAND_HP)           });
			fsm.AddState(STATE_ATK_STAND_LK,               "EnterAttack",             new object[]{"mic_stand_LK",         2.0f,  STATE_IDLE},
						                                "ExitAttack",              null,
						                                "UpdateAttack",            new object[]{ Parameters.GetAttackIndex(STATE_ATK_STAND_LK)          });
			fsm.AddState(STATE_ATK_STAND_HK,               "EnterAttack",             new object[]{"mic_stand_HK",         2.1982f,  STATE_IDLE},
						                                "ExitAttack",              null,
						                                "UpdateAttack",            new object[]{ Parameters.GetAttackIndex(STATE_ATK_STAND_HK)          });
			
			fsm.AddState(STATE_ATK_CROUCH_LP,              "EnterAttack",             new object[]{"mic_crouch_LP",      2.853f,  STATE_CROUCH},
						                                "ExitAttack",              null,
						                                "UpdateAttack",            new object[]{ Parameters.GetAttackIndex(STATE_ATK_CROUCH_LP)         });
			fsm.AddState(STATE_ATK_CROUCH_LK,              "EnterAttack",             new object[]{"mic_crouch_LK",      2.753f,  STATE_CROUCH},
						                                "ExitAttack",              null,
						                                "UpdateAttack",            new object[]{ Parameters.GetAttackIndex(STATE_ATK_CROUCH_LK)         });
			fsm.AddState(STATE_ATK_CROUCH_HP,               "EnterAttack",             new object[]{"mic_crouch_HP",      1.925f,  STATE_CROUCH},
						                                "ExitAttack",              null,
						                                "UpdateAttack",            new object[]{ Parameters.GetAttackIndex(STATE_ATK_CROUCH_HP)          });
			// The crouching heavy kick uses EnterCHKAttack, which adds a short forward slide and a
			// dash particle before the normal attack entry.
			fsm.AddState(STATE_ATK_CROUCH_HK,              "EnterCHKAttack",          new object[]{"mic_crouch_HK",      2.7f,  STATE_CROUCH},
						                                "ExitAttack",              null,
						                                "UpdateAttack",            new object[]{ Parameters.GetAttackIndex(STATE_ATK_CROUCH_HK)         });

			fsm.AddState(STATE_ATK_JUMP_HK,              "EnterAttack",             new object[]{"mic_jump_HK",       1.84f,     -2},
						                                "ExitAttack",              null,
						                                "UpdateJumpAttack",        new object[]{ Parameters.GetAttackIndex(STATE_ATK_JUMP_HK)         });
			fsm.AddState(STATE_ATK_JUMP_LK,              "EnterAttack",             new object[]{"mic_jump_LK",       2.0f,      -2},
						                                "ExitAttack",              null,
						                                "UpdateJumpAttack",        new object[]{ Parameters.GetAttackIndex(STATE_ATK_JUMP_LK)         });
			fsm.AddState(STATE_ATK_JUMP_LP,               "EnterAttack",             new object[]{"mic_jump_LP",       1.5f,      -2},
						                                "ExitAttack",              null,
						                                "UpdateJumpAttack",        new object[]{ Parameters.GetAttackIndex(STATE_ATK_JUMP_LP)          });
			fsm.AddState(STATE_ATK_JUMP_HP,               "EnterAttack",             new object[]{"mic_jump_HP",       1.5f,      -2},
						                                "ExitAttack",              null,
						                                "UpdateJumpAttack",        new object[]{ Parameters.GetAttackIndex(STATE_ATK_JUMP_HP)          });

			fsm.AddState(151,                           "EnterOverhead",           new object[]{"mic_overhead",      2.0f,     STATE_IDLE},
						                                "ExitAttack",              null,
						                                "UpdateOverhead",          new object[]{ Parameters.GetAttackIndex(150)                      });

			fsm.AddState(STATE_BLOCK_MID,             "EnterBlock",              new object[]{"mic_stand_guard_hit",          STATE_IDLE},
						                                "ExitBlock",               null,
						                                "UpdateBlock",             new object[]{"mic_stand_guard_hit", "mic_crouch_guard_hit"});
			fsm.AddState(STATE_BLOCK_LOW,            "EnterBlock",              new object[]{"mic_crouch_guard_hit",         STATE_CROUCH},
						                                "ExitBlock",               null,
						                                "UpdateBlock",             new object[]{"mic_stand_guard_hit", "mic_crouch_guard_hit"});

			fsm.AddState(STATE_HIT_AIR_RECOVER,              "EnterHitAir",             new object[]{"mic_hit_jump_down"},
						                                "",                        null,
						                                "",                        null);
			fsm.AddState(STATE_HIT_CROUCH,              "EnterHitGround",          new object[]{"mic_hit_crouch", "mic_hit_crouch", STATE_CROUCH},
						                                "ExitHit",                 null,
						                                "",                        null);
			fsm.AddState(STATE_HIT_STAND,               "EnterHitGround",          new object[]{"mic_hit_high", "mic_hit_low", STATE_IDLE},
						                                "ExitHit",                 null,
						                                "",                        null);

			fsm.AddState(STATE_RECOVER_STAND,          "EnterRecover",            new object[]{STATE_IDLE},
						                                "",                        null,
						                                "",                        null);
			fsm.AddState(STATE_RECOVER_CROUCH,          "EnterRecover",            new object[]{STATE_CROUCH},
						                                "",                        null,
						                                "",                        null);
			fsm.AddState(STATE_RECOVER_AIR,             "EnterAirRecover",         new object[]{"mic_jump_down"},
				                                        "",                        null,
						                                "UpdateJump",              new object[]{"mic_jump_down"});

			fsm.AddState(STATE_TRIPPED,                "EnterTrip",               new object[]{"mic_fall_sweep",         3.0f},
						                                "",                        null,
						                                "",                        null);
			fsm.AddState(STATE_FALL_LAND,            "EnterFallLand",           new object[]{"mic_slam",               2.5f},
						                                "",                        null,
						                                "",                        null);
			fsm.AddState(STATE_FALLING,            "EnterFall",               new object[]{"mic_fall_jump",          2.0f},
						                                "",                        null,
						                                "UpdateFall",              null);
			fsm.AddState(STATE_GETUP,              "EnterGetUp",              new object[]{"mic_getup",              2.0f},
						                                "ExitGetUp",               null,
						                                "UpdateGetUp",             null);
			fsm.AddState(STATE_HIT_LAUNCHED,              "EnterLaunch",             new object[]{"mic_hit_launch",         2.5f},
						                                "",                        null,
						                                "UpdateFall",              null);

			fsm.AddState(136,                           "EnterAttack",             new object[]
														{
															"mic_throw_whiff",   2.25f,  STATE_IDLE
														},
						                                "ExitAttack",              null,
						                                "UpdateAttack",            new object[]{ Parameters.GetAttackIndex(148)                      });
			fsm.AddState(STATE_THROW_FORWARD,                    "EnterThrow",              new object[]
														{
															"mic_throw_back",  
															"jiro_throw_back_fall",
															STATE_FALL_LAND,
															2.0f
														},
						                                "ExitThrow",               new object[]{ 50.0f, STATE_FALL_LAND },
						                                "UpdateThrow",             new object[]{ STATE_THROW_FORWARD,        });
			fsm.AddState(STATE_THROW_BACK,                 "EnterThrow",              new object[]
														{
															"mic_throw_back",  
															"jiro_throw_back_fall",
															STATE_FALL_LAND,
															2.0f
														},
						                                "ExitThrow",               new object[]{ 50.0f, STATE_FALL_LAND },
						                                "UpdateThrow",             new object[]{ STATE_THROW_BACK,     });

			fsm.AddState(STATE_BEING_THROWN,            "EnterBeingThrown",        null,
				                            "ExitBeingThrown",         null,
						                                "",                        null);

			fsm.AddState(STATE_LIE_DOWN,                "EnterLieDown",            new object[]{"mic_knock_out"},
						                                "ExitLieDown",             null,
						                                "UpdateLieDown",           null);
			fsm.AddState(STATE_HIT_FALL,               "EnterFallBack",           new object[]{"mic_fall_stand",         1.0f},
						                                "",                        null,
						                                "UpdateFallBack",          null);

			fsm.AddState(STATE_WIN,                     "EnterWin",                new object[]{"mic_win_pose",           1.0f,
																													"mic_jump_down"},
						                                "",                        null,
						                                "UpdateWin",               new object[]{"mic_win_pose"});
			fsm.AddState(STATE_STATUS_UP,                "EnterStatusUp",           new object[]{"mic_win_pose2", 0.751f,      10.0f},
				                                        "ExitStatusUp",            null,
						                                "UpdateStatusUp",          null);

			// Enter arguments are {anim, rate, next, alt} and update arguments are {attack, light,
			// secondary}. The 1 variants pass alt = true and secondary = true, so they start at
			// frame 7 and use the later frame thresholds in UpdateAirSlash.
			fsm.AddState(STATE_AIR_SLASH_0_L,            "EnterAirSlash",     new object[]{"mic_special_air_forward",              2.0f,              -2,      false },
						                                "ExitAttack",              null,
						                                "UpdateAirSlash",          new object[]{ Parameters.GetAttackIndex(STATE_AIR_SLASH_0_L),  true, false});
			fsm.AddState(STATE_AIR_SLASH_0_H,            "EnterAirSlash",     new object[]{"mic_special_air_forward",              1.75f,             -2,      false },
						                                "ExitAttack",              null,
						                                "UpdateAirSlash",          new object[]{ Parameters.GetAttackIndex(STATE_AIR_SLASH_0_H), false, false});

			fsm.AddState(STATE_AIR_SLASH_1_L,            "EnterAirSlash",     new object[]{"mic_special_air_forward",             2.0f,               -2,      true  },
						                                "ExitAttack",              null,
						                                "UpdateAirSlash",          new object[]{ Parameters.GetAttackIndex(STATE_AIR_SLASH_1_L),  true, true});
			fsm.AddState(STATE_AIR_SLASH_1_H,            "EnterAirSlash",     new object[]{"mic_special_air_forward",             1.75f,              -2,     true  },
						                                "ExitAttack",              null,
						                                "UpdateAirSlash",          new object[]{ Parameters.GetAttackIndex(STATE_AIR_SLASH_1_H), false, true});


			// The 0 variants pass a null start frame and play from the beginning. The 1 variants
			// below pass 100 as the next state and start at frame 9 (A) or frame 8 (B).
			fsm.AddState(STATE_SLASH_0A_L,               "EnterSlashAttack",  new object[]{"mic_special1_forward",        	 2.0f,              -2,     null  },
						                                "ExitAttack",              null,
						                                "UpdateSlashA",            new object[]{ Parameters.GetAttackIndex(STATE_SLASH_0A_L), true, false});
			fsm.AddState(STATE_SLASH_0A_H,               "EnterSlashAttack",  new object[]{"mic_special1_forward",        	 2.0f,              -2,     null  },
						                                "ExitAttack",              null,
						                                "UpdateSlashA",            new object[]{ Parameters.GetAttackIndex(STATE_SLASH_0A_H),false, false});

			fsm.AddState(STATE_SLASH_0B_L,               "EnterSlashAttack",  new object[]{"mic_special2_forward",        2.0f,      -2,     null  },
						                                "ExitAttack",              null,
						                                "UpdateSlashB",            new object[]{ Parameters.GetAttackIndex(STATE_SLASH_0B_L), true, false});
			fsm.AddState(STATE_SLASH_0B_H,               "EnterSlashAttack",  new object[]{"mic_special2_forward",        2.0f,      -2,     null  },
						                                "ExitAttack",              null,
						                                "UpdateSlashB",            new object[]{ Parameters.GetAttackIndex(STATE_SLASH_0B_H),false, false});

			fsm.AddState(STATE_SLASH_1A_L,               "EnterSlashAttack",  new object[]{"mic_special1_forward",        2.0f,      100,         9 },
						                                "ExitAttack",              null,
						                                "UpdateSlashA",            new object[]{ Parameters.GetAttackIndex(STATE_SLASH_1A_L), true, true});
			fsm.AddState(STATE_SLASH_1A_H,               "EnterSlashAttack",  new object[]{"mic_special1_forward",        2.0f,      100,         9 },
						                                "ExitAttack",              null,
						                                "UpdateSlashA",            new object[]{ Parameters.GetAttackIndex(STATE_SLASH_1A_H),false, true});

			fsm.AddState(STATE_SLASH_1B_L,               "EnterSlashAttack",  new object[]{"mic_special2_forward",        2.0f,      100 ,         8},
						                                "ExitAttack",              null,
						                                "UpdateSlashB",            new object[]{ Parameters.GetAttackIndex(STATE_SLASH_1B_L), true, true});
			fsm.AddState(STATE_SLASH_1B_H,               "EnterSlashAttack",  new object[]{"mic_special2_forward",        2.0f,      100 ,         8},
						                                "ExitAttack",              null,
						                                "UpdateSlashB",            new object[]{ Parameters.GetAttackIndex(STATE_SLASH_1B_H),false, true});


			// The light and heavy projectile states differ here only in animation rate.
			// UpdateProjectile picks the shot speed from fsm.State.
			fsm.AddState(STATE_FIRE_PROJECTILE_L,        "EnterProjectile",          new object[]{"mic_projectile",                        1.75f,        -2},
						                                "ExitAttack",               null,
						                                "UpdateProjectile",         null);
			fsm.AddState(STATE_FIRE_PROJECTILE_H,        "EnterProjectile",          new object[]{"mic_projectile",                        1.25f,        -2},
						                                "ExitAttack",               null,
						                                "UpdateProjectile",         null);
			
			// The super is a single state. Its update receives an array of the A, B and C attack
			// parameters, indexed by superAttackIndex as the move runs.
			fsm.AddState(STATE_SUPER_FIRE_COMBO_A,      "EnterSuperAttack",        new object[]{"mic_super",        2.0f,     -2},
				"ExitSuperAttack",         null,
						                                "UpdateSuperMic",            new object[]{ 
																				new BattleHighLibrary.Characters.BHAttackParameters[]{
																										Parameters.GetAttackIndex(STATE_SUPER_FIRE_COMBO_A),
																										Parameters.GetAttackIndex(STATE_SUPER_FIRE_COMBO_B),
																										Parameters.GetAttackIndex(STATE_SUPER_FIRE_COMBO_C)
																			}    });
								
			
			
			// The machine is put into its first state only after every state has been registered.
			fsm.ChangeState(STATE_IDLE_FREEZE);

			// Ten 1x1 rectangles placed at int.MinValue, far from any position used in play.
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
				new Rectangle(int.MinValue, int.MinValue, 1, 1)
			};
		}

		/// <summary>
		/// Clearing airLink here lets an interruptible dash reopen the one-air-slash allowance.
		/// </summary>
		public override void EnterIntAdvanceDash(string forwardDashAnimation, float rate)
		{
			airLink = 0;
			base.EnterIntAdvanceDash(forwardDashAnimation, rate);
		}

		public override void EnterIntRetreatDash(string backDashAnim, float rate)
		{
			airLink = 0;
			base.EnterIntRetreatDash(backDashAnim, rate);
		}

		/// <summary>
		/// Clears this class's counters before the base reset runs.
		/// </summary>
		public override void Reset()
		{
			airLink = 0;
			projectileLaunched = 0;
			base.Reset();
		}

		/// <summary>
		/// Plays a voice on every other special entry through SFXToggle. The physics is set after
		/// EnterAttack, so these values are the ones the move starts with. speed.Y is cut to a
		/// tenth, so -8 becomes -0.8, and with gravity at 0 the fighter roughly holds height. The
		/// alt follow-up skips ahead to frame 7.
		/// </summary>
		public void EnterAirSlash(string anim, float rate, int nextState, bool alt)
		{
			if (SFXToggle)
				PlaySFX(alt ? "VO\\Michelle_Air_Slash_B" :"VO\\Michelle_Air_Slash_A", true);

			SFXToggle = !SFXToggle;
			airLink++;
			EnterAttack(anim, rate, nextState);
			grounded = 0;
			friction = 0.1f;
			speed.Y *= 0.1f;
			gravity = 0.0f;
			slashState = 0;
			if (alt) this.animCurrentFrame = 7;
		}

		/// <summary>
		/// The voice is chosen by CurrentState and plays on alternate entries only. The 1A branch
		/// always uses the angry line, because 1A is reachable only while chargeLevel is above 0.
		/// </summary>
		public void EnterSlashAttack(string anim, float rate, int nextState, int? startFrame)
		{
			if (SFXToggle)
				switch (CurrentState)
				{
					case STATE_SLASH_0A_L:
					case STATE_SLASH_0A_H:
						PlaySFX(modifers.chargeLevel == 0 ? "VO\\Michelle_ScornfulSlashA" : "VO\\Michelle_ScornfulSlashA_Anger", true);
						break;
					case STATE_SLASH_1A_L:
					case STATE_SLASH_1A_H:
						PlaySFX("VO\\Michelle_ScornfulSlashA_Anger", true);
						break;
					case STATE_SLASH_0B_L:
					case STATE_SLASH_0B_H:
						PlaySFX(modifers.chargeLevel == 0 ? "VO\\Michelle_ScornfulSlashB" : "VO\\Michelle_ScornfulSlashB_Anger", true);
						break;
					case STATE_SLASH_1B_L:
					case STATE_SLASH_1B_H:
						PlaySFX("VO\\Michelle_EnragedLungeB", true);
						break;
				}


			SFXToggle = !SFXToggle;
			EnterAttack(anim, rate, nextState);
		

			friction = 0.1f;
			slashState = 0;
			// Follow-up slashes jump straight to frame 9 or 8, using the value BuildFSM supplied.
			if (startFrame != null) this.animCurrentFrame = (int)startFrame;
		}

		/// <summary>
		/// Starts a slow slide toward the facing side, so Side = -1 gives speed.X = -3, with
		/// friction 0.12 bleeding it off.
		/// </summary>
		public void EnterCHKAttack(string animation, float rate, int nextState)
		{
			speed.X = Side * 3;
			friction = 0.12f;
			Match.TriggerParticleInCam("Dash" + Side, this.Position);
			base.EnterAttack(animation, rate, nextState);
		}

		/// <summary>
		/// In the primary slash, frame 4 starts a flat lunge at 9 (light) or 12.5 (heavy) times
		/// Side, with vertical speed and gravity zeroed. From frame 8 a charged fighter can cancel
		/// into a follow-up, and frame 11 returns to idle. The secondary version, entered at frame
		/// 9, lunges at frame 11. It has no exit of its own here, so leaving the state is left to
		/// base.UpdateAttack.
		/// </summary>
		public void UpdateSlashA(BHAttackParameters atk, bool light, bool secondary)
		{
			if (!secondary)
			{
				if (slashState == 0)
				{
					if (animCurrentFrame >= 4)
					{
						Match.TriggerParticleInCam("Dash" + Side, this.Position);
						speed.X = Side * (light ? 9f : 12.5f);
						friction = 0.1f;
						speed.Y = 0;
						gravity = 0;
						slashState = 1;
					}
				}
				else if (slashState == 1)
				{
					// Buttons are tested in the order LP, HP, LK, HK and the first match wins.
					// Punches lead to the 1A follow-ups and kicks to 1B. Both queues are cleared
					// so the same press cannot trigger again, and the return skips
					// base.UpdateAttack for this frame.
					if(animCurrentFrame >= 8 && modifers.chargeLevel > 0)
					{
						if (input.testBtnQueue((int)BHInputButtons.LPunch))
						{
							fsm.ChangeState(STATE_SLASH_1A_L);
							input.cleanBtnQueue();
							input.cleanDirQueue();
							return;
						}
						else if(input.testBtnQueue((int)BHInputButtons.HPunch))
						{
							fsm.ChangeState(STATE_SLASH_1A_H);
							input.cleanBtnQueue();
							input.cleanDirQueue();
							return;
						}
						else if(input.testBtnQueue((int)BHInputButtons.LKick))
						{
							fsm.ChangeState(STATE_SLASH_1B_L);
							input.cleanBtnQueue();
							input.cleanDirQueue();
							return;
						}
						else if(input.testBtnQueue((int)BHInputButtons.HKick))
						{
							fsm.ChangeState(STATE_SLASH_1B_H);
							input.cleanBtnQueue();
							input.cleanDirQueue();
							return;
						}
					}

					if (animCurrentFrame >= 11)
					{
						// Returning here skips base.UpdateAttack on the frame the state is left.
						fsm.ChangeState(STATE_IDLE);
						return;
					}
				}
			}
			else
			{
				if (slashState == 0)
				{
					if (animCurrentFrame >= 11)
					{
						Match.TriggerParticleInCam("Dash" + Side, this.Position);
						speed.X = Side * (light ? 9f : 12.5f);
						friction = 0.1f;
						speed.Y = 0;
						gravity = 0;
						slashState = 1;
					}
				}
			}

			// Runs the shared attack update with this state's parameters on every frame that did
			// not change state.
			base.UpdateAttack(atk);
		}

		/// <summary>
		/// The primary B slash has no movement phase, only the same frame-8 cancel window and
		/// frame-11 exit as UpdateSlashA. The secondary B slash hops forward at frame 11: light
		/// uses 11 and -2.5, heavy uses 14 and -3.25, both times Side for X. Gravity then brings it
		/// down. Landing is detected when Position.Y reaches MAIN_LANDING_Y, since a negative Y
		/// speed moves up.
		/// </summary>
		public void UpdateSlashB(BHAttackParameters atk, bool light, bool secondary)
		{
			if (!secondary)
			{
				if(animCurrentFrame >= 8 && modifers.chargeLevel > 0)
				{
					if(input.testBtnQueue((int)BHInputButtons.LPunch))
					{
						fsm.ChangeState(STATE_SLASH_1A_L);
						input.cleanBtnQueue();
						input.cleanDirQueue();
						return;
					}
					else if(input.testBtnQueue((int)BHInputButtons.HPunch))
					{
						fsm.ChangeState(STATE_SLASH_1A_H);
						input.cleanBtnQueue();
						input.cleanDirQueue();
						return;
					}
					else if(input.testBtnQueue((int)BHInputButtons.LKick))
					{
						fsm.ChangeState(STATE_SLASH_1B_L);
						input.cleanBtnQueue();
						input.cleanDirQueue();
						return;
					}
					else if(input.testBtnQueue((int)BHInputButtons.HKick))
					{
						fsm.ChangeState(STATE_SLASH_1B_H);
						input.cleanBtnQueue();
						input.cleanDirQueue();
						return;
					}
				}

				if (animCurrentFrame >= 11)
				{
					fsm.ChangeState(STATE_IDLE);
					return;
				}
			}
			else
			{
				if (slashState == 0)
				{
					if (animCurrentFrame >= 11)
					{
						speed.X = Side * (light ? 11f : 14f);
						friction = 0f;
						speed.Y = light ? -2.5f :-3.25f;
						gravity = BHFighterBase.DEF_GRAVITY;
						slashState = 1;
						grounded = 0;
					}
				}
				else if (slashState == 1)
				{
					// On landing, friction 0.3 brakes the slide and grounded is restored. Phase 2
					// has no branch of its own, so the move then just runs base.UpdateAttack.
					if (Position.Y >= MAIN_LANDING_Y)
					{
						friction = 0.3f;
						slashState = 2;
						grounded = 1;
						Match.TriggerParticleInCam("Dust", Position);
					}
				}
			}

			base.UpdateAttack(atk);
		}





		/// <summary>
		/// Phase 0 waits for the dash frame (4 primary, 9 secondary) and dashes flat at 9 or 12.5
		/// times Side with no gravity. Phase 1 ends at frame 9 or 14, when the fall animation
		/// starts and gravity returns. Phase 2 waits for MAIN_LANDING_Y and goes to idle.
		/// </summary>
		public void UpdateAirSlash(BHAttackParameters atk, bool light, bool secondary)
		{
			if (!secondary)
			{
				if (slashState == 0)
				{
					if (animCurrentFrame >= 4)
					{
						speed.X = Side * (light ? 9f : 12.5f);
						friction = 0.1f;
						speed.Y = 0;
						gravity = 0;
						slashState = 1;
					}
				}
				else if (slashState == 1)
				{
					// Only a charged fighter can cancel, from frame 6 and only with punches, into
					// the 1 variants. Those reuse EnterAirSlash, so airLink is incremented again.
					if (animCurrentFrame >= 6 && modifers.chargeLevel > 0)
					{
						if (input.testBtnQueue((int)BHInputButtons.LPunch))
						{
							fsm.ChangeState(STATE_AIR_SLASH_1_L);
							input.cleanBtnQueue();
							input.cleanDirQueue();
							return;
						}
						else if (input.testBtnQueue((int)BHInputButtons.HPunch))
						{
							fsm.ChangeState(STATE_AIR_SLASH_1_H);
							input.cleanBtnQueue();
							input.cleanDirQueue();
							return;
						}
					}

					if (animCurrentFrame >= 9)
					{
						PlayAnimation("mic_jump_down");
						slashState = 2;
						gravity = BHFighterBase.DEF_GRAVITY;
					}
				}
				else if (slashState == 2)
				{
					if (Position.Y >= MAIN_LANDING_Y)
					{
						fsm.ChangeState(STATE_IDLE);
						return;
					}
				}
			}
			else
			{
				if (slashState == 0)
				{
					if (animCurrentFrame >= 9)
					{
						speed.X = Side * (light ? 9f : 12.5f);
						friction = 0.1f;
						speed.Y = 0;
						gravity = 0;
						slashState = 1;
					}
				}
				else if (slashState == 1)
				{
					if (animCurrentFrame >= 14)
					{
						PlayAnimation("mic_jump_down");
						slashState = 2;
						gravity = BHFighterBase.DEF_GRAVITY;
					}
				}
				else if (slashState == 2)
				{
					if (Position.Y >= MAIN_LANDING_Y)
					{
						fsm.ChangeState(STATE_IDLE);
						return;
					}
				}
			}
			base.UpdateAttack(atk);
		}

		/// <summary>
		/// Empty override, so the get-up state runs no per-frame update logic from the base class
		/// for this fighter.
		/// </summary>
		public override void UpdateGetUp()
		{
		}

		/// <summary>
		/// Freezes vertical motion and uses a high friction so the fighter hangs in place while
		/// firing. The same entry serves the standing and the jumping checks.
		/// </summary>
		public void EnterProjectile(string animation, float rate, int nextState)
		{
			if (SFXToggle)
				PlaySFX(modifers.chargeLevel == 0 ? "VO\\Michelle_Projectile" : "VO\\Michelle_Projectile_Anger", true);

			SFXToggle = !SFXToggle;
			base.EnterAttack(animation, rate, nextState);
			gravity = 0f;
			friction = 0.30875f;
			speed.Y = 0;
			slashState = 0;
			grounded = 0;
		}

		/// <summary>
		/// At frame 6 the shot fires at 8 (light) or 11.75 (heavy) times Side, doubled when
		/// charged. For example, a charged heavy shot facing Side = -1 gives 11.75 × -1 × 2 =
		/// -23.5. It spawns 64 units above Position, and the fighter gets a small upward nudge of
		/// -1.
		/// </summary>
		public void UpdateProjectile()
		{
			if (slashState == 0)
			{
				if (animCurrentFrame >= 6)
				{
					speed.Y = -1;
					grounded = 0;
					slashState = 1;
					Vector2 projectileSpeed = new Vector2(fsm.State == STATE_FIRE_PROJECTILE_L ? 8f : 11.75f, 0);
					projectileSpeed.X *= Side;
					if (modifers.chargeLevel > 0) projectileSpeed.X *= 2f;
					projectile.Activate(Position + new Vector2(0, -64), projectileSpeed);
					if (modifers.chargeLevel > 0)
						PlaySFX("MicProjectileB", 0, false);
					else
						PlaySFX("MicProjectile", 0, false);

					// The counter is incremented before the comparison, so achievement 9 is tested
					// on the 20th shot and every later shot until Reset or wraparound.
					if ((++projectileLaunched) >= 20) TestAchievement(9);
				}
			}
			else if (slashState == 1)
			{
				grounded = 0;
				
				// During the recovery phase an interruptible dash can cut the move short. Friction
				// is zeroed so the dash keeps its speed, and the return skips the rest of this
				// update.
				if (CheckForIntDash())
				{
					friction = 0;
					return;
				}

				if (animCurrentFrame >= 8)
				{
					PlayAnimation("mic_jump_down");
					slashState = 2;
					gravity = BHFighterBase.DEF_GRAVITY;
				}
			}
			else if (slashState == 2)
			{
				// Phase 2 ends when Position.Y reaches landingY.
				if (Position.Y >= landingY)
					fsm.ChangeState(STATE_IDLE);
			}
		}

		/// <summary>
		/// The throw voice plays on every throw, without the SFXToggle alternation the specials
		/// use.
		/// </summary>
		public override void EnterThrow(string anim, string opponentAnim, int oppNextState, float rate)
		{
			PlaySFX(modifers.chargeLevel == 0 ? @"VO\Michelle_Throw" : @"VO\Michelle_Throw_Anger", true);
			base.EnterThrow(anim, opponentAnim, oppNextState, rate);
		}

		/// <summary>
		/// Resets both super counters and turns on a shadow trail. ShadowLength is cleared again on
		/// landing and in ExitSuperAttack.
		/// </summary>
		public void EnterSuperAttack(string anim, float rate, int nextState)
		{
			PlaySFX(@"VO\Michelle_InfernalRage", true);
			base.EnterAttack(anim, rate, nextState);

			slashState = 0;
			superAttackIndex = 0;
			ShadowLength = 100;
		}

		/// <summary>
		/// Two counters run side by side. superAttackIndex chooses which hit's parameters apply,
		/// and each time it advances attackState returns to 0 so the next hit can connect. In the
		/// last stage, attackState is set back to 0 whenever it reaches 2, so hit C can land
		/// repeatedly. When the opponent is falling or launched, canBeHit is set again so the
		/// juggle hits register.
		/// </summary>
		public void UpdateSuperMic(BHAttackParameters[] atks)
		{
			if (superAttackIndex == 0)
			{
				if (animCurrentFrame >= 7)
				{
					superAttackIndex = 1;
					attackState = 0;
					if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
						opponent.canBeHit = true;
				}
			}
			else if (superAttackIndex == 1)
			{
				if (animCurrentFrame >= 14)
				{
					superAttackIndex = 2;
					attackState = 0;
					if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
						opponent.canBeHit = true;
				}
			}
			else
			{
				if (attackState >= 2)
				{
					attackState = 0;
					if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
						opponent.canBeHit = true;
				}
			}

			// Movement runs by frame. Frame 3 hops up and forward (10 × Side, -5, with gravity).
			// Frame 9 dives (10 × Side, +10, no gravity). Frame 11 stops dead. Frame 15 leaps (12
			// × Side, -10, with gravity). From frame 20 the move waits for MAIN_LANDING_Y.
			switch (slashState)
			{
				case 0:
					if (animCurrentFrame >= 3)
					{
						speed.X = 10 * Side;
						speed.Y = -5;
						gravity = BHFighterBase.DEF_GRAVITY;
						slashState = 1;
						friction = 0.3f;
						grounded = 0;
					}
					break;
				case 1:
					if (animCurrentFrame >= 9)
					{
						speed.X = 10 * Side;
						speed.Y = 10;
						friction = 0;
						gravity = 0;
						slashState = 2;
						grounded = 0;
					}
					break;
				case 2:
					if (animCurrentFrame >= 11)
					{
						grounded = 1;
						speed.X = 0;
						speed.Y = 0;
						slashState = 3;
					}
					break;
				case 3:
					if (animCurrentFrame >= 15)
					{
						grounded = 1;
						speed.X = 12 * Side;
						friction = 0.2f;
						speed.Y = -10;
						gravity = BHFighterBase.DEF_GRAVITY;
						slashState = 4;
					}
					break;
				case 4:
					if (animCurrentFrame >= 20)
					{
						if (Position.Y >= MAIN_LANDING_Y)
						{
							// ShadowLength is cleared before the state change, and slashState is
							// set to 5 after it, so later calls in this state match no case in the
							// switch.
							grounded = 1;
							ShadowLength = 0;
							fsm.ChangeState(STATE_IDLE);
							slashState = 5;
							return;
						}
					}
					break;
			}


			// The array built in BuildFSM has three entries, so indices 0 to 2 are always valid
			// here.
			base.UpdateAttack(atks[superAttackIndex]);
		}

		/// <summary>
		/// Keeps the base result except during the super, where the KO index follows facing: Side 1
		/// gives 0 and any other side gives 1.
		/// </summary>
		public override void SpecifyKOType(out int index, out BHFighterElement element)
		{
			base.SpecifyKOType(out index, out element);

			if (CurrentState == STATE_SUPER_FIRE_COMBO_A || CurrentState == STATE_SUPER_FIRE_COMBO_B || CurrentState == STATE_SUPER_FIRE_COMBO_C)
			{
				index = (Side == 1 ? 0 : 1);
			}
		}

		/// <summary>
		/// Leaving the super engages the status component with an infinite duration, so the super
		/// always ends with the fighter charged. modifers is then taken from the component, so
		/// chargeLevel checks elsewhere see the new mode.
		/// </summary>
		public void ExitSuperAttack()
		{
			ShadowLength = 0;
			base.ExitAttack();
			statusComponent.Engage(float.PositiveInfinity);
			transformedDuringMatch = true;
			modifers = statusComponent.modifer;
		}

		/// <summary>
		/// A short hop forward (1.72 × Side, -6, with default gravity) with blocking turned off,
		/// then the normal attack entry. The voice plays on alternate entries through SFXToggle.
		/// </summary>
		public override void EnterOverhead(string animation, float rate, int nextState)
		{
			if (SFXToggle)
				PlaySFX(modifers.chargeLevel == 0 ? @"VO\Michelle_Overhead" : @"VO\Michelle_Overhead_Anger", true);

			SFXToggle = !SFXToggle;
			blockState = 0;
			friction = 0f;
			speed.X = 1.72f * Side;
			speed.Y = -6f;
			gravity = BHFighterBase.DEF_GRAVITY;
			grounded = 0;
			EnterAttack(animation, rate, nextState);
		}

		/// <summary>
		/// Runs the attack update first, then, while airborne, checks for landing at landingY.
		/// </summary>
		public override void UpdateOverhead(BHAttackParameters atk)
		{
			UpdateAttack(atk);

			if (grounded != 1)
			{
				if (Position.Y >= landingY)
				{
					// The saved volume is scaled by 0.01, so a setting of 80 plays at 0.8, and it
					// is panned by the fighter's screen position.
					BHSFXList.AddSFXInstance(
						ref BHRoot.GlobalSFXList.SFXIntList,
						BHRoot.GlobalSFXList.Jumps[1],
						BHSaveLoad.GameData.SFXVol * 0.01f,
						0,
						Match.DeterminePanning(ref this.Position)
					);

					Match.TriggerParticleInCam("Dust", Position);
					friction = 0.2f;
					grounded = 1;
				}
			}
		}

		/// <summary>
		/// Specials are tried before normal attacks, so a matching motion input always wins over a
		/// plain button attack.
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
		/// Crouching also uses StandingSpecialCheck, so every ground special, the super and status
		/// up can come out of a crouch.
		/// </summary>
		protected override bool CrouchingAttackCheck()
		{
			if (StandingSpecialCheck())
			{
				return true;
			}

			return base.CrouchingAttackCheck();
		}

		protected override bool JumpingAttackCheck()
		{
			if (JumpingSpecialCheck())
			{
				return true;
			}

			return base.JumpingAttackCheck();
		}

		/// <summary>
		/// Each new jump restores the single air-slash allowance.
		/// </summary>
		public override void EnterJump()
		{
			airLink = 0;
			base.EnterJump();
		}

		/// <summary>
		/// Clears the air-slash allowance when a combo ends. When charged, STATE_STATUS_UP is added
		/// to this fighter's challenge combo list after the base reset has run.
		/// </summary>
		public override void ResetComboCounter()
		{
			airLink = 0;
			CheckComboCounter(15, 8);
			base.ResetComboCounter();
			if (modifers.chargeLevel > 0)
				BHComboCounter.ChallengeComboList[FighterIndex].Add(STATE_STATUS_UP);
		}

		/// <summary>
		/// An air slash needs a QCF motion, a light or heavy punch, airLink still at 0, and the
		/// fighter not already in an air slash state. Otherwise the HCB projectile is tried if no
		/// shot is active, and then the base check runs.
		/// </summary>
		protected override bool JumpingSpecialCheck()
		{
			if (fsm.State != STATE_AIR_SLASH_0_L && fsm.State != STATE_AIR_SLASH_0_H &&
				fsm.State != STATE_AIR_SLASH_1_H && fsm.State != STATE_AIR_SLASH_1_L &&
				airLink < 1 && input.testDirQueue(BHMatchInput.QCF, false))
			{
				if (input.testBtnQueue((int)BHInputButtons.LPunch))
				{
					fsm.ChangeState(STATE_AIR_SLASH_0_L);
					input.cleanBtnQueue();
					input.cleanDirQueue();
					return true;
				}
				else if (input.testBtnQueue((int)BHInputButtons.HPunch))
				{
					fsm.ChangeState(STATE_AIR_SLASH_0_H);
					input.cleanBtnQueue();
					input.cleanDirQueue();
					return true;
				}
			}

			// The jumping projectile uses the same states as the standing one. EnterProjectile
			// stops vertical motion, so the fighter hangs in the air while firing.
			if (!projectile.Active && input.testDirQueue(BHMatchInput.HCB, false))
			{
				if (input.testBtnQueue((int)BHInputButtons.LPunch))
				{
					fsm.ChangeState(STATE_FIRE_PROJECTILE_L);
					input.cleanBtnQueue();
					input.cleanDirQueue();
					return true;
				}
				else if (input.testBtnQueue((int)BHInputButtons.HPunch))
				{
					fsm.ChangeState(STATE_FIRE_PROJECTILE_H);
					input.cleanBtnQueue();
					input.cleanDirQueue();
					return true;
				}
			}


			return base.JumpingSpecialCheck();
		}

		/// <summary>
		/// Being KO'd, knocked flat, tripped or thrown ends the status mode before the base
		/// handling runs.
		/// </summary>
		protected override void InitKOFromFighter(BHFighterBase winner)
		{
			statusComponent.Disengage();
			base.InitKOFromFighter(winner);
		}

		public override void EnterLieDown(string anim)
		{
			statusComponent.Disengage();
			base.EnterLieDown(anim);
		}

		public override void EnterTrip(string anim, float rate)
		{
			statusComponent.Disengage();
			base.EnterTrip(anim, rate);
		}

		public override void EnterBeingThrown()
		{
			statusComponent.Disengage();
			base.EnterBeingThrown();
		}

		/// <summary>
		/// Using status up counts as a transformation for the no-transform win test in EnterWin.
		/// The timer comes from BuildFSM as 10.0f.
		/// </summary>
		public override void EnterStatusUp(string animation, float rate, float statusTimer)
		{
			PlaySFX("VO\\Michelle_StatusUp", true);
			transformedDuringMatch = true;
			base.EnterStatusUp(animation, rate, statusTimer);
		}

		/// <summary>
		/// Appends '1' or '2' to the win animation by charge level, so "mic_win_pose" becomes
		/// "mic_win_pose1" or "mic_win_pose2". Achievement 7 is tested only on an uncharged win
		/// with Wins at least 2 and no status up or super used this match.
		/// </summary>
		public override void EnterWin(string anim, float rate, string animJump)
		{
			if (modifers.chargeLevel == 0)
			{
				anim += '1';
				if (Wins >= 2 && !transformedDuringMatch)
				{
					TestAchievement(7);
				}
			}
			else
			{
				anim += '2';
			}

			base.EnterWin(anim, rate, animJump);
		}

		/// <summary>
		/// Applies the same suffix rule as EnterWin, so the update plays the matching pose while
		/// chargeLevel is unchanged.
		/// </summary>
		public override void UpdateWin(string anim)
		{
			if (modifers.chargeLevel == 0)
			{
				anim += '1';
			}
			else
			{
				anim += '2';
			}

			base.UpdateWin(anim);
		}

		/// <summary>
		/// Checks in priority order: the super, then status up, then the ground slashes, then the
		/// projectile, and finally the base specials. The first match changes state, clears both
		/// input queues and returns true.
		/// </summary>
		protected override bool StandingSpecialCheck()
		{
			//check for QCF+HCB + Weak/Strong + K
			if (SuperToken && Input.testDirQueue(BHMatchInput.QCF_HCB, true))
			{
				if (Input.testBtnQueue((int)BHInputButtons.HKick) || Input.testBtnQueue((int)BHInputButtons.LKick))
				{
					// The super needs SuperToken, a QCF_HCB motion and either kick. It spends the
					// token, so it cannot be used again until the token is set elsewhere.
					Match.activateSuper = (byte)FighterIndex;
					fsm.ChangeState(STATE_SUPER_FIRE_COMBO_A);
					Input.cleanBtnQueue();
					Input.cleanDirQueue();
					SuperToken = false;
					return true;
				}
			}

			// Status up is offered only while uncharged with at least 100 energy, on three downs
			// plus JAttack.
			if (modifers.chargeLevel == 0 && Energy >= 100 && input.testDirQueue(BHMatchInput.Downx3, false) && input.testBtnQueue((int)BHInputButtons.JAttack))
			{
				// The cost is taken from the energy read before the state change, so 130 leaves
				// 30.
				float nrg = Energy;
				Match.activateSuper = (byte)FighterIndex;
				fsm.ChangeState(STATE_STATUS_UP);
				input.cleanBtnQueue();
				input.cleanDirQueue();
				Energy = nrg - 100;
				return true;
			}

			// A new slash cannot start from inside any slash state. Chaining between slashes goes
			// only through the follow-up windows in UpdateSlashA and UpdateSlashB.
			if (fsm.State != STATE_SLASH_0A_H && fsm.State != STATE_SLASH_0A_L && fsm.State != STATE_SLASH_0B_H && fsm.State != STATE_SLASH_0B_L &&
				fsm.State != STATE_SLASH_1A_H && fsm.State != STATE_SLASH_1A_L && fsm.State != STATE_SLASH_1B_H && fsm.State != STATE_SLASH_1B_L &&
				input.testDirQueue(BHMatchInput.QCF, true))
			{
				if (input.testBtnQueue((int)BHInputButtons.LPunch))
				{
					fsm.ChangeState(STATE_SLASH_0A_L);
					input.cleanBtnQueue();
					input.cleanDirQueue();
					return true;
				}
				else if (input.testBtnQueue((int)BHInputButtons.HPunch))
				{
					fsm.ChangeState(STATE_SLASH_0A_H);
					input.cleanBtnQueue();
					input.cleanDirQueue();
					return true;
				}
				else if (input.testBtnQueue((int)BHInputButtons.LKick))
				{
					fsm.ChangeState(STATE_SLASH_0B_L);
					input.cleanBtnQueue();
					input.cleanDirQueue();
					return true;
				}
				else if (input.testBtnQueue((int)BHInputButtons.HKick))
				{
					fsm.ChangeState(STATE_SLASH_0B_H);
					input.cleanBtnQueue();
					input.cleanDirQueue();
					return true;
				}
			}

			if (!projectile.Active && input.testDirQueue(BHMatchInput.HCB, true))
			{
				if (input.testBtnQueue((int)BHInputButtons.LPunch))
				{
					fsm.ChangeState(STATE_FIRE_PROJECTILE_L);
					input.cleanBtnQueue();
					input.cleanDirQueue();
					return true;
				}
				else if (input.testBtnQueue((int)BHInputButtons.HPunch))
				{
					fsm.ChangeState(STATE_FIRE_PROJECTILE_H);
					input.cleanBtnQueue();
					input.cleanDirQueue();
					return true;
				}
			}




			return base.StandingSpecialCheck();
		}

		/// <summary>
		/// After the base assessment, active projectiles pull the AI danger point toward them,
		/// taking the smaller X and Y separately. This fighter's own states are then mapped to AI
		/// categories.
		/// </summary>
		public override void AIOpponentCheck(BHAIInput ai, ref BHAIOpponentState inState, bool assignDanger)
		{
			base.AIOpponentCheck(ai, ref inState, assignDanger);

			if (assignDanger)
			{
				foreach (var proj in Projectiles)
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
				case STATE_ATK_STAND_LP:
				case STATE_ATK_STAND_HP:
				case STATE_ATK_STAND_LK:
				case STATE_ATK_STAND_HK:
				case STATE_AIR_SLASH_0_L:
				case STATE_AIR_SLASH_0_H:
				case STATE_AIR_SLASH_1_L:
				case STATE_AIR_SLASH_1_H:
				case STATE_SLASH_0A_L:
				case STATE_SLASH_0A_H:
				case STATE_SLASH_1A_L:
				case STATE_SLASH_1A_H:
				case STATE_SLASH_0B_L:
				case STATE_SLASH_0B_H:
				case STATE_SLASH_1B_L:
				case STATE_SLASH_1B_H:
				case STATE_ATK_CROUCH_LP:
				case STATE_ATK_CROUCH_HP:
					// While attackState is 1 these moves report a high attack, and otherwise a
					// general attack. Crouching LK and HK below report low instead.
					if (attackState == 1)
						inState = BHAIOpponentState.AttackHigh;
					else
						inState = BHAIOpponentState.Attacking;
					break;
				case STATE_ATK_CROUCH_LK:
				case STATE_ATK_CROUCH_HK:
					if (attackState == 1)
						inState = BHAIOpponentState.AttackLow;
					else
						inState = BHAIOpponentState.Attacking;
					break;
				// States not listed here keep whatever inState the base call assigned.
				case STATE_FIRE_PROJECTILE_L:
				case STATE_FIRE_PROJECTILE_H:
					inState = BHAIOpponentState.CreatingProjectile;
					break;
				case STATE_SUPER_FIRE_COMBO_A:
				case STATE_SUPER_FIRE_COMBO_B:
				case STATE_SUPER_FIRE_COMBO_C:
					if (attackState == 1)
						inState = BHAIOpponentState.AttackHigh;
					else
						inState = BHAIOpponentState.Attacking;
					break;
			}
		}
	}
}
