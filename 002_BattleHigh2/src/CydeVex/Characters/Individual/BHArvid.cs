/*
 * Defines the fighter Arvid on top of BHFighterBase: it registers his animation states and their
 * handlers, his sounds and two projectiles, and adds special moves read from the input queues.
 * BuildFSM binds each state number to handler methods by name, with argument arrays that must
 * match those handlers' parameters. StandingSpecialCheck turns motion and button input into state
 * changes. The Enter/Update/Exit handlers then drive each move from the animation frame, using
 * small progress counters in fields that ExitAttack clears. AIOpponentCheck reports the current
 * move and any live projectile to an AI opponent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;

using BattleHighLibrary;
using BattleHighLibrary.Animation;
using BattleHighLibrary.Characters;
using CydeVex.Menu;
using BattleHighLibraryTwo;
using BattleHighLibraryTwo.Input;

namespace CydeVex.Characters.Individual
{
    /// <summary>
    /// Arvid's moves are a belly bump, a two-strength leap, a card projectile and a scream super,
    /// plus overridden hooks for throws, wins, KO type and voice lines. Per-move state lives in
    /// instance fields, so each instance tracks only its own fighter.
    /// </summary>
    public class BHArvid : BHFighterBase
    {
        /// <summary>
        /// Holds an animation name for the jump's falling part. The FSM registrations pass the same
        /// literal instead of reading this field.
        /// </summary>
        protected string jump_down_anim = "rom_jump_down"; 
        /// <summary>
        /// The card projectile; it is fired by UpdateCard.
        /// </summary>
        BHArvProjectile proj;
        /// <summary>
        /// The scream super's projectile; it is activated by UpdateSuperScream and destroyed by
        /// ExitSuper or when the scream ends.
        /// </summary>
        BHArvSuperProj projSuper;
        /// <summary>
        /// Set to true by EnterLeap, EnterOverhead and EnterJump. EnterWin reads it. The shown code
        /// never sets it back to false.
        /// </summary>
        bool achHasJumped = false;
        /// <summary>
        /// Counts cards fired in UpdateCard. It is a byte and is never reset here.
        /// </summary>
        byte achCardsThrown = 0;

        /* New States & Vars */
        const int STATE_BELLY_BUMP_LIGHT = 7000;
        const int STATE_BELLY_BUMP_HEAVY = 7001;
        const int STATE_LEAP_LIGHT = 7010;
        const int STATE_LEAP_HEAVY = 7011;
        const int STATE_CARD_THROW = 7020;
        const int STATE_CARD_LIGHT = 7021;
        const int STATE_CARD_HEAVY = 7022;
        const int STATE_SUPER_INTRO = 7030;
        const int STATE_SUPER_SCREAM = 7040;

        /// <summary>
        /// The leap's start point and target, fixed in EnterLeap. UpdateLeap interpolates between
        /// them.
        /// </summary>
        Vector2 leapStart = Vector2.Zero;
        Vector2 leapGoal = Vector2.Zero;
        /// <summary>
        /// The leap is done when leapCurrent reaches this value. With the per-update increments
        /// from BuildFSM, the light leap takes 60 updates (1/60 each) and the heavy leap takes 50
        /// (1/50 each).
        /// </summary>
        const float leapMax = 1.0f;
        /// <summary>
        /// The leap's phase: 0 is the rising and falling arc, 1 is the attack near the opponent,
        /// and 2 is the free fall after the bounce.
        /// </summary>
        byte progressLeap = 0;

        /// <summary>
        /// Counts the scream super's re-arm ticks. It is 0 before the projectile is fired.
        /// </summary>
        byte progressSuper = 0;
        /// <summary>
        /// Set to 1 once the back throw has flipped the opponent, so the flip happens only once per
        /// throw. ExitThrow clears it.
        /// </summary>
        int progressThrow = 0;
        int progressCard = 0;
        byte progressBB = 0;
        /// <summary>
        /// Latches the standing heavy attack's slam effect so it fires once per pass through frame
        /// 5.
        /// </summary>
        byte fxProgSHK = 0;
        /// <summary>
        /// leapCurrent is the accumulated time. leapPercent is that time divided by leapMax and
        /// capped at 1. leapDistance is the distance to the opponent, refreshed while the leap is
        /// on its arc.
        /// </summary>
        float leapCurrent = 0, leapPercent = 0, leapDistance = 0;

        public BHArvid(Game game, BHFighterParameters parameters, BHFighterExtras extras, BHSpriteSheet spritesheet, Texture2D palTexture, int palIndex, int fighterIndex, BHMatchInput input)
            : base(game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input)
        {
            // The constructor refuses any parameter set whose Name is not "Arvid", so a mismatched
            // data file fails at creation time rather than mid-match.
            if (parameters.Name != "Arvid")
                throw new Exception("rom's parameters must be used for his character");

            proj = new BHArvProjectile(this);
            projSuper = new BHArvSuperProj(this);
            // Both projectiles go into Projectiles. StandingSpecialCheck and AIOpponentCheck walk
            // this array, so a live super projectile also blocks card throws.
            this.Projectiles = new BHProjectile[] { proj, projSuper };

            BHMatch.LoadParticleAndStore(game, "Arvid_Proj", "ProjPart_Arvid");

            // The order of this list matters: UpdateCard plays sfxList[0] and
            // EnterSuperScreamIntro plays sfxList[1] by index. Reordering it would change which
            // sounds those moves use.
            this.sfxList = new string[] {
            "CardThrow", "Inhale", "Scream", "CardThrowKill", "VO\\Arvid_Aha", "VO\\Arvid_Belly_Of_Steal",
            "VO\\Arvid_DeathScrem", "VO\\Arvid_Heavy_A", "VO\\Arvid_Heavy_B", "VO\\Arvid_Heavy_HitA",
            "VO\\Arvid_Heavy_HitB", "VO\\Arvid_Heavy_HitC", "VO\\Arvid_Heavy_HitD", "VO\\Arvid_Heavy_HitE",
            "VO\\Arvid_Heavy_HitF", "VO\\Arvid_Light_A", "VO\\Arvid_Light_B", "VO\\Arvid_Light_C", "VO\\Arvid_Light_D",
            "VO\\Arvid_Light_E", "VO\\Arvid_Light_F", "VO\\Arvid_Light_HitA", "VO\\Arvid_Light_HitB", "VO\\Arvid_Light_HitC",
            "VO\\Arvid_Magic_Card", "VO\\Arvid_Overhead_HeavyAtk", "VO\\Arvid_RoarOfJustice", "VO\\Arvid_RoarOfJustice_Echo",
            "VO\\Arvid_Status", "VO\\Arvid_StatusB", "VO\\Arvid_Stomp", "VO\\Arvid_Stomp2",
            "VO\\Arvid_Throw", "VO\\Arvid_Throw_2", "VO\\Arvid_Win_A", "VO\\Arvid_Win_B", "VO\\Arvid_Win_Bryan",
            "VO\\Arvid_Win_C", "VO\\Arvid_Win_D", "VO\\Arvid_Win_E", "VO\\Arvid_Win_F", "VO\\Arvid_Win_VS_Klein",
            "VO\\Arvid_Win_VS_Male"
            };

            // The damage voice groups: the first holds the light hit voices and the second the
            // heavy hit voices.
            this._sfxDamage = new string[][] {
            new string[] { "VO\\Arvid_Light_HitA", "VO\\Arvid_Light_HitB", "VO\\Arvid_Light_HitC" },
            new string[] { "VO\\Arvid_Heavy_HitA", "VO\\Arvid_Heavy_HitB", "VO\\Arvid_Heavy_HitC",
                "VO\\Arvid_Heavy_HitD", "VO\\Arvid_Heavy_HitE", "VO\\Arvid_Heavy_HitF" }};
            this._sfxKOString = "VO\\Arvid_DeathScrem";

            this.AddSFX(game, "Arvid");

            FighterModifiers stats = FighterModifiers.Default;
            stats.animSpeed = 1.0f;
            stats.speed = new Vector2(1.5f, 1.5f);
            // The status component gets a modifier set with normal animation speed and a speed of
            // 1.5 on both axes.
            this.statusComponent = new BHStatusComponent(this, stats, new Vector4(0.3f, 0.3f, 0.05f, 0.0f));

            this.nonRepeatTestList = new List<int> { STATE_SUPER_SCREAM };

        }

        /// <summary>
        /// Builds the pool of win quotes and plays one at random. Every opponent gets the six
        /// generic lines. CharIndex 4 or 10 adds a named line plus Arvid_Win_VS_Male. Indexes 0, 1,
        /// 2, 5, 6, 8 and 9 add only VS_Male. Any other index keeps the six.
        /// </summary>
        protected override void PlayWinVO()
        {
            List<string> winQuotes = new List<string>() { "VO\\Arvid_Win_A", "VO\\Arvid_Win_B", "VO\\Arvid_Win_C",
            "VO\\Arvid_Win_D", "VO\\Arvid_Win_E", "VO\\Arvid_Win_F" };

            switch (this.opponent.ExtraParameters.CharIndex)
            {
                case 4: //Bryan
                    winQuotes.Add("VO\\Arvid_Win_Bryan");
                    winQuotes.Add("VO\\Arvid_Win_VS_Male");
                    break;
                case 10: //Klein
                    winQuotes.Add("VO\\Arvid_Win_VS_Klein");
                    winQuotes.Add("VO\\Arvid_Win_VS_Male");
                    break;
                case 0:
                case 1:
                case 2:
                case 5:
                case 6:
                case 8:
                case 9:
                    winQuotes.Add("VO\\Arvid_Win_VS_Male");
                    break;
            }

            // Example: against CharIndex 4 the pool holds 8 entries, so each line has one chance
            // in eight if PlayRandomSFX picks uniformly.
            this.PlayRandomSFX(winQuotes);
        }

        /// <summary>
        /// Each AddState call takes the state number, the enter handler's name and arguments, the
        /// exit handler's name and arguments, and the update handler's name and arguments. The
        /// handlers are named by string, so renaming a method requires changing its string here.
        /// Each argument array must match that handler's parameter types, for example float
        /// literals with the f suffix where a float is expected.
        /// </summary>
        protected override void BuildFSM()
        {
        
            /* Idle and Movements */
            fsm.AddState(100, "EnterIdle", new object[] { "rom_stance", 1.0f }, "ExitIdle", null, "UpdateIdle", null);
            // State 99 is the frozen idle that the machine starts in (see ChangeState at the end).
            // It has no exit handler.
            fsm.AddState(99, "EnterIdle", new object[] { "rom_stance", 1.0f }, "", null, "UpdateIdleFreeze", null);

            fsm.AddState(101, "EnterAdvance", new object[] { "rom_walk_forward", 1.0f }, "ExitWalk", null, "UpdateWalk", null);
            fsm.AddState(102, "EnterRetreat", new object[] { "rom_walk_backward", 1.0f }, "ExitWalk", null, "UpdateWalk", null);

            fsm.AddState(105, "EnterVerticalJump", new object[] { "rom_jump_up", 1.5f }, "", null, "UpdateJump", new object[] { "rom_jump_down" });
            fsm.AddState(106, "EnterAdvanceJump", new object[] { "rom_jump_forward", 1.5f }, "", null, "UpdateJump", new object[] { "rom_jump_down" });
            fsm.AddState(107, "EnterRetreatJump", new object[] { "rom_jump_backward", 1.5f }, "", null, "UpdateJump", new object[] { "rom_jump_down" });

            fsm.AddState(103, "EnterAdvanceDash", new object[] { "rom_dash_forward", 2.0f }, "", null, "UpdateDash", null);
            fsm.AddState(104, "EnterRetreatDash", new object[] { "rom_dash_backward", 2.0f }, "", null, "UpdateDash", null);

            // The negative state numbers register the dash variants that use ExitIntDash and
            // UpdateIntDash. Arvid's override of EnterIntAdvanceDash adds a voice line to the
            // forward one.
            fsm.AddState(-103, "EnterIntAdvanceDash", new object[] { "rom_dash_forward", 2.0f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "rom_jump_down" });
            fsm.AddState(-104, "EnterIntRetreatDash", new object[] { "rom_dash_backward", 2.0f }, "ExitIntDash", null, "UpdateIntDash", new object[] { "rom_jump_down" });

            fsm.AddState(109, "EnterCrouch", new object[] { "rom_crouch", 1.0f }, "", null, "UpdateCrouch", null);
            fsm.AddState(108, "EnterCrouchDown", new object[] { "rom_crouch_down", 2.0f }, "ExitCrouchTransition", null, "UpdateCrouch", null);
            fsm.AddState(110, "EnterCrouchUp", new object[] { "rom_crouch_up", 2.0f }, "ExitCrouchTransition", null, "StandingAttackCheck", null);

            /* Attacks */
            fsm.AddState(124, "EnterAttack", new object[] { "rom_stand_LP", 3.0f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(124) });
            fsm.AddState(125, "EnterAttack", new object[] { "rom_stand_HP", 1.5f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(125) });
            fsm.AddState(126, "EnterAttack", new object[] { "rom_stand_LK", 3.2f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(126) });
            fsm.AddState(127, "EnterAttack", new object[] { "rom_stand_HK", 2.0f, 100 }, "ExitAttack", null, "UpdateStandingHeavyAttack", new object[] { this.Parameters.GetAttackIndex(127) });

            fsm.AddState(132, "EnterAttack", new object[] { "rom_crouch_LP", 3.0f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(132) });
            fsm.AddState(134, "EnterAttack", new object[] { "rom_crouch_LK", 4.0f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(134) });
            fsm.AddState(133, "EnterAttack", new object[] { "rom_crouch_HP", 1.6f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(133) });
            fsm.AddState(135, "EnterCrouchHK", new object[] { "rom_crouch_HK", 3f, 109 }, "ExitAttack", null, "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(135) });

            fsm.AddState(131, "EnterAttack", new object[] { "rom_jump_HK", 3.0f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { this.Parameters.GetAttackIndex(131) });
            fsm.AddState(130, "EnterAttack", new object[] { "rom_jump_LK", 2.0f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { this.Parameters.GetAttackIndex(130) });
            fsm.AddState(128, "EnterAttack", new object[] { "rom_jump_LP", 2.0f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { this.Parameters.GetAttackIndex(128) });
            fsm.AddState(129, "EnterAttack", new object[] { "rom_jump_HP", 2.0f, -2 }, "ExitAttack", null, "UpdateJumpAttack", new object[] { this.Parameters.GetAttackIndex(129) });
            
            // Both belly bumps share one animation. They differ only in the forward speed (2.0 or
            // 2.5) and the friction (0.1 or 0.05) that UpdateBellyBump applies at frame 7, so the
            // heavy version travels faster and slows more gently.
            fsm.AddState(STATE_BELLY_BUMP_LIGHT, "EnterAttack", new object[] { "rom_belly_bump", 2.0f, 100 }, "ExitAttack", null, "UpdateBellyBump", new object[] { this.Parameters.GetAttackIndex(STATE_BELLY_BUMP_LIGHT), 2.0f, 0.1f });
            fsm.AddState(STATE_BELLY_BUMP_HEAVY, "EnterAttack", new object[] { "rom_belly_bump", 2.0f, 100 }, "ExitAttack", null, "UpdateBellyBump", new object[] { this.Parameters.GetAttackIndex(STATE_BELLY_BUMP_HEAVY), 2.5f, 0.05f });

            // The last enter argument is the Y coordinate the arc reaches at its midpoint. The
            // last update argument is the time added per update, which sets the leap's length.
            fsm.AddState(STATE_LEAP_LIGHT, "EnterLeap", new object[] { "rom_jump_jack", 2.0f, -2, 75f }, "ExitAttack", null, "UpdateLeap", new object[] { this.Parameters.GetAttackIndex(STATE_LEAP_LIGHT), 1.0f / 60.0f });
            fsm.AddState(STATE_LEAP_HEAVY, "EnterLeap", new object[] { "rom_jump_jack", 2.0f, -2, 145f }, "ExitAttack", null, "UpdateLeap", new object[] { this.Parameters.GetAttackIndex(STATE_LEAP_HEAVY), 1.0f / 50.0f });

            // The bool tells UpdateCard whether to fire the light card (slow, pitched-down sound)
            // or the heavy one.
            fsm.AddState(STATE_CARD_LIGHT, "EnterCardAttack", new object[] { "rom_projectile_card", 2.0f, 100 }, "ExitAttack", null, "UpdateCard", new object[] {STATE_CARD_LIGHT, true });
            fsm.AddState(STATE_CARD_HEAVY, "EnterCardAttack", new object[] { "rom_projectile_card", 2.0f, 100 }, "ExitAttack", null, "UpdateCard", new object[] { STATE_CARD_HEAVY, false });

            //Super
            fsm.AddState(STATE_SUPER_INTRO, "EnterSuperScreamIntro", new object[] { "rom_super_screamer1", 1.75f, STATE_SUPER_SCREAM }, "ExitSuperIntroAttack", null, "", null);
            // The scream's next state is -1. UpdateSuperScream ends it itself by changing to state
            // 100 after its ticks run out.
            fsm.AddState(STATE_SUPER_SCREAM, "EnterSuperScreamAttack", new object[] { "rom_super_screamer2", 2f, -1 }, "ExitSuper", null, "UpdateSuperScream", null);

            /* Hit States and Trips */
            fsm.AddState(112, "EnterBlock", new object[] { "rom_stand_guard_hit", 100 }, "ExitBlock", null, "UpdateBlock", new object[] { "rom_stand_guard_hit", "rom_crouch_guard_hit" });
            fsm.AddState(113, "EnterBlock", new object[] { "rom_crouch_guard_hit", 109 }, "ExitBlock", null, "UpdateBlock", new object[] { "rom_stand_guard_hit", "rom_crouch_guard_hit" });

            fsm.AddState(121, "EnterHitAir", new object[] { "rom_hit_jump_down" }, "", null, "", null);
            fsm.AddState(119, "EnterHitGround", new object[] { "rom_hit_crouch", "rom_hit_crouch", 109 }, "ExitHit", null, "", null);
            fsm.AddState(115, "EnterHitGround", new object[] { "rom_hit_high", "rom_hit_low", 100 }, "ExitHit", null, "", null);

            fsm.AddState(143, "EnterRecover", new object[] { 100 }, "", null, "", null);
            fsm.AddState(144, "EnterRecover", new object[] { 109 }, "", null, "", null);
            fsm.AddState(145, "EnterAirRecover", new object[] { "rom_jump_down" }, "", null, "UpdateJump", new object[] { "rom_jump_down" });

            fsm.AddState(118, "EnterTrip", new object[] { "rom_fall_sweep", 3.0f }, "", null, "", null);
            fsm.AddState(146, "EnterFallLand", new object[] { "rom_slam", 2.5f }, "", null, "", null);
            fsm.AddState(147, "EnterFall", new object[] { "rom_fall_jump", 2.0f }, "", null, "UpdateFall", null);
            fsm.AddState(140, "EnterGetUp", new object[] { "rom_getup", 2.0f }, "ExitGetUp", null, "UpdateGetUp", null);
            fsm.AddState(122, "EnterLaunch", new object[] { "rom_hit_launch", 2.5f }, "", null, "UpdateFall", null);

            /* Throws */
            fsm.AddState(136, "EnterAttack", new object[] { "rom_throw_whiff", 2.25f, 100 }, "ExitAttack", null, "UpdateAttack", new object[] { this.Parameters.GetAttackIndex(148) });

            // The front throw sends the opponent to state 123. ExitThrow receives a damage of 50
            // and a goal state of 123 here, and 147 for the back throw below.
            fsm.AddState(160, "EnterThrow", new object[] { "rom_throw_front", "rom_throw_front_fall", 123, 2.0f }, "ExitThrow",
                new object[] { 50f, 123 }, "UpdateThrow", new object[] { 160 });

            fsm.AddState(161, "EnterThrow", new object[] { "rom_throw_back", "rom_throw_back_fall", 123, 2.0f }, "ExitThrow",
                new object[] { 50f, 147 }, "UpdateThrow", new object[] { 161 });

            fsm.AddState(170, "EnterBeingThrown", null, "ExitBeingThrown", null, "", null);
            
            /* KD */
            fsm.AddState(142, "EnterLieDown", new object[] { "rom_knock_out" }, "ExitLieDown", null, "UpdateLieDown", null);
            fsm.AddState(123, "EnterFallBack", new object[] { "rom_fall_stand", 1.0f }, "", null, "UpdateFallBack", null);

            /* Intro and Win Poses */
            fsm.AddState(139, "EnterWin", new object[] { "rom_win_pose", 1.0f, "rom_jump_down"}, "", null, "UpdateWin", new object[] { "rom_win_pose"});

            /* Overhead */
            fsm.AddState(151, "EnterOverhead", new object[] { "rom_overhead", 2f, 109 }, "ExitAttack", null, "UpdateOverhead", new object[] { this.Parameters.GetAttackIndex(150) });

            /* Status Up */
            fsm.AddState(190, "EnterStatusUp", new object[] { "rom_win_pose", 0.5f, 12.5f }, "ExitStatusUp", null, "UpdateStatusUp", null);


            // Starts in state 99, so this call must follow the AddState for 99.
            fsm.ChangeState(99);

            // Ten 1×1 attack boxes start parked at Int32.MinValue on both axes, far outside any
            // playable area.
            this.attackBoxes = new Microsoft.Xna.Framework.Rectangle[] { new Microsoft.Xna.Framework.Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
            new Microsoft.Xna.Framework.Rectangle(Int32.MinValue, Int32.MinValue, 1, 1), 
            new Microsoft.Xna.Framework.Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
            new Microsoft.Xna.Framework.Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
            new Microsoft.Xna.Framework.Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
            new Microsoft.Xna.Framework.Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
            new Microsoft.Xna.Framework.Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
            new Microsoft.Xna.Framework.Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
            new Microsoft.Xna.Framework.Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
            new Microsoft.Xna.Framework.Rectangle(Int32.MinValue, Int32.MinValue, 1, 1)
            };
        }

        /// <summary>
        /// Ends the super intro. It clears the shadow and calls the base ExitAttack directly,
        /// skipping this class's override, so the progress counters are not reset at this point.
        /// </summary>
        public void ExitSuperIntroAttack()
        {
            this.ShadowLength = 0;
            base.ExitAttack();
        }

        /// <summary>
        /// Clears the belly bump, card and super latches before the base cleanup. This lets the
        /// next use of each move start from progress 0.
        /// </summary>
        public override void ExitAttack()
        {
            this.progressBB = 0;
            this.progressCard = 0;
            this.progressSuper = 0;
            base.ExitAttack();
        }

        /// <summary>
        /// Starts a leap toward the opponent's X position at this moment. The target does not
        /// follow the opponent afterwards. Speed, gravity and friction are zeroed so that only
        /// UpdateLeap's arc moves the fighter until it bounces or lands.
        /// </summary>
        public void EnterLeap(string animation, float rate, int nextState, float yGoal)
        {
            PlaySFX(BHRoot.random.RandChoiceFromArray(new string[] { "VO\\Arvid_Stomp", "VO\\Arvid_Stomp2" }));
            achHasJumped = true;
            leapStart.X = this.Position.X;
            leapStart.Y = this.Position.Y;
            this.grounded = 0;
            leapGoal.X = this.opponent.Position.X;
            leapGoal.Y = yGoal;
            leapCurrent = 0;
            leapPercent = 0;
            progressLeap = 0;
            speed.X = 0;
            speed.Y = 0;
            gravity = 0;
            friction = 0;
            base.EnterAttack(animation, rate, nextState);
        }

        /// <summary>
        /// Plays one of two throw voice lines before the base throw setup.
        /// </summary>
        public override void EnterThrow(string anim, string opponentAnim, int oppNextState, float rate)
        {
            PlaySFX(BHRoot.random.RandChoiceFromArray(new string[] { "VO\\Arvid_Throw", "VO\\Arvid_Throw_2" }));
            base.EnterThrow(anim, opponentAnim, oppNextState, rate);
        }

        public override void EnterOverhead(string animation, float rate, int nextState)
        {
            this.achHasJumped = true;
            base.EnterOverhead(animation, rate, nextState);
        }

        /// <summary>
        /// Calls TestAchievement(9) on a win only if none of the jump, leap or overhead entries has
        /// set achHasJumped.
        /// </summary>
        public override void EnterWin(string anim, float rate, string animJump)
        {
            if (!this.achHasJumped)
                this.TestAchievement(9);
            base.EnterWin(anim, rate, animJump);
        }

        /// <summary>
        /// Runs CheckComboCounter(20, 8) before the base resets the counter, so the finished combo
        /// is still counted.
        /// </summary>
        public override void ResetComboCounter()
        {
            this.CheckComboCounter(20, 8);
            base.ResetComboCounter();
        }

        /// <summary>
        /// After the base throw update, the back throw (state 161) reverses the opponent's Side and
        /// X speed once the opponent reaches state 123. progressThrow keeps this from flipping back
        /// on later updates.
        /// </summary>
        public override void UpdateThrow(int index)
        {
            base.UpdateThrow(index);

            if (this.opponent.fsm.State == 123 && fsm.State == 161 && this.progressThrow == 0)
            {
                this.opponent.Side *= -1;
                this.opponent.speed.X *= -1;
                this.progressThrow = 1;
            }
        }

        /// <summary>
        /// Marks the opponent as airborne and clears the back-throw flip latch, so the next throw
        /// can flip again.
        /// </summary>
        public override void ExitThrow(float damage, int goalState)
        {
            this.opponent.grounded = 0;
            this.progressThrow = 0;
            base.ExitThrow(damage, goalState);
        }

        /// <summary>
        /// Fires the card once the animation reaches frame 6, and only once per move because of
        /// progressCard, which ExitAttack clears.
        /// </summary>
        public void UpdateCard(int atkIndex, bool light)
        {
            if (progressCard == 0 && this.animCurrentFrame >= 6)
            {
                // The card spawns 137 units in front of topLeft (multiplied by Side) and 35 units
                // down. Its speed is 1.85 × Side for the light card and 4.5 × Side for the heavy
                // card, so it always travels the way the fighter faces.
                proj.Activate(topLeft + new Vector2(137*Side, 35), light ? 1.85f * Side : 4.5f * Side, light ? STATE_CARD_LIGHT : STATE_CARD_HEAVY, this.Side);
                progressCard = 1;
                // Increments the card count. Once it reaches 26, the throw calls
                // TestAchievement(7).
                if ((achCardsThrown += 1) >= 26)
                    this.TestAchievement(7);
                // Plays sfxList[0] at SFXVol scaled by 0.01. The fourth argument is -0.75 for
                // light cards and 0 for heavy ones, with panning from the fighter's position.
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[this.sfxList[0]],
                BHSaveLoad.GameData.SFXVol * 0.01f, light ? -0.75f : 0f, Match.DeterminePanning(ref this.Position));
            }
        }

        public override void EnterJump()
        {
            achHasJumped = true;
            base.EnterJump();
        }

        /// <summary>
        /// Drives the leap in three phases set by progressLeap. While progressLeap is 0 or 1, speed
        /// is set each update to the gap between the current position and a point on the arc. X
        /// moves linearly from leapStart.X to leapGoal.X. Y uses the factor -4(0.5-p)²+1, which is
        /// 0 at p=0, 1 at p=0.5 and 0 again at p=1. So Y reaches leapGoal.Y at the midpoint and
        /// heads back toward the start height.
        /// </summary>
        public void UpdateLeap(BHAttackParameters atk, float incRate)
        {
            UpdateAttack(atk);

            if (progressLeap <= 1)
            {
                // Example: at p=0.25 the Y factor is -4·0.0625+1 = 0.75, so Y is three quarters of
                // the way from leapStart.Y to leapGoal.Y while X is a quarter of the way across.
                Vector2 lerpVector = new Vector2(MathHelper.Lerp(leapStart.X, leapGoal.X, leapPercent),
                    MathHelper.Lerp(leapStart.Y, leapGoal.Y, -4f * (.5f - leapPercent) * (.5f - leapPercent) + 1f));
                speed = lerpVector - Position;
                // The distance is measured only while the fighter is on the arc. Phase 0 uses it
                // to decide whether to switch to the attack.
                Vector2.Distance(ref Position, ref opponent.Position, out leapDistance);
            }
            if (progressLeap == 0)
            {
                // Phase 0 loops animation frames 0 to 3 while rising.
                if (animCurrentFrame >= 4) animCurrentFrame = 0;
                if (leapPercent >= .5f)
                {
                    // Past the midpoint, coming within 200 units of the opponent switches to phase
                    // 1 at frame 5. The landing check below still runs in the same update.
                    if (leapDistance < 200)
                    {
                        progressLeap = 1;
                        animCurrentFrame = 5;
                    }
                    // If the descent reaches landingY first, the leap ends without attacking.
                    // Motion is zeroed and the fighter is snapped to the ground before going to
                    // idle.
                    if (Position.Y >= landingY)
                    {
                        gravity = 0;
                        speed.X = 0;
                        speed.Y = 0;
                        Position.Y = landingY;
                        fsm.ChangeState(100);
                        return;
                    }
                }
            }
            else if (progressLeap == 1)
            {
                // Phase 1 loops frames 5 and 6.
                if (animCurrentFrame >= 7) animCurrentFrame = 5;
                // When attackState reaches 3, the fighter bounces: an upward speed of 6, gravity
                // 0.3, and a drift of 1 opposite to Side. Phase 2 then takes over and the arc is
                // no longer applied.
                if (this.attackState == 3)
                {
                    speed.Y = -6;
                    gravity = .3f;
                    speed.X = -1 * Side;
                    progressLeap = 2;
                    animCurrentFrame = 0;
                    return;
                }
                // If the arc completes in phase 1 without the bounce, the fighter is placed at
                // landingY and returns to idle. leapPercent can equal 1 exactly because it is
                // capped with Math.Min.
                if (leapPercent == 1)
                {
                    grounded = 0;
                    Position.Y = landingY;
                    fsm.ChangeState(100);
                    return;
                }
            }
            else
            {
                // In phase 2 the player can steer in steps of 0.5 per update, capped at ±4.
                if (input.isLeftDown()) speed.X = Math.Max(speed.X - 0.5f, -4);
                if (input.isRightDown()) speed.X = Math.Min(speed.X + 0.5f, 4);

                if (animCurrentFrame >= 4) animCurrentFrame = 0;

                // Phase 2 ends on reaching landingY, with motion zeroed and position snapped, then
                // idle.
                if (Position.Y >= landingY)
                {
                    gravity = 0;
                    speed.X = 0;
                    speed.Y = 0;
                    Position.Y = landingY;
                    fsm.ChangeState(100);
                    return;
                }
            }
            // Advances the leap time after the phase logic. This line is reached only when no
            // phase returned early in this update.
            leapCurrent += incRate;
            leapPercent = Math.Min(1, leapCurrent / leapMax);
        }

        /// <summary>
        /// At frame 7 the bump launches forward once, at speedX × Side with the given friction.
        /// progressBB stops later updates from reapplying the push until ExitAttack clears it.
        /// </summary>
        public void UpdateBellyBump(BHAttackParameters atk, float speedX, float fric)
        {
            UpdateAttack(atk);

            if (this.progressBB == 0 && this.animCurrentFrame >= 7)
            {
                this.progressBB = 1;
                this.speed.X = speedX * Side;
                this.friction = fric;
            }
        }


        /// <summary>
        /// Plays the "Aha" voice line before the base forward-dash setup.
        /// </summary>
        public override void EnterIntAdvanceDash(string forwardDashAnimation, float rate)
        {
            PlaySFX("VO\\Arvid_Aha");
            base.EnterIntAdvanceDash(forwardDashAnimation, rate);
        }

        /// <summary>
        /// Keeps the base KO type, except when the opponent's current hit attack has ID 6010. In
        /// that case index becomes 0 for Side 1 and 1 otherwise.
        /// </summary>
        public override void SpecifyKOType(out int index, out BHFighterElement element)
        {
            base.SpecifyKOType(out index, out element);
            if (this.opponent.currentHitAttack != null && this.opponent.currentHitAttack.ID == 6010)
            {
                index = (this.Side == 1) ? 0 : 1;
            }
        }

        /// <summary>
        /// On the first update, this fires the scream projectile 100 units in front of topLeft and
        /// 14 units up. After that, each time the animation enters frame 2 or 4 (animTime 0), it
        /// re-arms the projectile's hit check and counts a tick.
        /// </summary>
        public void UpdateSuperScream
            ()
        {
            if (progressSuper == 0)
            {
                if (animCurrentFrame >= 0)
                {
                    projSuper.Activate(topLeft + new Vector2(100 * Side, -14), STATE_SUPER_SCREAM, Side);
                    progressSuper = 1;
                    // If the opponent is in state 122 or 147 (the states registered with
                    // EnterLaunch and EnterFall), it is made hittable again, so the scream can
                    // keep hitting a falling opponent.
                    if (opponent.fsm.State == 122 || opponent.fsm.State == 147)
                        opponent.canBeHit = true;
                }

            }
            else
            {
                if (animCurrentFrame == 4 || animCurrentFrame == 2)
                {
                    if (animTime == 0)
                    {
                        if (opponent.fsm.State == 122 || opponent.fsm.State == 147)
                            opponent.canBeHit = true;
                        projSuper.checkAttack = true;
                        progressSuper += 1;
                        // progressSuper starts at 1 after firing, so the 21st tick raises it to 22
                        // and ends the scream: the fighter goes to idle and the projectile is
                        // destroyed.
                        if (progressSuper > 21)
                        {
                            fsm.ChangeState(100);
                            projSuper.Destroy(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Destroys the scream projectile, clears the shadow and runs this class's ExitAttack,
        /// which also resets progressSuper for the next super.
        /// </summary>
        public void ExitSuper()
        {
            projSuper.Destroy(false);
            this.ShadowLength = 0;
            this.ExitAttack();
        }

        /// <summary>
        /// If the opponent is in state 147 or 122 when the intro starts, it is made hittable and
        /// the intro animation runs at rate 3 instead of the registered 1.75. sfxList[1] is played,
        /// then the attack starts with STATE_SUPER_SCREAM as the next state.
        /// </summary>
        public void EnterSuperScreamIntro(string anim, float rate, int nextState)
        {
            if (this.opponent.fsm.State == 147 || this.opponent.fsm.State == 122)
            {
                this.opponent.canBeHit = true;
                rate = 3;
            }
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[this.sfxList[1]],
                BHSaveLoad.GameData.SFXVol * 0.01f, 0f,
                Match.DeterminePanning(ref this.Position));
            base.EnterAttack(anim, rate, nextState);
        }

        /// <summary>
        /// Picks one of two status voice lines from a RollDie(2) result before the base status-up
        /// setup.
        /// </summary>
        public override void EnterStatusUp(string animation, float rate, float statusTimer)
        {
            this.PlaySFX(BHRoot.random.RollDie(2) ? "VO\\Arvid_Status" : "VO\\Arvid_StatusB");
            base.EnterStatusUp(animation, rate, statusTimer);
        }

        /// <summary>
        /// Sets up the scream without calling base.EnterAttack. Instead it resets the block, sound
        /// and attack states, the depth and the button queue directly. Any new setup that
        /// base.EnterAttack needs would have to be copied here.
        /// </summary>
        public virtual void EnterSuperScreamAttack(string animation, float rate, int nextState)
        {
            this.PlaySFX("VO\\Arvid_RoarOfJustice_Echo");
            this.ShadowLength = 30;
            this.blockState = 0;
            this.SFXState = 0;
            this.depth = 0.6f;
            this.attackState = 0;
            this.input.cleanBtnQueue();
            this.animRate = rate;
            this.PlayAnimation(animation);
            this.nextState = nextState;
        }

        /// <summary>
        /// Plays the magic card voice line, then starts a normal attack. The card itself is fired
        /// later by UpdateCard.
        /// </summary>
        public void EnterCardAttack(string anim, float rate, int nextState)
        {
            this.PlaySFX("VO\\Arvid_Magic_Card");
            base.EnterAttack(anim, rate, nextState);
        }
        /// <summary>
        /// The crouching heavy kick slides forward at 5 × Side with friction 0.1. The dash particle
        /// name gets Side appended, giving "Dash1" or "Dash-1".
        /// </summary>
        public void EnterCrouchHK(string anim, float rate, int nextState)
        {
            this.speed.X = 5f * Side;
            this.friction = 0.1f;
            Match.TriggerParticleInCam("Dash" + Side, this.Position);
            base.EnterAttack(anim, rate, nextState);
        }
        /// <summary>
        /// Before frame 5, the latch is cleared. At frame 5 the slam sound (volume 0.5) and a dust
        /// particle 30 units in front of the fighter fire once. Later frames do nothing more.
        /// </summary>
        public void UpdateStandingHeavyAttack(BHAttackParameters atk)
        {
            base.UpdateAttack(atk);
            if (this.animCurrentFrame < 5)
            {
                this.fxProgSHK = 0;
                return;
            }
            else
            {
                if (fxProgSHK == 0 && this.animCurrentFrame == 5)
                {
                    this.PlaySFX("SLAM", 0.5f, false);
                    Match.TriggerParticleInCam("Dust", this.Position + Vector2.UnitX * (float)Side * 30f);
                    fxProgSHK += 1;
                }
            }

            return;
        }


        /// <summary>
        /// Checks Arvid's special inputs in priority order: the supers (only while SuperToken is
        /// held), then the belly bump, the charge leap and the charge card. Each match changes
        /// state, clears the input queues and returns true. Otherwise it returns false so the
        /// caller can try the normal attacks.
        /// </summary>
        protected override bool StandingSpecialCheck()
        {
            if (SuperToken)
            {
                // QCFx2 with either punch starts the scream intro. It records this fighter in
                // Match.activateSuper, consumes the token and sets a very long shadow, which
                // ExitSuperIntroAttack later clears.
                if (input.testDirQueue(BHMatchInput.QCFx2, true))
                {
                    if (input.testBtnQueue((ushort)BHInputButtons.LPunch, 0) || input.testBtnQueue((ushort)BHInputButtons.HPunch, 0))
                    {
                        Match.activateSuper = (byte)this.FighterIndex;
                        this.fsm.ChangeState(STATE_SUPER_INTRO);
                        this.input.cleanBtnQueue();
                        this.input.cleanDirQueue();
                        ShadowLength = 10000;
                        SuperToken = false;
                        return true;
                    }
                }
                else if (Input.testDirQueue(BHMatchInput.Downx3, false))
                {
                    // Downx3 with the jump-attack button spends the token on status up (state 190)
                    // instead.
                    if (Input.testBtnQueue((ushort)BHInputButtons.JAttack, 0))
                    {
                        Match.activateSuper = (byte)this.FighterIndex;
                        this.fsm.ChangeState(190);
                        this.Input.cleanBtnQueue();
                        this.Input.cleanDirQueue();
                        SuperToken = false;
                        return true;
                    }
                }
            }
            // Z_BACK[0] with light or heavy punch selects the matching belly bump.
            if (this.input.testDirQueue(BHMatchInput.Z_BACK[0], false))
            {
                if (this.input.testBtnQueue((ushort)BHInputButtons.LPunch, 0))
                {
                    this.fsm.ChangeState(STATE_BELLY_BUMP_LIGHT);
                    this.input.cleanBtnQueue();
                    this.input.cleanDirQueue();
                    return true;
                }
                else if (this.input.testBtnQueue((ushort)BHInputButtons.HPunch, 0))
                {
                    this.fsm.ChangeState(STATE_BELLY_BUMP_HEAVY);
                    this.input.cleanBtnQueue();
                    this.input.cleanDirQueue();
                    return true;
                }
            }
            // Down must have been held for 1 unit of hold time before CHARGE_UP with a kick starts
            // the leap. Light kick gives the short leap and heavy kick the long one.
            if (this.input.testButtonHold(BHInputButtons.Down, 1f))
            {
                if (this.input.testDirQueue(BHMatchInput.CHARGE_UP, false))
                {
                    if (this.input.testBtnQueue((ushort)BHInputButtons.LKick, 0))
                    {
                        this.fsm.ChangeState(STATE_LEAP_LIGHT);
                        this.input.cleanBtnQueue();
                        this.input.cleanDirQueue();
                        return true;
                    }
                    else if (this.input.testBtnQueue((ushort)BHInputButtons.HKick, 0))
                    {
                        this.fsm.ChangeState(STATE_LEAP_HEAVY);
                        this.input.cleanBtnQueue();
                        this.input.cleanDirQueue();
                        return true;
                    }
                }
            }
            // The card needs a 1.5-unit hold of Left when Side is 1, or Right when Side is -1.
            // That is the direction opposite to the card's travel, followed by CHARGE_FORWARD.
            if ((this.input.testButtonHold(BHInputButtons.Left, 1.5f) && this.Side == 1)
                || (this.input.testButtonHold(BHInputButtons.Right, 1.5f) && this.Side == -1))
            {
                if (this.input.testDirQueue(BHMatchInput.CHARGE_FORWARD, false))
                {
                    // If either projectile is still active, no card can be thrown. The punch stays
                    // in the queue for the caller's normal-attack check.
                    foreach (BHProjectile P in this.Projectiles)
                    {
                        if (P.Active)
                            return false;
                    }
                    if (this.input.testBtnQueue((ushort)BHInputButtons.LPunch, 0))
                    {
                        this.fsm.ChangeState(STATE_CARD_LIGHT);
                        this.input.cleanBtnQueue();
                        this.input.cleanDirQueue();
                        // Clears the held charge direction so another card needs a fresh charge.
                        this.input.cleanHold(Side == 1 ? BHInputButtons.Left : BHInputButtons.Right);
                        return true;
                    }
                    else if (this.input.testBtnQueue((ushort)BHInputButtons.HPunch, 0))
                    {
                        this.fsm.ChangeState(STATE_CARD_HEAVY);
                        this.input.cleanBtnQueue();
                        this.input.cleanDirQueue();
                        this.input.cleanHold(Side == 1 ? BHInputButtons.Left : BHInputButtons.Right);
                        return true;
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Specials are tried before normal attacks. This is also the update handler for state 110,
        /// so specials can come out while standing up.
        /// </summary>
        protected override bool StandingAttackCheck()
        {
            if (StandingSpecialCheck())
                return true;
            return base.StandingAttackCheck();
        }

        /// <summary>
        /// The crouching check runs the same special check first, so every special can be started
        /// from a crouch.
        /// </summary>
        protected override bool CrouchingAttackCheck()
        {
            if (StandingSpecialCheck())
                return true;
            return base.CrouchingAttackCheck();
        }

        /// <summary>
        /// Extends the base AI report. With assignDanger, each axis of dangerPoints is lowered to
        /// the smallest coordinate of any active projectile. An active super projectile then
        /// overrides both axes with its own location.
        /// </summary>
        public override void AIOpponentCheck(BHAIInput ai, ref BHAIOpponentState inState, bool assignDanger)
        {
            base.AIOpponentCheck(ai, ref inState, assignDanger);
            if (assignDanger)
            {
                foreach (BHProjectile proj in this.Projectiles)
                {
                    if (proj.Active)
                    {
                        ai.dangerPoints.X = Math.Min(ai.dangerPoints.X, proj.Location.X);
                        ai.dangerPoints.Y = Math.Min(ai.dangerPoints.Y, proj.Location.Y);
                    }
                }
                if (this.projSuper.Active)
                {
                    ai.dangerPoints = this.projSuper.Location;
                }
            }
            // Reports the move type while attackState is 1 (AttackHigh, AttackO or AttackLow, by
            // move) and Attacking in other attack phases. States not listed keep what the base
            // set.
            switch (this.fsm.State)
            {
                case 124: //Standing LP
                case 125: //Standing HP
                case 126: //Standing LK
                case 132: //Crouching LP
                case 133: //Crouching HP
                case 7000: //Belly Bump Light
                case 7001: //Belly Bump Heavy
                case 7030: //Super Intro
                case 7040: //Super
                    if (this.attackState == 1)
                    {
                        inState = BHAIOpponentState.AttackHigh;
                        return;
                    }
                    else
                        inState = BHAIOpponentState.Attacking;
                    break;
                case 127: //Standing HK
                    if (this.attackState == 1)
                    {
                        inState = BHAIOpponentState.AttackO;
                        return;
                    }
                    else
                        inState = BHAIOpponentState.Attacking;
                    break;
                case 134: //Crouching LK
                case 135: //Crouching HK
                    if (this.attackState == 1)
                    {
                        inState = BHAIOpponentState.AttackLow;
                        return;
                    }
                    else
                        inState = BHAIOpponentState.Attacking;
                    break;
                // Card states are always reported as CreatingProjectile, whatever the attack
                // phase.
                case 7020: //Cards
                case 7021: //Cards L
                case 7022: //Cards H
                    inState = BHAIOpponentState.CreatingProjectile;
                    break;
                case 7011: //Jack H
                case 7010: //Jack L
                    if (this.attackState == 1)
                    {
                        inState = BHAIOpponentState.AttackO;
                        return;
                    }
                    else
                        inState = BHAIOpponentState.Attacking;
                    break;
            }
        }
    }
}
