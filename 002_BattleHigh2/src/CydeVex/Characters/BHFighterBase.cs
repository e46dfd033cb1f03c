/*
 * Runs one fighter in a two-player fighting match: its movement physics, health, energy and score,
 * its sprite animation and drawing, and a state machine whose states BuildFSM registers by id with
 * the names and argument arrays of this class's Enter, Update and Exit methods. Each Update counts
 * down any freeze and polls input. CharUpdate then moves the fighter, resolves pushing against the
 * opponent, rebuilds its boxes, samples the afterimage trail and runs the state machine. After
 * that the animation clock advances, and NextFrame moves to nextState when an animation ends.
 * Attacks go from MainAttackUpdate to testHit on the attacker, which calls HitByAttack or
 * BlockAttack on the victim. Both fighters reach each other through opponent and share the static
 * Match.
 */
namespace CydeVex.Characters
{
    using BattleHighLibrary;
    using BattleHighLibrary.Animation;
    using BattleHighLibrary.Characters;
    using BattleHighLibraryTwo;
    using BattleHighLibraryTwo.Input;
    using CydeVex.Characters.Individual;
    using CydeVex.Menu;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// Most Enter, Update and Exit handlers are virtual, so a derived character can replace single
    /// state handlers or the whole BuildFSM. The shared physics, collision and scoring steps in
    /// Update and CharUpdate stay in this class.
    /// </summary>
    public class BHFighterBase
    {
        #region CLASS_VARIABLES
        //Real Variable
        protected const float ANIM_MAX = 0.1f;
        /// <summary>
        /// Sentinel for nextState meaning there is no follow-up state: NextFrame loops the
        /// animation back to frame 0 when it runs out, which idle and walking rely on.
        /// </summary>
        protected const int STATE_EMPTY = -1;
        /// <summary>
        /// Sentinel for nextState meaning hold the last frame. NextFrame pins the frame at the end,
        /// and the state lasts until an update handler such as UpdateJump or UpdateFall changes it,
        /// usually on landing.
        /// </summary>
        protected const int STATE_FREEZE = -2;

        //Eventual new enum/struct thing
        public const int STATE_IDLE = 100;
        protected const int STATE_IDLE_FREEZE = 99;
        public const int STATE_ADVANCE = 101;
        protected const int STATE_DASH_ADVANCE = 103;
        protected const int STATE_DASH_RETREAT = 104;
        /// <summary>
        /// The interruptible dashes reuse the plain dash ids negated, -103 and -104, so their keys
        /// cannot clash with the positive ids. AIOpponentCheck reports each one together with the
        /// matching plain dash.
        /// </summary>
        public const int STATE_INT_DASH_ADVANCE = STATE_DASH_ADVANCE * -1;
        public const int STATE_INT_DASH_RETREAT = STATE_DASH_RETREAT * -1;
        public const int STATE_RETREAT = 102;
        public const int STATE_JMP = 105;
        protected const int STATE_JMP_ADVANCE = 106;
        protected const int STATE_JMP_RETREAT = 107;
        public const int STATE_CROUCH_ENTER = 108;
        public const int STATE_CROUCH = 109;
        public const int STATE_CROUCH_EXIT = 110;
        protected const int STATE_BLOCK_HIGH = 111;
        protected const int STATE_BLOCK_MID = 112;
        protected const int STATE_BLOCK_LOW = 113;
        protected const int STATE_BLOCK_AIR = 114;
        protected const int STATE_HIT_STAND = 115;
        protected const int STATE_HIT_STAND_MID = 116;
        protected const int STATE_HIT_STAND_LOW = 117;
        protected const int STATE_TRIPPED  = 118;
        protected const int STATE_HIT_CROUCH = 119;
        protected const int STATE_HIT_CROUCH_LOW = 120;
        protected const int STATE_HIT_AIR_RECOVER = 121;
        public const int STATE_HIT_LAUNCHED  = 122;
        protected const int STATE_HIT_FALL = 123;
        protected const int STATE_ATK_STAND_LP = 124;
        protected const int STATE_ATK_STAND_HP = 125;
        protected const int STATE_ATK_STAND_LK = 126;
        protected const int STATE_ATK_STAND_HK = 127;
        protected const int STATE_ATK_JUMP_LP  = 128;
        protected const int STATE_ATK_JUMP_HP = 129;
        protected const int STATE_ATK_JUMP_LK = 130;
        protected const int STATE_ATK_JUMP_HK = 131;
        protected const int STATE_ATK_CROUCH_LP = 132;
        protected const int STATE_ATK_CROUCH_HP = 133;
        protected const int STATE_ATK_CROUCH_LK = 134;
        protected const int STATE_ATK_CROUCH_HK = 135;
        protected const int STATE_ATK_THROW_ATTEMPT = 136;
        protected const int STATE_INTRO = 138;
        protected const int STATE_WIN   = 139;
        protected const int STATE_GETUP = 140;
        protected const int STATE_LOSE  = 141;
        protected const int STATE_LIE_DOWN = 142;
        protected const int STATE_RECOVER_STAND = 143;
        protected const int STATE_RECOVER_CROUCH = 144;
        protected const int STATE_RECOVER_AIR = 145;
        protected const int STATE_FALL_LAND  = 146;
        public const int STATE_FALLING = 147;
        protected const int STATE_THROW_ATTEMPT = 148;
        protected const int STATE_THROW_SUCCESS = 149;
        protected const int STATE_OVERHEAD = 151;
        protected const int STATE_THROW_FORWARD = 160;
        protected const int STATE_THROW_BACK    = 161;
        protected const int STATE_BEING_THROWN  = 170;
        protected const int STATE_COUNTER_ENTER = 180;
        protected const int STATE_COUNTER_PARRY = 181;
        protected const int STATE_COUNTER_ATTACK= 182;
        public const int STATE_STATUS_UP = 190;

        /// <summary>
        /// Health at construction and after Reset. The Health setter also refills to this value in
        /// ExCar, Training and Challenge, and HealthPercent divides by it.
        /// </summary>
        public const float Max_Health = 1000f; //Used by challenge and score attack
        public const float Max_Energy = 300.0f; //Used by challenge and score attack
        /// <summary>
        /// Hit-stop length in seconds that ground and air hits give both fighters. Update returns
        /// before reading input while freeze is above zero, so 1/30 s skips about two updates at 60
        /// per second.
        /// </summary>
        protected const float DEF_FREEZE = 1 / 30.0f;
        /// <summary>
        /// Default ground height. Screen Y grows downward, so KeepInBounds clamps Position.Y to at
        /// most landingY, and the landing checks test Position.Y &gt;= landingY.
        /// </summary>
        public const float MAIN_LANDING_Y = 324.0f;

        #region Debug
        /// <summary>
        /// Attack ids exempt from the repeat-damage reduction. DetermineDamage reads the attacker's
        /// list through opponent.nonRepeatTestList on every unblocked hit, so it has to be assigned
        /// before the first such hit.
        /// </summary>
        public List<int> nonRepeatTestList;
        #endregion
        #region Input Queues
        protected int[] SUPER_DOWN_INPUT = {
                                               (int)BHInputButtons.Down,
                                               (int)BHInputButtons.Down,
                                               (int)BHInputButtons.Down,
                                           };
        #endregion
        #region Data
        /// <summary>
        /// Colour for each fighter element, one entry per listed element. The dictionary is static,
        /// so every fighter shares it.
        /// </summary>
        public static readonly Dictionary<BHFighterElement, Color> ElementColorDict = new Dictionary<BHFighterElement, Color>()
        {
            {BHFighterElement.Air,     Color.Gold},
            {BHFighterElement.Fire ,   Color.Red},
            {BHFighterElement.Rock ,  Color.Blue},
            {BHFighterElement.Water ,  Color.Cyan},
            {BHFighterElement.Life ,   Color.Green},
            {BHFighterElement.Metal ,  Color.Magenta},

        };
        /// <summary>
        /// Match shared by both fighters. The Health setter, KeepInBounds, sound panning and most
        /// state handlers read it, so it must be assigned before any of them run. The constructor
        /// writes the health field directly, so construction itself does not need Match.
        /// </summary>
        public static BHMatch Match = null;
        #endregion


        /// <summary>
        /// True when KeepInBounds last clamped this fighter to a stage edge. HitMovementReaction
        /// reads it on the victim and then pushes the attacker back instead of the cornered victim.
        /// </summary>
        public bool cornered;
        /// <summary>
        /// Loaded once in the constructor from the image content folder, using the fighter's name
        /// plus an _L suffix.
        /// </summary>
        public Texture2D LargePortrait
        {
            get;
            private set;
        }
        #region Abilities
        /// <summary>
        /// Set true by EnterIdle and EnterRetreat and false by ExitIdle. testHit decides whether a
        /// hit is blocked from blockState and modifers.canBlock, not from this field.
        /// </summary>
        public bool canBlock = true;
        /// <summary>
        /// Gravity added to speed.Y each update during trips, launches and airborne wins. With
        /// EnterFallBack's 3 px upward kick, the rise reverses after six updates.
        /// </summary>
        public static readonly float DEF_GRAVITY = 0.5f;
        #endregion

        #region GRAPHIC_ELEMENTS
        //Animation
        protected int CurSpriteIndex;
        #endregion
        #region OTHER_ELEMENTS
        /// <summary>
        /// Number of UpdateLieDown calls before getting up. Each state update lowers it by one;
        /// when it reaches zero with health above zero, the fighter enters STATE_GETUP and the
        /// count goes back to 25.
        /// </summary>
        public Int32 downTime = 25;
        /// <summary>
        /// The other fighter. CharUpdate, KeepInBounds, SideCheck and the hit code dereference it
        /// every update, so it must be set on both fighters before the first Update.
        /// </summary>
        public BHFighterBase opponent;
        protected Game game;
        private BHFighterParameters parameters;
        public BHFighterParameters Parameters
        {
            get
            {
                return this.parameters;
            }
        }
        protected BHFighterExtras extraParameters;
        public BHFighterExtras ExtraParameters
        {
            get
            {
                return extraParameters;
            }
        }
        /// <summary>
        /// The attack that last reached this fighter, written by the attacker's testHit before
        /// HitByAttack or BlockAttack runs. EnterHitGround, EnterHitAir, EnterTrip, EnterLaunch and
        /// EnterFallBack read it; EnterIdle, EnterCrouch and the recover states clear it.
        /// </summary>
        public BHAttackParameters currentHitAttack;
        /// <summary>
        /// Progress of the current attack: 0 before StartFrame, 1 while the boxes are active and
        /// tested, 2 past EndFrame without a hit, and 3 once a non-projectile attack has hit or
        /// been blocked. State 3 stops further tests and opens special cancels in UpdateAttack.
        /// EnterParry forces the opponent's value to 2 to end its hit checks.
        /// </summary>
        public Byte attackState;
        /// <summary>
        /// Index of the next sound cue in the current attack's Sounds. After the last cue it
        /// becomes Int32.MinValue, so the &gt;= 0 check in MainAttackUpdate skips the rest;
        /// EnterAttack resets it to 0.
        /// </summary>
        protected Int32 SFXState;
        /// <summary>
        /// Seconds left during which Update does nothing for this fighter. Hits set DEF_FREEZE and
        /// parries 2 s. EnterStatusUp sets positive infinity, which only a direct assignment such
        /// as ExitStatusUp's 0 can end.
        /// </summary>
        public float freeze;
        public int CurrentState
        {
            get
            {
                return this.fsm.State;
            }
        }
        /// <summary>
        /// Sound keys this fighter loads, unloads and plays by index. AddSFX and RemoveSFX iterate
        /// over it and PlaySFX(Int32, ...) indexes into it, so a derived fighter replaces it before
        /// calling AddSFX.
        /// </summary>
        protected string[] sfxList = new string[] { "Jiro_Foot_Stomp", "Jiro_Rock_Form" };

        #endregion














        #region BATTLE_CHARACTERISTICS
        /// <summary>
        /// Values above zero count as being on the ground in the attack, dash and win checks.
        /// KeepInBounds separates bodies only while the value is below 3, so a throwing pair can
        /// overlap.
        /// </summary>
        public Byte grounded = 1;
        /*0 = Airborne
         * 1 = Standing
         * 2 = Crouching
         *3 = Being Thrown
         */
        #endregion
        #region SPRITE_ELEMENTS
        protected BHSpriteSheet spriteSheet;
        /// <summary>
        /// State machine built with this fighter as its target. CurrentState exposes its State, and
        /// AIOpponentCheck switches on that value.
        /// </summary>
        public BHFiniteStateMachine fsm;
        /// <summary>
        /// World position of the current sprite's left edge, or its right edge when mirrored. It is
        /// recomputed at the end of CharUpdate and used to place the hit and attack boxes.
        /// </summary>
        public Vector2 topLeft = Vector2.Zero;
        /// <summary>
        /// Sprite origin of the current frame. Draw mirrors it when the fighter faces left, and new
        /// trail entries copy it.
        /// </summary>
        protected Vector2 curOrigin = Vector2.Zero;

        private Texture2D paletteTexture;
        public Texture2D PaletteTexture
        {
            get
            {
                return paletteTexture;
            }
            set
            {
                paletteTexture = value;
            }
        }
        /// <summary>
        /// Palette row used for drawing. The counter code swaps it with originalPaletteRow, the row
        /// passed to the constructor, and ExitCounter restores that row.
        /// </summary>
        public int paletteRow;
        private int originalPaletteRow;
        #endregion
        #region PHYSICS_ELEMENTS
        /// <summary>
        /// Multiplier on animation speed. Every Enter handler sets it, and hits set it from the
        /// attack's DelayT.
        /// </summary>
        protected float animRate = 1.0f;
        /// <summary>
        /// False when the last PlayAnimation name was missing from the sprite sheet. Update then
        /// stops advancing frames, and the previous animation name stays in place.
        /// </summary>
        protected bool animCanUpdate = false;
        /// <summary>
        /// Read by the attacker's testHit, which returns before doing anything when this is false.
        /// The knockdown, get-up, trip and throw states clear it.
        /// </summary>
        public bool canBeHit = true;
        protected float animTime = 0.00f;
        public Int32 animCurrentFrame = 0;
        /// <summary>
        /// Key into spriteSheet.Animations. Draw, NextFrame and the trail sampling index by it, so
        /// it must name an existing animation before they run.
        /// </summary>
        protected string animCurrentAnimation = "undefined";
        /// <summary>
        /// Body box used for pushing, centred on Position.X with the size in
        /// parameters.Bounds[boundingIndex]. CharUpdate rebuilds it after KeepInBounds, so
        /// KeepInBounds tests the box from the previous update.
        /// </summary>
        protected Rectangle boundingBox = new Rectangle();
        public Rectangle BoundingBox
        {
            get
            {
                return boundingBox;
            }
        }
        /// <summary>
        /// Index into parameters.Bounds: 0 on the ground, 1 set by EnterJump, 2 set on a knockout.
        /// </summary>
        protected Int32 boundingIndex = 0;
        /// <summary>
        /// Ten slots. BuildFSM replaces them with 1x1 boxes at Int32.MinValue, so nothing overlaps
        /// them until MainAttackUpdate places an attack's boxes.
        /// </summary>
        protected Rectangle[] attackBoxes = new Rectangle[10];
        public Rectangle[] AttackBoxes
        {
            get
            {
                return attackBoxes;
            }
        }
        /// <summary>
        /// Ten world-space hurt boxes. CharUpdate overwrites the first N from the current sprite,
        /// and IntersectsRect checks only those N.
        /// </summary>
        protected Rectangle[] hitBoxes = new Rectangle[10];
        public Rectangle[] HitBoxes
        {
            get
            {
                return hitBoxes;
            }
        }
        /// <summary>
        /// Extra colour that Reset and EndStatusUpEffect clear to zero.
        /// </summary>
        public Vector4 AddColor = Vector4.Zero;
        protected BHAttackTargets block;
        /// <summary>
        /// Rounds won. WinRound increments it, and EnterWin plays the victory voice only when it is
        /// above one.
        /// </summary>
        public int Wins = 0;
        /// <summary>
        /// Set by the constructor when the input is a BHAIInput; TestAchievement ignores AI
        /// fighters.
        /// </summary>
        public bool isAI = false;

