/*
 * Builds the Klein fighter on top of BHFighterBase. It registers his states with the finite state
 * machine, reads motion-plus-button input to choose specials, and runs his card projectiles,
 * multi-hit hand attack, air whirlwind and super from per-frame update handlers. BuildFSM binds
 * each state id to its Enter, Exit and Update handlers by name, and the special checks reach those
 * handlers only through fsm.ChangeState. The chosen card is shared state: the card-change states
 * write _currentCard, EnterMagicAttack picks its voice line from it, and UpdateMagicAttack hands
 * it to a projectile. magicState, SFXToggle and the hand-attack counters are fields reused across
 * calls, so each Enter handler resets the ones its Update handler reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using BattleHighLibrary;
using BattleHighLibrary.Characters;
using BattleHighLibrary.Animation;
using BattleHighLibraryTwo;
using BattleHighLibraryTwo.Input;

using Microsoft.Xna.Framework.Storage;
using ProjectMercury;
using Microsoft.Xna.Framework.Graphics;

namespace CydeVex.Characters.Individual
{
    /// <summary>
    /// Projectiles holds sixteen card projectiles at indexes 0 to 15 and one super projectile at
    /// the last index. The card code (StandingSpecialCheck, UpdateMagicAttack) stays below 16
    /// because it casts to BHKleinProjectile, while the super code addresses Projectiles.Length -
    /// 1.
    /// </summary>
    public class BHKlein : BHFighterBase
    {
        #region Constant States and Specific Fields
        /// <summary>
        /// Klein's own state ids. BuildFSM registers each of them with its handlers, and the
        /// special checks switch to them.
        /// </summary>
        const int STATE_WHIRLWIND_L = 10000;
        const int STATE_WHIRLWIND_H = 10001;
        const int STATE_HAND_ATTACK_L = 10010;
        const int STATE_HAND_ATTACK_H = 10011;

        const int STATE_MAGIC = 10020;
        const int STATE_MAGIC_SUPER = 10030;

        // Card change state constants
        public const int STATE_MAGIC_CHANGE_SPADE = 10040;
        /// <summary>
        /// The four card states also serve as card ids. EnterCardChange stores the state number
        /// itself in _currentCard, so a club throw carries the value 10042.
        /// </summary>
        public const int STATE_MAGIC_CHANGE_HEART = 10041;
        public const int STATE_MAGIC_CHANGE_CLUB = 10042;
        public const int STATE_MAGIC_CHANGE_DIAMOND = 10043;

        // This array is just for the hand attacks
        int[][] _handFramePairs = new int[][] {
            new int[]{ 0, 5, }, // New attack on 5
            new int[]{ 1, 8, }, // New attack on 8
            new int[]{ 2, 10 }, // 10
            new int[]{ 3, 10 },
            new int[]{ 4, 12 },
            new int[]{ 5, 14 }
        };
        /// <summary>
        /// Index of the next _handFramePairs entry that may fire; each pair is { count, frame }.
        /// With the count at 0 and the animation on frame 5 the first pair fires and the count
        /// becomes 1. Frames 8, 10, 10, 12 and 14 then advance it to 6, after which no pair matches
        /// until EnterHandAttack sets it back to 0.
        /// </summary>
        int _handAttackCount = 0;
        /// <summary>
        /// Makes UpdateHandAttack apply the forward push only once per hand attack.
        /// </summary>
        bool _handMovementPerformed = false;
        #endregion

        #region Klein's Specific Particle keys

        // Creating the keys
        string peHeartDictRef;
        /// <summary>
        /// Particle store keys, one per suit. The constructor builds them from fighterIndex so each
        /// fighter slot uses its own keys.
        /// </summary>
        string peSpadeDictRef;
        string peClubDictRef;
        string peDiamondDictRef;

        #endregion

        #region Klein Specific Fields

        /// <summary>
        /// Rejects parameters whose Name is not "Klein". It then loads the suit and heavy-attack
        /// particles, allocates the projectile pool and the status component, and fills
        /// nonRepeatTestList with the hand attacks and the super.
        /// </summary>
        public BHKlein( Microsoft.Xna.Framework.Game game, BHFighterParameters parameters,
            BHFighterExtras extras, BHSpriteSheet spritesheet, Texture2D palTexture, int palIndex,
            int fighterIndex, BHMatchInput input )
            : base( game, parameters, extras, spritesheet, palTexture, palIndex, fighterIndex, input )
        {
            if( parameters.Name != "Klein" )
                throw new Exception( "Klein's parameters must be used for his character" ); 
            

            // With fighterIndex 1 the keys read "Klein1Heart", "Klein1Spade" and so on, so two
            // Klein fighters in one match store their suit particles under distinct keys.
            peHeartDictRef = "Klein" + fighterIndex + "Heart";
            peSpadeDictRef = "Klein" + fighterIndex + "Spade";
            peClubDictRef = "Klein" + fighterIndex + "Club";
            peDiamondDictRef = "Klein" + fighterIndex + "Diamond";
            BHMatch.LoadParticleAndStore( game, peHeartDictRef, "Particles\\KleinSuite_Heart" );
            // The club key is loaded from the KleinSuite_Clover asset.
            BHMatch.LoadParticleAndStore( game, peClubDictRef, "Particles\\KleinSuite_Clover" );
            BHMatch.LoadParticleAndStore( game, peDiamondDictRef, "Particles\\KleinSuite_Diamond" );
            BHMatch.LoadParticleAndStore( game, peSpadeDictRef, "Particles\\KleinSuite_Spade" );

            // Unlike the suit keys, this key is the same for every fighter slot. UpdateAttack
            // triggers it on the heavy punches.
            BHMatch.LoadParticleAndStore( game, "Klein_HeavyAtks", "Klein_HeavyAtks" );

            // Sixteen card projectiles are reused in turn by UpdateMagicAttack, and the super
            // projectile comes last. Each card projectile receives all four suit keys, because the
            // suit is chosen only when it is activated.
            Projectiles = new BHProjectile[] {
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinProjectile( this, peHeartDictRef, peSpadeDictRef, peClubDictRef, peDiamondDictRef ),
                new BHKleinSuperProjectile( this )
            };

            // The status component is built from the default modifiers with chargeLevel raised to
            // 2, plus a fixed Vector4.
            FighterModifiers modifiers = FighterModifiers.Default;
            modifiers.chargeLevel = 2;
            this.statusComponent = new BHStatusComponent( this, modifiers, new Vector4( 0.03f, 0.6f, 0.8f, 0 ) );

            // Add the hand attack state to the list
            nonRepeatTestList = new List<int>();
            nonRepeatTestList.Add( STATE_HAND_ATTACK_L );
            nonRepeatTestList.Add( STATE_HAND_ATTACK_H );
            nonRepeatTestList.Add( STATE_MAGIC_SUPER );
        }

        /// <summary>
        /// Starts as club, so a card thrown before any card change is a club. EnterCardChange
        /// overwrites it with the chosen card state.
        /// </summary>
        int _currentCard = STATE_MAGIC_CHANGE_CLUB;
        /// <summary>
        /// Air whirlwinds used since the last grounded StandingAttackCheck or interrupt dash.
        /// JumpingSpecialCheck allows a new one only while this is below 3.
        /// </summary>
        byte airWhirlwindCount = 0;
        /// <summary>
        /// Progress marker shared by the magic attack and the super. It is 0 after entry and moves
        /// to 1 and 2 as their one-time effects fire. This makes each effect happen once, even
        /// though later updates keep passing the trigger frame.
        /// </summary>
        byte magicState = 0;
        /// <summary>
        /// Card changes this round. Because of the pre-increment, the twentieth change is the first
        /// to test achievement 7; Reset zeroes it.
        /// </summary>
        byte shuffleCount = 0; // number of times you shuffled the deck
        /// <summary>
        /// Card projectiles thrown. Once it reaches 52, every further throw tests achievement 9.
        /// </summary>
        byte projectilesThrown = 0;

        #endregion

        #region BHFSM Builder
        /// <summary>
        /// Each AddState call gives the state id, then the enter handler name and arguments, the
        /// exit handler name and arguments, and the update handler name and arguments. The argument
        /// arrays match the parameter lists of the same-named methods, for example
        /// EnterCardChange(string, float, int). If a handler's signature changes, its array here
        /// must change with it.
        /// </summary>
        protected override void BuildFSM()
        {
            // Idle State
            fsm.AddState( STATE_IDLE, "EnterIdle", new Object[] { "kle_stance", 1.0f },
                "ExitIdle", null, "UpdateIdle", null );

            // Uses the idle stance with UpdateIdleFreeze. BuildFSM switches the fighter into this
            // state once every state is registered.
            fsm.AddState( STATE_IDLE_FREEZE, "EnterIdle", new Object[] { "kle_stance", 1.0f },
                "", null, "UpdateIdleFreeze", null );

            // Movement States
            fsm.AddState( STATE_ADVANCE, "EnterAdvance", new object[] { "kle_walk_forward", 1.0f }, "ExitWalk", null, "UpdateWalk", null );
            fsm.AddState( STATE_RETREAT, "EnterRetreat", new object[] { "kle_walk_backward", 1.0f }, "ExitWalk", null, "UpdateWalk", null );

            // Each jump state passes its landing animation as the UpdateJump argument.
            fsm.AddState( STATE_JMP, "EnterVerticalJump",
                new Object[] { "kle_jump_up", 1.5f },
                "", null, "UpdateJump",
                new Object[] { "kle_jump_down" } );

            fsm.AddState( STATE_JMP_ADVANCE, "EnterAdvanceJump",
                new Object[] { "kle_jump_forward", 1.5f },
                "", null, "UpdateJump",
                new Object[] { "kle_jump_down" } );

            fsm.AddState( STATE_JMP_RETREAT, "EnterRetreatJump",
                new Object[] { "kle_jump_backward", 1.5f },
                "", null, "UpdateJump",
                new Object[] { "kle_jump_down" } );

            fsm.AddState( STATE_DASH_ADVANCE, "EnterAdvanceDash",
                    new Object[] { "kle_dash_forward", 2.0f },
                    "", null, "UpdateDash", null );

            fsm.AddState( STATE_DASH_RETREAT, "EnterRetreatDash",
                    new Object[] { "kle_dash_backward", 2.0f },
                    "", null, "UpdateDash", null );

            // The interrupt dashes enter through Klein's EnterIntAdvanceDash and
            // EnterIntRetreatDash overrides, which also clear airWhirlwindCount and so allow three
            // more whirlwinds.
            fsm.AddState( STATE_INT_DASH_ADVANCE, "EnterIntAdvanceDash",
                new Object[] { "kle_dash_forward", 2.0f },
                "ExitIntDash", null, "UpdateIntDash",
                new Object[] { "kle_jump_down" } );

            fsm.AddState( STATE_INT_DASH_RETREAT, "EnterIntRetreatDash",
                new Object[] { "kle_dash_backward", 2.0f },
                "ExitIntDash", null, "UpdateIntDash",
                new Object[] { "kle_jump_down" } );

            // Crouching
            fsm.AddState( STATE_CROUCH, "EnterCrouch",
                new Object[] { "kle_crouch", 1.0f },
                "", null, "UpdateCrouch", null );

            fsm.AddState( STATE_CROUCH_ENTER, "EnterCrouchDown",
                new Object[] { "kle_crouch_down", 2.0f },
                "ExitCrouchTransition", null, "UpdateCrouch", null );

            // Crouch-up runs StandingAttackCheck as its update, so attacks and specials can start
            // during the transition. The grounded check in that method also resets
            // airWhirlwindCount.
            fsm.AddState( STATE_CROUCH_EXIT, "EnterCrouchUp",
                new Object[] { "kle_crouch_up", 2.0f },
                "ExitCrouchTransition", null, "StandingAttackCheck", null );

            // Attacks - Standing
            fsm.AddState( STATE_ATK_STAND_LP, "EnterAttack", new Object[] { "kle_stand_LP", 2.75f, STATE_IDLE },
                                            "ExitAttack", null, "UpdateAttack", new Object[] { Parameters.GetAttackIndex( STATE_ATK_STAND_LP ) } );

            // Each attack state passes animation, rate and return state to EnterAttack, and the
            // attack parameters for its own id to its update handler. Klein's UpdateAttack
            // override spawns the heavy-attack particle on frame 5 of this state.
            fsm.AddState( STATE_ATK_STAND_HP, "EnterAttack", new Object[] { "kle_stand_HP", 2.3f, STATE_IDLE },
                                            "ExitAttack", null, "UpdateAttack", new Object[] { Parameters.GetAttackIndex( STATE_ATK_STAND_HP ) } );

            fsm.AddState( STATE_ATK_STAND_LK, "EnterAttack", new Object[] { "kle_stand_LK", 2.30f, STATE_IDLE },
                                            "ExitAttack", null, "UpdateAttack", new Object[] { Parameters.GetAttackIndex( STATE_ATK_STAND_LK ) } );

            fsm.AddState( STATE_ATK_STAND_HK, "EnterAttack", new Object[] { "kle_stand_HK", 2.0f, STATE_IDLE },
                                            "ExitAttack", null, "UpdateAttack", new Object[] { Parameters.GetAttackIndex( STATE_ATK_STAND_HK ) } );

            // Attacks - Crouching
            fsm.AddState( STATE_ATK_CROUCH_LP, "EnterAttack", new Object[] { "kle_crouch_LP", 2.853f, STATE_CROUCH },
                                            "ExitAttack", null, "UpdateAttack", new Object[] { Parameters.GetAttackIndex( STATE_ATK_CROUCH_LP ) } );

            fsm.AddState( STATE_ATK_CROUCH_HK, "EnterAttack", new Object[] { "kle_crouch_HK", 3.2f, STATE_CROUCH },
                                            "ExitAttack", null, "UpdateAttack", new Object[] { Parameters.GetAttackIndex( STATE_ATK_CROUCH_HK ) } );

            // Crouching attacks return to STATE_CROUCH. UpdateAttack spawns the heavy particle on
            // frame 3 of this one, 60 pixels up instead of 100.
            fsm.AddState( STATE_ATK_CROUCH_HP, "EnterAttack", new Object[] { "kle_crouch_HP", 1.25f, STATE_CROUCH },
                                            "ExitAttack", null, "UpdateAttack", new Object[] { Parameters.GetAttackIndex( STATE_ATK_CROUCH_HP ) } );

            fsm.AddState( STATE_ATK_CROUCH_LK, "EnterAttack", new Object[] { "kle_crouch_LK", 2.5f, STATE_CROUCH },
                                            "ExitAttack", null, "UpdateAttack", new Object[] { Parameters.GetAttackIndex( STATE_ATK_CROUCH_LK ) } );

            // Attacks - Jumping
            fsm.AddState( STATE_ATK_JUMP_HK, "EnterAttack", new Object[] { "kle_jump_HK", 1.40f, STATE_FREEZE },
                                            "ExitAttack", null, "UpdateJumpAttack", new Object[] { Parameters.GetAttackIndex( STATE_ATK_JUMP_HK ) } );

            // Jumping attacks return to STATE_FREEZE and use UpdateJumpAttack instead of
            // UpdateAttack.
            fsm.AddState( STATE_ATK_JUMP_LK, "EnterAttack", new Object[] { "kle_jump_LK", 2.00f, STATE_FREEZE },
                                            "ExitAttack", null, "UpdateJumpAttack", new Object[] { Parameters.GetAttackIndex( STATE_ATK_JUMP_LK ) } );

            fsm.AddState( STATE_ATK_JUMP_LP, "EnterAttack", new Object[] { "kle_jump_LP", 1.5f, STATE_FREEZE },
                                            "ExitAttack", null, "UpdateJumpAttack", new Object[] { Parameters.GetAttackIndex( STATE_ATK_JUMP_LP ) } );

            fsm.AddState( STATE_ATK_JUMP_HP, "EnterAttack", new Object[] { "kle_jump_HP", 1.5f, STATE_FREEZE },
                                            "ExitAttack", null, "UpdateJumpAttack", new Object[] { Parameters.GetAttackIndex( STATE_ATK_JUMP_HP ) } );

            // Overhead
            fsm.AddState( STATE_OVERHEAD, "EnterAttack", new Object[] { "kle_overhead", 1.52f, STATE_IDLE },
                                            "ExitAttack", null, "UpdateAttack", new Object[] { Parameters.GetAttackIndex( 150 ) } );

            // Standard Blocking States
            fsm.AddState( STATE_BLOCK_MID, "EnterBlock", new Object[] { "kle_stand_guard_hit", STATE_IDLE },
                "ExitBlock", null, "UpdateBlock", new Object[] { "kle_stand_guard_hit", "kle_crouch_guard_hit" } );

            // Both block states pass the standing and crouching guard animations to UpdateBlock.
            // Low block returns to crouch and mid block returns to idle.
            fsm.AddState( STATE_BLOCK_LOW, "EnterBlock", new Object[] { "kle_crouch_guard_hit", STATE_CROUCH },
                "ExitBlock", null, "UpdateBlock", new Object[] { "kle_stand_guard_hit", "kle_crouch_guard_hit" } );

            fsm.AddState( STATE_HIT_AIR_RECOVER, "EnterHitAir",
                new Object[] { "kle_hit_jump_down" }, "", null, "", null );

            fsm.AddState( STATE_HIT_CROUCH, "EnterHitGround",
                new Object[] { "kle_hit_crouch", "kle_hit_crouch", STATE_CROUCH }, "ExitHit", null, "", null );

            fsm.AddState( STATE_HIT_STAND, "EnterHitGround",
                new Object[] { "kle_hit_high", "kle_hit_low", STATE_IDLE }, "ExitHit", null, "", null );

            fsm.AddState( STATE_RECOVER_STAND, "EnterRecover",
                new Object[] { STATE_IDLE }, "", null, "", null );

            fsm.AddState( STATE_RECOVER_CROUCH, "EnterRecover",
                new Object[] { STATE_CROUCH }, "", null, "", null );

            fsm.AddState( STATE_RECOVER_AIR, "EnterAirRecover",
                new Object[] { "kle_jump_down" }, "", null, "UpdateJump", new Object[] { "kle_jump_down" } );

            // Trip state
            fsm.AddState( STATE_TRIPPED, "EnterTrip",
                    new Object[] { "kle_fall_sweep", 3f },
                    "", null, "", null );

            // Land state
            fsm.AddState( STATE_FALL_LAND, "EnterFallLand",
                    new Object[] { "kle_slam", 2.5f },
                    "", null, "", null );

            // Fall state
            fsm.AddState( STATE_FALLING, "EnterFall",
                new Object[] { "kle_fall_jump", 2f },
                "", null, "UpdateFall", null );

            // Get up state
            fsm.AddState( STATE_GETUP, "EnterGetUp",
                new Object[] { "kle_getup", 2.0f },
                "ExitGetUp", null, "UpdateGetUp", null );

            // Launch state
            fsm.AddState( STATE_HIT_LAUNCHED, "EnterLaunch",
                new Object[] { "kle_hit_launch", 2.5f },
                "", null, "UpdateFall", null );

            // Throw State
            fsm.AddState( STATE_ATK_THROW_ATTEMPT, "EnterAttack",
                new Object[] { "kle_throw_whiff", 2.25f, STATE_IDLE },
                "ExitAttack", null, "UpdateAttack", new Object[] { Parameters.GetAttackIndex( 148 ) } );

            // Forward and back throws share the same animations. ExitThrow receives 50 and
            // STATE_HIT_LAUNCHED, and UpdateThrow receives the throw's own state id as its index.
            fsm.AddState( STATE_THROW_FORWARD, "EnterThrow",
                new Object[] { "kle_throw_front", "khai_throw_front_fall", STATE_FALL_LAND, 2f },
                "ExitThrow", new Object[] { 50f, STATE_HIT_LAUNCHED }, "UpdateThrow",
                new Object[] { STATE_THROW_FORWARD } );

            fsm.AddState( STATE_THROW_BACK, "EnterThrow",
                new Object[] { "kle_throw_front", "khai_throw_front_fall", STATE_FALL_LAND, 2f },
                "ExitThrow", new Object[] { 50f, STATE_HIT_LAUNCHED }, "UpdateThrow",
                new Object[] { STATE_THROW_BACK } );

            fsm.AddState( STATE_BEING_THROWN, "EnterBeingThrown", null,
            "ExitBeingThrown", null, "", null );

            // KO State
            fsm.AddState( STATE_LIE_DOWN, "EnterLieDown", new Object[] { "kle_knock_out" },
                "ExitLieDown", null, "UpdateLieDown", null );

            fsm.AddState( STATE_HIT_FALL, "EnterFallBack",
                new object[] { "kle_fall_stand", 1f }, "", null, "UpdateFallBack", null );

            // Win State
            fsm.AddState( STATE_WIN, "EnterWin",
                new object[] { "kle_win_pose", 1.0f, "kle_jump_down" }, "", null, "UpdateWin",
                new object[] { "kle_win_pose" } );

            // Status Activation
            fsm.AddState( STATE_STATUS_UP, "EnterStatusUp",
                new object[] { "kle_win_pose", 0.751f, 20f }, "ExitStatusUp", null, "UpdateStatusUp", null );


            // The four card states differ only in the id passed last, which EnterCardChange stores
            // as _currentCard. None of them has an exit handler.
            fsm.AddState( STATE_MAGIC_CHANGE_CLUB, "EnterCardChange",
                new object[] { "kle_win_pose", 2f, STATE_MAGIC_CHANGE_CLUB }, "", null, "UpdateCardChange",
                null );
            fsm.AddState( STATE_MAGIC_CHANGE_DIAMOND, "EnterCardChange",
                new object[] { "kle_win_pose", 2f, STATE_MAGIC_CHANGE_DIAMOND }, "", null, "UpdateCardChange",
                null );
            fsm.AddState( STATE_MAGIC_CHANGE_HEART, "EnterCardChange",
                new object[] { "kle_win_pose", 2f, STATE_MAGIC_CHANGE_HEART }, "", null, "UpdateCardChange",
                null );
            fsm.AddState( STATE_MAGIC_CHANGE_SPADE, "EnterCardChange",
                new object[] { "kle_win_pose", 2f, STATE_MAGIC_CHANGE_SPADE }, "", null, "UpdateCardChange",
                null );

            // Magic states
            fsm.AddState( STATE_MAGIC, "EnterMagicAttack",
                    new object[] { "kle_projectile_hat_trick", 1f, STATE_IDLE },
                    "ExitMagicAttack", null, "UpdateMagicAttack", null );

            // The update arguments are the attack parameters, a Vector2 holding push speed in X
            // and friction in Y, and an int. The heavy version pushes at 10 with friction 0.1,
            // against 8 and 0.08 for the light one.
            fsm.AddState( STATE_HAND_ATTACK_L, "EnterHandAttack", 
                    new object[] { "kle_special_sleight_of_hand", 1f, STATE_IDLE },
                    "ExitAttack", null, "UpdateHandAttack",
                    new object[] {
                    Parameters.GetAttackIndex( STATE_HAND_ATTACK_L ),
                    new Vector2(8, 0.08f), 32 });

            fsm.AddState( STATE_HAND_ATTACK_H, "EnterHandAttack",
                    new object[] { "kle_special_sleight_of_hand", 1f, STATE_IDLE },
                    "ExitAttack", null, "UpdateHandAttack",
                    new object[] {
                    Parameters.GetAttackIndex( STATE_HAND_ATTACK_H ),
                    new Vector2(10, 0.1f), 128 });

            // Both whirlwinds fall into STATE_RECOVER_AIR and differ only in attack parameters.
            // UpdateWhirlwind reads CurrentState to know which punch button to watch.
            fsm.AddState( STATE_WHIRLWIND_L, "EnterWhirlwind",
                    new object[] { "kle_jump_whirlwind_punch", 1f, STATE_RECOVER_AIR },
                    "ExitWhirlwind", null, "UpdateWhirlwind",
                    new object[] { Parameters.GetAttackIndex( STATE_WHIRLWIND_L ) } );

            fsm.AddState( STATE_WHIRLWIND_H, "EnterWhirlwind",
                    new object[] { "kle_jump_whirlwind_punch", 1f, STATE_RECOVER_AIR },
                    "ExitWhirlwind", null, "UpdateWhirlwind",
                    new object[] { Parameters.GetAttackIndex( STATE_WHIRLWIND_H ) } );

            // The super uses ExitSuperAttack, which clears the shadows only if the super
            // projectile has already finished.
            fsm.AddState( STATE_MAGIC_SUPER, "EnterMagicSuper",
                    new object[] { "kle_super_rising_dragon", 1f, STATE_IDLE },
                    "ExitSuperAttack", null, "UpdateMagicSuper", null );

            fsm.ChangeState( STATE_IDLE_FREEZE );


            // Ten 1x1 attack boxes start with their corners at int.MinValue, far from any fighter
            // position.
            attackBoxes = new Rectangle[] {
                new Rectangle( int.MinValue, int.MinValue, 1, 1 ),
                new Rectangle( int.MinValue, int.MinValue, 1, 1 ),
                new Rectangle( int.MinValue, int.MinValue, 1, 1 ),
                new Rectangle( int.MinValue, int.MinValue, 1, 1 ),
                new Rectangle( int.MinValue, int.MinValue, 1, 1 ),
                new Rectangle( int.MinValue, int.MinValue, 1, 1 ),
                new Rectangle( int.MinValue, int.MinValue, 1, 1 ),
                new Rectangle( int.MinValue, int.MinValue, 1, 1 ),
                new Rectangle( int.MinValue, int.MinValue, 1, 1 ),
                new Rectangle( int.MinValue, int.MinValue, 1, 1 )
            };

            // Sfx list
            sfxList = new string[] {
                "VO\\Klein_AtkHeavyA", "VO\\Klein_AtkHeavyB", "VO\\Klein_AtkHeavyC", "VO\\Klein_AtkLightA",
                "VO\\Klein_AtkLightB", "VO\\Klein_AtkLightC", "VO\\Klein_DeathScream", "VO\\Klein_HitHeavyA",
                "VO\\Klein_HitHeavyB", "VO\\Klein_HitHeavyC", "VO\\Klein_HitLightA", "VO\\Klein_HitLightB", 
                "VO\\Klein_HitLightC", "VO\\Klein_Overhead", "VO\\Klein_PickCardA", "VO\\Klein_PickCardB",
                "VO\\Klein_Proj_Club", "VO\\Klein_Proj_Diamond", "VO\\Klein_Proj_Heart", "VO\\Klein_Proj_Spade",
                "VO\\Klein_Sleight of Hand", "VO\\Klein_Status", "VO\\Klein_StatusB", "VO\\Klein_Super", 
                "VO\\Klein_Throw", "VO\\Klein_Whirlwind", "VO\\Klein_WinA", "VO\\Klein_WinB", "VO\\Klein_WinC", 
                "VO\\Klein_Win_Versus_Arvid", "VO\\Klein_Win_Versus_Arvid_B", "VO\\Klein_Win_Versus_Ryken", 
                "KleinHeart", "KleinDiamond", "KleinSpade", "KleinClub", "KleinSuper" };

            // Damage voice lines are grouped as light, then heavy, with three lines each.
            _sfxDamage = new string[][] {
                new string [] {
                    "VO\\Klein_HitLightA", "VO\\Klein_HitLightB", "VO\\Klein_HitLightC",
                },
                new string [] {
                    "VO\\Klein_HitHeavyA", "VO\\Klein_HitHeavyB", "VO\\Klein_HitHeavyC",
                },
            };
            _sfxKOString = "VO\\Klein_DeathScream";

            // Runs after sfxList is filled. The last five entries are not voice lines;
            // UpdateMagicSuper plays one of them, KleinSuper.
            AddSFX( game, "Klein" );
        }
        #endregion

        #region Special Class based sound calls
        /// <summary>
        /// Builds the candidate pool for the win line. All fights start with three generic lines,
        /// Arvid adds two and Ryken adds one, so PlayRandomSFX chooses among 5, 4 or 3 lines.
        /// </summary>
        protected override void PlayWinVO()
        {
            List<string> sfxnames = new List<string>();
            sfxnames.Add( "VO\\Klein_WinA" );
            sfxnames.Add( "VO\\Klein_WinB" );
            sfxnames.Add( "VO\\Klein_WinC" );
            switch( opponent.ExtraParameters.CharIndex )
            {
                case CydeVex.Menu.BHCharSelect.ARVID_INDEX:
                    sfxnames.Add( "VO\\Klein_Win_Versus_Arvid" );
                    sfxnames.Add( "VO\\Klein_Win_Versus_Arvid_B" );
                    break;
                case CydeVex.Menu.BHCharSelect.RYKEN_INDEX:
                    sfxnames.Add( "VO\\Klein_Win_Versus_Ryken" );
                    break;
                default:
                    break;
            }

            PlayRandomSFX( sfxnames, true );
        }
        #endregion

        #region Klein specific states
        /// <summary>
        /// Takes one of two paths. With a charge level above 0 the card is stored and Klein throws
        /// it at once. Otherwise the pick animation plays and the fighter returns to idle with the
        /// new card held.
        /// </summary>
        public void EnterCardChange( string anim, float rate, int cardType )
        {
            // The card is stored before switching to STATE_MAGIC, so EnterMagicAttack already sees
            // the new card. The rate is scaled by 1.2 first, turning 2 into 2.4.
            if( modifers.chargeLevel > 0 )
            {
                _currentCard = cardType;
                animRate = rate * 1.20f;
                fsm.ChangeState( STATE_MAGIC );
            }
            else
            {
                // The pick-card voice plays only on every other card change through SFXToggle,
                // with RollDie(2) choosing between the two lines.
                if( SFXToggle )
                {
                    if( BHRoot.random.RollDie( 2 ) )
                        PlaySFX( "VO\\Klein_PickCardA", true );
                    else
                        PlaySFX( "VO\\Klein_PickCardB", true );
                }
                SFXToggle = !SFXToggle;

                nextState = STATE_IDLE;
                animRate = rate;
                PlayAnimation( anim );
                _currentCard = cardType;

                if( ++shuffleCount >= 20 )
                    TestAchievement( 7 );

                // Records 10099 in this fighter's challenge combo list for each card change that
                // plays the pick animation.
                BHComboCounter.ChallengeComboList[ FighterIndex ].Add( 10099 );
            }
        }
        /// <summary>
        /// Once the animation is past its first frame, the card change can be cancelled into an
        /// interrupt dash.
        /// </summary>
        public void UpdateCardChange()
        {
            if( animCurrentFrame > 0 )
            {
                CheckForIntDash();
            }
        }

        public override void UpdateGetUp()
        {
        }

        /// <summary>
        /// The overhead voice plays on alternate overheads only, because SFXToggle flips on every
        /// entry.
        /// </summary>
        public override void EnterOverhead( string animation, float rate, int nextState )
        {
            if( SFXToggle )
            {
                PlaySFX( "VO\\Klein_Overhead", true );
            }
            SFXToggle = !SFXToggle;
            base.EnterOverhead( animation, rate, nextState );
        }

        public override void EnterIntAdvanceDash( string forwardDashAnimation, float rate )
        {
 	        // The base dash runs first, then airWhirlwindCount is zeroed so the air dash grants
 	        // three more whirlwinds.
 	        base.EnterIntAdvanceDash( forwardDashAnimation, rate );
            airWhirlwindCount = 0;
        }

        public override void EnterIntRetreatDash( string backDashAnim, float rate )
        {
            base.EnterIntRetreatDash( backDashAnim, rate );
            this.airWhirlwindCount = 0;
        }

        // The one that draws the cards
        public void EnterHandAttack( string anim, float rate, int nextState )
        {
            if( SFXToggle )
            {
                PlaySFX( "VO\\Klein_Sleight of Hand", true );
            }
            SFXToggle = !SFXToggle;
            // EnterAttack runs before the counters reset, and it also zeroes heavyParticleProg.
            // The hand counters are then cleared so the frame pairs start again from the first
            // entry.
            EnterAttack(anim, rate, nextState);
            _handAttackCount = 0;
            _handMovementPerformed = false;
        }

        /// <summary>
        /// Always plays one of the two status lines. Unlike most of Klein's voice lines, this one
        /// is not gated by SFXToggle.
        /// </summary>
        public override void EnterStatusUp( string animation, float rate, float statusTimer )
        {
            if( BHRoot.random.RollDie( 2 ) )
            {
                PlaySFX( "VO\\Klein_Status", true );
            }
            else
            {
                PlaySFX( "VO\\Klein_StatusB", true );
            }
            base.EnterStatusUp( animation, rate, statusTimer );
        }

        // Update the hand attack
        public void UpdateHandAttack( BHAttackParameters atk, Vector2 speedFric, int inputTest )
        {
            // Gathering the hand throw frame when speed enters you
            if( _handMovementPerformed == false && animCurrentFrame >= 5 )
            {
                // Side sets the direction of the push, so the light version moves at 8 * Side with
                // friction 0.08. The push lands on the first update at frame 5 or later.
                speed.X = speedFric.X * Side;
                friction = speedFric.Y;
                _handMovementPerformed = true;
            }

            // The break lets at most one pair fire per update. The two pairs on frame 10 therefore
            // need two separate updates while the animation still shows frame 10 before the count
            // reaches 4.
            foreach( int[] pair in _handFramePairs )
            {
                if( _handAttackCount == pair[ 0 ] && animCurrentFrame == pair[ 1 ] )
                {
                    // An attackState of 3 or more is set back to 0 before base.UpdateAttack runs,
                    // so the attack sequence starts again for the next hit.
                    if( attackState >= 3 )
                        attackState = 0;
                    _handAttackCount = pair[ 0 ] + 1;
                    break;
                }
            }
            base.UpdateAttack( atk );
        }

        /// <summary>
        /// Keeps only 1.5% of the vertical speed and sets gravity to 0.0001 with friction 0.1, so
        /// Klein nearly hangs in the air. A speed.Y of -6, for example, becomes -0.09.
        /// ExitWhirlwind restores gravity.
        /// </summary>
        public void EnterWhirlwind( string anim, float rate, int nextState )
        {
            if( SFXToggle )
            {
                PlaySFX( "VO\\Klein_Whirlwind", true );
            }
            SFXToggle = !SFXToggle;
            speed.Y *= 0.015f;
            friction = 0.1f;
            gravity = 0.0001f;
            EnterAttack( anim, rate, nextState );
        }

        public void UpdateWhirlwind( BHAttackParameters atk )
        {
            // The pull weakens as the animation advances: -0.01 on frame 0, -0.002 on frame 4, and
            // -0.000625 on frame 15. ExitWhirlwind sets it back to 0.
            modifers.pullStrength = -0.01f / ( 1 + animCurrentFrame );
            // On frames 5 to 13, a release time under 0.99 for the punch button matching the
            // current state jumps the animation to frame 14, cutting the spin short.
            if( animCurrentFrame > 4 && animCurrentFrame < 14 )
            {
                if( ( ( CurrentState == STATE_WHIRLWIND_L &&
                    input.getReleaseTime( BHInputButtons.LPunch ) < 0.99f ) ||
                    ( CurrentState == STATE_WHIRLWIND_H &&
                    input.getReleaseTime( BHInputButtons.HPunch ) < 0.99f ) ) )
                {
                    animCurrentFrame = 14;
                }
            }

            base.UpdateAttack( atk );
        }

        /// <summary>
        /// Becomes 1 once the heavy-attack particle has fired, so each attack spawns it at most
        /// once. EnterAttack resets it to 0.
        /// </summary>
        byte heavyParticleProg = 0;
        public override void EnterAttack( string animation, float rate, int nextState )
        {
            heavyParticleProg = 0;
            base.EnterAttack( animation, rate, nextState );
        }
        /// <summary>
        /// Each heavy punch checks for one exact frame: 5 standing, 4 jumping and 3 crouching. The
        /// particle appears 100 pixels in front of Klein on his Side, 100 up (60 when crouching).
        /// If that frame is not observed, no particle spawns.
        /// </summary>
        public override void UpdateAttack( BHAttackParameters atk )
        {
            if( heavyParticleProg == 0 )
            {
                if( CurrentState == STATE_ATK_STAND_HP )
                {
                    if( animCurrentFrame == 5 )
                    {
                        Match.TriggerParticleInCam( "Klein_HeavyAtks", Position + new Vector2( 100 * Side, -100 ) );
                        heavyParticleProg = 1;
                    }
                }
                else if( CurrentState == STATE_ATK_JUMP_HP )
                {
                    if( animCurrentFrame == 4 )
                    {
                        Match.TriggerParticleInCam( "Klein_HeavyAtks", Position + new Vector2( 100 * Side, -100 ) );
                        heavyParticleProg = 1;
                    }
                }
                else if( CurrentState == STATE_ATK_CROUCH_HP )
                {
                    if( animCurrentFrame == 3 )
                    {
                        Match.TriggerParticleInCam( "Klein_HeavyAtks", Position + new Vector2( 100 * Side, -60 ) );
                        heavyParticleProg = 1;
                    }
                }
            }
            base.UpdateAttack( atk );
        }

        /// <summary>
        /// Clears the pull before the base exit. Vertical speed is zeroed and gravity restored
        /// afterwards, undoing the hang that EnterWhirlwind set up.
        /// </summary>
        public void ExitWhirlwind()
        {
            modifers.pullStrength = 0;
            base.ExitAttack();
            speed.Y = 0.0f;
            gravity = DEF_GRAVITY;
        }

        /// <summary>
        /// The super voice plays on every entry, not only on alternate ones. magicState is reset
        /// before EnterAttack, so UpdateMagicSuper starts its sequence from the beginning.
        /// </summary>
        public void EnterMagicSuper( string anim, float animRate, int nextState )
        {
            PlaySFX( "VO\\Klein_Super", true );
            magicState = 0;
            EnterAttack( anim, animRate, nextState );
            
            // If opponent is in the air, serve the animation a few frames ahead
            if( opponent.grounded == 0 )
            {
                // Starting on frame 3 reaches the launch frame sooner. The first update then plays
                // the cue and sets magicState to 1, and the projectile fires once frame 4 is
                // reached.
                animCurrentFrame = 3;
            }
        }
        /// <summary>
        /// Plays the KleinSuper cue once at frame 2 or later. It then fires the super projectile
        /// once at frame 4 or later, 86 pixels ahead on Side and 11 up from topLeft, moving at 8 *
        /// Side. Using magicState &lt; 2 lets the launch happen even if the cue step is reached on
        /// the same update.
        /// </summary>
        public void UpdateMagicSuper()
        {
            if( magicState == 0 && animCurrentFrame >= 2 )
            {
                PlaySFX( "KleinSuper", 0f, false );
                magicState = 1;
            }
            if( magicState < 2 && animCurrentFrame >= 4 )
            {
                ( Projectiles[ Projectiles.Length - 1 ] ).Activate(
                    topLeft + ( new Vector2( Side * 86, -11 ) ),
                    new Vector2( 8 * Side, 0 ) );
                magicState = 2;
            }
        }
        public override void SpecifyKOType( out int index, out BHFighterElement element )
        {
 	        // The base choice is kept unless opponent.currentHitAttack carries the super
 	        // projectile's attackIndex. In that case index becomes 0 when Side is 1 and 1
 	        // otherwise.
 	        base.SpecifyKOType( out index, out element );

            if( opponent.currentHitAttack != null &&
                opponent.currentHitAttack.ID == Projectiles[ Projectiles.Length - 1 ].attackIndex )
            {
                index = ( Side == 1 ) ? 0 : 1;
            }
        }
        public void EnterMagicAttack( string anim, float animRate, int nextState )
        {
            if( SFXToggle )
            {
                // The projectile voice line follows _currentCard and plays on alternate throws
                // only. Any other card value plays nothing.
                switch( _currentCard )
                {
                    case STATE_MAGIC_CHANGE_CLUB:
                        PlaySFX("VO\\Klein_Proj_Club", true); break;
                    case STATE_MAGIC_CHANGE_DIAMOND:
                        PlaySFX("VO\\Klein_Proj_Diamond", true); break;
                    case STATE_MAGIC_CHANGE_HEART:
                        PlaySFX("VO\\Klein_Proj_Heart", true); break;
                    case STATE_MAGIC_CHANGE_SPADE:
                        PlaySFX("VO\\Klein_Proj_Spade", true); break;
                    default: break;
                }
            }
            SFXToggle = !SFXToggle;
            magicState = 0;
            // Gives a small hop, with speed.Y set to -3.5 and gravity cut to a quarter. grounded
            // is set to 0, so UpdateMagicAttack can detect the landing and set it back.
            speed.Y = -3.50f;
            gravity = DEF_GRAVITY * 0.25f;
            grounded = 0;
            EnterAttack( anim, animRate, nextState );
        }
        int _currentProjectile = 0;
        public void UpdateMagicAttack()
        {
            // Throws one card per magic attack at frame 4 or later. magicState is set to 1
            // afterwards, so later frames do not throw again.
            if( magicState == 0 && animCurrentFrame >= 4 )
            {
                if( ++projectilesThrown >= 52 )
                    TestAchievement( 9 );

                // The offset is 56.5 * Side - 13.5, which gives 43 when Side is 1 and -70 when
                // Side is -1, at 12 below topLeft. The velocity's Y component carries
                // _currentCard, the card state id, rather than a speed.
                Projectiles[ _currentProjectile ].Activate(
                    topLeft + ( new Vector2( 56.5f * Side - 13.5f, 12 ) ),
                    new Vector2( Side, _currentCard ) );
                magicState = 1;
                // Cycles through slots 0 to 15 and never reaches the super projectile at index 16.
                // A slot is reused even if its earlier card is still active.
                _currentProjectile = ( _currentProjectile + 1 ) % 16;
            }
            // Sets grounded back to 1 and raises dust the first time Klein reaches MAIN_LANDING_Y
            // after the hop.
            if( this.Position.Y >= MAIN_LANDING_Y && this.grounded != 1 )
            {
                this.grounded = 1;
                Match.TriggerParticleInCam( "Dust", this.Position );
            }

            // After frame 5 the throw can be cancelled into an interrupt dash.
            if( animCurrentFrame > 5 )
            {
                CheckForIntDash();
            }
        }

        protected override bool StandingAttackCheck()
        {
            // Touching the ground refills the air whirlwinds before any input is tested.
            if( grounded > 0 )
                airWhirlwindCount = 0;

            if( StandingSpecialCheck() )
            {
                return true;
            }
            return base.StandingAttackCheck();
        }

        protected override bool CrouchingAttackCheck()
        {
            // Crouching uses the same special moves as standing, checked before the normal
            // crouching attacks.
            if( StandingSpecialCheck() )
            {
                return true;
            }
            return base.CrouchingAttackCheck();
        }

        protected override bool JumpingAttackCheck()
        {
            if( JumpingSpecialCheck() )
            {
                return true;
            }
            return base.JumpingAttackCheck();
        }

        protected override bool JumpingSpecialCheck()
        {
            // An air QCB with LP or HP starts a whirlwind while fewer than three have been used
            // since the count was last reset. Light punch is tested before heavy punch, and both
            // queues are cleared so the input is not read twice.
            if( airWhirlwindCount < 3 &&
                Input.testDirQueue( BHMatchInput.QCB, false ) )
            {
                if( Input.testBtnQueue( (int)BHInputButtons.LPunch, 0 ) )
                {
                    this.airWhirlwindCount++;

                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    fsm.ChangeState( STATE_WHIRLWIND_L );
                    return true;
                }
                else if( Input.testBtnQueue( (int)BHInputButtons.HPunch, 0 ) )
                {
                    this.airWhirlwindCount++;

                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    fsm.ChangeState( STATE_WHIRLWIND_H );
                    return true;
                }
            }
            return base.JumpingSpecialCheck();
        }

        public override void UpdateThrow( int index )
        {
            // The opponent's being-thrown update runs only while they are still in
            // STATE_BEING_THROWN. Changing them to STATE_HIT_LAUNCHED at frame 3 therefore makes
            // the launch, damage and energy gain happen once per throw.
            if( opponent.fsm.State == STATE_BEING_THROWN )
            {
                opponent.UpdateBeingThrown( index );
                if( animCurrentFrame >= 3 )
                {
                    opponent.fsm.ChangeState( STATE_HIT_LAUNCHED );
                    opponent.speed.Y = -11.50f;
                    opponent.gravity = DEF_GRAVITY;
                    // The opponent is pushed at 2 against their own Side while rising at 11.5.
                    // Damage is DetermineDamage(50, false), and each fighter gains 15 energy.
                    opponent.speed.X = -2 * opponent.Side;
                    opponent.Health -= DetermineDamage( 50f, false );
                    opponent.Energy += 15;
                    this.Energy += 15;
                    grounded = 1;
                }
            }
        }
        public override void EnterThrow( string anim, string opponentAnim, int oppNextState, float rate )
        {
            // Plays the impact sound and the throw voice, then triggers a heavy particle 100
            // pixels above the opponent before the base throw setup.
            PlaySFX( "ATK3", false );
            PlaySFX( "VO\\Klein_Throw", true );
            
            Match.TriggerParticleInCam( "Heavy", opponent.Position + ( Vector2.UnitY * -100 ) );
            base.EnterThrow( anim, opponentAnim, oppNextState, rate );
        }
        public override void ExitThrow( float damage, int goalState )
        {
            // Records 149 in this fighter's challenge combo list. This override does no other work
            // on exit.
            BHComboCounter.ChallengeComboList[ FighterIndex ].Add( 149 );
        }

        public void ExitSuperAttack()
        {
            // ShadowLength is cleared only when the super projectile is no longer active, so the
            // shadows set in StandingSpecialCheck remain while it is still flying.
            if( !Projectiles[ Projectiles.Length - 1 ].Active )
            {
                ShadowLength = 0;
            }
            base.ExitAttack();
        }

        public override void EnterWin( string anim, float rate, string animJump )
        {
            // Tests achievement 8 only if the status component is still active when the win
            // begins.
            if( statusComponent.active )
                TestAchievement( 8 );

            base.EnterWin( anim, rate, animJump );
        }

        public override void Reset()
        {
            // Clears shuffleCount before the base reset. projectilesThrown and airWhirlwindCount
            // are not touched here.
            shuffleCount = 0;
            base.Reset();
        }
        protected override bool StandingSpecialCheck()
        {
            // Checks run in priority order: a super or status activation first, then QCB moves,
            // then QCF card changes, then the base specials. With a super token and a Down x3
            // input, a punch fires the super and the jump attack button starts the status-up; both
            // spend the token.
            if( _superToken && Input.testDirQueue( BHMatchInput.Downx3, false ) )
            {
                if( Input.testBtnQueue( (int)BHInputButtons.LPunch, 0 ) ||
                    Input.testBtnQueue( (int)BHInputButtons.HPunch, 0 ) )
                {
                    Match.activateSuper = (byte)this.FighterIndex;
                    fsm.ChangeState( STATE_MAGIC_SUPER );

                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    // Set shadows immediately
                    ShadowLength = Double.MaxValue;
                    // The shadows are set to Double.MaxValue in the same step as the super starts.
                    // ExitSuperAttack later sets them back to 0.
                    SuperToken = false;
                    return true;
                }

                if( Input.testBtnQueue( (int)BHInputButtons.JAttack, 0 ) )
                {
                    Match.activateSuper = (byte)this.FighterIndex;
                    fsm.ChangeState( STATE_STATUS_UP );

                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    SuperToken = false;
                    return true;
                }
            }

            // A QCB cannot be buffered into a second hand attack while one is running. On QCB, the
            // kicks take priority over the punch throw.
            if( Input.testDirQueue( BHMatchInput.QCB, true ) &&
                fsm.State != STATE_HAND_ATTACK_L &&
                fsm.State != STATE_HAND_ATTACK_H )
            {
                if( Input.testBtnQueue( (int)BHInputButtons.LKick, 0 ) )
                {
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    fsm.ChangeState( STATE_HAND_ATTACK_L );
                    return true;
                }
                if( Input.testBtnQueue( (int)BHInputButtons.HKick, 0 ) )
                {
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    fsm.ChangeState( STATE_HAND_ATTACK_H );
                    return true;
                }

                if( fsm.State != STATE_MAGIC )
                {
                    bool prevCardCheck = true;
                    // Below charge level 2, a card can be thrown only if none of the sixteen card
                    // projectiles of the same suit is active. At level 2 and above the scan is
                    // skipped and any number can be on screen.
                    if( modifers.chargeLevel < 2 )
                    {
                        for( byte i = 0; i < 16; i++ )
                        {
                            BHKleinProjectile ocp = (BHKleinProjectile)( Projectiles[ i ] );
                            if( ocp.Active && ocp.cardType == _currentCard )
                            {
                                prevCardCheck = false;
                                break;
                            }
                        }
                    }

                    if( prevCardCheck )
                    {
                        if( Input.testBtnQueue( (int)BHInputButtons.LPunch, 0 ) ||
                            Input.testBtnQueue( (int)BHInputButtons.HPunch, 0 ) )
                        {
                            Input.cleanBtnQueue();
                            Input.cleanDirQueue();
                            fsm.ChangeState( STATE_MAGIC );
                            return true;
                        }
                    }
                }
            }

            // QCF selects the card: LP club, HP spade, LK diamond, HK heart. EnterCardChange
            // decides whether to throw at once or play the pick animation.
            if( Input.testDirQueue( BHMatchInput.QCF, true ) )
            {
                if( Input.testBtnQueue( (int)BHInputButtons.LPunch, 0 ) )
                {
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    fsm.ChangeState( STATE_MAGIC_CHANGE_CLUB );
                    return true;
                }
                else if( Input.testBtnQueue( (int)BHInputButtons.HPunch, 0 ) )
                {
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    fsm.ChangeState( STATE_MAGIC_CHANGE_SPADE );
                    return true;
                }
                else if( Input.testBtnQueue( (int)BHInputButtons.LKick, 0 ) )
                {
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    fsm.ChangeState( STATE_MAGIC_CHANGE_DIAMOND );
                    return true;
                }
                else if( Input.testBtnQueue( (int)BHInputButtons.HKick, 0 ) )
                {
                    Input.cleanBtnQueue();
                    Input.cleanDirQueue();
                    fsm.ChangeState( STATE_MAGIC_CHANGE_HEART );
                    return true;
                }
            }

            return base.StandingSpecialCheck();
        }

        /// <summary>
        /// Marks the active projectiles as danger for the AI and reports Klein's current move as an
        /// opponent state.
        /// </summary>
        public override void AIOpponentCheck( BHAIInput ai, ref BHAIOpponentState inState, bool assignDanger )
        {
            base.AIOpponentCheck( ai, ref inState, assignDanger );

            if( assignDanger )
            {
                foreach( BHProjectile projectile in Projectiles )
                {
                    if( projectile.Active )
                    {
                        // Takes the smallest X and smallest Y over all active projectiles,
                        // including the super. X and Y can therefore come from different
                        // projectiles.
                        ai.dangerPoints.X = Math.Min( ai.dangerPoints.X, projectile.Location.X );
                        ai.dangerPoints.Y = Math.Min( ai.dangerPoints.Y, projectile.Location.Y );
                    }
                }
            }

            // An attackState of 1 reports the specific attack height (high, low, or AttackO for
            // the whirlwinds), and other attackState values report Attacking. Both magic and super
            // report CreatingProjectile, and unlisted states leave inState as the base set it.
            switch( fsm.State )
            {
                default:
                    break;
                case STATE_ATK_STAND_LP:
                case STATE_ATK_STAND_HP:
                case STATE_ATK_STAND_HK:
                case STATE_ATK_CROUCH_LP:
                case STATE_ATK_CROUCH_HP:
                    {
                        if( attackState == 1 )
                            inState = BHAIOpponentState.AttackHigh;
                        else
                            inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case STATE_ATK_STAND_LK:
                case STATE_ATK_CROUCH_HK:
                case STATE_ATK_CROUCH_LK:
                    {
                        if( attackState == 1 )
                            inState = BHAIOpponentState.AttackLow;
                        else
                            inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case STATE_WHIRLWIND_L:
                case STATE_WHIRLWIND_H:
                    {
                        if( attackState == 1 )
                            inState = BHAIOpponentState.AttackO;
                        else
                            inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case STATE_HAND_ATTACK_L:
                case STATE_HAND_ATTACK_H:
                    {
                        if( attackState == 1 )
                            inState = BHAIOpponentState.AttackHigh;
                        else
                            inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case STATE_MAGIC_SUPER:
                case STATE_MAGIC:
                    {
                        inState = BHAIOpponentState.CreatingProjectile;
                    }
                    break;
            }
        }

        #endregion
    }
}
