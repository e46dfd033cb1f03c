/*
 * Runs one two-fighter match as a game component, from the intro through the rounds to the
 * hand-off to the next screen. The constructor loads shared particle effects, links the two
 * fighters as opponents and sizes the bounds and camera from the stage. It also registers seven
 * named handlers with a finite state machine and picks the first state from the mode. Each Update
 * moves the fighters, the camera, the state machine and three BHTimers, whose end callbacks run
 * the round messages, the KO flash, scoring and fades. Draw renders the stage, HUD, fighters and
 * particles into a 640x360 target, scales it to 1280x720 under the screenBlend tint, then adds
 * overlays. Dispose restores the frame time, releases resources, records arcade unlocks and clears
 * the static Match link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CydeVex.Characters;
using CydeVex.Menu;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using BattleHighLibrary.Characters;
using static CydeVex.Menu.BHSaveLoad;


namespace CydeVex
{
    /// <summary>
    /// This class will be a top-level interpreter of the game being played.
    /// Effectively, this class will be the match state of the mode being played;
    /// from here, methods will be called for the fighters to act, attack, and respond.
    /// </summary>
    public class BHMatch : DrawableGameComponent
    {
        /// <summary>
        /// Values stored in activateSuper. BYTE_NORMAL means regular play. BYTE_SUPER_P1 and
        /// BYTE_SUPER_P2 pick the fighter index whose super freeze is shown. BYTE_KO marks the KO
        /// sequence. Any value other than BYTE_NORMAL stops NormalUpdate from running.
        /// </summary>
        protected const byte BYTE_NORMAL = 255;
        protected const byte BYTE_SUPER_P1 = 0;
        protected const byte BYTE_SUPER_P2 = 1;
        protected const byte BYTE_KO = 250;
        /// <summary>
        /// Keys registered with fsm in the constructor: match-level states are in the 100s,
        /// round-level states in the 200s, and gameplay is 0.
        /// </summary>
        public const int STATE_MATCH_INTRO = 100;
        public const int STATE_MATCH_OUTRO = 101;
        public const int STATE_MATCH_END = 102;
        public const int STATE_ROUND_INTRO = 200;
        public const int STATE_ROUND_OUTRO = 201;
        public const int STATE_ROUND_END = 202;
        public const int STATE_GAMEPLAY = 0;
        /// <summary>
        /// Static flag. While it is true, Update skips fighters, camera, state machine, timers and
        /// particles, but the observer is still updated.
        /// </summary>
        public static bool pause = false;
        /// <summary>
        /// Static. Set only in Arcade when the observer has boss dialogue; that object receives fsm
        /// by reference instead of the match changing state itself. Dispose destroys it and nulls
        /// it.
        /// </summary>
        public static BHMatchDialogue dialogue = null;

        #region Rectangles and Vectors
        /// <summary>
        /// Exactly twice GAME_RECT, so the 640x360 render target is shown at 2x when drawn to the
        /// back buffer.
        /// </summary>
        public static Rectangle FINAL_DRAW_RECT = new Rectangle(0, 0, 1280, 720);
        public static Rectangle GAME_RECT = new Rectangle(0, 0, 640, 360);
        /// <summary>
        /// Static defaults that the constructor overwrites from the stage. CHARACTER_BOUNDS keeps X
        /// at 50 and gets the stage width minus 100, so a stage 800 wide gives a range of 50 to
        /// 750.
        /// </summary>
        public static Rectangle STAGE_RECT = new Rectangle(0, 0, 800, 324);
        public static Rectangle CHARACTER_BOUNDS = new Rectangle(50, 0, 700, 324);
        
        /// <summary>
        /// Translucent fills used only by DrawHitBoxes: red for attack boxes and projectiles, blue
        /// for hit boxes.
        /// </summary>
        private readonly Color HIT_BOX_RED = new Color(1.0f, 0.0f, 0.0f, 0.3735f);
        private readonly Color HIT_BOX_BLUE = new Color(0.0f, 0.0f, 1.0f, 0.3735f);
        Color HALF_TRANS_BLACK = new Color(0, 0, 0, 0.5f);

        public Texture2D[] PlayerMoveLists = new Texture2D[2];

        protected String roundMessage = String.Empty;

        public Color screenBlend = Color.White;
        protected Color colorKO = Color.Transparent;

        /// <summary>
        /// Default 3 selects the centre branch of EmitKOParticles. InitKO overwrites it through
        /// SpecifyKOType, and SetupKOParticle sets it again.
        /// </summary>
        public int koEmitterIndex = 3;
        
        public Vector2[] groundShadowPosition = new Vector2[2];
        public Texture2D[] CharPortraits = new Texture2D[2];

        /// <summary>
        /// Source rectangles in the EnergyBar texture: the symbol row starts at Y 41 and the
        /// container row (below) at Y 0. The constructor moves both X values by Width times the
        /// element index, so each element selects its own 182-wide column.
        /// </summary>
        protected Rectangle[] rectEnergySymbol = new Rectangle[]
        {
            new Rectangle(0, 41, 182, 40),
            new Rectangle(0, 41, 182, 40)
        };

        /// <summary>
        /// Tint for the super-token symbol. DrawEnergy changes these bytes every frame while a
        /// fighter holds a token.
        /// </summary>
        protected Color[] SuperTokenColors = new Color[]
        {
            BHRoot.TRANS_WHITE,
            BHRoot.TRANS_WHITE
        };

        protected Rectangle[] rectEnergyContainer = new Rectangle[]
        {
            new Rectangle(0, 0, 182, 40),
            new Rectangle(0, 0, 182, 40),
        };

        /// <summary>
        /// Destination rectangles in 640x360 space. DrawEnergy rewrites Width (and X for player
        /// one) from each fighter's energy every frame.
        /// </summary>
        protected Rectangle[] rectEnergyBar = new Rectangle[]
        {
            new Rectangle(52, 329, 131, 7),
            new Rectangle(402, 329, 131, 7)
        };

        protected Vector2[] vecHealthContainer = new Vector2[]
        {
            new Vector2(58, 26),
            new Vector2(320, 26)
        };

        /// <summary>
        /// Index 1's X is recomputed in DrawHealth so the flipped player-two bar stays anchored on
        /// its outer side.
        /// </summary>
        protected Vector2[] vecHealthBarPositions = new Vector2[]
        {
            new Vector2(99, 46),
            new Vector2(411, 46)
        };

        protected Vector2[] vecCharacterNames = new Vector2[]
        {
            new Vector2(112, 57),
            new Vector2(528, 57)
        };

        protected Vector2 vecTimePosition = new Vector2(319, 50);

        protected Vector2[] vecDrawScore = new Vector2[]
        {
            new Vector2(119, 29),
            new Vector2(521, 29)
        };

        /// <summary>
        /// Destination boxes for the two character portraits; player two's is drawn mirrored.
        /// </summary>
        protected Rectangle[] rectHealthPortraits = new Rectangle[]
        {
            new Rectangle(66, 31, 35, 40),
            new Rectangle(540, 31, 35, 40)
        };
        /// <summary>
        /// rectHealthContainer is the 262x50 frame in the HealthBar texture. The bar source below
        /// starts at Y 50, and its Width is rewritten in DrawHealth to 198 times HealthPercent.
        /// </summary>
        protected Rectangle rectHealthContainer = new Rectangle(0, 0, 262, 50);
        protected Rectangle[] rectHealthBar = new Rectangle[]
        {
            new Rectangle(0, 50, 198, 8),
            new Rectangle(0, 50, 198, 8)
        };
        /// <summary>
        /// The win icon source is read from the same HealthBar texture. Position slots 0 and 1 are
        /// for player one's wins and slots 2 and 3 for player two's, reached as i + 2.
        /// </summary>
        protected Rectangle rectWinIcon = new Rectangle(199, 50, 9, 7);
        protected Vector2[] WinIconPositions = new Vector2[]
        {
            new Vector2(262, 62),
            new Vector2(276, 62),
            new Vector2(369, 62),
            new Vector2(355, 62)
        };
        protected Vector2 originEnergyContainer = new Vector2(197, 24);
        protected Vector2 originEnergyBar = new Vector2(0, 0);
        protected Vector2 originHealthContainer = new Vector2(197, 24);
        protected Vector2 originHealthBar = new Vector2(0, 4);
        /// <summary>
        /// The constructor sets its width to the stage width; the rectangle is passed to
        /// stage.DrawSelf together with camMatrix.
        /// </summary>
        protected Rectangle stageDrawRect = new Rectangle(0, 0, 800, 360);
        #endregion
        
        /// <summary>
        /// State for the super portrait slide. NormalUpdate sets the start, goal and origin when a
        /// super begins, and Draw moves superPos toward superGoal each frame in 1280x720 space.
        /// </summary>
        protected Vector2 superPos = Vector2.Zero;
        protected Vector2 superGoal = Vector2.Zero;
        protected Vector2 superOrigin = Vector2.Zero;

        /// <summary>
        /// The enter, exit and update handlers are given to AddState as strings that match the
        /// public method names below, so a renamed handler needs its string changed in the
        /// constructor too.
        /// </summary>
        protected BHFiniteStateMachine fsm;
        /// <summary>
        /// Set to 0 in enterMatchIntro and raised by one in each enterRoundIntro; changeMessage
        /// shows it as "Round N".
        /// </summary>
        protected byte round;
        protected BHFighterBase winner;
        public bool determinedWinner;

        /// <summary>
        /// Shared countdown in seconds, reused by several states: 0.5 for the match intro, the
        /// round clock in gameplay, and 1 after a round outro. NormalUpdate lowers it only when
        /// activateSuper is normal and the mode is neither Training nor Challenge.
        /// </summary>
        protected float timer = 2;
        public bool IsInGamePlay { get { return fsm.State == STATE_GAMEPLAY; } }
        public int State { get { return fsm.State; } }

        protected Texture2D textureHealth;
        protected Texture2D textureEnergyContainer;
        protected Texture2D textureKO;
        public Texture2D textureGroundShadow;
        public Vector2 groundShadowOrigin;
        protected float deltaTime;

        protected BHFighterBase[] fighters = new BHFighterBase[2];
        protected BHMatchInput[] fighterInput = new BHMatchInput[2];

        protected List<object> listProjectiles = new List<object>(0);

        protected Matrix camMatrix = Matrix.Identity;
        /// <summary>
        /// Static so TriggerParticleInCam can turn world X into screen X. Only its X is ever
        /// written, always through the CamCenter setter.
        /// </summary>
        public static Vector3 camPosition = Vector3.Zero;
        
        public BHModeType modeType;
        protected BHStage stage;
        protected float stageMiddle;
        protected Vector2 camCenter;
        /// <summary>
        /// All three timers start with a float.MaxValue duration and get real lengths and end
        /// callbacks through Reinitialize. curBHTimer also uses its tag field: 1 while a timed step
        /// is pending, 0 once it is done.
        /// </summary>
        protected BHTimer curBHTimer = new BHTimer(float.MaxValue, null, true);
        protected BHTimer koBHTimer = new BHTimer(float.MaxValue, null, true);
        protected BHTimer superBHTimer = new BHTimer(float.MaxValue, null, true);
        protected bool showKO;
        public BHComboCounter comboCounter;
        /// <summary>
        /// Added to Game.Components in DetermineWinner when a round has a winner; its finished flag
        /// gates updateRoundOutro.
        /// </summary>
        protected BHScoreTallier _scoreTallier;
        /// <summary>
        /// Round time left when the round ended: copied from timer in InitKO, and set to 0 when the
        /// clock runs out. DetermineWinner turns it into the time bonus.
        /// </summary>
        protected float _finalTime;

        /// <summary>
        /// byte.MaxValue equals BYTE_NORMAL (255), so a match starts in normal updating. This field
        /// is public so other code can set a super value. InitKO sets BYTE_KO, and DeactivateSuper
        /// sets it back to normal.
        /// </summary>
        public byte activateSuper = byte.MaxValue;

        /// <summary>
        /// The setter keeps camMatrix in step with the centre. For example, a centre of 400 gives
        /// camPosition.X = -400 + 320 = -80, which shifts the world left so world x 400 draws at
        /// screen x 320. Code that changes the camCenter field directly must assign the property
        /// afterwards, as UpdateCamera does.
        /// </summary>
        public Vector2 CamCenter
        {
            get { return camCenter; }
            set
            {
                camCenter = value;
                camPosition.X = (int)(-CamCenter.X + GAME_RECT.Center.X);
                camMatrix.Translation = camPosition;
            }
        }

        //Maths:
        /* camCenter/(stageMiddle*2) must have a limit of CameraLeftMost (lim_x0+) and 
         * CameraRightMost (lim_x1-).
         * since camCenter's range is from stageMiddle*2*limit_x0+ and stageMiddle*limit_x1-,
         * camCenter should be able to maintain that BOTH characters are on camera at ALL times
         */

        /// <summary>
        /// Represents the way the camera is shaking. See Update for the exact usage of the 4-part vector
        /// </summary>
        public Vector4 camShakeAmount = new Vector4(0, 0, 0, 10);

        #region Animation Constants
        /// <summary>
        /// Cycles from empty to "Round N" to "FIGHT!" and back to empty through changeMessage. Draw
        /// centres it on the full window with a black shadow.
        /// </summary>
        protected string curMessage = String.Empty;
        public byte endMatch = 0;
        #endregion

        /// <summary>
        /// Static. Supplies the arcade score, boss dialogue, win and continue counts and the
        /// controlled character. When it is set, it is updated and drawn every frame. DrawHealth
        /// reads its ModeType without a null check.
        /// </summary>
        public static GameObserver observer;

        //Render Targets for post process below, to be sent to GC once done.
        
        protected RenderTarget2D renderTarget;
        protected RenderTarget2D projTarget;

        /// <summary>
        /// Order matters here. Particles are loaded into the static cache and BHFighterBase.Match
        /// is set first. The states are registered before any ChangeState call. The stage bounds
        /// set stageMiddle before the camera and fighter positions are derived from it.
        /// </summary>
        public BHMatch(Game game, BHModeType mT, BHFighterBase playerOne, BHFighterBase playerTwo, BHStage stage)
            : base(game)
        {
            //Particles:
            LoadParticleAndStore(game, "Dust", "Dust_Land");
            LoadParticleAndStore(game, "Light", "Hit_Light");
            LoadParticleAndStore(game, "Med", "Hit_Med");
            LoadParticleAndStore(game, "Heavy", "Hit_Heavy");
            LoadParticleAndStore(game, "Block", "Hit_Block");
            LoadParticleAndStore(game, "Dash-1", "Dust_RightLeft");
            LoadParticleAndStore(game, "Dash1", "Dust_LeftRight");
            LoadParticleAndStore(game, "SuperKO", "SuperKOParticle");

            _scoreTallier = new BHScoreTallier(game);
            // Static link from every fighter to the current match; Dispose sets it back to null.
            BHFighterBase.Match = this;
            modeType = mT;
            comboCounter = new BHComboCounter();
            //Utilizing the FSM:
            fsm = new BHFiniteStateMachine("Match", this);
            fsm.AddState(STATE_MATCH_INTRO, "enterMatchIntro", "exitMatchIntro", "updateMatchIntro");
            fsm.AddState(STATE_MATCH_OUTRO, "enterMatchOutro", "exitMatchOutro", "updateMatchOutro");
            fsm.AddState(STATE_MATCH_END, "enterMatchEnd", "exitMatchEnd", "updateMatchEnd");
            fsm.AddState(STATE_ROUND_INTRO, "enterRoundIntro", "exitRoundIntro", "updateRoundIntro");
            fsm.AddState(STATE_ROUND_OUTRO, "enterRoundOutro", "exitRoundOutro", "updateRoundOutro");
            fsm.AddState(STATE_ROUND_END, "enterRoundEnd", "exitRoundEnd", "updateRoundEnd");
            fsm.AddState(STATE_GAMEPLAY, "enterGameplay", "exitGameplay", "updateGameplay");

            fighters[0] = playerOne;
            fighters[1] = playerTwo;
            fighters[0].opponent = fighters[1];
            fighters[1].opponent = fighters[0];

            // Only player two is checked for AI input. An AI input is given the root game and the
            // fighter it drives.
            if(fighters[1].Input is BHAIInput)
                (fighters[1].Input as BHAIInput).AssignFighter(game as BHRoot, fighters[1]);

            this.stage = stage;

            // Half the stage width; used for the camera clamp, panning and the starting positions.
            // A stage 800 wide gives 400.
            stageMiddle = stage.parameters.Bounds.Width * 0.5f;
            STAGE_RECT = stage.parameters.Bounds;

            CHARACTER_BOUNDS.Width = stage.parameters.Bounds.Width - 100;

            stageDrawRect.Width = stage.parameters.Bounds.Width;


            PresentationParameters pp = game.GraphicsDevice.PresentationParameters;

            // Both targets use the 640x360 game resolution. All gameplay drawing goes into
            // renderTarget, which Draw later scales to the window.
            renderTarget = new RenderTarget2D(game.GraphicsDevice,
                GAME_RECT.Width, GAME_RECT.Height);
            projTarget = new RenderTarget2D(game.GraphicsDevice, 
                GAME_RECT.Width, GAME_RECT.Height);

            // Set through the property so camMatrix is correct before the fighters are placed 100
            // px either side of the centre: 300 and 500 on a stage 800 wide. Both fighters stand
            // on the ground line Y 324.
            CamCenter = new Vector2(stageMiddle, 0);

            fighters[0].Position.X = camCenter.X - 100;
            fighters[1].Position.X = CamCenter.X + 100;

            fighters[0].Position.Y = 324;
            fighters[1].Position.Y = 324;

            // The two fighters get opposite Side signs, matching player one on the left and player
            // two on the right.
            fighters[0].Side = 1;
            fighters[1].Side = -1;
            // The column offset is the element's enum value times 182; for example, a value of 2
            // puts X at 364.
            rectEnergyContainer[0].X = rectEnergyContainer[0].Width * (int)fighters[0].Parameters.Element;
            rectEnergyContainer[1].X = rectEnergyContainer[1].Width * (int)fighters[1].Parameters.Element;
            rectEnergySymbol[0].X = rectEnergyContainer[0].X;
            rectEnergySymbol[1].X = rectEnergyContainer[1].X;

            // The HUD textures come from contentImage, which UnloadContentImage unloads when the
            // match is disposed.
            textureHealth = (game as BHRoot).contentImage.Load<Texture2D>("Interface" +
                System.IO.Path.DirectorySeparatorChar + "HealthBar");
            textureEnergyContainer = (game as BHRoot).contentImage.Load<Texture2D>("Interface" +
                System.IO.Path.DirectorySeparatorChar + "EnergyBar");

            textureKO = (game as BHRoot).contentImage.Load<Texture2D>("Interface" +
                System.IO.Path.DirectorySeparatorChar + "KO-Symbol");

            // Training and Challenge skip the intro and go straight to gameplay. Arcade with boss
            // dialogue leaves the first transition to BHMatchDialogue, which holds fsm by
            // reference. Every other mode, and Arcade without dialogue, starts at the match intro.
            if (modeType != BHModeType.Training && modeType != BHModeType.Challenge)
            {
                dialogue = null;
                if(modeType == BHModeType.Arcade)
                {
                    // In Arcade mode observer must already be set, because it is read here with no
                    // null check.
                    String[] data = observer.getBossDialogue();
                    if (data != null)
                        dialogue = new BHMatchDialogue(game, ref data, ref fsm);
                    else
                        fsm.ChangeState(STATE_MATCH_INTRO);
                }
                else
                    fsm.ChangeState(STATE_MATCH_INTRO);
            }
            else
            {
                fsm.ChangeState(STATE_GAMEPLAY);
            }

            // Saves the normal frame interval so Dispose and DetermineWinner can restore it. The
            // second value doubles the whole-millisecond part, so 16.667 ms becomes 32 ms. InitKO
            // uses it, which halves the update rate during a KO.
            timeSpanDefault = Game.TargetElapsedTime;
            timeSpanHalf = TimeSpan.FromMilliseconds(timeSpanDefault.Milliseconds * 2);
        }

        /// <summary>
        /// Static and shared by every match, so effects and their live particles outlive a single
        /// match. Dispose and Reset terminate the emitters rather than removing entries.
        /// </summary>
        static public Dictionary<string, ParticleEffect> particleEffectDict;

        /// <summary>
        /// Creates the dictionary on first use. A key already present returns the cached effect and
        /// ignores filePath. Otherwise the effect is loaded through game.Content, then LoadContent
        /// and Initialise are called before it is returned.
        /// </summary>
        static public ParticleEffect LoadParticleAndStore(Game game, String dictRef, String filePath)
        {
            if (particleEffectDict == null)
                particleEffectDict = new Dictionary<string, ParticleEffect>();

            if (particleEffectDict.ContainsKey(dictRef))
                return particleEffectDict[dictRef];
            particleEffectDict.Add(
                dictRef,
                game.Content.Load<ParticleEffect>(filePath));
            particleEffectDict[dictRef].LoadContent(game.Content);
            particleEffectDict[dictRef].Initialise();

            return particleEffectDict[dictRef];
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        #region Gameplay Methods

        /// <summary>
        /// Returns int.MinValue when the fighter array or slot is null. An id outside 0 or 1 throws
        /// instead.
        /// </summary>
        public int GetPlayerState(int id)
        {
            if (fighters != null && fighters[id] != null)
            {
                return fighters[id].CurrentState;
            }
            else
                return int.MinValue;
        }

        protected TimeSpan timeSpanDefault;
        protected TimeSpan timeSpanHalf;
        /// <summary>
        /// Restores the frame interval first, because a KO may have left it doubled. Then it stops
        /// music and terminates every emitter in the shared cache so no particles carry into the
        /// next screen. After that it releases the stage, targets, inputs and sounds, records
        /// arcade unlocks and unloads both content managers before the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Game.TargetElapsedTime = timeSpanDefault;

            MediaPlayer.Stop();

            foreach (var part in particleEffectDict.Values)
            {
                if (part != null)
                {
                    foreach (var emitter in part)
                    {
                        if (emitter != null)
                        {
                            emitter.Terminate();
                        }
                    }
                }
            }
            stage.Dispose();
            renderTarget.Dispose();
            projTarget.Dispose();

            // Cleared before the inputs and sounds are released, so fighters no longer reach this
            // match while it tears down.
            BHFighterBase.Match = null;
            fighters[0].Input.Dispose();
            fighters[1].Input.Dispose();
            fighters[0].RemoveSFX();
            fighters[1].RemoveSFX();

            BHSFXList.EmptySFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList);

            #region Arcade Win Checker
            // Unlock checks run only in Arcade after at least 7 wins. Each record counts as not
            // yet earned while its nullable unlocked has no value. Assigning false gives it a
            // value, so the popup, with ids 1 to 4, and the timestamp happen once per character.
            if(observer != null && 
                modeType == BHModeType.Arcade &&
                observer.arcadeWins >= 7)
            {
                int charIndex = observer.controllingCharExtras.CharIndex;
                if (!GameData.CharacterData[charIndex].completedArcade.unlocked.HasValue)
                {
                    GameData.CharacterData[charIndex].completedArcade.unlocked = false;
                    GameData.CharacterData[charIndex].completedArcade.dateTime = DateTime.Now;
                    BHPopupManager.Instance.AddPopup(charIndex, 1);
                }
                // The hard-mode record needs Difficulty exactly 8, and the no-loss record needs
                // zero continues at Difficulty 4 or higher.
                if(GameData.Difficulty == 8f && !GameData.CharacterData[charIndex].completedArcadeOnHard.unlocked.HasValue)
                {
                    GameData.CharacterData[charIndex].completedArcadeOnHard.unlocked = false;
                    GameData.CharacterData[charIndex].completedArcadeOnHard.dateTime = DateTime.Now;
                    BHPopupManager.Instance.AddPopup(charIndex, 2);
                }
                if (observer.continuesUsed == 0 && GameData.Difficulty >= 4f 
                    && !GameData.CharacterData[charIndex].completedArcadeWithoutLosing.unlocked.HasValue)
                {
                    GameData.CharacterData[charIndex].completedArcadeWithoutLosing.unlocked = false;
                    GameData.CharacterData[charIndex].completedArcadeWithoutLosing.dateTime = DateTime.Now;
                    BHPopupManager.Instance.AddPopup(charIndex, 3);
                }
                // The fourth record needs at least 8 arcade wins.
                if(observer.arcadeWins >= 8 && 
                    !GameData.CharacterData[charIndex].completedArcadeDreamMatch.unlocked.HasValue)
                {
                    GameData.CharacterData[charIndex].completedArcadeDreamMatch.unlocked = false;
                    GameData.CharacterData[charIndex].completedArcadeDreamMatch.dateTime = DateTime.Now;
                    BHPopupManager.Instance.AddPopup(charIndex, 4);
                }
            }
            #endregion

            // Called after the unlock records may have changed.
            BHRoot.GlobalSaveLoad.RequestDevice(true);

            if (dialogue != null)
            {
                dialogue.Destroy(false);
                dialogue = null;
            }

            // Unloads both contentImage and contentAudio, so the HUD textures and any stage song
            // loaded through them are no longer usable; PlaySong checks IsDisposed for this
            // reason.
            UnloadContentImage();
            base.Dispose(disposing);
        }
        
        
        
        private void UnloadContentImage()
        {
            (Game as BHRoot).contentImage.Unload();

            (Game as BHRoot).contentAudio.Unload();
        }
        
        /// <summary>
        /// Runs between rounds. It re-centres the camera through the property, puts the fighters
        /// 100 px either side of the centre, resets each fighter, hides the KO symbol and
        /// terminates every emitter. ResetStats sets health and energy before calling it.
        /// </summary>
        public virtual void Reset()
        {
            determinedWinner = false;
            //Reset the cam:
            CamCenter = new Vector2(stageMiddle, 0);
            fighters[0].Position.X = CamCenter.X - 100;
            fighters[1].Position.X = camCenter.X + 100;

            fighters[0].Reset();
            fighters[1].Reset();

            colorKO = Color.Transparent;

            foreach (var part in particleEffectDict.Values)
            {
                if (part != null)
                {
                    foreach (var emitter in part)
                    {
                        if (emitter != null)
                        {
                            emitter.Terminate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives both fighters 300 energy, 1000 health and zero shadow length, then performs the
        /// round Reset.
        /// </summary>
        public void ResetStats()
        {
            foreach (BHFighterBase fighter in fighters)
            {
                fighter.ShadowLength = 0;
                fighter.Energy = 300;
                fighter.Health = 1000;
            }
            Reset();
        }

        #endregion

        #region FSM
        /// <summary>
        /// In Arcade, carries the observer's running score onto player one. Then it starts round
        /// counting at 0 and waits 0.5 s on the shared timer before updateMatchIntro moves on to
        /// the round intro.
        /// </summary>
        public void enterMatchIntro()
        {
            fighters[0].Score += (observer != null && modeType == BHModeType.Arcade) ? observer.ARCADE_score : 0;

            round = 0;
            timer = 0.5f;
        }
        /// <summary>
        /// Volume is a percentage scaled to 0 to 1, so 80 becomes 0.8. Music repeats, and the song
        /// is reloaded from contentAudio when an earlier unload has disposed it.
        /// </summary>
        public void PlaySong()
        {
            MediaPlayer.Volume = (float)GameData.BGMVol * 0.01f;
            MediaPlayer.Stop();
            MediaPlayer.IsRepeating = true;
            // Plays after a reload only if the load produced a live song.
            if (stage.song.IsDisposed)
            {
                stage.song = (Game as BHRoot).contentAudio.Load<Song>(stage.parameters.SongFile);
                if (!stage.song.IsDisposed)
                    MediaPlayer.Play(stage.song);
            }
            else
                MediaPlayer.Play(stage.song);
        }
        public void exitMatchIntro()
        {
        }
        public void updateMatchIntro()
        {
            if (timer <= 0)
            {
                fsm.ChangeState(STATE_ROUND_INTRO);
            }
        }

        /// <summary>
        /// Arms a 1-second timer that starts the changeMessage chain for the new round number.
        /// </summary>
        public void enterRoundIntro()
        {
            round++;
            curBHTimer = new BHTimer(1.0f, new BHTimer.BHTimerEndFunction(changeMessage), true);
        }

        /// <summary>
        /// Each call advances the text and re-arms the 1-second timer. From round intro entry that
        /// gives a blank second, then "Round N", then "FIGHT!", and at 3 s the text clears and
        /// gameplay starts.
        /// </summary>
        public virtual void changeMessage()
        {
            if (curMessage == String.Empty)
            {
                curMessage = "Round " + round;
                curBHTimer.Reinitialize(1, new BHTimer.BHTimerEndFunction(changeMessage), true);
            }
            else if (curMessage == "FIGHT!")
            {
                curMessage = String.Empty;
                // Guarded so a callback that fires after the state has moved on does not force
                // gameplay.
                if (fsm.State == STATE_ROUND_INTRO)
                    fsm.ChangeState(STATE_GAMEPLAY);

            }
            else
            {
                curMessage = "FIGHT!";
                curBHTimer.Reinitialize(1, new BHTimer.BHTimerEndFunction(changeMessage), true);
            }
        }

        public void updateRoundIntro()
        {
        }

        /// <summary>
        /// Moves to newState once the shared timer reaches zero or below.
        /// </summary>
        void FSMTimerCheck(int newState)
        {
            if (timer <= 0)
            {
                fsm.ChangeState(newState);
            }
        }
        public void enterOutro()
        {
            timer = 1;
        }
        public void exitOutro()
        {
            screenBlend = Color.White;
        }
        /// <summary>
        /// scale is timer over 1. The curve -4s² + 4s is 0 at s = 0 and s = 1 and peaks at 1 when s
        /// = 0.5. screenBlend therefore runs from white to black and back, and timer 0.5 gives full
        /// black, at which point Reset runs.
        /// </summary>
        public void updateOutro()
        {
            float defaultScale = 1.0f;
            float scale = timer / defaultScale;
            Color blackTint = Color.White;
            // From wolfram alpha equation
            // got rid of constant term, -ax^2 + ax + 0
            scale = -4f * (float)Math.Pow(scale, 2) + 4f * (scale);
            screenBlend = Color.Lerp(Color.Black, Color.White, 1 - scale);
            if (screenBlend == Color.Black || scale >= defaultScale)
                Reset();

            FSMTimerCheck(STATE_GAMEPLAY);
        }

        /// <summary>
        /// Sets the round clock by mode. Arcade, Versus and ExVolley use the saved round length and
        /// ExCar uses its own constant. Every other mode gets infinity, which also keeps the HUD
        /// clock hidden.
        /// </summary>
        public void enterGameplay()
        {
            switch(modeType)
            {
                case BHModeType.Arcade:
                case BHModeType.Versus:
                case BHModeType.ExVolley:
                    timer = GameData.RoundTimer;
                    break;
                case BHModeType.ExCar:
                    timer = BHMatchCar.CAR_TIMER;
                    break;
                default:
                    timer = float.PositiveInfinity;
                    break;
            }
        }

        public void exitGameplay()
        {
        }

        /// <summary>
        /// At zero time only the four timed modes end the round; every other mode returns and keeps
        /// playing.
        /// </summary>
        public virtual void updateGameplay()
        {
            if (timer <= 0)
            {
                switch (modeType)
                {
                    case BHModeType.Arcade:
                    case BHModeType.Versus:
                    case BHModeType.ExCar:
                    case BHModeType.ExVolley:
                        break;
                    default:
                        return;
                }
                // Time-out leaves no time bonus, because DetermineWinner scores _finalTime as 0.
                _finalTime = 0;
                fsm.ChangeState(STATE_ROUND_OUTRO);
            }
        }

        /// <summary>
        /// Base behaviour: no stage-specific hit, and CheckMySide and KeepInBounds below do
        /// nothing. Derived match types override them.
        /// </summary>
        public virtual bool TestAttackInStage(int index, BHAttackParameters atk, ref Rectangle hitBox)
        {
            return false;
        }

        public virtual void CheckMySide(int index)
        {
        }

        /// <summary>
        /// The KO'd fighter picks the emitter index and element used to colour the KO burst. The
        /// remaining time is kept for scoring and the frame interval is doubled. BYTE_KO stops
        /// NormalUpdate and aims the camera, and after 0.5 s TurnOnKO shows the symbol.
        /// </summary>
        public void InitKO(BHFighterBase fighter)
        {
            BHFighterElement element;
            fighter.SpecifyKOType(out koEmitterIndex, out element);
            SetupKOParticle(element, koEmitterIndex);
            _finalTime = timer;
            Game.TargetElapsedTime = timeSpanHalf;
            activateSuper = BYTE_KO;
            koBHTimer.Reinitialize(0.5f, new BHTimer.BHTimerEndFunction(TurnOnKO), true);
        }
        /// <summary>
        /// Toggles the KO display. The first call shows it, plays the KO sound and re-arms for 1.5
        /// s. The second call hides it and moves to the round outro.
        /// </summary>
        void TurnOnKO()
        {
            showKO = !showKO;
            if(showKO)
            {
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                    BHRoot.GlobalSFXList.Attacks["KO"], GameData.SFXVol * 0.01f, -0f, 0);
                koBHTimer.Reinitialize(1.5f, new BHTimer.BHTimerEndFunction(TurnOnKO), true);
            }
            else
                fsm.ChangeState(STATE_ROUND_OUTRO);
        }

        /// <summary>
        /// tag 1 marks scoring as pending; after 1.5 s, DetermineWinner sets tag back to 0.
        /// </summary>
        public void enterRoundOutro()
        {
            curBHTimer.tag = 1;
            curBHTimer.Reinitialize(1.5f, new BHTimer.BHTimerEndFunction(DetermineWinner), true);
        }

        /// <summary>
        /// Outputs between -1 and 1.
        /// </summary>
        /// <param name="position">Position to mix</param>
        /// <returns>-1 being left, 1 being right</returns>
        public float DeterminePanning(ref Vector2 position)
        {
            // Distance from the camera centre relative to half the stage. With stageMiddle 400 and
            // centre 400, x 600 gives 0.5, and x 900 gives 1.25, which is clamped to 1.
            return MathHelper.Clamp(
                (position.X - camCenter.X)
                / (stageMiddle),
                -1, 1);
        }
        public virtual void KeepInBounds(BHFighterBase fighter)
        {
        }

        /// <summary>
        /// Higher remaining health wins the round, and equal health makes both fighters lose it.
        /// Only a round with a winner starts the score tally. Its three parts are scaled to fixed
        /// maxima: time (only when at most 99 s), remaining health percent, and 10,000,000 per hit
        /// of the longest combo.
        /// </summary>
        protected virtual void DetermineWinner()
        {
            //Determine a winner:
            winner = null;
            // Undoes the doubled frame interval that InitKO set.
            Game.TargetElapsedTime = timeSpanDefault;
            if (fighters[0].Health > fighters[1].Health)
            {
                winner = fighters[0];
                fighters[0].WinRound();
                fighters[1].LoseRound();
            }
            else if (fighters[0].Health < fighters[1].Health)
            {
                winner = fighters[1];
                fighters[1].WinRound();
                fighters[0].LoseRound();
            }
            else
            {
                fighters[0].LoseRound();
                fighters[1].LoseRound();
            }
            timer = 1;
            curBHTimer.tag = 0;

            if (winner != null)
            {
                Game.Components.Add(_scoreTallier);
                _scoreTallier.finishAction = ScoreTallyDone;
                
                // Example: 49.5 s left gives 1E+08 × 49.5 / 99 = 50,000,000. A timer above 99,
                // such as infinity in untimed modes, scores 0. HealthPercent 0.25 gives
                // 25,000,000, and a 12-hit combo gives 120,000,000.
                var maxTime = (1E+08 * (_finalTime <= 99 ? _finalTime / 99 : 0.0));
                var realTime = (ulong)Math.Ceiling(maxTime);
                var maxHealth = (ulong)Math.Ceiling((1E+08 * winner.HealthPercent));
                var maxCombo = (long)(10000000 * winner.MaxCombo);
                // An AI winner's tally is driven by its opponent's input, so the human player can
                // operate the score screen.
                var padInput = winner.isAI ? winner.opponent.Input.Base : winner.Input.Base;

                _scoreTallier.Start(realTime, maxHealth, (ulong)maxCombo, padInput, null);
            }
        }

        /// <summary>
        /// Adds the tally total to the winner, or to player one when there is no winner.
        /// </summary>
        protected void ScoreTallyDone()
        {
            if (winner != null)
                winner.Score += _scoreTallier.TotalScore;
            else
                fighters[0].Score += _scoreTallier.TotalScore;
        }
        public void updateRoundOutro()
        {
            // Needs all three conditions: the shared timer (set to 1 by DetermineWinner) has run
            // out, tag shows scoring was done, and the tally has finished.
            if(timer < 0 && curBHTimer.tag == 0 /* finished with timer */ && _scoreTallier.finished)
                fsm.ChangeState(STATE_ROUND_END);
        }
        public void exitRoundOutro()
        {
        }
        /// <summary>
        /// The first fighter to 2 round wins ends the match. Otherwise, after 1 s, BeginFadeOut
        /// resets the round under the fade.
        /// </summary>
        public virtual void enterRoundEnd()
        {
            if (fighters[0].Wins >= 2 || fighters[1].Wins >= 2)
            {
                fsm.ChangeState(STATE_MATCH_END);
            }
            else
                curBHTimer.Reinitialize(1, new BHTimer.BHTimerEndFunction(BeginFadeOut), true);
        }
        public void exitRoundEnd()
        {
        }

        /// <summary>
        /// Runs the round Reset halfway through the fade. It then sets tag 1 so updateRoundEnd
        /// reverses the blend direction, and after another 1 s EndFadeOut starts the next round
        /// intro.
        /// </summary>
        public void BeginFadeOut()
        {
            Reset();
            curBHTimer.tag = 1;
            curBHTimer.Reinitialize(1, new BHTimer.BHTimerEndFunction(EndFadeOut), true);
        }

        public void EndFadeOut()
        {
            curBHTimer.tag = 0;
            fsm.ChangeState(STATE_ROUND_INTRO);
        }

        /// <summary>
        /// tag 0 blends by 1 minus the timer percentage and tag 1 by the percentage itself, so the
        /// two halves of the round-end timer run the white-black lerp in opposite directions.
        /// </summary>
        public void updateRoundEnd()
        {
            if (curBHTimer.tag == 0)
            {
                screenBlend = Color.Lerp(Color.White, Color.Black, 1 - curBHTimer.GetPercentage());
            }
            else
            {
                screenBlend = Color.Lerp(Color.White, Color.Black, curBHTimer.GetPercentage());
            }
        }
        /// <summary>
        /// After 2 s the timer calls exitMatchEnd directly; the same method is also registered as
        /// this state's exit handler.
        /// </summary>
        public void enterMatchEnd()
        {
            curBHTimer.Reinitialize(2, new BHTimer.BHTimerEndFunction(exitMatchEnd), true);
        }
        /// <summary>
        /// Removes this component and adds the next screen for the mode. ExBall and ExCar keep the
        /// best score by level or by character. Finally it disposes the match.
        /// </summary>
        public void exitMatchEnd()
        {
            Game.Components.Remove(this);
            switch(modeType)
            {
                case BHModeType.Training:
                {
                    BHCharSelect charSelect = new BHCharSelect(Game, modeType, false);
                    Game.Components.Add(charSelect);
                    break;
                }
                case BHModeType.ExBall:
                {
                    GameData.BallGameScores[BHMatchBalls.level] =
                        Math.Max(GameData.BallGameScores[BHMatchBalls.level], fighters[0].Score);
                    BHCharSelect charSelect = new BHCharSelect(Game, modeType, false);
                    Game.Components.Add(charSelect);
                    break;
                }
                case BHModeType.ExCar:
                {
                    ulong score = 0;
                    int charIndex = -1;
                    // With one player in ExCar, player one's score is recorded and character
                    // select follows. Otherwise the winner's score is recorded and the win screen
                    // follows.
                    if(BHMatchCar.playerNumber == 1)
                    {
                        charIndex = fighters[0].ExtraParameters.CharIndex;
                        score = fighters[0].Score;
                        BHCharSelect charSelect = new BHCharSelect(Game, modeType, false);
                        Game.Components.Add(charSelect);
                    }
                    else
                    {
                        charIndex = winner.ExtraParameters.CharIndex;
                        score = winner.Score;
                        BHWinScreen winScreen = new BHWinScreen(Game, winner, -1, -1, modeType);
                        Game.Components.Add(winScreen);
                    }
                    GameData.CarGameScores[charIndex] = Math.Max(GameData.CarGameScores[charIndex], score); 
                    break;
                }
                case BHModeType.ExVolley:
                default:
                {
                    BHWinScreen winScreen = new BHWinScreen(Game, winner, -1, -1, modeType);
                    Game.Components.Add(winScreen);
                    break;
                }
            }

            Dispose();
        }
        /// <summary>
        /// Music volume drops by 0.015 each frame. The blend factor is doubled and capped at 1, so
        /// the screen reaches black over half of the timer's percentage range.
        /// </summary>
        public void updateMatchEnd()
        {
            MediaPlayer.Volume -= 0.015f;
            screenBlend = Color.Lerp(Color.White, Color.Black, Math.Min(1,2 * (1 - curBHTimer.GetPercentage())));
        }
        #endregion

        public void DeactivateSuper()
        {
            activateSuper = BYTE_NORMAL;
        }

        void CreateKOParticles()
        {
            for (int x = 0; x < 750; x++)
            {
            }
        }

        /// <summary>
        /// camShakeAmount.Z collects elapsed seconds even while paused or while the guide is open,
        /// and UpdateCamera uses it as the phase of the shake.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            camShakeAmount.Z += deltaTime;

            // While the system guide is visible, nothing but the shake phase and base.Update runs.
            if (!BHRoot.GuideIsVisible) 
            {
                if (!pause) // Forget about effects!
                {
                    float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (activateSuper == BYTE_NORMAL)
                        NormalUpdate(gameTime, elapsedSeconds);
                    UpdateCamera();

                    #region Changing States
                    // The fsm update runs after the fighters and camera, and the timers run after
                    // the fsm. A timer callback that changes state is therefore first updated on
                    // the next frame.
                    fsm.Update();
                    #endregion

                    if (curBHTimer != null)
                        curBHTimer.Update(elapsedSeconds);
                    if (koBHTimer != null)
                        koBHTimer.Update(elapsedSeconds);
                    if (superBHTimer != null)
                        superBHTimer.Update(elapsedSeconds);
                    
                    foreach (var part in particleEffectDict.Values)
                    {
                        part.Update(elapsedSeconds);
                    }
                }
                if(observer != null)
                {
                    observer.Update(gameTime);
                    if(modeType == BHModeType.Challenge)
                    {
                        // In Challenge mode the controlled fighter gains 10 energy every frame it
                        // is idle, so one second at 60 frames adds 600.
                        if(fighters[observer.controllingCharPlayerOne ? 0 : 1].fsm.State == BHFighterBase.STATE_IDLE)
                        {
                            fighters[observer.controllingCharPlayerOne ? 0 : 1].Energy += 10f;
                        }
                    }
                }
            }


            base.Update(gameTime);
        }

        /// <summary>
        /// The target is the midpoint between the fighters, or one fighter during a super or KO. It
        /// is clamped so the 640-wide view stays inside the stage, shaken, then smoothed.
        /// </summary>
        protected virtual void UpdateCamera()
        {
            float lastCenter = camCenter.X;

            float numLinInterp = 0.5f;

            if (activateSuper != BYTE_NORMAL)
            {
                switch (activateSuper)
                {
                    case BYTE_NORMAL:
                        break;
                    case BYTE_SUPER_P1:
                        numLinInterp = 0;
                        break;
                    case BYTE_SUPER_P2:
                        numLinInterp = 1;
                        break;
                    case BYTE_KO:
                        numLinInterp = fighters[0].Health < fighters[1].Health ? 0 : 1;
                        break;
                }
            }

            // Case BYTE_KO picks fighter 0 when it has less health and fighter 1 otherwise, so the
            // camera follows the fighter with lower health.
            camCenter.X = MathHelper.Lerp(fighters[0].Position.X, fighters[1].Position.X, numLinInterp);
            // On a stage 800 wide the centre stays within 320 to 480.
            camCenter.X = MathHelper.Clamp(camCenter.X, 320f, stageMiddle * 2 - 320f);

            // X is the shake amplitude, and it is added as X·sin(W·Z), so the default W of 10
            // radians per second swings about 1.6 times a second. Y is taken off the amplitude
            // each frame until X is no longer positive.
            if (camShakeAmount.X > 0)
            {
                camCenter.X += camShakeAmount.X * (float)Math.Sin(camShakeAmount.W * camShakeAmount.Z);

                camShakeAmount.X -= camShakeAmount.Y;
            }

            // Moves only 12.5% of the way to the new target each frame: a last centre of 400 with
            // a target of 480 gives 410.
            camCenter.X = MathHelper.Lerp(camCenter.X, lastCenter, 0.875f);

            CamCenter = camCenter;
        }

        /// <summary>
        /// Counts the round clock down except in Training and Challenge; Training adds the recorder
        /// component once. The fighters update in player order. Any non-normal activateSuper set
        /// during those updates, BYTE_KO included, arms the 0.75-second superBHTimer that calls
        /// DeactivateSuper.
        /// </summary>
        protected virtual void NormalUpdate(GameTime gameTime, float elapsedSeconds)
        {
            
            if (modeType != BHModeType.Training && modeType != BHModeType.Challenge)
                timer -= elapsedSeconds;            
            else if (modeType == BHModeType.Training && Match.BHRecorder.instance == null)
                Game.Components.Add(Match.BHRecorder.GetInstance(Game, fighters[0], gameTime));


            #region Updates for Fighters
            fighters[0].Update(gameTime);
            fighters[1].Update(gameTime);
            #endregion

            comboCounter.Update(gameTime);

            if (activateSuper != BYTE_NORMAL)
            {

                if (activateSuper == BYTE_SUPER_P1)
                {

                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                        BHRoot.GlobalSFXList.Attacks["SuperMove"], GameData.SFXVol * 0.01f, 0, -1f);

                    // Player one's portrait starts one portrait width off the left edge and slides
                    // to x 0, with its origin at the bottom-left and its base at y 720. The sound
                    // is panned fully left.
                    superPos.X = -fighters[0].LargePortrait.Width;
                    superPos.Y = 360 * 2;
                    superGoal.X = 0;
                    superGoal.Y = 360 * 2;
                    superOrigin.X = 0;
                    superOrigin.Y = fighters[0].LargePortrait.Height;

                }
                else if (activateSuper == BYTE_SUPER_P2)
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                        BHRoot.GlobalSFXList.Attacks["SuperMove"], GameData.SFXVol * 0.01f, 0, 1f);
                    // Player two's portrait mirrors this: it starts one width past x 1280, slides
                    // to 1280, uses a bottom-right origin and is panned right.
                    superPos.X = 1280 + fighters[1].LargePortrait.Width;
                    superPos.Y = 360 * 2;
                    superGoal.X = 1280;
                    superGoal.Y = 360 * 2;

                    superOrigin.X = fighters[1].LargePortrait.Width;
                    superOrigin.Y = fighters[1].LargePortrait.Height;
                }
                superBHTimer.Reinitialize(0.75f, new BHTimer.BHTimerEndFunction(DeactivateSuper), true);
            }
        }


        private void CreateSuperStartParticlesLeft()
        {
            Color beneathColor = Color.Lerp(Color.White, BHFighterBase.ElementColorDict[fighters[0].Parameters.Element], 0.9f);
            for (int x = 0; x < 500; x++)
            {
            }
        }

        private void CreateSuperStartParticlesRight()
        {
            Color beneathColor = Color.Lerp(Color.White, BHFighterBase.ElementColorDict[fighters[1].Parameters.Element], 0.9f);
            for (int x = 0; x < 500; x++)
            {
            }
            
        }

        /// <summary>
        /// Draws inside the 640x360 target. Player two's HUD pieces are mirrored. Its name and
        /// score use an origin of the text's measured width, so they end at their position rather
        /// than start there.
        /// </summary>
        private void DrawHealth(ref SpriteBatch sb)
        {
            sb.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            sb.Draw(CharPortraits[0], rectHealthPortraits[0], Color.White);
            sb.Draw(CharPortraits[1], rectHealthPortraits[1], null, Color.White, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);

            sb.Draw(textureHealth, vecHealthContainer[0], rectHealthContainer, Color.White);
            sb.Draw(textureHealth, vecHealthContainer[1], rectHealthContainer, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
            
            // Wins above two would index past the four icon slots.
            for (int i = 0; i < fighters[0].Wins; i++)
                sb.Draw(textureHealth, WinIconPositions[i], rectWinIcon, Color.White);

            for (int i = 0; i < fighters[1].Wins; i++)
                sb.Draw(textureHealth, WinIconPositions[i + 2], rectWinIcon, Color.White);

            sb.DrawString(GameObserver.ChallengeFont, fighters[0].Parameters.Name,
                vecCharacterNames[0], Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 1);
            sb.DrawString(GameObserver.ChallengeFont, fighters[1].Parameters.Name,
                vecCharacterNames[1], Color.White, 0, GameObserver.ChallengeFont.MeasureString(fighters[1].Parameters.Name) * new Vector2(1, 0), 0.5f, SpriteEffects.None, 1);
            
            if(observer.ModeType != BHModeType.Challenge && observer.ModeType != BHModeType.Training)
            {
                sb.DrawString(GameObserver.ChallengeFont, fighters[0].ScoreString,
                    vecDrawScore[0], Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 1);
                sb.DrawString(GameObserver.ChallengeFont, fighters[1].ScoreString,
                    vecDrawScore[1], Color.White, 0, GameObserver.ChallengeFont.MeasureString(fighters[1].ScoreString) * new Vector2(1, 0), 0.5f, SpriteEffects.None, 1);
            }
            // Example: 50% health gives a 99-pixel bar.
            rectHealthBar[0].Width = (int)(198 * fighters[0].HealthPercent);
            rectHealthBar[1].Width = (int)(198 * fighters[1].HealthPercent);
            // Keeps the mirrored bar's outer end fixed. A full 198 bar gives X 343, and a 99 bar
            // gives X 442.
            vecHealthBarPositions[1].X = 408 + (133 - rectHealthBar[1].Width);
            sb.Draw(textureHealth, vecHealthBarPositions[0], rectHealthBar[0], Color.White);
            sb.Draw(textureHealth, vecHealthBarPositions[1], rectHealthBar[1], Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);

            // Shown only in gameplay and below 100, padded to two digits: 7.9 s shows as "07". The
            // infinite timer of untimed modes never shows.
            if(fsm.State == STATE_GAMEPLAY && timer < 100)
            {
                    string timerString = ((int)timer).ToString().PadLeft(2, '0');
                    sb.DrawString(
                        BHRoot.fontLarge, 
                        timerString, 
                        vecTimePosition, Color.White, 0, 
                        BHRoot.fontLarge.MeasureString(timerString) * 0.5f, 0.5f, SpriteEffects.None, 0f);
            }

            sb.End();
        }

        /// <summary>
        /// Inside the render target the order is stage, health HUD, fighters, particles, energy
        /// bars, then hit boxes, so the energy bars sit above the fighters and the health HUD below
        /// them. The overlays drawn after post-processing use 1280x720 space and are not tinted by
        /// screenBlend.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            sb.GraphicsDevice.SamplerStates[0] = BHRoot.DefaultSamplerState;
            // Everything up to the post-process goes into renderTarget at game resolution.
            Game.GraphicsDevice.SetRenderTarget(renderTarget);
            DrawBackground(ref gameTime, ref sb);

            DrawHealth(ref sb);
            DrawAllFighters(gameTime, ref sb);
            DrawEffects(ref sb);
            
            DrawEnergy(ref sb);
            DrawHitBoxes(ref sb);
            
            #region Post Process
            
            //Done with RenderTarged2D; draw to screen
            Game.GraphicsDevice.SetRenderTarget(null);
            // The menu background is drawn opaque first so areas outside the masked game image are
            // filled.
            Game.GraphicsDevice.Clear(new Color(32, 32, 32));
            sb.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, null, BHRoot.defaultSpriteMatrix);
            sb.Draw(BHMainMenu.backgroundTexture, Vector2.Zero, null, Color.White);
            sb.End();
            //Because mask clips the alpha.
            sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, BHRoot.maskEffect, BHRoot.defaultSpriteMatrix);
            sb.GraphicsDevice.SamplerStates[0] = BHRoot.CustomeSamplerState;
            sb.Draw(renderTarget, FINAL_DRAW_RECT, screenBlend);
            sb.End();
            
            #endregion
       
            // Overlay pass in window space, drawn after the tinted game image.
            sb.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, BHRoot.defaultSpriteMatrix);
            //Combo
            comboCounter.Draw(ref sb);
            #region "Countdown" Text

            if (observer != null)
                observer.Draw(gameTime);

            // During a super the whole window is dimmed by half before the portrait. The BYTE_KO
            // value dims as well but draws no portrait.
            if (activateSuper != BYTE_NORMAL)
            {
                sb.Draw(BHRoot.pixel, FINAL_DRAW_RECT, HALF_TRANS_BLACK);
                if (activateSuper == BYTE_SUPER_P1)
                {
                    sb.Draw(fighters[0].LargePortrait, superPos, null, Color.White, 0, superOrigin, 1, SpriteEffects.None, 0f);
                    // Each frame covers 15 × elapsed seconds of the remaining gap, about 25% at 60
                    // frames per second.
                    Vector2.Lerp(ref superPos, ref superGoal, 15f * (float)gameTime.ElapsedGameTime.TotalSeconds, out superPos);
                }
                else if (activateSuper == BYTE_SUPER_P2)
                {
                    sb.Draw(fighters[1].LargePortrait, superPos, null, Color.White, 0, superOrigin, 1, SpriteEffects.FlipHorizontally, 0f);
                    Vector2.Lerp(ref superPos, ref superGoal, 15f * (float)gameTime.ElapsedGameTime.TotalSeconds, out superPos);
                }
            }
            // The shadow copy is offset 4 pixels up and left in black; the white copy is drawn
            // over it.
            sb.DrawString(BHRoot.fontLarge, curMessage, new Vector2(BHRoot.RECT_GAME_WINDOW.Center.X, BHRoot.RECT_GAME_WINDOW.Center.Y - (25 * 1)) - Vector2.One * 4, Color.Black, 
                0, BHRoot.fontLarge.MeasureString(curMessage) * 0.5f, 1.0f, SpriteEffects.None, 0f);
            sb.DrawString(BHRoot.fontLarge, curMessage, new Vector2(BHRoot.RECT_GAME_WINDOW.Center.X, BHRoot.RECT_GAME_WINDOW.Center.Y - (25 * 1)), Color.White,
                0, BHRoot.fontLarge.MeasureString(curMessage) * 0.5f, 1, SpriteEffects.None, 0f);

            
            #endregion
            #region KO Sequence
            // colorKO eases toward white at six times the frame time while shown and toward
            // transparent at twice it afterwards. The symbol is drawn every frame in its current
            // colour, and particles are emitted only while it is shown.
            if (showKO)
            {
                colorKO = Color.Lerp(colorKO, Color.White, (float)gameTime.ElapsedGameTime.TotalSeconds * 6);
                EmitKOParticles();
            }
            else
            {
                colorKO = Color.Lerp(colorKO, Color.Transparent, (float)gameTime.ElapsedGameTime.TotalSeconds * 2);
            }
            sb.Draw(textureKO, new Vector2(BHRoot.RECT_GAME_WINDOW.Center.X,
                BHRoot.RECT_GAME_WINDOW.Center.Y), null, colorKO, 0, new Vector2(403f, 295f), 1, SpriteEffects.None, 0);
            #endregion
            _scoreTallier.DrawTally(ref sb);
                    
            sb.End();
                    
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, BHRoot.defaultSpriteMatrix);
            DrawDebugInformation(ref sb, gameTime);
            sb.End();
            
            base.Draw(gameTime);
        }

        /// <summary>
        /// Positions are in 640x360 game space: index 0 is the left edge at mid-height, 1 the right
        /// edge, 2 the bottom centre, and any other value the screen centre.
        /// </summary>
        private void EmitKOParticles()
        {
            switch(koEmitterIndex)
            {
                case 0:
                    {
                        particleEffectDict["SuperKO"][0].Trigger(new Vector2(0, 180));
                        break;

                    }
                case 1:
                    {
                        particleEffectDict["SuperKO"][1].Trigger(new Vector2(640, 180));
                        break;
                    }
                case 2:
                    {
                        particleEffectDict["SuperKO"][2].Trigger(new Vector2(320, 360));
                        break;
                    }
                default:
                    {
                        particleEffectDict["SuperKO"][3].Trigger(new Vector2(320, 180));
                        break;
                    }
            }
        }

        /// <summary>
        /// Drawn only when the pause menu's collision view is on in Training, using camMatrix so
        /// the boxes line up with fighters in world space.
        /// </summary>
        private void DrawHitBoxes(ref SpriteBatch sb)
        {
            if (BHPauseMenu.ViewCollisions)
            {
                if (modeType == BHModeType.Training)
                {
                    sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, null, camMatrix);
                    for (int i = 0; i < 2; i++)
                    {
                        // Attack boxes are drawn only while the fighter's attackState is 1;
                        // projectiles are always outlined in red.
                        for (int x = 0; x < fighters[i].atkBoundLength; x++)
                        {
                            if (fighters[i].attackState == 1)
                            {
                                sb.Draw(BHRoot.pixel, fighters[i].AttackBoxes[x], HIT_BOX_RED);
                            }
                        }

                        foreach (BHProjectile projectile in fighters[i].Projectiles)
                        {
                            sb.Draw(BHRoot.pixel, projectile.Bounds, HIT_BOX_RED);
                        }

                        Rectangle[] boxes = fighters[i].GetHitBoxes();
                        for (int x = 0; x < boxes.Length; x++)
                        {
                            sb.Draw(BHRoot.pixel, fighters[i].HitBoxes[x], HIT_BOX_BLUE);
                        }
                    }

                    sb.End();
                }
            }
        }

        /// <summary>
        /// Particles are drawn without camMatrix, which is why TriggerParticleInCam converts world
        /// X to screen X. Emitters whose blend mode is neither Additive nor Premult are not drawn
        /// here.
        /// </summary>
        private void DrawEffects(ref SpriteBatch sb)
        {
            #region Exclusive Additive Blending
            sb.Begin(SpriteSortMode.Immediate, BlendState.Additive);

            foreach (var effect in particleEffectDict.Values)
            {
                foreach (var emitter in effect)
                {
                    if (emitter.BlendMode == EmitterBlendMode.Additive)
                        BHRoot.spriteBatchParticleRenderer.RenderEmitter(emitter, sb);
                }
            }

            sb.End();
            #endregion

            #region Exclusive Non - Additive Blending
            // Premult emitters are drawn with the NonPremultiplied blend state.
            sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            foreach (var effect in particleEffectDict.Values)
            {
                foreach (var emitter in effect)
                {
                    if (emitter.BlendMode == EmitterBlendMode.Premult)
                        BHRoot.spriteBatchParticleRenderer.RenderEmitter(emitter, sb);
                }
            }
            sb.End();
            #endregion
        }

        /// <summary>
        /// Player one's bar grows leftward from x 238: 50% energy gives a width of 65 and X 173.
        /// Player two's bar is mirrored at a fixed X. A bar turns white while its fighter holds a
        /// super token and otherwise uses the element colour.
        /// </summary>
        private void DrawEnergy(ref SpriteBatch sb)
        {
            sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            rectEnergyBar[0].Width = (int)(131 * fighters[0].EnergyPercent);
            rectEnergyBar[0].X = 238 - rectEnergyBar[0].Width;
            rectEnergyBar[1].Width = (int)(131 * fighters[1].EnergyPercent);

            sb.Draw(BHRoot.pixel, rectEnergyBar[0], fighters[0].SuperToken ? Color.White : (BHFighterBase.ElementColorDict[fighters[0].Parameters.Element]));
            sb.Draw(BHRoot.pixel, rectEnergyBar[1], null, fighters[1].SuperToken ? Color.White : (BHFighterBase.ElementColorDict[fighters[1].Parameters.Element]), 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);

            sb.Draw(textureEnergyContainer, new Vector2(61, 312), rectEnergyContainer[0], Color.White);
            sb.Draw(textureEnergyContainer, new Vector2(397, 312), rectEnergyContainer[1], Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);

            if(fighters[0].SuperToken)
            {
                sb.Draw(textureEnergyContainer, new Vector2(61, 312), rectEnergySymbol[0], SuperTokenColors[0]);
                // Byte additions wrap at 256, so alpha returns to its start value every four
                // frames, and the colour channels shift with it, which makes the symbol flicker.
                SuperTokenColors[0].A += 64;
                SuperTokenColors[0].R += SuperTokenColors[0].A;
                SuperTokenColors[0].G += SuperTokenColors[0].A;
                SuperTokenColors[0].B += SuperTokenColors[0].A;
            }

            if (fighters[1].SuperToken)
            {
                sb.Draw(textureEnergyContainer, new Vector2(397, 312), rectEnergySymbol[1], SuperTokenColors[1], 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
                SuperTokenColors[1].A += 64;
                SuperTokenColors[1].R += SuperTokenColors[1].A;
                SuperTokenColors[1].G += SuperTokenColors[1].A;
                SuperTokenColors[1].B += SuperTokenColors[1].A;
            }

                sb.End();
        }

        protected virtual void DrawBackground(ref GameTime gameTime, ref SpriteBatch sb)
        {
            stage.DrawSelf(ref gameTime, ref sb, ref camMatrix, ref stageDrawRect);
        }

        /// <summary>
        /// Shadows are drawn first so both fighters cover them.
        /// </summary>
        protected virtual void DrawAllFighters(GameTime gameTime, ref SpriteBatch sb)
        {
            DrawFighterShadows(ref sb);
            // The fighter with the lower Depth is drawn first, so the higher Depth appears on top;
            // equal Depth draws player one last.
            if (fighters[0].Depth < fighters[1].Depth)
            {
                DrawFighter(ref sb, gameTime, fighters[0]);
                DrawFighter(ref sb, gameTime, fighters[1]);
            }
            else
            {
                DrawFighter(ref sb, gameTime, fighters[1]);
                DrawFighter(ref sb, gameTime, fighters[0]);
            }
            if (activateSuper == BYTE_NORMAL)
                DrawFinalEffects(ref sb);
        }

        /// <summary>
        /// Each shadow follows its fighter's X but sits at landingY rather than the fighter's
        /// current Y.
        /// </summary>
        protected virtual void DrawFighterShadows(ref SpriteBatch sb)
        {
            sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, null, camMatrix);
            groundShadowPosition[0].X = fighters[0].Position.X;
            groundShadowPosition[1].X = fighters[1].Position.X;
            groundShadowPosition[0].Y = fighters[0].landingY;
            groundShadowPosition[1].Y = fighters[1].landingY;
            sb.Draw(textureGroundShadow, groundShadowPosition[0], null, Color.Black, 0, groundShadowOrigin, 1, SpriteEffects.None, 0);
            sb.Draw(textureGroundShadow, groundShadowPosition[1], null, Color.Black, 0, groundShadowOrigin, 1, SpriteEffects.None, 0);
            sb.End();
        }

        protected void DrawFinalEffects(ref SpriteBatch sb)
        {
        }

        /// <summary>
        /// Each fighter gets its own palette-shader batch, with the custom sampler set before it
        /// and the default restored after it, so later batches keep default sampling.
        /// </summary>
        protected void DrawFighter(ref SpriteBatch sb, GameTime gameTime, BHFighterBase fighter)
        {
            sb.GraphicsDevice.SamplerStates[0] = BHRoot.CustomeSamplerState;
            BHRoot.paletteEffect.Parameters["PaletteTexture"].SetValue(fighter.PaletteTexture);
            // The palette row becomes a 0-to-1 texture coordinate: row 3 of an 8-row palette gives
            // 0.375.
            BHRoot.paletteEffect.Parameters["index"].SetValue(fighter.paletteRow * (1f / (float)fighter.PaletteTexture.Height));
            BHRoot.paletteEffect.Parameters["offset"].SetValue(BHRoot.paletteOffset);
            BHRoot.paletteEffect.Parameters["addColor"].SetValue(fighter.AddColor);

            sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, BHRoot.paletteEffect, camMatrix);
            fighter.Draw(ref sb, gameTime);
            sb.End();

            sb.GraphicsDevice.SamplerStates[0] = BHRoot.DefaultSamplerState;
        }

        private void DrawDebugInformation(ref SpriteBatch sb, GameTime gameTime)
        {
        }

        /// <summary>
        /// Makes position relative to the game window
        /// </summary>
        /// <param name="p">particle tag</param>
        /// <param name="Position">Position to trigger at</param>
        internal void TriggerParticleInCam(string p, Vector2 Position)
        {
            // Adds camPosition.X to turn a world X into a screen X: with camPosition.X at -80,
            // world x 400 triggers at 320.
            Position.X += camPosition.X;
            particleEffectDict[p].Trigger(ref Position);
        }
        internal void TriggerParticleInCam(ParticleEffect effect, Vector2 Position)
        {
            // Same conversion for an effect passed in directly instead of a cached key.
            Position.X += camPosition.X;
            effect.Trigger(ref Position);
        }

        internal void SetupKOParticle(BHFighterElement element, int index)
        {
            koEmitterIndex = index;
            // Only emitters 0 to 2 are recoloured; index 3 and above keep their loaded colours.
            // Elements without a case keep all three colours white.
            if (index < 3)
            {
                Color color1, color2, color3 = color1 = color2 = Color.White;
                switch (element)
                {
                    case BHFighterElement.Lightning:
                        color1 = Color.Gold; color2 = Color.Goldenrod; color3 = Color.LightGoldenrodYellow;
                        break;
                    case BHFighterElement.Fire:
                        color1 = Color.Red; color2 = Color.Orange; color3 = Color.LightYellow;
                        break;
                    case BHFighterElement.Water:
                        color1 = Color.Cyan; color2 = Color.LightCyan; color3 = Color.Aquamarine;
                        break;
                    case BHFighterElement.Air:
                        color1 = Color.Blue; color2 = Color.Aquamarine; color3 = Color.White;
                        break;
                    case BHFighterElement.Psychic:
                        color1 = Color.Magenta; color2 = Color.Red; color3 = Color.Crimson;
                        break;
                    case BHFighterElement.Rock:
                        color1 = Color.Green; color2 = Color.ForestGreen; color3 = Color.LimeGreen;
                        break;
                }
                ParticleEffect koEffect = particleEffectDict["SuperKO"];

                // Expects the emitter's second modifier to be a ColourInterpolatorModifier; the
                // cast throws otherwise. The change stays on the shared cached effect for later
                // KOs too.
                ColourInterpolatorModifier mod = (ColourInterpolatorModifier)koEffect[index].Modifiers[1];
                mod.InitialColour = color1.ToVector3();
                mod.MiddleColour = color2.ToVector3();
                mod.FinalColour = color3.ToVector3();
            }
        }
    }
}