        private float health = 0.0f;
        /// <summary>
        /// Every health change passes through this setter. ExCar pins health at Max_Health and
        /// ignores the value, and once Match.determinedWinner is set, assignments are dropped. A
        /// drop from above zero to zero or below refills to Max_Health in Training and Challenge.
        /// In other modes it sets 0 and starts the knockout only during gameplay with activateSuper
        /// not equal to 250; otherwise it keeps the old value. Any other value is stored as given,
        /// with no upper clamp. Example: in Arcade, health 30 minus 50 gives 0 and calls
        /// InitKOFromFighter(opponent).
        /// </summary>
        public virtual float Health
        {
            get
            {
                return health;
            }
            set
            {
                if (Match.modeType == BHModeType.ExCar)
                {
                    health = Max_Health;
                    return;
                }
                if (Match.determinedWinner)
                {
                    return;
                }
                if (health > 0 && value <= 0)
                {
                    if (Match.modeType != BHModeType.Training && Match.modeType != BHModeType.Challenge)
                    {
                        if (Match.IsInGamePlay && Match.activateSuper != 250)
                        {
                            health = 0;
                            InitKOFromFighter(this.opponent);
                        }
                    }
                    else
                    {
                        health = Max_Health;
                    }
                }
                else
                {
                    health = value;
                }
            }
        }
        /// <summary>
        /// Fraction of Max_Health; 250 health gives 0.25. It can exceed 1, because the setter does
        /// not clamp upward.
        /// </summary>
        public float HealthPercent
        {
            get
            {
                return health / Max_Health;
            }
        }
        public Boolean _superToken = false;
        /// <summary>
        /// The Energy setter sets this true when energy reaches Max_Energy. Setting it false halves
        /// energy, which is how spending the super costs energy: 300 becomes 150. Writing the
        /// public _superToken field skips the halving.
        /// </summary>
        public virtual Boolean SuperToken
        {
            get
            {
                return _superToken;
            }
            set
            {
                _superToken = value;
                if (!_superToken)
                {
                    Energy *= 0.5f;
                }
            }
        }

        protected int maxCombo;
        /// <summary>
        /// Largest ComboCounter that ResetComboCounter has recorded since construction or the last
        /// Reset.
        /// </summary>
        public int MaxCombo 
        {
            get
            {
                return maxCombo;
            }
        }
        protected float energy = 100.0f;
        /// <summary>
        /// Gains are ignored while the afterimage trail runs (ShadowLength &gt; 0), but costs still
        /// apply. Values are clamped to 0..Max_Energy, and reaching the cap grants the super token.
        /// Example: energy 290 plus a 15 block gain is clamped to 300, and SuperToken becomes true.
        /// </summary>
        public virtual float Energy
        {
            get
            {
                return energy;
            }
            set
            {
                if (value > energy && ShadowLength > 0)
                {
                    return;
                }
                energy = MathHelper.Clamp(value, 0, Max_Energy);
                if (energy == Max_Energy)
                {
                    SuperToken = true;
                }
            }
        }
        /// <summary>
        /// Fraction of Max_Energy; 150 energy gives 0.5.
        /// </summary>
        public float EnergyPercent
        {
            get
            {
                return energy / Max_Energy;
            }
        }

        /// <summary>
        /// Scales speed, animation speed, pull, damage and chip damage, and carries canBlock and
        /// superArmorOn. EnterStatusUp replaces it with the status component's values,
        /// EndStatusUpEffect restores Default, and the hit states flip the sign of pullStrength.
        /// </summary>
        public FighterModifiers modifers = FighterModifiers.Default;
        /// <summary>
        /// Position at the start of CharUpdate. PosDiff is the movement over that update, including
        /// KeepInBounds corrections, and it moves the active attack boxes along with the fighter.
        /// </summary>
        protected Vector2 PrePosition = new Vector2();
        protected Vector2 PosDiff = new Vector2();
        /// <summary>
        /// Anchor point of the sprite. The sprite origin is drawn here, and the body box is centred
        /// on its X.
        /// </summary>
        public Vector2 Position = new Vector2(100.0f);

        public Vector2 speed = new Vector2();
        public float gravity;
        public float friction;

        protected UInt64 _score = 0;
        /// <summary>
        /// Setting the score also rebuilds ScoreString, padded with zeros to twelve digits: 1234
        /// becomes 000000001234.
        /// </summary>
        public UInt64 Score
        {
            get
            {
                return _score;
            }
            set
            {
                _score = value;
                ScoreString = _score.ToString().PadLeft(12, '0');
            }
        }
        public string ScoreString = "0".PadLeft(12, '0');


        private Int32 preSide = 1;
        /// <summary>
        /// Facing: 1 when the opponent is to the right. Any value other than 1 is stored as -1 and
        /// flips the sprite. Reset's fighterIndex + 1 therefore gives 1 for fighter 0 and -1 for
        /// fighter 1. The result is also copied to input.Side.
        /// </summary>
        public Int32 Side
        {
            get
            {
                return side;
            }
            set
            {
                preSide = side;
                side = value;
                if (side == 1)
                {
                    mirror = SpriteEffects.None;
                }
                else
                {
                    side = -1;
                    mirror = SpriteEffects.FlipHorizontally;
                }
                input.Side = side;
            }
        }
        private Int32 side = 1;
        protected Boolean canAttack = true;

        /// <summary>
        /// Guard currently held: 0 none, 1 low (crouching back), 2 high (standing back). testHit
        /// lets Low attacks through on 0 or 2, Overhead attacks on 0 or 1, and Middle or High
        /// attacks only on 0, unless the modifiers forbid blocking.
        /// </summary>
        public Byte blockState = 0;
        protected BHMatchInput input;
        public BHMatchInput Input
        {
            get
            {
                return input;
            }
        }
        /// <summary>
        /// Sprite layer depth, 0.5 by default. Attacks raise it to 0.6, and throws set 0.61 for the
        /// thrower and 0.41 for the victim. ExitAttack and ExitBeingThrown restore 0.5.
        /// </summary>
        protected float depth = 0.5f;
        public float Depth
        {
            get
            {
                return depth;
            }
            set
            {
                depth = value;
            }
        }

        //SPRITE_VARIABLES
        private Int32 fighterIndex;
        /// <summary>
        /// Either 0 or 1. Reset derives facing from it, and the combo code reaches the other
        /// fighter's list with 1 - fighterIndex.
        /// </summary>
        public Int32 FighterIndex
        {
            get
            {
                return fighterIndex;
            }
        }
        /// <summary>
        /// State that NextFrame moves to when the current animation runs out, or STATE_EMPTY or
        /// STATE_FREEZE. Each Enter handler sets it.
        /// </summary>
        protected Int32 nextState = STATE_EMPTY;

        private SpriteEffects mirror = SpriteEffects.FlipHorizontally;
        public SpriteEffects Mirror
        {
            get
            {
                return mirror;
            }
        }
        /// <summary>
        /// Live projectiles owned by this fighter. CharUpdate updates them before moving the
        /// fighter, Draw draws them after the body, and Reset destroys each one.
        /// </summary>
        public BHProjectile[] Projectiles = new BHProjectile[0];

        /// <summary>
        /// Ten afterimage samples, newest at index 0. Draw tints entry i from white toward a
        /// half-transparent blue by i * 10 percent, so entry 9 is 90 percent of the way to the
        /// blue.
        /// </summary>
        public List<ShadowParameters> shadowList = new List<ShadowParameters>()
                                                                            {
                                                                                new ShadowParameters(),
                                                                                new ShadowParameters(),
                                                                                new ShadowParameters(),
                                                                                new ShadowParameters(),
                                                                                new ShadowParameters(),
                                                                                new ShadowParameters(),
                                                                                new ShadowParameters(),
                                                                                new ShadowParameters(),
                                                                                new ShadowParameters(),
                                                                                new ShadowParameters()
                                                                            };
        /// <summary>
        /// Seconds until the next trail sample. It is refilled to 0.06, so the ten samples span 0.6
        /// s of motion.
        /// </summary>
        public float shadowTimer = 0.0f;
        public bool shadowDraw = false;
        protected  double _shadowLength = 0.0;
        /// <summary>
        /// Remaining seconds of afterimage trail. Negative values clamp to 0, and shadowDraw
        /// follows whether any time remains. CharUpdate subtracts the elapsed time every update, so
        /// 1.0 lasts one second.
        /// </summary>
        public    double ShadowLength
        {
            get
            {
                return _shadowLength;
            }
            set
            {
                _shadowLength = Math.Max(0, value);
                shadowDraw = _shadowLength > 0;
            }
        }

        #region Sounds
        /// <summary>
        /// Toggled by each voice cue that is not PlayAlways, so such a cue plays on every other
        /// use.
        /// </summary>
        protected bool SFXToggle = true;
        #endregion
        #endregion
        #region POWERUP_ELEMENTS
        /// <summary>
        /// Status-up controller. Reset, EnterStatusUp, ExitBeingThrown and SpecifyKOType
        /// dereference it; CharUpdate is the only place here that checks it for null.
        /// </summary>
        protected BHStatusComponent statusComponent;
        #endregion
        #region SCORING_ELEMENTS
        /// <summary>
        /// Combo bonus held back until the combo ends. HitByAttack adds 100 * combo² per hit, and
        /// ResetComboCounter moves the total into Score.
        /// </summary>
        public UInt64 storedScore = 0;
        protected Int16 _comboCounter = 0;
        /// <summary>
        /// Hits this fighter has landed in the current combo. In a BHMatchCar match every positive
        /// assignment restarts this fighter's comboTime at 0.5; assigning zero leaves comboTime
        /// alone.
        /// </summary>
        public Int16 ComboCounter 
        {
            get
            {
                return _comboCounter;
            }
            set
            {
                if(value > 0 && Match is BHMatchCar)
                {
                    ((BHMatchCar)Match).comboTime[fighterIndex] = 0.5f;
                }
                _comboCounter = value;
            }
        }
        #endregion
        #region BATTLE_ELEMENTS
        /// <summary>
        /// Ground height for this fighter, starting at MAIN_LANDING_Y.
        /// </summary>
        public float landingY = BHFighterBase.MAIN_LANDING_Y;
        /// <summary>
        /// Read on the attacker by HitMovementReaction. When it is false, a cornered victim does
        /// not push this fighter back.
        /// </summary>
        protected bool oppCanCornerPushBack = true;
        #endregion
        #region SFX
        /// <summary>
        /// Sound key played by InitKOFromFighter; when null, no knockout sound plays.
        /// </summary>
        protected string _sfxKOString = null;
        /// <summary>
        /// Damage voice keys: index 0 for light hits, index 1 for every other strength except
        /// throws.
        /// </summary>
        protected string[][] _sfxDamage = new string[][] { new string[0], new string[0] };
        #endregion
        #endregion

        /// <summary>
        /// Order matters: fsm and parameters must be set before BuildFSM, which reads
        /// parameters.GetAttackIndex. BuildFSM is a virtual call, so a derived override runs before
        /// the derived constructor's body. health is written to the field, which bypasses the
        /// setter that needs Match.
        /// </summary>
        public BHFighterBase(Game game, BHFighterParameters parameters, BHFighterExtras extras, BHSpriteSheet spriteSheet, Texture2D palette, Int32 paletteIndex, Int32 fighterIndex, BHMatchInput input)
        {
            this.paletteTexture = palette;
            this.originalPaletteRow = paletteIndex;
            this.paletteRow = originalPaletteRow;
            this.fighterIndex = fighterIndex;
            this.input = input;

            this.game = game;
            this.parameters = parameters;
            this.spriteSheet = spriteSheet;
            this.health = BHFighterBase.Max_Health;
            Projectiles = new BHProjectile[0];
            this.fsm = new BHFiniteStateMachine(this.parameters.Name, this);
            this.extraParameters = extras;
            // game is cast to BHRoot for its image content manager, so a game of any other type
            // throws an InvalidCastException here.
            LargePortrait = ((BHRoot)game).contentImage.Load<Texture2D>("Characters\\LargePortraits\\" + parameters.Name + "_L");
            
            _sfxDamage = new string[][]{new string[0], new string[0]};

            if(input is BHAIInput)
            {
                isAI = true;
            }
            
            BuildFSM();
        }
        #region Animation
        /// <summary>
        /// Play an animation by itself
        /// </summary>
        /// <param name="animationString">Name of the animation</param>
        public void PlayAnimation(string animationString)
        {
            // Starts the animation at frame 0.
            PlayAnimation(animationString, 0);
        }
        /// <summary>
        /// Play an animation at a specific frame
        /// </summary>
        /// <param name="animationString">Name of the animation</param>
        /// <param name="frame">Index of the frame</param>
        public void PlayAnimation(string animationString, int frame)
        {
            // Cleared first, so an unknown name stops frame advancement without changing the
            // current animation or frame. The requested frame is not range-checked here; Draw
            // clamps it.
            this.animCanUpdate = false;
            if(spriteSheet.Animations.Keys.Contains(animationString))
            {
                this.animCurrentAnimation = animationString;
                this.animCurrentFrame = frame;
                this.animCanUpdate = true;
            }
        }
        #endregion
        #region Win/Loss
        public void WinRound()
        {
            // The win is counted before entering STATE_WIN, so EnterWin sees the new total.
            this.Wins++;
            fsm.ChangeState(BHFighterBase.STATE_WIN);
        }
        public virtual void EnterWin(string anim, float rate, string animJump)
        {
            // On the ground, the pose plays and then holds its last frame. In the air, motion
            // stops, gravity pulls the fighter down through animJump and the trail is cut;
            // UpdateWin re-enters STATE_WIN after landing with grounded set to 1.
            if (grounded > 0)
            {
                animRate = rate;
                speed.X = 0;
                speed.Y = 0;
                gravity = 0;
                friction = 0;
                PlayAnimation(anim);
                nextState = STATE_FREEZE;
                if(Wins>1)
                {
                    PlayWinVO();
                }
            }
            else
            {
                speed.X = 0;
                speed.Y = 0;
                gravity = DEF_GRAVITY;
                friction = 0;
                ShadowLength = 0;
                PlayAnimation(animJump);
                nextState = STATE_FREEZE;
            }
        }

        protected void PlayRandomSFX(List<string> sfxs, bool isVO = true)
        {
            // Picks one key with RandInt(0, Count - 1) and plays it. The volume settings are
            // percentages, so 80 becomes 0.8, and Match sets the panning from Position.
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, 
                                     BHRoot.GlobalSFXList.Attacks[sfxs[BHRoot.random.RandInt(0, sfxs.Count - 1)]], 
                                     ((isVO) ? BHSaveLoad.GameData.VOVol : BHSaveLoad.GameData.SFXVol) * 0.01f, 
                                     0, 
                                     BHFighterBase.Match.DeterminePanning(ref Position));
        }
        /// <summary>
        /// Plays victory VO Lines, should be overridden for every char 
        /// </summary>
        protected virtual void PlayWinVO()
        {
            return;
        }

        public virtual void UpdateWin(string anim)
        {
            // Fires once the fighter is on the ground and no longer in the win pose animation,
            // which follows the airborne branch of EnterWin.
            if (animCurrentAnimation != anim && Position.Y >= landingY)
            {
                grounded = 1;
                fsm.ChangeState(BHFighterBase.STATE_WIN);
            }
        }
        public void LoseRound()
        {
            // A knocked-out loser stays in its fall state; only a loser still standing is frozen
            // in idle.
            if (health > 0)
            {
                fsm.ChangeState(BHFighterBase.STATE_IDLE_FREEZE);
            }
        }
        #endregion
        #region Sound Effects
        protected void AddSFX(Game game, string aName)
        {
            // Loads each key in sfxList from SFX\<aName>\<key> into the global attack table and
            // skips keys already there, so two fighters that share a key load it once.
            ContentManager cm = ((BHRoot)game).contentAudio;
            foreach (string sfx in sfxList)
            {
                if (!BHRoot.GlobalSFXList.Attacks.Keys.Contains(sfx))
                {
                    BHRoot.GlobalSFXList.Attacks.Add(sfx, cm.Load<SoundEffect>("SFX\\" + aName + "\\" + sfx));
                }
            }
        }
        public void RemoveSFX()
        {
            // Disposes and removes every key in sfxList from the global table, including keys that
            // another fighter also uses.
            foreach (string sfx in sfxList)
            {
                if (BHRoot.GlobalSFXList.Attacks.Keys.Contains(sfx))
                {
                    BHRoot.GlobalSFXList.Attacks[sfx].Dispose();
                    BHRoot.GlobalSFXList.Attacks.Remove(sfx);
                }
            }
        }
        #endregion
        #region Update / FSM
        public void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // While freeze is positive, time only drains it and nothing else runs, not even input
            // polling, so queued presses wait.
            if (freeze > 0)
            {
                freeze -= elapsedSeconds;
                return;
            }
            // Input is updated before CharUpdate, so the state handlers read this update's
            // presses.
            input.Update(gameTime);

            CharUpdate(gameTime);

            if (animCanUpdate)
            {
                UpdateAnimation(elapsedSeconds);
            }
            #region Debug
            // Start opens the pause menu for the controller that pressed it and pauses all playing
            // sounds, except during the round outro.
            if (input.Base.CheckGamePadPress(Buttons.Start) && Match.State != BHMatch.STATE_ROUND_OUTRO)
            {
                BHMatch.pause = true;
                BHPauseMenu.Activate(game, this.extraParameters.CharIndex, input.Base);
                BHSFXList.PauseResumeSFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList, true);
                game.Components.Add(BHPauseMenu.GetInstance());
            }
            // Back resets the match statistics in Challenge and Training modes only.
            if (input.Base.CheckGamePadPress(Buttons.Back) && Match != null)
            {
                if (Match.modeType == BHModeType.Challenge || Match.modeType == BHModeType.Training)
                {
                    Match.ResetStats();
                }
            }
            #endregion
        }
        /// <summary>
        /// Needs at least 100 energy, which the dash Enter methods then spend. Two Right entries at
        /// the head of the direction queue start the advance version, and two Left entries start
        /// the retreat version; Right is tested first.
        /// </summary>
        public Boolean CheckForIntDash()
        {
            if (energy < 100.0f)
            {
                return false;
            }
            if (input.testDirQueue((int)BHInputButtons.Right, 0) && input.testDirQueue((int)BHInputButtons.Right, 1))
            {
                fsm.ChangeState(BHFighterBase.STATE_INT_DASH_ADVANCE);
                return true;
            }
            if (input.testDirQueue((int)BHInputButtons.Left, 0) && input.testDirQueue((int)BHInputButtons.Left, 1))
            {
                fsm.ChangeState(BHFighterBase.STATE_INT_DASH_RETREAT);
                return true;
            }
            return false;
        }
        #endregion

        #region Draw
        public void Draw(ref SpriteBatch sb, GameTime gameTime)
        {
            sb.GraphicsDevice.SamplerStates[0] = BHRoot.CustomeSamplerState;
            // Clamps a frame index that lies past the end to the last frame, for example one
            // carried over by PlayAnimation(name, frame) from a longer animation.
            if(animCurrentFrame >= spriteSheet.Animations[animCurrentAnimation].Length)
            {
                animCurrentFrame = spriteSheet.Animations[animCurrentAnimation].Length  - 1;
            }
            CurSpriteIndex = spriteSheet.Animations[animCurrentAnimation][animCurrentFrame];
            curOrigin = spriteSheet.GetOrigin(CurSpriteIndex);
            // Mirrors the origin across the source width, so Position stays on the same body
            // point: width 120 with origin X 40 becomes 80.
            if (mirror == SpriteEffects.FlipHorizontally)
            {
                curOrigin.X = spriteSheet.GetRectangle(CurSpriteIndex).Width - curOrigin.X;
            }
            if(shadowDraw)
            {
                for(int i = 0; i<shadowList.Count; i++)
                {
                    Color col = Color.Lerp(new Color(0, 0, 255, 128), Color.White, 1.00f - (i * 0.10f));
                    sb.Draw(spriteSheet.GetTexture(shadowList[i].spriteID), shadowList[i].position, shadowList[i].drawRect, col, 0, shadowList[i].origin, 1, shadowList[i].mirror, shadowList[i].depth);
                }
            }
            // The body is drawn with the current frame's sheet texture and source rectangle, the
            // mirrored origin and the layer depth.
            sb.Draw(spriteSheet.GetTexture(CurSpriteIndex), Position, spriteSheet.GetRectangle(CurSpriteIndex), Color.White, 0, curOrigin, 1, mirror, depth);

            #region Projectile Drawing
            foreach (BHProjectile projectile in Projectiles)
            {
                projectile.Draw(gameTime, ref sb, ref spriteSheet);
            }
            #endregion
        }
        #endregion

        #region CHAR_UPDATE
        virtual protected void CharUpdate(GameTime gameTime)
        {
            // Saved so that PosDiff measures the whole move below, KeepInBounds corrections
            // included.
            PrePosition = Position;

            #region Projectile Updating
            foreach (BHProjectile projectile in Projectiles)
            {
                projectile.Update(gameTime);
            }
            #endregion
            // Component-wise product: modifers.speed scales X and Y velocity separately, so a
            // status-up changes movement without changing the stored speed.
            Position = Position + (speed * modifers.speed);

            float oppDist = opponent.Position.X - Position.X;
            // Pulls this fighter toward the opponent by a fraction of the gap, set by the
            // opponent's pullStrength; a 200 px gap with 0.01 moves it 2 px. The hit states make
            // the victim's pullStrength negative, which pushes the attacker away instead.
            Position.X += oppDist * opponent.modifers.pullStrength;
            // Gravity and friction act after the move. A jump at speed -10 with gravity 0.5 rises
            // 10, 9.5, ... 0.5 px, which is 105 px over twenty updates.
            speed.Y += gravity * modifers.speed.Y;
            // Friction decays horizontal speed geometrically. With 0.075, 92.5 percent of the
            // speed remains per update, so a dash of 10 px drops below UpdateDash's 0.01 cutoff
            // after about 89 updates.
            speed.X = speed.X * (1 - friction * modifers.speed.X);
            KeepInBounds();
            PosDiff = Position - PrePosition;
            // Copies the sprite-local hurt boxes into world space using topLeft from the previous
            // update, since topLeft is recomputed only at the end. Facing left, x becomes
            // topLeft.X - x - width, which mirrors the box within the sprite: x 10 and width 30
            // with a right edge at 440 give 400.
            Rectangle[] temp = GetHitBoxes();
            for (int i = 0; i < temp.Length; i++)
            {
                hitBoxes[i].Location = temp[i].Location;
                hitBoxes[i].Width = temp[i].Width;
                hitBoxes[i].Height = temp[i].Height;
                if (side == 1)
                {
                    hitBoxes[i].Offset((Int32)topLeft.X, (Int32)topLeft.Y);
                }
                else
                {
                    hitBoxes[i].Offset((Int32)topLeft.X - (2 * hitBoxes[i].X) - hitBoxes[i].Width, (Int32)topLeft.Y);
                }
            }
            // Body box centred on Position.X: width 60 at X 400 spans 370 to 430.
            boundingBox.X = (Int32)Position.X - (parameters.Bounds[boundingIndex].X / 2);
            boundingBox.Y = (Int32)topLeft.Y;
            boundingBox.Width = parameters.Bounds[boundingIndex].X;
            boundingBox.Height = parameters.Bounds[boundingIndex].Y;

            // The active attack boxes move with the fighter by the distance it just travelled.
            for (Int32 i = 0; i < atkBoundLength; i++)
            {
                attackBoxes[i].Offset((Int32)PosDiff.X, (Int32)PosDiff.Y);
            }

            if (statusComponent != null)
            {
                statusComponent.Update(gameTime);
            }

            shadowTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            // While the trail is drawing, the entries shift back one place and the current pose
            // becomes entry 0. Otherwise every entry is set to the current pose, so a new trail
            // starts on the fighter and not from old samples.
            if (shadowTimer <= 0.00f)
            {
                if (shadowDraw)
                {
                    for (int i = shadowList.Count - 1; i > 0; i--)
                    {
                        shadowList[i] = shadowList[i - 1];
                    }
                    ShadowParameters shadow = shadowList[0];
                    shadow.origin = curOrigin;
                    shadow.color = Color.White;
                    shadow.mirror = mirror;
                    shadow.spriteID = spriteSheet.Animations[animCurrentAnimation][animCurrentFrame];
                    shadow.drawRect = spriteSheet.GetRectangle(shadow.spriteID);
                    shadow.depth = depth;
                    shadow.position = Position;
                    shadowList[0] = shadow;
                    shadowTimer = 0.06f;
                }
                else
                {
                    ShadowParameters shadow = shadowList[0];
                    shadow.origin = curOrigin;
                    shadow.color = Color.White;
                    shadow.mirror = mirror;
                    shadow.spriteID = spriteSheet.Animations[animCurrentAnimation][animCurrentFrame];
                    shadow.drawRect = spriteSheet.GetRectangle(shadow.spriteID);
                    shadow.depth = depth;
                    shadow.position = Position;
                    shadowList[0] = shadow;
                    shadowTimer = 0.06f;
                    for(int i = shadowList.Count - 1; i >= 0; i--)
                    {
                        shadowList[i] = shadow;
                    }
                }
            }

            // Drains the trail time; the setter clamps at zero and turns drawing off.
            ShadowLength -= gameTime.ElapsedGameTime.TotalSeconds;

            // Facing right, this is Position minus the origin, the sprite's left edge. Facing
            // left, the mirrored origin plus a full width gives the right edge: Position 400,
            // origin 40 and width 120 give 360 or 440. CurSpriteIndex is the index chosen by the
            // last Draw.
            topLeft.X = Position.X - curOrigin.X - spriteSheet.GetRectangle(this.CurSpriteIndex).Width * (0.5f * (side - 1));
            topLeft.Y = Position.Y - curOrigin.Y;
            // The state machine runs last, so its handlers see the new position, boxes and
            // topLeft.
            fsm.Update();
        }
        private void KeepInBounds()
        {
            cornered = false;
            // Screen Y grows downward, so this stops the fighter from sinking below its ground.
            Position.Y = Math.Min(landingY, Position.Y);
            float dist = Math.Abs(opponent.Position.X - Position.X);
            // Overlapping bodies closer than 55 percent of this box's width push apart, except
            // during a throw (grounded 3); width 60 gives a 33 px minimum gap. The opponent is
            // shoved by this fighter's speed.X. If that puts the opponent at a stage edge, this
            // fighter is placed the minimum gap away, less its own speed; otherwise this fighter
            // steps away in 0.5 px increments.
            if (boundingBox.Intersects(opponent.boundingBox) && grounded < 3)
            {
                if (dist < boundingBox.Width * 0.55)
                {
                    opponent.Position.X = opponent.Position.X + speed.X;
                    if(opponent.Position.X <= BHMatch.CHARACTER_BOUNDS.Left)
                    {
                        Position.X = opponent.Position.X + boundingBox.Width * 0.55f - speed.X;
                    }
                    else if (opponent.Position.X >= BHMatch.CHARACTER_BOUNDS.Right)
                    {
                        Position.X = opponent.Position.X - boundingBox.Width * 0.55f - speed.X;
                    }
                    else
                    {
                        // Steps away from the opponent, normally backward relative to side, or the
                        // reverse when the two have crossed, until the gap reaches the minimum.
                        while (dist < boundingBox.Width * 0.55)
                        {
                            int pos = side;
                            if (side == 1)
                            {
                                if (Position.X > opponent.Position.X)
                                {
                                    pos = side * -1;
                                }
                            }
                            else
                            {
                                if (Position.X < opponent.Position.X)
                                {
                                    pos = side * -1;
                                }
                            }
                            Position.X -= 0.5f * pos;
                            
                            dist = Math.Abs(opponent.Position.X - Position.X);
                        }
                    }
                }
            }
            else
            {
                // Otherwise (no overlap, or a throw) the fighters are kept within 540 px of each
                // other by stepping this one 0.5 px at a time toward the opponent.
                while (dist > 540)
                {
                    if (Position.X < opponent.Position.X)
                    {
                        Position.X += 0.5f;
                    }
                    else
                    {
                        Position.X -= 0.5f;
                    }
                    dist = Math.Abs(opponent.Position.X - Position.X);
                }
            }
            // Clamps to the stage bounds and flags cornered for HitMovementReaction.
            if (Position.X > BHMatch.CHARACTER_BOUNDS.Right)
            {
                Position.X = BHMatch.CHARACTER_BOUNDS.Right;
                cornered = true;
            }
            else if (Position.X < BHMatch.CHARACTER_BOUNDS.Left)
            {
                Position.X = BHMatch.CHARACTER_BOUNDS.Left;
                cornered = true;
            }

            // Match then applies its own bounds to the fighter.
            Match.KeepInBounds(this);
        }

        virtual protected Boolean JumpingAttackCheck()
        {
            // Only the newest button (queue index 0) is checked, in the priority LP, HP, LK, HK.
            if (input.testBtnQueue((int)BHInputButtons.LPunch, 0))
            {
                fsm.ChangeState(BHFighterBase.STATE_ATK_JUMP_LP);
                return true;
            }
            else if (input.testBtnQueue((int)BHInputButtons.HPunch, 0))
            {
                fsm.ChangeState(BHFighterBase.STATE_ATK_JUMP_HP);
                return true;
            }
            else if (input.testBtnQueue((int)BHInputButtons.LKick, 0))
            {
                fsm.ChangeState(BHFighterBase.STATE_ATK_JUMP_LK);
                return true;
            }
            else if (input.testBtnQueue((int)BHInputButtons.HKick, 0))
            {
                fsm.ChangeState(BHFighterBase.STATE_ATK_JUMP_HK);
                return true;
            }
            return false;
        }
        virtual protected Boolean StandingAttackCheck()
        {
            
            // Turns to face the opponent before reading directions, because jump and dash
            // direction depend on side.
            SideCheck();
            
            // Directions win over buttons, so holding down while pressing a punch enters crouch,
            // not an attack. Up picks the jump by the held direction relative to facing, down
            // enters crouch and a double tap dashes. After those come the buttons in order LP, HP,
            // LK, HK, JAttack (overhead) and Throw.
            if (input.isUpDown())
            {
                if (input.isLeftDown())
                {
                    // Facing right, left points away from the opponent.
                    if (side == 1)
                    {
                        fsm.ChangeState(BHFighterBase.STATE_JMP_RETREAT);
                    }
                    else
                    {
                        fsm.ChangeState(BHFighterBase.STATE_JMP_ADVANCE);
                    }
                    return true;
                }
                else if (input.isRightDown())
                {
                    if (side == 1)
                    {
                        fsm.ChangeState(BHFighterBase.STATE_JMP_ADVANCE);
                    }
                    else
                    {
                        fsm.ChangeState(BHFighterBase.STATE_JMP_RETREAT);
                    }
                    return true;
                }
                else
                {
                    fsm.ChangeState(BHFighterBase.STATE_JMP);
                    return true;
                }
            }
            else if (input.isDownDown())
            {
                fsm.ChangeState(BHFighterBase.STATE_CROUCH_ENTER);
                return true;
            }
            else if (input.testDirQueue((int)BHInputButtons.Right, 0) && input.testDirQueue((int)BHInputButtons.Right, 1))
            {
                fsm.ChangeState(BHFighterBase.STATE_DASH_ADVANCE);
                return true;
            }
            else if (input.testDirQueue((int)BHInputButtons.Left, 0) && input.testDirQueue((int)BHInputButtons.Left, 1))
            {
                fsm.ChangeState(BHFighterBase.STATE_DASH_RETREAT);
                return true;
            }
            if (input.testBtnQueue((int)BHInputButtons.LPunch, 0))
            {
                fsm.ChangeState(BHFighterBase.STATE_ATK_STAND_LP);
                return true;
            }
            else if (input.testBtnQueue((int)BHInputButtons.HPunch, 0))
            {
                fsm.ChangeState(BHFighterBase.STATE_ATK_STAND_HP);
                return true;
            }
            else if (input.testBtnQueue((int)BHInputButtons.LKick, 0))
            {
                fsm.ChangeState(BHFighterBase.STATE_ATK_STAND_LK);
                return true;
            }
            else if (input.testBtnQueue((int)BHInputButtons.HKick, 0))
            {
                fsm.ChangeState(BHFighterBase.STATE_ATK_STAND_HK);
                return true;
            }
            else if (input.testBtnQueue((int)BHInputButtons.JAttack, 0))
            {
                fsm.ChangeState(BHFighterBase.STATE_OVERHEAD);
                return true;
            }
            else if (input.testBtnQueue((int)BHInputButtons.Throw, 0))
            {
                fsm.ChangeState(BHFighterBase.STATE_ATK_THROW_ATTEMPT);
                return true;
            }
            return false;
        }
        virtual protected Boolean StandingSpecialCheck()
        {
            // The super needs the token, the Downx3 direction sequence and JAttack as the newest
            // button. It records this fighter in Match.activateSuper and clears both queues so the
            // presses are not read again. Clearing the token halves energy, for example from 300
            // to 150.
            if (SuperToken && Input.testDirQueue(BHMatchInput.Downx3, false) && Input.testBtnQueue((int)BHInputButtons.JAttack, 0))
            {
                BHFighterBase.Match.activateSuper = (Byte)FighterIndex;
                fsm.ChangeState(BHFighterBase.STATE_STATUS_UP);
                Input.cleanBtnQueue();
                Input.cleanDirQueue();
                SuperToken = false;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Hook for air specials; the base fighter has none.
        /// </summary>
        virtual protected Boolean JumpingSpecialCheck()
        {
     
            return false;
        }


        /// <summary>
        /// Hook for parries; the base fighter returns false.
        /// </summary>
        public virtual Boolean CheckForParry()
        {
            return false;
        }
        public void SideCheck()
        {
            // Flips only when the fighter has crossed the opponent: facing right at X 500 with the
            // opponent at 450 turns to -1, and equal X keeps the current facing. Match is told
            // this fighter's side on every call.
            if (side == 1)
            {
                if (this.Position.X > this.opponent.Position.X)
                {
                    Side = side * -1;
                }
            }
            else
            {
                if (this.Position.X < this.opponent.Position.X)
                {
                    if (this.Position.X < this.opponent.Position.X)
                    {
                        Side = side * -1;
                    }
                }
            }
            Match.CheckMySide(fighterIndex);
        }
        virtual protected Boolean CrouchingAttackCheck()
        {
            SideCheck();
            // Crouching checks only the four attack buttons, in the same priority as standing.
            if (input.testBtnQueue((int)BHInputButtons.LPunch, 0))
            {
                fsm.ChangeState(BHFighterBase.STATE_ATK_CROUCH_LP);
                return true;
            }
            else if (input.testBtnQueue((int)BHInputButtons.HPunch, 0))
            {
                fsm.ChangeState(BHFighterBase.STATE_ATK_CROUCH_HP);
                return true;
            }
            else if (input.testBtnQueue((int)BHInputButtons.LKick, 0))
            {
                fsm.ChangeState(BHFighterBase.STATE_ATK_CROUCH_LK);
                return true;
            }
            else if (input.testBtnQueue((int)BHInputButtons.HKick, 0))
            {
                fsm.ChangeState(BHFighterBase.STATE_ATK_CROUCH_HK);
                return true;
            }
            return false;
        }

        #region Combos
        virtual public void ResetComboCounter()
        {
            // Passes fromPlayer as true, the case that ExBall and ExCar skip.
            ResetComboCounter(true);
        }
        protected void TestAchievement(int achievementIndex)
        {
            // Only arcade play by a human counts. Indices 7, 8 and 9 map to completedSecret0, 1
            // and 2, and each is recorded only while its unlocked value is still null: the time is
            // stored, unlocked is set to false and a popup is shown. Other indices do nothing.
            if (Match.modeType == BHModeType.Arcade && !isAI)
            {
                switch(achievementIndex)
                {
                    case 7:
                        if(BHSaveLoad.GameData.CharacterData[this.ExtraParameters.CharIndex].completedSecret0.unlocked == null)
                        {
                            BHSaveLoad.GameData.CharacterData[this.ExtraParameters.CharIndex].completedSecret0.dateTime = DateTime.Now;
                            BHSaveLoad.GameData.CharacterData[this.ExtraParameters.CharIndex].completedSecret0.unlocked = new bool?(false);
                            BHPopupManager.Instance.AddPopup(this.ExtraParameters.CharIndex, achievementIndex);
                        }
                        break;
                    case 8:
                        if (BHSaveLoad.GameData.CharacterData[this.ExtraParameters.CharIndex].completedSecret1.unlocked == null)
                        {
                            BHSaveLoad.GameData.CharacterData[this.ExtraParameters.CharIndex].completedSecret1.dateTime = DateTime.Now;
                            BHSaveLoad.GameData.CharacterData[this.ExtraParameters.CharIndex].completedSecret1.unlocked = new bool?(false);
                            BHPopupManager.Instance.AddPopup(this.ExtraParameters.CharIndex, achievementIndex);
                        }
                        break;
                    case 9:
                        if (BHSaveLoad.GameData.CharacterData[this.ExtraParameters.CharIndex].completedSecret2.unlocked == null)
                        {
                            BHSaveLoad.GameData.CharacterData[this.ExtraParameters.CharIndex].completedSecret2.dateTime = DateTime.Now;
                            BHSaveLoad.GameData.CharacterData[this.ExtraParameters.CharIndex].completedSecret2.unlocked = new bool?(false);
                            BHPopupManager.Instance.AddPopup(this.ExtraParameters.CharIndex, achievementIndex);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        protected void CheckComboCounter(int combo, int achievementIndex)
        {
            // Runs the achievement test once this fighter's combo has reached the given length; a
            // threshold of 10 needs 10 hits.
            if (ComboCounter < combo)
            {
                return;
            }
            this.TestAchievement(achievementIndex);
        }
        /// <summary>
        /// Resets the combo counter spot for this fighter of the UI. Used when the player/COM gets hit
        /// </summary>
        /// <param name="fromPlayer">True of hit by the player, false if hit by an attack</param>
        virtual public void ResetComboCounter(Boolean fromPlayer)
        {
            // Called on the attacker when its victim recovers, blocks or reaches idle. Unless
            // fromPlayer is true in ExBall or ExCar, it records the best combo, reports it to the
            // combo display, zeroes the count and banks storedScore. A five-hit combo banks 0 +
            // 100 + 400 + 900 + 1600 = 3000.
            if (fromPlayer)
            {
                if(Match.modeType == BHModeType.ExBall || Match.modeType == BHModeType.ExCar)
                {
                    return;
                }
            }
            maxCombo = Math.Max(ComboCounter, maxCombo);
            Match.comboCounter.AddCombo(fighterIndex, ComboCounter);
            ComboCounter = 0;
            Score += storedScore;
            storedScore = 0;
            // This fighter's challenge combo list is emptied too, which restarts the repeat
            // counting in DetermineDamage for its attacks.
            BHComboCounter.ChallengeComboList[fighterIndex].Clear();
        }
        #endregion
        #endregion


        #region Animation Update Function(s)
        protected void UpdateAnimation(float elapsedSeconds)
        {
            // A frame advances when the scaled time reaches ANIM_MAX. Any remainder is dropped,
            // not carried over to the next frame.
            animTime += elapsedSeconds * animRate * modifers.animSpeed;
            if (animTime >= BHFighterBase.ANIM_MAX)
            {
                NextFrame();
                animTime = 0;
            }
        }
        /// <summary>
        /// Static helper for animations kept outside a fighter's own fields. It uses the same clock
        /// as UpdateAnimation, but at the last frame it wraps to 0 when looping and otherwise stays
        /// there.
        /// </summary>
        public static void SimpleAnimUpdate(float elapsedSeconds, bool loop, ref string rCurrentAnimation, ref BHFighterBase player, ref float rAnimTime, ref float rAnimRate, ref Int32 rCurrentFrame)
        {
            rAnimTime += elapsedSeconds * rAnimRate;
            if (rAnimTime >= BHFighterBase.ANIM_MAX)
            {
                if (rCurrentFrame < player.spriteSheet.Animations[rCurrentAnimation].Length - 1)
                {
                    rCurrentFrame++;
                    rAnimTime = 0;
                }
                else if (loop)
                {
                    rCurrentFrame = 0;
                }
            }

        }
        protected void NextFrame()
        {
            this.animCurrentFrame++;
            // Past the last frame, STATE_FREEZE holds the final frame, STATE_EMPTY loops to 0 and
            // any other value changes state. A three-frame attack with nextState STATE_IDLE
            // therefore switches to idle when the frame reaches 3.
            if (animCurrentFrame >= spriteSheet.Animations[animCurrentAnimation].Length)
            {
                if (this.nextState == BHFighterBase.STATE_FREEZE)
                {
                    animCurrentFrame = spriteSheet.Animations[animCurrentAnimation].Length - 1;
                }
                else if (nextState != STATE_EMPTY)
                {
                    fsm.ChangeState(nextState);
                }
                else
                {
                    animCurrentFrame = 0;
                }
            }
        }
        #endregion

        #region FSM_STATES
        protected virtual void BuildFSM()
        {
            #region IDLE
            // Each AddState passes the state id, then the enter handler's name and arguments, the
            // exit handler's name and arguments, and the update handler's name and arguments. The
            // arrays match the handlers' signatures, for example { "Idle", 1.0f } for
            // EnterIdle(string, float).
            fsm.AddState(BHFighterBase.STATE_IDLE, "EnterIdle", new Object[] { "Idle", 1.0f }, "ExitIdle", null, "UpdateIdle", null);
            // Same entry as idle, but its update only waits for gameplay before switching to the
            // real idle state.
            fsm.AddState(BHFighterBase.STATE_IDLE_FREEZE, "EnterIdle", new Object[] { "Idle", 1.0f },"", null, "UpdateIdleFreeze", null);
            fsm.AddState(BHFighterBase.STATE_ADVANCE, "EnterAdvance", new Object[] { "Advance", 1.0f }, "ExitWalk", null, "UpdateWalk", null);
            fsm.AddState(BHFighterBase.STATE_RETREAT, "EnterRetreat", new Object[] { "Retreat", 1.0f }, "ExitWalk", null, "UpdateWalk", null);
            #endregion
            #region MOVEMENT
            // The jump states give UpdateJump the falling animation to switch to once speed.Y
            // turns positive.
            fsm.AddState(BHFighterBase.STATE_JMP, "EnterVerticalJump", new Object[] { "jiro_jump_up", 1.5f }, "", null, "UpdateJump", new Object[] { "jiro_jump_down" });
            fsm.AddState(BHFighterBase.STATE_JMP_ADVANCE, "EnterAdvanceJump", new Object[] { "jiro_jump_forward", 1.5f }, "", null, "UpdateJump", new Object[] { "jiro_jump_down" });
            fsm.AddState(BHFighterBase.STATE_JMP_RETREAT, "EnterRetreatJump", new Object[] { "jiro_jump_backward", 1.5f }, "", null, "UpdateJump", new Object[] { "jiro_jump_down" });
            fsm.AddState(BHFighterBase.STATE_DASH_ADVANCE, "EnterAdvanceDash", new Object[] { "jiro_dash_forward", 2.0f }, "", null, "UpdateDash", null);
            fsm.AddState(BHFighterBase.STATE_DASH_RETREAT, "EnterRetreatDash", new Object[] { "jiro_dash_backward", 2.0f }, "", null, "UpdateDash", null);
            // The interruptible dashes pass the falling animation for the airborne case of
            // UpdateIntDash.
            fsm.AddState(BHFighterBase.STATE_INT_DASH_ADVANCE, "EnterIntAdvanceDash", new Object[] { "jiro_dash_forward", 2.0f }, "ExitIntDash", null, "UpdateIntDash", new Object[] { "jiro_jump_down" });
            fsm.AddState(BHFighterBase.STATE_INT_DASH_RETREAT, "EnterIntRetreatDash", new Object[] { "jiro_dash_backward", 2.0f }, "ExitIntDash", null, "UpdateIntDash", new Object[] { "jiro_jump_down" });

            fsm.AddState(BHFighterBase.STATE_CROUCH, "EnterCrouch", new Object[] { "Crouch", 1.0f }, "", null, "UpdateCrouch", null);
            // Both crouch transitions share ExitCrouchTransition, which resets grounded to 1 and
            // clears nextState.
            fsm.AddState(BHFighterBase.STATE_CROUCH_ENTER, "EnterCrouchDown", new Object[] { "StartCrouch", 2.0f }, "ExitCrouchTransition", null, "UpdateCrouch", null);
            // Standing up uses StandingAttackCheck as its update, so any standing action can
            // cancel the transition.
            fsm.AddState(BHFighterBase.STATE_CROUCH_EXIT, "EnterCrouchUp", new Object[] { "ExitCrouch", 2.0f }, "ExitCrouchTransition", null, "StandingAttackCheck", null);
            #endregion
            #region ATTACKING
            //Light Punch
            fsm.AddState(BHFighterBase.STATE_ATK_STAND_LP, "EnterAttack", new Object[] { "jiro_stand_LP", 3.0f, BHFighterBase.STATE_IDLE }, "ExitAttack", null, "UpdateAttack", new Object[] { parameters.GetAttackIndex(BHFighterBase.STATE_ATK_STAND_LP) });
            //Heavy Punch
            fsm.AddState(BHFighterBase.STATE_ATK_STAND_HP, "EnterAttack", new Object[] { "jiro_stand_HP", 2.5f, BHFighterBase.STATE_IDLE }, "ExitAttack", null, "UpdateAttack", new Object[] { parameters.GetAttackIndex(BHFighterBase.STATE_ATK_STAND_HP) });
            //Light Kick
            fsm.AddState(BHFighterBase.STATE_ATK_STAND_LK, "EnterAttack", new Object[] { "jiro_stand_LK1", 3.2f, BHFighterBase.STATE_IDLE }, "ExitAttack", null, "UpdateAttack", new Object[] { parameters.GetAttackIndex(BHFighterBase.STATE_ATK_STAND_LK) });
            //Heavy Kick
            fsm.AddState(BHFighterBase.STATE_ATK_STAND_HK, "EnterAttack", new Object[] { "jiro_stand_HK", 2.0f, BHFighterBase.STATE_IDLE }, "ExitAttack", null, "UpdateAttack", new Object[] { parameters.GetAttackIndex(BHFighterBase.STATE_ATK_STAND_HK) });

            //Crouch LP
            fsm.AddState(BHFighterBase.STATE_ATK_CROUCH_LP, "EnterAttack", new Object[] { "jiro_crouch_LP", 3.0f, BHFighterBase.STATE_CROUCH }, "ExitAttack", null, "UpdateAttack", new Object[] { parameters.GetAttackIndex(BHFighterBase.STATE_ATK_CROUCH_LP) });
            //Crouch LK
            fsm.AddState(BHFighterBase.STATE_ATK_CROUCH_LK, "EnterAttack", new Object[] { "jiro_crouch_LK", 3.0f, BHFighterBase.STATE_CROUCH }, "ExitAttack", null, "UpdateAttack", new Object[] { parameters.GetAttackIndex(BHFighterBase.STATE_ATK_CROUCH_LK) });
            //Crouch HP
            fsm.AddState(BHFighterBase.STATE_ATK_CROUCH_HP, "EnterAttack", new Object[] { "jiro_crouch_LP", 1.6f, BHFighterBase.STATE_CROUCH }, "ExitAttack", null, "UpdateAttack", new Object[] { parameters.GetAttackIndex(BHFighterBase.STATE_ATK_CROUCH_HP) });
            //Crouch HK
            fsm.AddState(BHFighterBase.STATE_ATK_CROUCH_HK, "EnterAttack", new Object[] { "jiro_crouch_HK", 3.0f, BHFighterBase.STATE_CROUCH }, "ExitAttack", null, "UpdateAttack", new Object[] { parameters.GetAttackIndex(BHFighterBase.STATE_ATK_CROUCH_HK) });

            //Jump HK
            fsm.AddState(BHFighterBase.STATE_ATK_JUMP_HK, "EnterAttack", new Object[] { "jiro_jump_HK", 3.0f, STATE_FREEZE }, "ExitAttack", null, "UpdateJumpAttack", new Object[] { parameters.GetAttackIndex(BHFighterBase.STATE_ATK_JUMP_HK) });
            //Jump LK
            fsm.AddState(BHFighterBase.STATE_ATK_JUMP_LK, "EnterAttack", new Object[] { "jiro_jump_LK", 2.0f, STATE_FREEZE }, "ExitAttack", null, "UpdateJumpAttack", new Object[] { parameters.GetAttackIndex(BHFighterBase.STATE_ATK_JUMP_LK) });
            //Jump LP
            fsm.AddState(BHFighterBase.STATE_ATK_JUMP_LP, "EnterAttack", new Object[] { "jiro_jump_LP", 2.0f, STATE_FREEZE }, "ExitAttack", null, "UpdateJumpAttack", new Object[] { parameters.GetAttackIndex(BHFighterBase.STATE_ATK_JUMP_LP)});
            //Jump HP
            fsm.AddState(BHFighterBase.STATE_ATK_JUMP_HP, "EnterAttack", new Object[] { "jiro_jump_HP", 2.0f, STATE_FREEZE }, "ExitAttack", null, "UpdateJumpAttack", new Object[] { parameters.GetAttackIndex(BHFighterBase.STATE_ATK_JUMP_HP) });
            #endregion
            #region HIT

            //Blocking
            fsm.AddState(BHFighterBase.STATE_BLOCK_MID, "EnterBlock", new Object[] { "jiro_stand_guard_hit", BHFighterBase.STATE_IDLE }, "ExitBlock", null, "UpdateBlock", new Object[] { "jiro_stand_guard_hit", "jiro_crouch_guard_hit" });
            // The block states pass both guard animations, so UpdateBlock can switch between
            // standing and crouching guard.
            fsm.AddState(BHFighterBase.STATE_BLOCK_LOW, "EnterBlock", new Object[] { "jiro_crouch_guard_hit", BHFighterBase.STATE_CROUCH }, "ExitBlock", null, "UpdateBlock", new Object[] { "jiro_stand_guard_hit", "jiro_crouch_guard_hit" });

            //Air Recover (Breifly in air after being hit in air, still can move around
            fsm.AddState(BHFighterBase.STATE_HIT_AIR_RECOVER, "EnterHitAir", new Object[] { "jiro_hit_jump_down" }, "", null, "", null);
            //Reuseable hit states
            fsm.AddState(BHFighterBase.STATE_HIT_CROUCH, "EnterHitGround", new Object[] { "jiro_hit_crouch", "jiro_hit_crouch", BHFighterBase.STATE_CROUCH }, "ExitHit", null, "", null);
            // A standing hit picks the high or low reaction by the attack's target and then
            // returns to idle.
            fsm.AddState(BHFighterBase.STATE_HIT_STAND, "EnterHitGround", new Object[] { "jiro_hit_high", "jiro_hit_low", BHFighterBase.STATE_IDLE }, "ExitHit", null, "", null);

            // The recover states pass the state that EnterRecover moves to at once.
            fsm.AddState(BHFighterBase.STATE_RECOVER_STAND, "EnterRecover", new Object[] { BHFighterBase.STATE_IDLE }, "", null, "", null);
            fsm.AddState(BHFighterBase.STATE_RECOVER_CROUCH, "EnterRecover", new Object[] { BHFighterBase.STATE_CROUCH }, "", null, "", null);
            fsm.AddState(BHFighterBase.STATE_RECOVER_AIR, "EnterAirRecover", new Object[] { "jiro_jump_down" }, "", null, "UpdateJump", new Object[] { "jiro_jump_down" });


            fsm.AddState(BHFighterBase.STATE_TRIPPED, "EnterTrip", new Object[] { "jiro_fall_sweep", 3.00f}, "", null, "", null);
            // Landing after a trip, fall or throw plays the slam and then lies down, through the
            // nextState set in EnterFallLand.
            fsm.AddState(BHFighterBase.STATE_FALL_LAND, "EnterFallLand", new Object[] { "jiro_slam", 2.50f }, "", null, "", null);

            fsm.AddState(BHFighterBase.STATE_FALLING, "EnterFall", new Object[] { "jiro_fall_jump", 2.0f }, "", null, "UpdateFall", null);

            fsm.AddState(BHFighterBase.STATE_GETUP, "EnterGetUp", new Object[] { "jiro_getup", 2.0f }, "ExitGetUp", null, "UpdateGetUp", null);
            // Launch and falling share UpdateFall, which ends both on landing.
            fsm.AddState(BHFighterBase.STATE_HIT_LAUNCHED, "EnterLaunch", new Object[] { "jiro_hit_launch", 2.5f }, "", null, "UpdateFall", null);
            #endregion
            #region THROWING/KNOCK OUT

            fsm.AddState(BHFighterBase.STATE_ATK_THROW_ATTEMPT, "EnterAttack", new Object[] { "jiro_throw_whiff", 2.25f, BHFighterBase.STATE_IDLE }, "ExitAttack", null, "UpdateAttack", new Object[] { parameters.GetAttackIndex(BHFighterBase.STATE_THROW_ATTEMPT) });
            // The throws pass the victim's fall animation and next state to EnterThrow, 50 damage
            // and the victim's goal state to ExitThrow, and their own state id to UpdateThrow,
            // which uses it as the key into ThrowOffsets.
            fsm.AddState(BHFighterBase.STATE_THROW_FORWARD, "EnterThrow", new Object[] { "jiro_throw_front", "jiro_throw_front_fall", BHFighterBase.STATE_FALL_LAND, 2.0f }, "ExitThrow", new object[] {50f, BHFighterBase.STATE_FALL_LAND}, "UpdateThrow", new Object[] { BHFighterBase.STATE_THROW_FORWARD });
            fsm.AddState(BHFighterBase.STATE_THROW_BACK, "EnterThrow", new Object[] { "jiro_throw_back", "jiro_throw_back_fall", BHFighterBase.STATE_FALL_LAND, 2.0f}, "ExitThrow", new object[] { 50f, BHFighterBase.STATE_FALL_LAND }, "UpdateThrow", new Object[] { BHFighterBase.STATE_THROW_BACK });
            fsm.AddState(BHFighterBase.STATE_BEING_THROWN, "EnterBeingThrown", null, "ExitBeingThrown", null, "", null);

            fsm.AddState(BHFighterBase.STATE_LIE_DOWN, "EnterLieDown", new Object[] { "jiro_knock_out" }, "ExitLieDown", null, "UpdateLieDown", null);
            #endregion
            #region UNORGANIZED
            fsm.AddState(BHFighterBase.STATE_HIT_FALL, "EnterFallBack", new Object[] { "jiro_fall_stand", 1.0f }, "", null, "UpdateFallBack", null);
            // Win passes the grounded pose and the airborne animation to EnterWin, and the pose
            // name to UpdateWin.
            fsm.AddState(BHFighterBase.STATE_WIN, "EnterWin", new Object[] { "jiro_win_pose", 1.0f, "jiro_jump_down" }, "", null, "UpdateWin", new Object[] { "jiro_win_pose" });
            #endregion
            fsm.AddState(BHFighterBase.STATE_OVERHEAD, "EnterOverhead", new Object[] { "jiro_overhead", 2.00f, BHFighterBase.STATE_FREEZE  }, "ExitAttack", null, "UpdateOverhead", new Object[] { parameters.GetAttackIndex(150) });

            // The fighter starts frozen in idle until the match reaches gameplay.
            fsm.ChangeState(BHFighterBase.STATE_IDLE_FREEZE);

            attackBoxes = new Rectangle[] {new Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
                                                new Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
                                                new Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
                                                new Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
                                                new Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
                                                new Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
                                                new Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
                                                new Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
                                                new Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
                                                new Rectangle(Int32.MinValue, Int32.MinValue, 1, 1),
                                           };

        }
        #region Counter
        public virtual void ExitCounter()
        {
            paletteRow = originalPaletteRow;
        }
        public virtual void UpdateCounter(Int32 startFrame, Int32 endFrame, Int32 counterPaletteRow)
        {
            // Inside the window the palette flashes on alternate frames: with start 2 and end 6,
            // frames 2, 4 and 6 show the counter row and frames 3 and 5 the original row.
            if (animCurrentFrame >= startFrame && animCurrentFrame <= endFrame)
            {
                if ((animCurrentFrame % 2) == 0)
                {
                    paletteRow = counterPaletteRow;
                }
                else
                {
                    paletteRow = originalPaletteRow;
                }
            }
            else
            {
                paletteRow = originalPaletteRow;
            }
        }
        public virtual void EnterCounter(string anim, float rate)
        {
            speed.X = 0f;
            friction = 0f;
            animRate = rate;
            PlayAnimation(anim);
            blockState = 1;
            nextState = STATE_IDLE;
        }
        public virtual void EnterParry(string anim, float rate)
        {
            animRate = rate;
            blockState = 1;
            PlayAnimation(anim);
            // The attacker is frozen for two seconds and its attackState set to 2, so its active
            // boxes stop testing and no cancel opens. ExitParry shortens that freeze to 0.02 s.
            opponent.freeze = 2.00f;
            opponent.attackState = 2;
            nextState = STATE_COUNTER_ATTACK;
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK3"], BHSaveLoad.GameData.SFXVol * 0.01f, -1f, Match.DeterminePanning(ref Position));
        }
        public virtual void ExitParry()
        {
            opponent.freeze = 0.020f;
        }
        #endregion
        public virtual void Reset()
        {
            for(int i = 0; i < Projectiles.Length; i++)
            {
                Projectiles[i].Destroy(false);
            }
            AddColor = Vector4.Zero;
            maxCombo = 0;
            Side = (fighterIndex + 1);
            // Goes through the Health setter, so it is ignored while Match.determinedWinner is
            // set.
            Health = Max_Health;
            speed = Vector2.Zero;
            friction = 0;
            gravity = 0;
            fsm.ChangeState(STATE_IDLE_FREEZE);
            statusComponent.Disengage();
            // All input queues and held buttons are cleared, so nothing pressed in the previous
            // round carries over.
            input.cleanBtnQueue();
            input.cleanDirQueue();
            input.cleanFinQueue();
            input.cleanAllBtnHold();
        }

        protected virtual void InitKOFromFighter(BHFighterBase winner)
        {
            // Match is told first. A fighter being thrown stays in that state; any other becomes
            // unhittable, switches to body bounds 2 and falls back.
            Match.InitKO(winner);

            if (fsm.State != BHFighterBase.STATE_BEING_THROWN)
            {
                canBeHit = false;
                boundingIndex = 2;
                fsm.ChangeState(BHFighterBase.STATE_HIT_FALL);
            }
            if (_sfxKOString != null)
            {
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[_sfxKOString], BHSaveLoad.GameData.SFXVol * 0.01f, 0.00f, Match.DeterminePanning(ref Position));
            }
        }
        #region Special
        
        public virtual void EnterOverhead(string animation, float rate, int nextState)
        {
            // A forward hop: speed.Y -5.5 with gravity 0.5 rises 33 px over eleven updates and
            // comes back down about twelve updates later. At 2 px per update that covers about 46
            // px when the modifiers are 1.
            blockState = 0;
            friction = 0.00f;
            speed.X = 2.0f * Side;
            speed.Y = -5.5f;
            gravity = 0.50f;
            grounded = 0;
            EnterAttack(animation, rate, nextState);
        }
        public virtual void UpdateOverhead(BHAttackParameters atk)
        {
            UpdateAttack(atk);
            // On landing, the overhead ends in a crouch rather than in idle.
            if (Position.Y >= landingY)
            {
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[1], BHSaveLoad.GameData.SFXVol * 0.01f, 0.00f, Match.DeterminePanning(ref Position));
                Match.TriggerParticleInCam("Dust", Position);

                speed.X = 0.00f;
                friction = 0.00f;
                grounded = 1;
                fsm.ChangeState(BHFighterBase.STATE_CROUCH);
            }
        }
        #endregion

        #region Movement
        public virtual void EnterIdle(string idleAnimation, float rate)
        {
            canBlock = true;
            if (opponent != null)
            {
                // Reaching idle ends the opponent's combo on this fighter.
                opponent.ResetComboCounter();
                currentHitAttack = null;
            }
            blockState = 0;
            // The guard follows the held input: back alone guards high (2), and back with down
            // guards low (1).
            if (Input.isBackDown())
            {
                blockState = 2;
                if (Input.isDownDown())
                {
                    blockState = 1;
                }
            }
            grounded = 1;
            this.boundingIndex = 0;
            nextState = STATE_EMPTY;
            animRate = rate;
            PlayAnimation(idleAnimation);
            // Horizontal speed is kept while friction is set, so pushback slides out instead of
            // stopping dead.
            if (friction == 0.00f)
            {
                speed.X = 0.00f;
            }
            gravity = 0.00f;
            speed.Y = 0.00f;
            Position.Y = landingY;
            canBeHit = true;
            canAttack = true;
        }
        public virtual void ExitIdle()
        {
            canBlock = false;
        }
        public virtual void EnterFallBack(string fallBackAnimation, float rate)
        {
            PlayAnimation(fallBackAnimation);
            animRate = rate;
            friction = 0.00f;
            nextState = STATE_FREEZE;
            // Launches keep their own vertical motion; other knockouts get a 3 px/update upward
            // kick and gravity.
            if (currentHitAttack.Strength != BHAttackStrength.Launch)
            {
                speed.Y = speed.Y - 3.0f;
                gravity = 0.5f;
            }
            // opponent.side is 1 when this fighter is to the opponent's right, so a positive
            // PshBck pushes it away from the attacker.
            speed.X = 0.5f * opponent.side * currentHitAttack.DamItems.PshBck;
        }
        public virtual void UpdateFallBack()
        {
            if (this.Position.Y >= landingY && speed.Y >= 0.00f)
            {
                friction = 0;
                speed.X = 0;
                speed.Y = 0;
                gravity = 0;
                fsm.ChangeState(BHFighterBase.STATE_FALL_LAND);
            }
        }
        public virtual void EnterLieDown(string anim)
        {
            PlayAnimation(anim);
            opponent.ResetComboCounter();
            canBeHit = false;
            nextState = BHFighterBase.STATE_FREEZE;
        }
        public virtual void ExitLieDown()
        {
        }
        public virtual void UpdateLieDown()
        {
            // Counts state updates, not seconds. A knocked-out fighter (health 0) stays down.
            this.downTime--;
            if (downTime <= 0 && health > 0)
            {
                fsm.ChangeState(BHFighterBase.STATE_GETUP);
                downTime = 25;
            }
        }
        public virtual void EnterTrip(string anim, float rate)
        {
            canBeHit = false;
            animRate = rate;
            PlayAnimation(anim);
            nextState = STATE_FALL_LAND;
            // Pushback and damage come from the tripping attack, and the 0.1 friction floor then
            // stops the slide.
            HitMovementReaction(currentHitAttack, false);
            if (friction <= 0)
            {
                friction = 0.1f;
            }
            speed.Y = -1.00f;
            gravity = DEF_GRAVITY;
        }
        public virtual void EnterFallLand(string anim, float rate)
        {
            canBeHit = false;
            animRate = rate;
            PlayAnimation(anim);
            Match.TriggerParticleInCam("Dust", Position);
            nextState = STATE_LIE_DOWN;
            speed.X = 0;
            Position.Y = landingY;
            Match.TriggerParticleInCam("Dust", Position);
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["SLAM"], BHSaveLoad.GameData.SFXVol * 0.01f, 0, Match.DeterminePanning(ref Position));
        }
        public virtual void EnterLaunch(string anim, float rate)
        {
            grounded = 0;
            friction = 0.00f;
            animRate = rate;
            PlayAnimation(anim);
            // Pushback, launch speed and damage all come from the attack.
            HitLaunchReaction(currentHitAttack);
            nextState = STATE_FALLING;
        }
        public virtual void EnterFall(string anim, float rate)
        {
            // A negative pullStrength pushes the attacker away during the fall; ExitGetUp and
            // ExitHit make it positive again.
            modifers.pullStrength = -Math.Abs(modifers.pullStrength);
            grounded = 0;
            animRate = rate;
            PlayAnimation(anim);
            nextState = STATE_FREEZE;
        }
        public virtual void UpdateFall()
        {
            // Only counts as a landing while moving down (speed.Y >= 0), so a launch that starts
            // at ground level does not land on its first update.
            if (this.Position.Y >= landingY && speed.Y >= 0.00f)
            {
                boundingIndex = 0;
                Position.Y = landingY;
                gravity = 0.0f;
                speed.Y = 0;
                speed.X = 0;
                grounded = 1;
                fsm.ChangeState(BHFighterBase.STATE_FALL_LAND);
            }
        }
        protected virtual void HitLaunchReaction(BHAttackParameters atk)
        {
            // Horizontal pushback is capped at 3 px/update, away from the attacker. speed.Y takes
            // the attack's Launch value unchanged.
            speed.X = Math.Min(3, atk.DamItems.PshBck) * opponent.Side;
            speed.Y = atk.DamItems.Launch;
            Health -= DetermineDamage(atk, false);
            gravity = BHFighterBase.DEF_GRAVITY;
        }

        internal float DetermineDamage(BHAttackParameters atk, bool isBlocking)
        {
            float total;
            // Blocked hits use chip damage scaled by both fighters' chip multipliers. Unblocked
            // hits scale by the attack and defence multipliers. Unless the id is in the attacker's
            // nonRepeatTestList, they then lose count², where count is how often the id appears in
            // the attacker's challenge combo list; this applies only for counts above one and
            // never goes below 1. Example: 50 damage seen three times gives 41, while 5 damage
            // gives 1.
            if (isBlocking)
            {
                total = atk.BlkItems.Damage * opponent.modifers.atkChipMultiplier * modifers.defChipMultiplier;
            }
            else
            {
                total = atk.DamItems.Damage * opponent.modifers.atkMultiplier * modifers.defMultiplier;
                if (opponent.nonRepeatTestList.Contains(atk.ID))
                {
                    return total;
                }
                else
                {
                    Int32 count = BHComboCounter.ChallengeComboList[1 - fighterIndex].Count(ID => ID == atk.ID);
                    if (count > 1)
                    {
                        total = Math.Max(total - (count * count), 1);
                    }
                }
            }
            return total;
        }
        internal float DetermineDamage(float damage, bool isBlocking)
        {
            // Same multipliers without the repeat reduction; throws and armored hits use this
            // overload.
            if (!isBlocking)
            {
                return damage * opponent.modifers.atkMultiplier * modifers.defMultiplier;
            }
            return damage * opponent.modifers.atkChipMultiplier * modifers.defChipMultiplier;
        }
        public virtual void EnterGetUp(string anim, float rate)
        {
            canBeHit = false;
            nextState = STATE_IDLE;
            animRate = rate;
            PlayAnimation(anim);
        }
        public virtual void UpdateGetUp()
        {
            // Drifts backward one pixel per update while standing up.
            speed.X = -1f * side;
        }
        public virtual void ExitGetUp()
        {
            // Faces the opponent and rebuilds the guard from the held input before becoming
            // hittable again.
            SideCheck();
            blockState = 0;
            if (input.isBackDown())
            {
                blockState = 2;
                if (input.isDownDown())
                {
                    blockState = 1;
                }
            }
            speed.X = 0;
            friction = 0;
            canBeHit = true;
            modifers.pullStrength = Math.Abs(modifers.pullStrength);
        }
        public virtual void EnterRecover(Int32 endingState)
        {
            friction = 0;
            speed.X = 0f;
            opponent.ResetComboCounter();
            currentHitAttack = null;
            // The recover states pass straight through to their ending state.
            fsm.ChangeState(endingState);
        }
        public virtual void EnterAirRecover(string anim)
        {
            opponent.ResetComboCounter();
            currentHitAttack = null;
            canBeHit = false;
            PlayAnimation(anim);
            nextState = STATE_FREEZE;
        }
        public virtual void EnterHitAir(string anim)
        {
            // Hit-stop: the victim freezes for DEF_FREEZE, and so does the attacker unless the hit
            // came from a projectile.
            modifers.pullStrength = -Math.Abs(modifers.pullStrength);
            freeze = DEF_FREEZE;
            if (currentHitAttack.Strength != BHAttackStrength.Projectile)
            {
                opponent.freeze = DEF_FREEZE;
            }
            gravity = DEF_GRAVITY;
            // Pushed away from the opponent: facing right (side 1) gives a negative X, and PshBck
            // 6 gives 3 px/update.
            speed.X = this.side * -0.5f * currentHitAttack.DamItems.PshBck;
            speed.Y = currentHitAttack.DamItems.Launch;
            animRate = currentHitAttack.DamItems.DelayT;
            // If the hit knocks the fighter out, the Health setter has already started the
            // knockout, so the air reaction is skipped.
            Health -= DetermineDamage(currentHitAttack, false);
            if (Health > 0)
            {
                PlayAnimation(anim);
                nextState = STATE_RECOVER_AIR;
            }
        }
        public virtual void EnterBlock(string anim, Int32 nextState)
        {
            PlayAnimation(anim);
            this.nextState = nextState;
        }
        public virtual void UpdateBlock(string standAnim, string crouchAnim)
        {
            // While blocking, the guard can switch between crouching and standing without
            // restarting the animation frame; the switch also changes the state that follows the
            // block.
            blockState = 2;
            if (fsm.State == BHFighterBase.STATE_BLOCK_LOW)
            {
                blockState = 1;
                if (!input.isDownDown())
                {
                    PlayAnimation(standAnim, animCurrentFrame);
                    grounded = 1;
                    blockState = 2;
                    nextState = STATE_IDLE;
                }
            }
            else
            {
                if (input.isDownDown())
                {
                    PlayAnimation(crouchAnim, animCurrentFrame);
                    blockState = 1;
                    grounded = 2;
                    nextState = STATE_CROUCH;
                }
            }
        }
        public virtual void EnterHitGround(string highAnim, string lowAnim, Int32 next)
        {
            modifers.pullStrength = -Math.Abs(modifers.pullStrength);
            freeze = DEF_FREEZE;
            if (currentHitAttack.Strength != BHAttackStrength.Projectile)
            {
                opponent.freeze = DEF_FREEZE;
            }
            blockState = 0;
            Int32 startFrame = 0;
            // The reaction starts six frames before the end of the high or low animation; a
            // 10-frame animation starts at frame 4.
            if (currentHitAttack.Target == BHAttackTargets.High)
            {
                startFrame = spriteSheet.Animations[highAnim].Length - 6;
                PlayAnimation(highAnim, startFrame);
            }
            else
            {
                startFrame = spriteSheet.Animations[lowAnim].Length - 6;
                PlayAnimation(lowAnim, startFrame);
            }
            nextState = next;
            HitMovementReaction(currentHitAttack, false);
        }
        protected void PlayDamageSFX(BHAttackStrength strength)
        {
            if (_sfxDamage != null)
            {
                Int32 sfxIndex;
                Int32 pos;
                // Light hits use list 0, throws play nothing, and all other strengths use list 1.
                // A drawn index equal to the list length plays nothing.
                switch (strength)
                {
                    case BHAttackStrength.Light:
                        pos = 0;
                        break;

                    case BHAttackStrength.Throw:
                        return;

                    default:
                        pos = 1;
                        break;
                }
                sfxIndex = BHRoot.random.RandInt(0, _sfxDamage[pos].Length);
                if (sfxIndex != _sfxDamage[pos].Length)
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[_sfxDamage[pos][sfxIndex]], BHSaveLoad.GameData.VOVol * 0.01f, 0, Match.DeterminePanning(ref Position));
                }
            }
        }
        public virtual void ExitHit()
        {
            friction = 0.00f;
            speed.X = 0;
            modifers.pullStrength = Math.Abs(modifers.pullStrength);
        }
        public virtual void EnterAdvanceDash(string forwardDashAnimation, float rate)
        {
            // Clears the direction queue, so the same double tap does not trigger another dash.
            input.cleanDirQueue();
            animRate = rate;
            nextState = STATE_IDLE;
            PlayAnimation(forwardDashAnimation);
            // Dash speed is signed by facing and decays with friction 0.075 until UpdateDash
            // returns to idle. The particle key is "Dash" followed by the facing, so "Dash1" or
            // "Dash-1".
            speed.X = side * parameters.AdvanceDash;
            friction = 0.075f;
            canAttack = true;
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[2], BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
            Match.TriggerParticleInCam("Dash" + Side, Position);
        }
        public virtual void EnterRetreatDash(string backDashAnim, float rate)
        {
            input.cleanDirQueue();
            animRate = rate;
            nextState = STATE_IDLE;
            PlayAnimation(backDashAnim);
            // RetreatDash is multiplied by side like the advance; the particle key uses the
            // opposite facing.
            speed.X = side * parameters.RetreatDash;
            friction = 0.075f;
            canAttack = true;
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[2], BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
            Match.TriggerParticleInCam("Dash" + (-1 * Side), Position);
        }
        public virtual void EnterIntAdvanceDash(string forwardDashAnimation, float rate)
        {
            input.cleanDirQueue();
            animRate = rate;
            // Appends a fixed marker entry to this fighter's challenge combo list.
            BHComboCounter.ChallengeComboList[this.fighterIndex].Add(-999);
            // A launched or falling opponent becomes hittable again, so the dash can extend a
            // juggle.
            if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
            {
                opponent.canBeHit = true;
            }
            canAttack = true;
            // In the air, the dash ignores gravity and holds its last frame until UpdateIntDash
            // switches to falling.
            if (grounded > 0)
            {
                nextState = STATE_IDLE;
            }
            else
            {
                nextState = STATE_FREEZE;
                speed.Y = 0;
                gravity = 0;
            }
            friction = 0.075f;
            PlayAnimation(forwardDashAnimation);
            speed.X = side * parameters.AdvanceDash;
            canAttack = true;
            // The trail starts before the cost is paid. The Energy setter blocks only gains, so
            // the 100 is still deducted, and gains stay blocked for the second of trail.
            ShadowLength = 1.0f;
            Energy -= 100.0f;
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[3], BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
            Match.TriggerParticleInCam("Dash" + Side, Position);
        }
        public virtual void EnterIntRetreatDash(string backDashAnim, float rate)
        {
            input.cleanDirQueue();
            animRate = rate;
            BHComboCounter.ChallengeComboList[this.fighterIndex].Add(-999);
            if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
            {
                opponent.canBeHit = true;
            }
            canAttack = true;
            if (grounded > 0)
            {
                nextState = STATE_IDLE;
            }
            else
            {
                nextState = STATE_FREEZE;
                gravity = 0;
                speed.Y = 0;
            }
            friction = 0.075f;
            PlayAnimation(backDashAnim);
            speed.X = side * parameters.RetreatDash;
            canAttack = true;
            ShadowLength = 1.0f;
            Energy -= 100.0f;
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[3], BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
            Match.TriggerParticleInCam("Dash" + (-1 * Side), Position);
        }
        protected void CreateDustParticles()
        {
            for (int i = 0; i < 50; i++)
            {
            }
        }
        public void PlaySFX(Int32 index, bool isVO)
        {
            PlaySFX(index, 0.0f, isVO);
        }
        public void PlaySFX(string key, bool isVO = true)
        {
            PlaySFX(key, 0.0f, isVO);
        }
        public void PlaySFX(Int32 index, float pitch, bool isVO)
        {
            // Indexes sfxList. The string overloads default isVO differently: true without a
            // pitch, false with one.
            PlaySFX(sfxList[index], pitch, isVO);
        }
        public void PlaySFX(string key, float pitch, bool isVO = false)
        {
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[key], ((isVO) ? BHSaveLoad.GameData.VOVol : BHSaveLoad.GameData.SFXVol) * 0.01f, pitch, BHFighterBase.Match.DeterminePanning(ref Position));
        }
        protected void CreateLandDustParticles()
        {
            for (int i = -20; i < 20; i++)
            {
            }
        }
        public virtual void UpdateDash()
        {
            // Ends the dash once friction has slowed it to 0.01 px/update or less.
            if (Math.Abs(speed.X) <= 0.01f)
            {
                friction = 0;
                fsm.ChangeState(BHFighterBase.STATE_IDLE);
            }
        }
        public virtual void ExitIntDash()
        {
            // Airborne dashes get their gravity back; grounded ones keep sliding under friction.
            if (this.grounded == 0)
            {
                gravity = this.Parameters.Gravity;
            }
            else
            {
                friction = 0.075f;
            }
        }
        public virtual void UpdateIntDash(string downAnim)
        {
            if (grounded > 0)
            {
                // On the ground, the dash can be cancelled into a special or any standing action.
                if (StandingSpecialCheck()) { return; }
                if (StandingAttackCheck()) { return; }
                if (Math.Abs(speed.X) <= 0.01f)
                {
                    friction = 0;
                    fsm.ChangeState(BHFighterBase.STATE_IDLE);
                }
            }
            else
            {

                if (JumpingSpecialCheck()) { return; }
                if (JumpingAttackCheck()) { return; }

                // Switches to the falling animation once the dash has slowed or its animation has
                // reached the last frame. It assigns the name directly, without PlayAnimation, and
                // the fighter then lands like a jump.
                if (this.animCurrentAnimation != downAnim)
                {
                    if (Math.Abs(speed.X) <= 0.015f || animCurrentFrame >= spriteSheet.Animations[animCurrentAnimation].Length - 1)
                    {
                        gravity = this.Parameters.Gravity;
                        friction = 0.0f;
                        animCurrentFrame = 0;
                        animCurrentAnimation = downAnim;
                    }
                }
                else if (Position.Y >= landingY)
                {
                    boundingIndex = 0;
                    Position.Y = landingY;
                    speed.X = 0;
                    grounded = 1;
                    Match.TriggerParticleInCam("Dust", Position);
                    canBeHit = true;
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[1], BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
                    fsm.ChangeState(BHFighterBase.STATE_IDLE);
                }
            }
        }
        public virtual void EnterVerticalJump(string vertJumpAnimation, float rate)
        {
            PlayAnimation(vertJumpAnimation);
            animRate = rate;
            EnterJump();
        }
        public virtual void EnterJump()
        {
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[0], BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
            this.blockState = 0;
            grounded = 0;
            // Body bounds 1 stay in use until landing resets the index to 0.
            boundingIndex = 1;
            friction = 0f;
            nextState = STATE_FREEZE;
            input.cleanDirQueue();
            speed.Y = -parameters.JumpStr;
            gravity = parameters.Gravity;
            canAttack = true;
        }
        public virtual void EnterAdvanceJump(string forwardJumpAnimation, float rate)
        {
            PlayAnimation(forwardJumpAnimation);
            animRate = rate;
            speed.X = this.Parameters.AdvanceSpeed * side;
            EnterJump();
        }
        public virtual void EnterRetreatJump(string retreatJumpAnimation, float rate)
        {
            PlayAnimation(retreatJumpAnimation);
            animRate = rate;
            speed.X = parameters.RetreatSpeed * side;
            EnterJump();
        }
        #endregion
        #region Attacking
        public virtual void EnterAttack(string animation, float rate, Int32 nextState)
        {
            this.blockState = 0;
            SFXState = 0;
            // Only grounded attacks turn to face the opponent; air attacks keep their facing.
            if (grounded > 0)
            {
                SideCheck();
            }
            depth = 0.6f;
            attackState = 0;
            // The button queue is cleared, so the same press does not start the attack again.
            input.cleanBtnQueue();
            animRate = rate;
            PlayAnimation(animation);
            this.nextState = nextState;
        }
        public virtual void EnterStatusUp(string animation, float rate, float statusTimer)
        {
            if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
            {
                opponent.canBeHit = true;
            }
            BHComboCounter.ChallengeComboList[this.fighterIndex].Add(BHFighterBase.STATE_STATUS_UP);
            canAttack = true;
            speed.X = 0;
            this.blockState = 0;
            SFXState = 0;
            grounded = 1;
            depth = 0.6f;
            attackState = 0;
            input.cleanBtnQueue();
            animRate = rate;
            PlayAnimation(animation);
            // The opponent is frozen indefinitely until ExitStatusUp releases it.
            opponent.freeze = Single.PositiveInfinity;
            // This fighter takes the status modifiers until EndStatusUpEffect restores the
            // defaults.
            modifers = statusComponent.modifer;
            statusComponent.Engage(statusTimer);
            nextState = STATE_IDLE;
        }
        public virtual void UpdateStatusUp()
        {
        }
        public virtual void ExitStatusUp()
        {
            opponent.freeze = 0.0f;
        }
        public virtual void StartStatusUpEffect()
        {
        }
        public virtual void EndStatusUpEffect()
        {
            AddColor = Vector4.Zero;
            modifers = FighterModifiers.Default;
        }
        /// <summary>
        /// Number of active attack boxes. MainAttackUpdate sets it, and it keeps its value after
        /// the attack ends, so CharUpdate keeps shifting that many boxes.
        /// </summary>
        public int atkBoundLength {get; private set;}
        public virtual void UpdateJump(string downAnim)
        {
            // Once falling (speed.Y > 0), the fighter switches to the down animation and holds its
            // last frame.
            if (speed.Y > 0f && animCurrentAnimation != downAnim)
            {
                PlayAnimation(downAnim);
                nextState = STATE_FREEZE;
            }
            if (Position.Y >= landingY)
            {
                boundingIndex = 0;
                Position.Y = landingY;
                speed.X = 0;
                grounded = 1;
                Match.TriggerParticleInCam("Dust", Position);
                canBeHit = true;
                fsm.ChangeState(BHFighterBase.STATE_IDLE);
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[1], BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
            }
            else if (fsm.State != STATE_RECOVER_AIR)
            {
                // Air attacks and interruptible dashes are allowed here, except during air
                // recovery.
                JumpingAttackCheck();
                this.CheckForIntDash();
            }
        }
        public virtual void EnterCrouch(string crouchAnimation, float rate)
        {
            opponent.ResetComboCounter();
            currentHitAttack = null;
            grounded = 2;
            if (Input.isBackDown())
            {
                blockState = 1;
            }
            animRate = rate;
            PlayAnimation(crouchAnimation);
            if (friction == 0f)
            {
                speed.X = 0.00f;
            }
            gravity = 0.00f;
            speed.Y = 0.00f;
            Position.Y = landingY;
            canAttack = true;
            // The crouch ends at once when down is no longer held or gameplay has stopped.
            if (!input.isDownDown() || !Match.IsInGamePlay)
            {
                fsm.ChangeState(BHFighterBase.STATE_CROUCH_EXIT);
            }
        }
        public virtual void EnterCrouchUp(string anim, float rate)
        {
            animRate = rate;
            PlayAnimation(anim);
            nextState = STATE_IDLE;
            if (friction == 0f)
            {
                speed.X = 0.00f;
            }
            gravity = 0.00f;
            speed.Y = 0.00f;
            Position.Y = landingY;
            canAttack = true;
            blockState = 0;
            if (Input.isBackDown())
            {
                if (Input.isDownDown())
                {
                    blockState = 1;
                }
                else
                {
                    blockState = 2;
                }
            }
        }
        public virtual void EnterCrouchDown(string crouchDownAnimation, float rate)
        {
            animRate = rate;
            PlayAnimation(crouchDownAnimation);
            nextState = STATE_CROUCH;
            blockState = 0;
            if (Input.isBackDown())
            {
                blockState = 1;
            }
            if (friction == 0f)
            {
                speed.X = 0.00f;
            }
            gravity = 0.00f;
            speed.Y = 0.00f;
            Position.Y = landingY;
            canAttack = true;
        }

        public virtual void UpdateJumpAttack(BHAttackParameters atk)
        {
            UpdateAttack(atk);
            // Landing cancels the jump attack into idle, whatever frame it is on.
            if (Position.Y >= landingY)
            {
                grounded = 1;
                Position.Y = landingY;
                speed.X = 0;
                fsm.ChangeState(BHFighterBase.STATE_IDLE);
                boundingIndex = 0;
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[1], BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
                Match.TriggerParticleInCam("Dust", Position);
            }
        }
        public virtual void UpdateThrow(Int32 index)
        {
            if (animCurrentFrame >= spriteSheet.Animations[animCurrentAnimation].Length)
            {
                opponent.fsm.ChangeState(BHFighterBase.STATE_FALL_LAND);
            }
            // The thrower drives the victim's update each frame while the victim stays in
            // STATE_BEING_THROWN.
            if (opponent.fsm.State == BHFighterBase.STATE_BEING_THROWN)
            {
                opponent.UpdateBeingThrown(index);
            }
        }
        public virtual void UpdateBeingThrown(Int32 index)
        {
            // The victim copies the thrower's animation clock and frame. Its position is the
            // thrower's offset for that frame, mirrored by the thrower's facing: offset (30, -20)
            // from a thrower at X 400 facing left puts the victim at X 370, 20 px higher.
            animTime = opponent.animTime;
            animCurrentFrame = opponent.animCurrentFrame;
            animRate = opponent.animRate;
            if (animCurrentFrame < opponent.parameters.ThrowOffsets[index].Length)
            {
                Position.X = opponent.Position.X + (opponent.Parameters.ThrowOffsets[index][animCurrentFrame].X * opponent.Side);
                Position.Y = opponent.Position.Y + opponent.Parameters.ThrowOffsets[index][animCurrentFrame].Y;
            }
            else
            {
                // A frame past the end of the offset table ends the throw by dropping the victim.
                System.Console.WriteLine("ERROR CAUGHT");
                fsm.ChangeState(BHFighterBase.STATE_FALL_LAND);
            }
        }
        public virtual void EnterThrow(string anim, string opponentAnim, Int32 oppNextState, float rate)
        {
            attackState = 0;
            speed.X = 0;
            friction = 0;
            animRate = rate;
            nextState = STATE_IDLE;
            canBeHit = false;
            // Setting grounded to 3 on both fighters stops KeepInBounds from pushing them apart
            // during the throw.
            grounded = 3;
            PlayAnimation(anim);
            opponent.nextState = oppNextState;
            opponent.animRate = rate;
            opponent.animCurrentFrame = 0;
            opponent.PlayAnimation(opponentAnim);
            depth = 0.61f;
            opponent.depth = 0.41f;
            // A thrower within 50 px of the left bound, or of CHARACTER_BOUNDS.Width, moves 50 px
            // inward.
            if ( Position.X < BHMatch.CHARACTER_BOUNDS.X + 50 )
            {
                Position.X += 50;
            }
            else if ( Position.X >= BHMatch.CHARACTER_BOUNDS.Width - 50 )
            {
                Position.X -= 50;
            }
        }
        public virtual void ExitThrow(float damage, int goalState)
        {
            // Damage goes through the attack and defence multipliers, and both fighters gain 15
            // energy.
            opponent.Health -= DetermineDamage(damage, false);
            opponent.Energy += 15;
            Energy += 15;
            grounded = 1;
            if (opponent.fsm.State != goalState)
            {
                opponent.fsm.ChangeState(goalState);
            }
        }
        public virtual void EnterBeingThrown()
        {
            // The victim's speed and animation modifiers are reset to 1, so its copy of the
            // thrower's animation runs unscaled. ExitBeingThrown restores the status values if a
            // status is active.
            modifers.animSpeed = 1;
            modifers.speed.X = 1;
            modifers.speed.Y = 1;
            animCurrentFrame = 0;
            speed.X = 0;
            friction = 0;
            speed.Y = 0;
            gravity = 0;
            grounded = 3;
        }
        public virtual void ExitBeingThrown()
        {
            depth = 0.50f;
            grounded = 1;
            if (statusComponent.active)
            {
                modifers.speed = statusComponent.modifer.speed;
                modifers.animSpeed = statusComponent.modifer.animSpeed;
            }
        }
        public virtual void UpdateBeingThrown()
        {
        }
        public virtual void UpdateSuper(BHAttackParameters atk)
        {
            // Supers skip the cancel checks that UpdateAttack makes.
            MainAttackUpdate(atk);
        }
        public virtual void UpdateAttack(BHAttackParameters atk)
        {
            // Normal attacks, not specials or supers, can be cancelled into an interruptible dash
            // at any time, and into a special once they have hit.
            if ((atk.Strength != BHAttackStrength.Special) && (atk.Strength != BHAttackStrength.Super))
            {
                if (CheckForIntDash()) { return; }
                if (attackState == 3)
                {
                    canAttack = true;
                    if(grounded > 0)
                    {
                        if (StandingSpecialCheck()) { return; }
                    }
                    else
                    {
                        if (JumpingSpecialCheck()) { return; }
                    }
                }
            }
            MainAttackUpdate(atk);
        }
        #region UPDATE_ATTACK
        //! Updates the attacking animation and checks to see if the opponent has been attacked.
        private void MainAttackUpdate(BHAttackParameters atk)
        {
            // Sound cues play in order once their frame is reached, at most one cue per update.
            atkBoundLength = atk.Bounds.Length;
            if (SFXState >= 0)
            {
                BHAtkSoundParameter sp = atk.Sounds[SFXState];
                if (animCurrentFrame >= sp.Frame)
                {
                    // Voice cues without PlayAlways are gated by SFXToggle, which they also flip,
                    // so such a cue plays on every other use.
                    if (sp.PlayAlways || !sp.IsVO || SFXToggle)
                    {
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sp.ID], ((sp.IsVO) ? BHSaveLoad.GameData.VOVol : BHSaveLoad.GameData.SFXVol) * 0.01f, atk.Sounds[SFXState].Pitch, Match.DeterminePanning(ref Position));
                    }
                    if (!sp.PlayAlways && sp.IsVO)
                    {
                        SFXToggle = !SFXToggle;
                    }
                    SFXState++;
                    if (SFXState >= atk.Sounds.Length) { SFXState = Int32.MinValue; }
                }
            }

            // The boxes are placed once, at StartFrame, and mirrored like the hit boxes; the
            // update that places them does not test them. Past EndFrame the attack stops testing.
            // In between, each box is tested against the stage and the opponent, and the first box
            // that touches the opponent calls testHit.
            if (animCurrentFrame >= atk.StartFrame && attackState == 0)
            {
                for (Int32 i = 0; i < atk.Bounds.Length; i++)
                {
                    attackBoxes[i].Location = atk.Bounds[i].Location;
                    attackBoxes[i].Width = atk.Bounds[i].Width;
                    attackBoxes[i].Height = atk.Bounds[i].Height;
                    if (side == 1)
                    {
                        attackBoxes[i].Offset((Int32)topLeft.X, (Int32)topLeft.Y);
                    }
                    else
                    {
                        attackBoxes[i].Offset((Int32)topLeft.X - (2 * attackBoxes[i].X) - attackBoxes[i].Width, (Int32)topLeft.Y);
                    }
                }
                attackState = 1;
            }
            else if (animCurrentFrame >= atk.EndFrame)
            {
                if (attackState < 3)
                {
                    attackState = 2;
                }
            }
            else if (attackState == 1)
            {
                for (Int32 i = 0; i < atkBoundLength; i++)
                {
                    Match.TestAttackInStage(fighterIndex, atk, ref attackBoxes[i]);
                    if (opponent.IntersectsRect(attackBoxes[i]))
                    {
                        testHit(atk);
                        break;
                    }
                }
            }
        }
        #endregion

        #region Boundary Checks
        public Rectangle[] GetHitBoxes()
        {
            return spriteSheet.GetHitBoxes(CurSpriteIndex);
        }
        public bool IntersectsRect(Rectangle r)
        {
            // Tests the world-space boxes built by CharUpdate, up to the count that the current
            // sprite defines.
            Rectangle[] hBoxes = GetHitBoxes();
            Int32 len = hBoxes.Length;
            for (int i = 0; i < len; i++)
            {
                if (r.Intersects(hitBoxes[i]))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        public void HitByThrow(BHFighterBase fighter)
        {
            // The thrower earns 250 points.
            opponent.Score += 250;
            fsm.ChangeState(STATE_BEING_THROWN);
        }
        public void testHit(BHAttackParameters atk)
        {
            // Runs on the attacker and applies everything to the opponent; an unhittable opponent
            // ends it here.
            if (!opponent.canBeHit)
            {
                return;
            }
            opponent.currentHitAttack = atk;
            if (atk.Strength == BHAttackStrength.Throw)
            {
                if (opponent.modifers.superArmorOn)
                {
                    return;
                }
                // Throws connect only on a standing opponent while this fighter has no combo
                // running, or for attack id 1051. A throw attempt becomes a back or forward throw
                // depending on whether back is held; any other throw state moves to the next state
                // id.
                if ((opponent.grounded == 1 && ComboCounter == 0) || atk.ID == 1051)
                {
                    if (fsm.State == BHFighterBase.STATE_ATK_THROW_ATTEMPT)
                    {
                        if (input.isBackDown())
                        {
                            fsm.ChangeState(BHFighterBase.STATE_THROW_BACK);
                        }
                        else
                        {
                            fsm.ChangeState(BHFighterBase.STATE_THROW_FORWARD);
                        }
                    }
                    else
                    {
                        fsm.ChangeState(fsm.State + 1);
                    }
                    opponent.fsm.ChangeState(BHFighterBase.STATE_BEING_THROWN);
                }
                // The throw id is recorded even when the throw does not connect.
                BHComboCounter.ChallengeComboList[this.fighterIndex].Add(atk.ID);
            }
            else if (opponent.fsm.State == BHFighterBase.STATE_COUNTER_ENTER)
            {
                opponent.CounterAttack(atk);
            }
            else
            {
                bool isHit;
                // Decides hit or block from the target and the opponent's blockState. Air attacks
                // always hit, and Unblockable targets go to BlockAttack.
                switch (atk.Target)
                {
                    case BHAttackTargets.Low:
                        isHit = opponent.blockState % 2 == 0 || !opponent.modifers.canBlock;
                        break;
                    case BHAttackTargets.Overhead:
                        isHit = opponent.blockState < 2 || !opponent.modifers.canBlock;
                        break;
                    case BHAttackTargets.Unblockable:
                        isHit = false;
                        break;
                    case BHAttackTargets.Air:
                        isHit = true;
                        break;
                    default:
                        isHit = opponent.blockState == 0 || !opponent.modifers.canBlock;
                        break;
                }
                if (isHit)
                {
                    opponent.HitByAttack(atk);
                }
                else
                {
                    opponent.BlockAttack(atk);
                }
                if (atk.Strength != BHAttackStrength.Projectile)
                {
                    // Non-projectile attacks connect once per use; projectiles leave the
                    // attacker's attackState unchanged.
                    attackState = 3;
                }
            }
        }
        virtual protected void CounterAttack(BHAttackParameters atk)
        {
            opponent.freeze = 2.0f;
            fsm.ChangeState(BHFighterBase.STATE_COUNTER_PARRY);
        }
        public virtual void HitByAttack(BHAttackParameters atk)
        {
            string effectKey = "Light";
            Vector2 effectVect = new Vector2(Single.MinValue);

            // Super armor absorbs the hit when the unblocked damage would not drop health below
            // zero. The else branch then applies only the damage, without the repeat reduction,
            // with no reaction state and no score.
            if (!(modifers.superArmorOn && Health - DetermineDamage(atk, false) >= 0.00f))
            {
                effectVect = new Vector2(Single.MinValue);
                switch (atk.Target)
                {
                    case BHAttackTargets.Low:
                        effectVect = this.Position;
                        break;

                    case BHAttackTargets.Overhead:
                    case BHAttackTargets.High:
                        effectVect = new Vector2(BoundingBox.Center.X, BoundingBox.Top);
                        break;

                    case BHAttackTargets.Middle:
                    case BHAttackTargets.Air:
                        effectVect = new Vector2(BoundingBox.Center.X, BoundingBox.Center.Y);
                        break;
                }
                // The hit sound's pitch and the particle size follow the attack strength.
                switch (atk.Strength)
                {
                    case BHAttackStrength.Light:
                        effectKey = "Light";
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK3"], BHSaveLoad.GameData.SFXVol * 0.01f, 0.5f, Match.DeterminePanning(ref Position));
                        break;
                    case BHAttackStrength.Heavy:
                    case BHAttackStrength.Launch:
                    case BHAttackStrength.Trip:
                        effectKey = "Med";
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK3"], BHSaveLoad.GameData.SFXVol * 0.01f, -0.5f, Match.DeterminePanning(ref Position));
                        break;
                    case BHAttackStrength.Special:
                        effectKey = "Heavy";
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK3"], BHSaveLoad.GameData.SFXVol * 0.01f, 0f, Match.DeterminePanning(ref Position));
                        break;
                    case BHAttackStrength.Super:
                    case BHAttackStrength.Projectile:
                        effectKey = "Heavy";
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK3"], BHSaveLoad.GameData.SFXVol * 0.01f, -1f, Match.DeterminePanning(ref Position));
                        break;
                }
                Match.TriggerParticleInCam(effectKey, effectVect);

                PlayDamageSFX(atk.Strength);
                // The attacker scores 100 at once, plus 100 * combo² held in storedScore, counted
                // before the combo increments. Both fighters gain 10 energy.
                opponent.Score += 100;
                opponent.storedScore += (UInt64)(100 * opponent.ComboCounter * opponent.ComboCounter);
                opponent.ComboCounter++;
                opponent.Energy += 10;
                Energy += 10;
                BHComboCounter.ChallengeComboList[1 - this.fighterIndex].Add(atk.ID);
                this.animRate = atk.DamItems.DelayT;
                // The reaction is chosen by strength first, then by posture.
                if (atk.Strength == BHAttackStrength.Trip)
                {
                    fsm.ChangeState(BHFighterBase.STATE_TRIPPED);
                }
                else if (atk.Strength == BHAttackStrength.Launch)
                {
                    // A launch on a fighter that is already falling or launched leaves it
                    // unhittable, which ends the juggle until something restores canBeHit, such as
                    // an interruptible dash.
                    canBeHit = !(fsm.State == BHFighterBase.STATE_FALLING || fsm.State == BHFighterBase.STATE_HIT_LAUNCHED);
                    fsm.ChangeState(BHFighterBase.STATE_HIT_LAUNCHED);
                }
                else if (grounded == 0)
                {
                    if (fsm.State != BHFighterBase.STATE_FALLING && fsm.State != BHFighterBase.STATE_HIT_LAUNCHED)
                    {
                        fsm.ChangeState(BHFighterBase.STATE_HIT_AIR_RECOVER);
                    }
                    else
                    {
                        canBeHit = !(fsm.State == BHFighterBase.STATE_FALLING || fsm.State == BHFighterBase.STATE_HIT_LAUNCHED);
                        fsm.ChangeState(BHFighterBase.STATE_HIT_LAUNCHED);
                    }
                }
                else if (grounded == 1)
                {
                    fsm.ChangeState(BHFighterBase.STATE_HIT_STAND);
                }
                else if (grounded == 2)
                {
                    fsm.ChangeState(BHFighterBase.STATE_HIT_CROUCH);
                }
                else
                {
                    // Thrown fighters (grounded 3) keep their state and only take pushback and
                    // damage.
                    HitMovementReaction(atk, false);
                }
            }
            else
            {
                effectVect = new Vector2(Single.MinValue);
                switch (atk.Target)
                {
                    case BHAttackTargets.Low:
                        effectVect = this.Position;
                        break;

                    case BHAttackTargets.Overhead:
                    case BHAttackTargets.High:
                        effectVect = new Vector2(BoundingBox.Center.X, BoundingBox.Top);
                        break;

                    case BHAttackTargets.Middle:
                    case BHAttackTargets.Air:
                        effectVect = new Vector2(BoundingBox.Center.X, BoundingBox.Center.Y);
                        break;
                }
                switch (atk.Strength)
                {
                    case BHAttackStrength.Light:
                        effectKey = "Light";
                        break;
                    case BHAttackStrength.Heavy:
                    case BHAttackStrength.Launch:
                    case BHAttackStrength.Trip:
                        effectKey = "Med";
                        break;

                    case BHAttackStrength.Special:
                        effectKey = "Heavy";
                        break;
                    case BHAttackStrength.Super:
                    case BHAttackStrength.Projectile:
                        effectKey = "Heavy";
                        break;
                }
                Match.TriggerParticleInCam(effectKey, effectVect);

                PlayDamageSFX(atk.Strength);
                opponent.ComboCounter++;
                opponent.Energy += 10;
                Energy += 10;
                Health -= DetermineDamage(atk.DamItems.Damage, false);

            }
        }
        public void CreateHitSpark()
        {
        }
        protected void HitMovementReaction(BHAttackParameters atk, bool block)
        {
            // Runs on the victim. At a wall or when cornered, a grounded attacker is pushed back
            // instead, unless the hit is a trip or a projectile or the attacker disallows it.
            // Otherwise a grounded victim slides away with the pushback and its friction, and an
            // airborne one gets at most 3 px/update. Damage is applied last, as chip or full
            // damage depending on the block flag.
            BHDamageParameters values = block ? atk.BlkItems : atk.DamItems;
            if (Position.X == BHMatch.CHARACTER_BOUNDS.Left || Position.X == BHMatch.CHARACTER_BOUNDS.Right || cornered)
            {
                if (atk.Strength != BHAttackStrength.Trip && atk.Strength != BHAttackStrength.Projectile && opponent.grounded > 0 && opponent.oppCanCornerPushBack)
                {
                    opponent.speed.X = values.PshBck * -opponent.side;
                    if (grounded > 0 || atk.Strength == BHAttackStrength.Trip)
                    {
                        opponent.friction = values.PFrict;
                    }
                }
            }
            else if (grounded > 0)
            {
                speed.X = values.PshBck * opponent.side;
                friction = values.PFrict;
            }
            else
            {
                speed.X = Math.Min(values.PshBck, 3) * opponent.side;
            }
            Health -= DetermineDamage(atk, block);
        }
        //! System handling when the attack is blocked by the other fighter.
        public virtual void BlockAttack(BHAttackParameters atk)
        {
            // Plays the guard sound, ends the attacker's combo and gives both fighters 15 energy.
            // Standing and crouching fighters enter their block states; airborne or thrown
            // fighters keep their state but still take pushback and chip damage.
            Vector2 effectVect = new Vector2(Single.MinValue);
            Color effectColor = new Color(10, 7, 0, 192);
            switch (atk.Target)
            {
                case BHAttackTargets.Low:
                    effectVect = this.Position;
                    break;

                case BHAttackTargets.Overhead:
                case BHAttackTargets.High:
                    effectVect = new Vector2(BoundingBox.Center.X, BoundingBox.Top);
                    break;

                case BHAttackTargets.Middle:
                case BHAttackTargets.Air:
                    effectVect = new Vector2(BoundingBox.Center.X, BoundingBox.Center.Y);
                    break;
            }
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK2"], BHSaveLoad.GameData.SFXVol * 0.01f, -0.5f, BHFighterBase.Match.DeterminePanning(ref this.Position));
            if (atk.Target != BHAttackTargets.Unblockable)
            {
                Match.TriggerParticleInCam("Block", effectVect);
            }

            opponent.ResetComboCounter();
            opponent.Energy += 15;
            Energy += 15;
            animRate = atk.BlkItems.DelayT;

            if (grounded == 1)
                fsm.ChangeState(BHFighterBase.STATE_BLOCK_MID);
            else if (grounded == 2)
                fsm.ChangeState(BHFighterBase.STATE_BLOCK_LOW);
            HitMovementReaction(atk, true);
        }
        public virtual void ExitAttack()
        {
            depth = 0.50f;
            attackState = 0;
        }
        public virtual void ExitCrouchTransition()
        {
            // grounded returns to standing when either crouch transition ends, and EnterCrouch
            // sets it to 2 again for the crouch itself.
            grounded = 1;
            this.nextState = STATE_EMPTY;
        }
        #endregion
        #region Movement Update Functions
        public virtual void UpdateCrouch()
        {
            if (!Match.IsInGamePlay)
            {
                fsm.ChangeState(STATE_CROUCH_EXIT);
                return;
            }
            if (this.CrouchingAttackCheck())
            {
                return;
            }
            // The guard is rebuilt each update: holding back while crouching guards low.
            blockState = 0;
            if (input.isBackDown())
            {
                blockState = 1;
            }
            if (!input.isDownDown())
            {
                fsm.ChangeState(BHFighterBase.STATE_CROUCH_EXIT);
            }
        }

        public virtual void UpdateIdleFreeze()
        {
            // Leaves the frozen idle as soon as the match is in gameplay.
            if (Match.IsInGamePlay)
            {
                fsm.ChangeState(BHFighterBase.STATE_IDLE);
            }
        }
        public virtual void UpdateIdle()
        {
            // Outside gameplay only walking is possible; in gameplay the standing actions are
            // checked first.
            if (Match.IsInGamePlay && StandingAttackCheck())
            {
                return;
            }
            else if (side == 1)
            {
                if (input.isRightDown())
                {
                    fsm.ChangeState(BHFighterBase.STATE_ADVANCE);
                }
                else if (input.isLeftDown())
                {
                    fsm.ChangeState(BHFighterBase.STATE_RETREAT);
                }
            }
            else
            {
                if (input.isLeftDown())
                {
                    fsm.ChangeState(BHFighterBase.STATE_ADVANCE);
                }
                else if (input.isRightDown())
                {
                    fsm.ChangeState(BHFighterBase.STATE_RETREAT);
                }
            }
        }
        public virtual void UpdateWalk()
        {
            // Reversing direction swaps between advance and retreat, and releasing both returns to
            // idle.
            if (side == 1)
            {
                if (input.isLeftDown())
                {
                    if (fsm.State != BHFighterBase.STATE_RETREAT)
                    {
                        fsm.ChangeState(BHFighterBase.STATE_RETREAT);
                    }
                }
                else if (input.isRightDown())
                {
                    if (fsm.State != BHFighterBase.STATE_ADVANCE)
                    {
                        fsm.ChangeState(BHFighterBase.STATE_ADVANCE);
                    }
                }
                else
                {
                    speed.X = 0;
                    fsm.ChangeState(BHFighterBase.STATE_IDLE);
                    return;
                }
            }
            else
            {
                if (input.isRightDown())
                {
                    if (fsm.State != BHFighterBase.STATE_RETREAT)
                    {
                        fsm.ChangeState(BHFighterBase.STATE_RETREAT);
                    }
                }
                else if (input.isLeftDown())
                {
                    if (fsm.State != BHFighterBase.STATE_ADVANCE)
                    {
                        fsm.ChangeState(BHFighterBase.STATE_ADVANCE);
                    }
                }
                else
                {
                    speed.X = 0;
                    fsm.ChangeState(BHFighterBase.STATE_IDLE);
                    return;
                }
            }
            // Standing actions are checked on every walking update, and leaving gameplay freezes
            // the fighter.
            StandingAttackCheck();
            if (!Match.IsInGamePlay)
            {
                fsm.ChangeState(BHFighterBase.STATE_IDLE_FREEZE);
                speed.X = 0;
            }
        }
        public virtual void ExitWalk()
        {
            speed.X = 0;
        }

        public virtual void EnterRetreat(string retreatAnimation, float rate)
        {
            canBlock = true;
            animRate = rate;
            friction = 0;
            PlayAnimation(retreatAnimation);
            nextState = STATE_EMPTY;
            speed.X = side * parameters.RetreatSpeed;
            canAttack = true;
            // Walking back sets the standing guard.
            blockState = 2;
        }
        public virtual void EnterAdvance(string advanceAnimation, float rate)
        {
            animRate = rate;
            friction = 0;
            PlayAnimation(advanceAnimation);
            nextState = STATE_EMPTY;
            speed.X = side * parameters.AdvanceSpeed;
            canAttack = true;
        }
        #endregion
        public virtual void SpecifyKOType(out Int32 index, out BHFighterElement element)
        {
            index = 3; // Normal Hit
            element = parameters.Element;
            // An active status turns the knockout into a special hit.
            if (statusComponent.active)
            {
                index = 2; // Special Hit
            }
        }

        #region AI Functions
        public virtual void AIOpponentCheck(BHAIInput ai, ref BHAIOpponentState inState, Boolean assignDanger)
        {
            // Called on the opponent by the AI to classify this fighter's state. When asked, the
            // danger point is reset to Single.MaxValue, and outside gameplay the result stays
            // Null.
            if (assignDanger)
            {
                ai.dangerPoints.X = Single.MaxValue;
            }
            inState = BHAIOpponentState.Null;
            if (!Match.IsInGamePlay)
            {
                return;
            }
            switch (fsm.State)
            {
                case STATE_IDLE:
                case STATE_IDLE_FREEZE:
                    inState = BHAIOpponentState.Idle;
                    break;

                case STATE_ADVANCE:
                case STATE_INT_DASH_ADVANCE:
                case STATE_DASH_ADVANCE:
                    inState = BHAIOpponentState.Advancing;
                    break;

                case STATE_RETREAT:
                case STATE_DASH_RETREAT:
                case STATE_INT_DASH_RETREAT:
                    inState = BHAIOpponentState.Retreating;
                    break;

                case STATE_JMP:
                case STATE_JMP_ADVANCE:
                case STATE_JMP_RETREAT:
                    inState = BHAIOpponentState.Jumping;
                    break;

                case STATE_CROUCH_ENTER:
                case STATE_CROUCH:
                case STATE_CROUCH_EXIT:
                    inState = BHAIOpponentState.Crouch;
                    break;

                case STATE_BLOCK_MID:
                case STATE_BLOCK_HIGH:
                    inState = BHAIOpponentState.BlockHigh;
                    break;
                case STATE_BLOCK_LOW:
                    inState = BHAIOpponentState.BlockLow;
                    break;

                case STATE_HIT_CROUCH:
                case STATE_HIT_CROUCH_LOW:
                case STATE_HIT_STAND:
                case STATE_HIT_STAND_LOW:
                case STATE_HIT_STAND_MID:
                case STATE_TRIPPED:
                case STATE_HIT_AIR_RECOVER:
                case STATE_HIT_LAUNCHED:
                case STATE_HIT_FALL:
                case STATE_LIE_DOWN:
                case STATE_GETUP:
                case STATE_RECOVER_CROUCH:
                case STATE_RECOVER_STAND:
                case STATE_RECOVER_AIR:
                case STATE_BEING_THROWN:
                    inState = BHAIOpponentState.Hit;
                    break;

                case STATE_ATK_THROW_ATTEMPT:
                case STATE_THROW_SUCCESS:
                case STATE_THROW_BACK:
                case STATE_THROW_FORWARD:
                    // Throws count only during their active frames; otherwise the result stays
                    // Null.
                    if (attackState == 1)
                    {
                        inState = BHAIOpponentState.Throw;
                    }
                    break;

                case STATE_ATK_JUMP_HK:
                case STATE_ATK_JUMP_HP:
                case STATE_ATK_JUMP_LK:
                case STATE_ATK_JUMP_LP:
                case STATE_OVERHEAD:
                    // Jump attacks and the overhead report AttackO while their boxes are active
                    // and Attacking otherwise. Standing and crouching normals are not listed, so
                    // they report Null.
                    if (attackState == 1)
                    {
                        inState = BHAIOpponentState.AttackO;
                    }
                    else
                    {
                        inState = BHAIOpponentState.Attacking;
                    }
                    break;
                case BHFighterBase.STATE_STATUS_UP:
                    inState = BHAIOpponentState.ChangingStatus;
                    break;
                case STATE_COUNTER_ENTER:
                case STATE_COUNTER_PARRY:
                    inState = BHAIOpponentState.Counter;
                    break;
                case STATE_COUNTER_ATTACK:

                    if (attackState == 1)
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
        internal virtual void AIUpdate(List<string> aiDecisions, BHAIInput ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            // Classifies the opponent into ai.opponentState first, then measures the gap between
            // the fighters.
            this.opponent.AIOpponentCheck(ai, ref ai.opponentState, true);
            Single distX, distY;
            ai.DistanceFromOpponent(out distX, out distY);
            // While this fighter is attacking, or dashing forward or back, no decision is added.
            switch (ai.fighterState)
            {
                case BHAIOpponentState.Attacking:
                case BHAIOpponentState.AttackO:
                case BHAIOpponentState.AttackAA:
                case BHAIOpponentState.AttackHigh:
                case BHAIOpponentState.AttackLow:
                case BHAIOpponentState.CreatingProjectile:
                    return;
                case BHAIOpponentState.Advancing:
                    if(fsm.State != STATE_DASH_ADVANCE && fsm.State != STATE_INT_DASH_ADVANCE)
                    {
                        break;
                    }
                    return;
                case BHAIOpponentState.Retreating:
                    if (fsm.State != STATE_DASH_RETREAT && fsm.State != STATE_INT_DASH_RETREAT)
                    {
                        break;
                    }
                    return;

            }
            // Several decisions can be added in one update, for example BLOCK_HIGH for a danger
            // point plus another from the opponent's state.
            if (ai.DangerPointInRange())
            {
                aiDecisions.Add("BLOCK_HIGH");
            }
            switch (ai.opponentState)
            {
                case BHAIOpponentState.Throw:
                    // Within 150 px, throws are answered with a jump, overhead and high attacks
                    // with a high block, and low attacks with a low block.
                    if (distX < 150.0)
                    {

                        aiDecisions.Add("JUMP");
                    }
                    break;
                case BHAIOpponentState.AttackO:
                case BHAIOpponentState.AttackAA:
                case BHAIOpponentState.AttackHigh:
                    if (distX < 150.0)
                    {
                        aiDecisions.Add("BLOCK_HIGH");
                    }
                    break;
                case BHAIOpponentState.AttackLow:
                    if (distX < 150.0)
                    {
                        aiDecisions.Add("BLOCK_LOW");
                    }
                    break;
                case BHAIOpponentState.Advancing:
                case BHAIOpponentState.Retreating:
                case BHAIOpponentState.Idle:
                case BHAIOpponentState.Crouch:
                    // Random attacks start only when no attack sequence is already running.
                    if (!ai.attackPlayer.Active)
                    {
                        aiDecisions.Add("RAND_ATK");
                    }
                    break;


                case BHAIOpponentState.BlockLow:
                   aiDecisions.Add("Overhead");
                    break;
                case BHAIOpponentState.Charging:
                    
                    aiDecisions.Add("RAND_ATK");
                    break;
                case BHAIOpponentState.Falling:
                case BHAIOpponentState.Hit:
                case BHAIOpponentState.ChangingStatus:
                    // An empty decision is added while the opponent is hit, falling or powering
                    // up.
                    aiDecisions.Add("");
                    break;
                case BHAIOpponentState.Null:
                    // An unclassified opponent, including one outside gameplay, draws a random
                    // attack.
                    aiDecisions.Add("RAND_ATK");
                    break;
            }
        }
        #endregion
        #endregion
    }
}
