/*
 * Sets up and runs the game: the constructor sizes a 1280x720 back buffer, derives a title-safe
 * rectangle, creates three extra content managers over the same folder and adds a gamer services
 * component. LoadContent then fills static fields on this class and on the menu, select and screen
 * classes with fonts, textures, effects, sounds and data tables, so those classes can only use
 * them after it has run. Its last step adds the splash screen component, and from then on the
 * components do the work, since Update only watches the main menu's exit flag and Draw only defers
 * to base. On exit, music is stopped, sound instances are emptied, components are cleared and
 * every content manager is unloaded. BHDemoReminder is a drawable component that adds itself,
 * fades a texture in while sliding it to an end point, and lets only one instance run at a time
 * through a static flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CydeVex.Menu;
using BattleHighLibrary.Characters;
using BattleHighLibrary.Stages;
using System.Xml.Serialization;
using BattleHighLibraryTwo;
using BattleHighLibrary;
using ProjectMercury.Renderers;
using Microsoft.Xna.Framework.Media;

namespace CydeVex
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class BHRoot : Microsoft.Xna.Framework.Game
    {
        #region Member Variables
            /// <summary>
            /// Extra managers rooted at the same folder as Content; each keeps its own cache, so
            /// unloading one frees only assets loaded through it. Every load in this class uses
            /// Content, and the exit handler unloads all four.
            /// </summary>
            public ContentManager contentAudio;
            public ContentManager contentImage;
            public ContentManager contentModel;

            GraphicsDeviceManager graphics;
            SpriteBatch spriteBatch;

            //For Save and Load Games:                              .
                public static BHSaveLoad GlobalSaveLoad;            //.
                                                                    //.
            //This is the object that controls achievement popups:  .
                public GamerServicesComponent gsc;                  //.

            /// <summary>
            /// Assigned in LoadContent and null until then; static so screens can draw text without
            /// a reference to the game.
            /// </summary>
            public static SpriteFont fontDebug, fontMedium, fontMatchDialogue, fontLarge;

            BHSplashScreen splashScreen;

        #endregion

            #region Graphics and Globals
            public static bool debug = false;
            public static HelperRandom random = new HelperRandom();
            public static SpriteBatchRenderer spriteBatchParticleRenderer;
            /// <summary>
            /// pixel is loaded from content, while pixelBlack is built in code as a 1x1 texture
            /// holding a single black texel.
            /// </summary>
            public static Texture2D pixel;
            public static Texture2D pixelBlack;
            public static Effect paletteEffect, maskEffect;

        #endregion

        #region Big Background Stuff

        public static Texture2D[] JiroTempTextures;
        public static Texture2D[] CharLargePortraits;

        #endregion

        #region Palette Icons

        public static Texture2D PadlockSystem;

        #endregion  

            #region Transitions
            /// <summary>
            /// Both colors have alpha 0, so they are starting points for fades; BHDemoReminder, for
            /// example, lerps from TRANS_WHITE to opaque white.
            /// </summary>
            public static Color TRANS_WHITE = new Color(255, 255, 255, 0);
            public static Color TRANS_BLACK = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            #endregion

            #region Window Constants
            /// <summary>
            /// Computed in the constructor as a 3% inset on every side: 1280*0.03 = 38.4 truncates
            /// to 38, 720*0.03 = 21.6 to 21, and the size becomes 1203x676.
            /// </summary>
            public static Rectangle RECT_TITLE_SAFE;
            public static Rectangle RECT_GAME_WINDOW = new Rectangle(0, 0, 1280, 720);
            #endregion

        #region Projectiles

        public static Texture2D hitSparkTempTexture, hitSparkTwoTexture, dustTempTexture;

        #endregion

        #region InputVariables

        public static PlayerIndex ControllingPlayer = PlayerIndex.One;
        public static bool? usingAlternateKeyboard = null;
        /// <summary>
        /// Two nullable slots, both null until something assigns them.
        /// </summary>
        public static PlayerIndex?[] extendedPlayerIndex = new PlayerIndex?[2] { null, null };
        public static PlayerIndex SubPlayer = PlayerIndex.One;
        public static SpriteFont ButtonFont;

        #endregion

        #region SamplerSettings

        /// <summary>
        /// Both are filled at the end of LoadContent: the first is whatever the device holds in
        /// sampler slot 0 at that point, the second is point filtering with wrap addressing.
        /// </summary>
        public static SamplerState DefaultSamplerState;
        public static SamplerState CustomeSamplerState;

        #endregion

        public static float paletteOffset = 0f;

        /// <summary>
        /// Created when the type initializes, but its instance list and sounds are only set in
        /// LoadContent, so it is empty before then.
        /// </summary>
        public static BHSFXList GlobalSFXList = new BHSFXList();

        public const string UNDEFINED = "undefined";

        #region Constructor'n'Stuff

        /// <summary>
        /// The GraphicsDeviceManager must exist before the framework initializes, so it is built
        /// here; the particle renderer only gets it as its device service now and loads its content
        /// later in LoadContent.
        /// </summary>
        public BHRoot()
            : base()
        {
            #region Graphics
            graphics = new GraphicsDeviceManager(this);
            spriteBatchParticleRenderer = new SpriteBatchRenderer
            {
                GraphicsDeviceService = graphics,
            };
            graphics.PreferredBackBufferWidth = RECT_GAME_WINDOW.Width;
            graphics.PreferredBackBufferHeight = RECT_GAME_WINDOW.Height;
            // Applies the preferred size from RECT_GAME_WINDOW right away, so the title-safe
            // rectangle below and the back buffer agree.
            graphics.ApplyChanges();
            RECT_TITLE_SAFE = new Rectangle((int)(RECT_GAME_WINDOW.Width * 0.03f), (int)(RECT_GAME_WINDOW.Height * 0.03f), (int)(RECT_GAME_WINDOW.Width * 0.94f), (int)(RECT_GAME_WINDOW.Height * 0.94f));
            #endregion

            #region Content
            Content.RootDirectory = "Content";
            contentAudio = new ContentManager(Services, "Content");
            contentImage = new ContentManager(Services, "Content");
            contentModel = new ContentManager(Services, "Content");
            #endregion

            #region Device Management
            // The component must be in Components so it is updated each frame; the Guide
            // properties below depend on gamer services being running.
            gsc = new GamerServicesComponent(this);
            Components.Add(gsc);
            #endregion

            // The handler runs once Exit has been requested, for example from Update when the main
            // menu sets its exiting flag.
            this.Exiting += new EventHandler<EventArgs>(BHRoot_Exiting);
        }

        /// <summary>
        /// Tears down in a set order: music stops first, then the sound instances are emptied,
        /// components are dropped so nothing updates or draws with freed assets, and finally each
        /// content manager is unloaded.
        /// </summary>
        void BHRoot_Exiting(object sender, EventArgs e)
        {
            MediaPlayer.Stop();
            // Passed by ref, so the helper can reassign the shared list field itself.
            BHSFXList.EmptySFXInstanceList(ref GlobalSFXList.SFXIntList);
            Components.Clear();
            Content.Unload();
            contentImage.Unload();
            contentAudio.Unload();
            contentModel.Unload();
            System.Console.WriteLine("FINISED WITH EXIT");
        }

        /// <summary>
        /// Static wrappers so code without a Game reference can check the Guide overlay and trial
        /// state.
        /// </summary>
        public static bool GuideIsVisible
        {
            get { return Guide.IsVisible; }
        }

        public static bool GuideIsInTrial
        {
            get { return Guide.IsTrialMode; }
        }


        #endregion

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // The order matters: the SpriteBatch must be registered as a service before
            // BHPopupManager.Init and before any BHDemoReminder is built, because both take it
            // from Services.
            GameObserver.ChallengeFont = Content.Load<SpriteFont>("Fonts\\ChallengeFont");
            BHScoreTallier.TallyFont = Content.Load<SpriteFont>("Fonts\\TallyFont");
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Services.AddService(typeof(SpriteBatch), spriteBatch);

            BHPopupManager.Init(this, spriteBatch);

            // Needs the graphics device, which exists only from LoadContent onward.
            spriteBatchParticleRenderer.LoadContent(Content);

            pixel = Content.Load<Texture2D>("pixel");
            pixelBlack = new Texture2D(GraphicsDevice, 1, 1);
            // Filled from one Color, matching the 1x1 size.
            pixelBlack.SetData<Color>(new Color[]{Color.Black});

            #region PreMatch Land

            BHPreMatchLoader.VSSymbol = Content.Load<Texture2D>("Interface\\VSSymbol");
            BHPreMatchLoader.VSSound = Content.Load<SoundEffect>("SFX\\Menu\\VSAlarm");

            #endregion
            
            #region PauseMenu
            BHPauseMenu.PauseBoxTex = Content.Load<Texture2D>("Interface\\PauseMenuBox");
            BHPauseMenu.PauseBoxRect = new Rectangle();
            BHPauseMenu.PauseBoxRect.Width = BHPauseMenu.PauseBoxTex.Width;
            BHPauseMenu.PauseBoxRect.Height = BHPauseMenu.PauseBoxTex.Height;
            // Centers the box, then raises it by 50 pixels; with a 400x300 texture, X = 640 - 200
            // = 440 and Y = (360 - 150) - 50 = 160.
            BHPauseMenu.PauseBoxRect.X = RECT_GAME_WINDOW.Center.X - BHPauseMenu.PauseBoxRect.Width / 2;
            BHPauseMenu.PauseBoxRect.Y = (RECT_GAME_WINDOW.Center.Y - BHPauseMenu.PauseBoxRect.Height / 2) - 50;

            CommandListFont = Content.Load<SpriteFont>("Fonts\\CharacterMoveList2");
            ArvidTestList = Content.Load<string[][]>("Interface\\CommandList\\ArvidCommandList");
            #endregion

            #region Palette/CharSelect SETUP
            paletteEffect = Content.Load<Effect>("Effects\\PaletteEffect");
            maskEffect = Content.Load<Effect>("Effects\\Mask");
            // A three-level jagged Color table read by character select for palette swaps.
            BHCharSelect.paletteInfo = Content.Load<Color[][][]>("Interface\\PaletteSystem\\PaletteCodes");
            
            #region System

            // Four slots: indexes 0 to 2 hold the blot images PalBlot0 to PalBlot2 from the loop,
            // and index 3 the notebook paper.
            BHCharSelect.palettePieces = new Texture2D[4];
            for (int i = 0; i < 3; i++)
            {
                BHCharSelect.palettePieces[i] = Content.Load<Texture2D>("Interface\\PaletteSystem\\PalBlot" + i);
            }
            BHCharSelect.palettePieces[3] = Content.Load<Texture2D>("Interface\\PaletteSystem\\PalNotebookPaper");
            PadlockSystem = Content.Load<Texture2D>("Interface\\PaletteSystem\\Padlock");
            #endregion

            #region Stage

            BHStageSelect.StageThumbs = Content.Load<Texture2D>("Stages\\StageThumbsComposite");
            BHStageSelect.StageThumbFrame = Content.Load<Texture2D>("Stages\\StageThumbsCompositeFrame");
            BHStageSelect.Stages = Content.Load<BHStageParameters[]>("Stages\\StageList");

            #endregion

            #endregion

            #region FONT SETUP

            fontDebug = Content.Load<SpriteFont>("Fonts\\smallFontBMP");
            fontLarge = Content.Load<SpriteFont>("Fonts\\largeFontBMP");
            fontMedium = Content.Load<SpriteFont>("Fonts\\mediumFontBMP_0");
            fontMatchDialogue = Content.Load<SpriteFont>("Fonts\\ChallengeFontBMP");
            // Writes the medium font's character count and then each of its characters to the
            // console.
            Console.WriteLine("Char Count:  " + fontMedium.Characters.Count);
            foreach (char c in fontMedium.Characters)
            {
                Console.WriteLine("CHAR:  " + c);
            }

            // Thirteen slots, 0 to 12, filled out of order; each index gets exactly one portrait,
            // so the array index is the character's slot, such as 0 for Jiro and 12 for Principal.
            CharLargePortraits = new Texture2D[13];
            CharLargePortraits[0] = Content.Load<Texture2D>("Characters\\LargePortraits_VS\\Jiro");
            CharLargePortraits[4] = Content.Load<Texture2D>("Characters\\LargePortraits_VS\\Bryan");
            CharLargePortraits[6] = Content.Load<Texture2D>("Characters\\LargePortraits_VS\\Arvid");
            CharLargePortraits[7] = Content.Load<Texture2D>("Characters\\LargePortraits_VS\\Mai");
            CharLargePortraits[8] = Content.Load<Texture2D>("Characters\\LargePortraits_VS\\Khai");
            CharLargePortraits[5] = Content.Load<Texture2D>("Characters\\LargePortraits_VS\\Ryken");
            CharLargePortraits[1] = Content.Load<Texture2D>("Characters\\LargePortraits_VS\\Shinji");
            CharLargePortraits[9] = Content.Load<Texture2D>("Characters\\LargePortraits_VS\\HW");
            CharLargePortraits[3] = Content.Load<Texture2D>("Characters\\LargePortraits_VS\\Michelle");
            CharLargePortraits[2] = Content.Load<Texture2D>("Characters\\LargePortraits_VS\\Kazuo");
            CharLargePortraits[10] = Content.Load<Texture2D>("Characters\\LargePortraits_VS\\Klein");
            CharLargePortraits[11] = Content.Load<Texture2D>("Characters\\LargePortraits_VS\\Jada");
            CharLargePortraits[12] = Content.Load<Texture2D>("Characters\\LargePortraits_VS\\Principal");

            // Fourteen slots with index 0 for the basics banner; each character sits one above its
            // portrait index, so Jiro is 1 here but 0 in CharLargePortraits.
            BHCommandListViewer.CommandListTextures = new Texture2D[14];
            BHCommandListViewer.CommandListTextures[1] = Content.Load<Texture2D>("Interface\\CommandList\\Banners\\Jiro");
            BHCommandListViewer.CommandListTextures[9] = Content.Load<Texture2D>("Interface\\CommandList\\Banners\\Khai");
            BHCommandListViewer.CommandListTextures[8] = Content.Load<Texture2D>("Interface\\CommandList\\Banners\\Mai");
            BHCommandListViewer.CommandListTextures[10] = Content.Load<Texture2D>("Interface\\CommandList\\Banners\\HW");
            BHCommandListViewer.CommandListTextures[7] = Content.Load<Texture2D>("Interface\\CommandList\\Banners\\Arvid");
            BHCommandListViewer.CommandListTextures[5] = Content.Load<Texture2D>("Interface\\CommandList\\Banners\\Bryan");
            BHCommandListViewer.CommandListTextures[2] = Content.Load<Texture2D>("Interface\\CommandList\\Banners\\Shinji");
            BHCommandListViewer.CommandListTextures[6] = Content.Load<Texture2D>("Interface\\CommandList\\Banners\\Ryken");
            BHCommandListViewer.CommandListTextures[3] = Content.Load<Texture2D>("Interface\\CommandList\\Banners\\Kazuo");
            BHCommandListViewer.CommandListTextures[11] = Content.Load<Texture2D>("Interface\\CommandList\\Banners\\Klein");
            BHCommandListViewer.CommandListTextures[12] = Content.Load<Texture2D>("Interface\\CommandList\\Banners\\Jada");
            BHCommandListViewer.CommandListTextures[13] = Content.Load<Texture2D>("Interface\\CommandList\\Banners\\Principal");
            BHCommandListViewer.CommandListTextures[4] = Content.Load<Texture2D>("Interface\\CommandList\\Banners\\Michelle");
            BHCommandListViewer.CommandListTextures[0] = Content.Load<Texture2D>("Interface\\CommandList\\Banners\\Basics");
            BHCommandListViewer.CommandListStrings = Content.Load<string[]>("Interface\\CommandList\\CommandLists");
            BHCommandListViewer.CommandListFont = Content.Load<SpriteFont>("Fonts\\CommandListFontNew");

            #endregion

            #region More Content Loading

            Video splashVid = Content.Load<Video>("Battle High San Bruno");
            // The video is handed over statically before the splash screen instance is created
            // near the end of this method.
            BHSplashScreen.AssignVideo(splashVid);

            hitSparkTwoTexture = Content.Load<Texture2D>("Effects\\HitParticle2");
            hitSparkTempTexture = Content.Load<Texture2D>("Effects\\HitSparkTest");

            dustTempTexture = Content.Load<Texture2D>("Effects\\dust");

            BHMainMenu.backgroundTexture = Content.Load<Texture2D>("Interface\\MainBGNoInk");
            BHMainMenu.backgroundTextureInk = Content.Load<Texture2D>("Interface\\MainBGInk");
            BHMainMenu.gameTitle = Content.Load<Texture2D>("Interface\\Title");
            BHMainMenu.pressStart = Content.Load<Texture2D>("Interface\\PressStart");
            BHMainMenu.selections = Content.Load<Texture2D>("Interface\\MenuSelections");
            BHMainMenu.backgroundMask = Content.Load<Texture2D>("Interface\\FightMask");

            BHWinScreen.winBoxTex = Content.Load<Texture2D>("Interface\\WinQuoteBox");

            // Must come after both the mask effect and backgroundMask are loaded, since it binds
            // that texture to the effect's MaskTexture parameter.
            maskEffect.Parameters["MaskTexture"].SetValue(BHMainMenu.backgroundMask);

            BHCharSelect.CharIcons = Content.Load<Texture2D>("Interface\\CharacterSelect\\CharSelectSpriteSheet");
            BHCharSelect.CharIconSourceRects = Content.Load<Rectangle[]>("Interface\\CharacterSelect\\CharSelectRectangles");

            ButtonFont = Content.Load<SpriteFont>("Interface\\PageInstructions\\xboxControllerSpriteFont");

            BHMiniGameSelect.icons = Content.Load<Texture2D>("Interface\\MinigameImages");

            #region Sounds
            // A fresh list each time LoadContent runs; the exit handler empties it.
            GlobalSFXList.SFXIntList = new List<SoundEffectInstance>();

            GlobalSFXList.Buzz = Content.Load<SoundEffect>("SFX\\Menu\\BuzzHeavy");
            GlobalSFXList.MenuClick = Content.Load<SoundEffect>("SFX\\Menu\\MenuClick");
            GlobalSFXList.MenuSelect = Content.Load<SoundEffect>("SFX\\Menu\\MenuSelection");

            // Index order is jump, land, dash one, dash two, so callers pick sounds by position.
            GlobalSFXList.Jumps = new SoundEffect[] {
            Content.Load<SoundEffect>("SFX\\Fight\\Jump_One"),
            Content.Load<SoundEffect>("SFX\\Fight\\Land_One"),
            Content.Load<SoundEffect>("SFX\\Fight\\Dash_One"),
            Content.Load<SoundEffect>("SFX\\Fight\\Dash_Two")
            };

            // Keyed by name; the collection initializer calls Add, so a repeated key would throw
            // here.
            GlobalSFXList.Attacks = new Dictionary<string, SoundEffect>
            {
                {"ATK1", Content.Load<SoundEffect>("SFX\\Fight\\Atk_One")},
                {"ATK2", Content.Load<SoundEffect>("SFX\\Fight\\Atk_Two")},
                {"ATK3", Content.Load<SoundEffect>("SFX\\Fight\\Hit_One")},
                {"SLAM", Content.Load<SoundEffect>("SFX\\Fight\\Slam_One")},
                {"SuperMove", Content.Load<SoundEffect>("SFX\\Fight\\SuperMove")},
                {"KO", Content.Load<SoundEffect>("SFX\\Fight\\KO")},
                {"WIN", Content.Load<SoundEffect>("SFX\\Fight\\WIN")},
                {"GAMEOVER", Content.Load<SoundEffect>("SFX\\Fight\\GAMEOVER")}
            };
            #endregion

            StringHelper.SetInstructionalText(Content.Load<Dictionary<string, string>>("Interface\\PageInstructions\\InstructionsXML"));

            #region And AGAIN...
            // Added last, once every asset it and the screens after it read has been loaded.
            splashScreen = new BHSplashScreen(this);
            Components.Add(splashScreen);

            BHAchievementSet.LoadAchievement(Content);
            // Loaded only when still null, so an icon set earlier, for example by LoadAchievement,
            // is kept.
            if (BHJournal.AchievementIcon == null)
            {
                BHJournal.AchievementIcon = Content.Load<Texture2D>("Interface\\AchievementIcons\\AchievementThumbs");
            }

            // Must run after the device exists; it records the device's current slot 0 state so
            // code can restore it after switching to point sampling.
            DefaultSamplerState = GraphicsDevice.SamplerStates[0];
            CustomeSamplerState = SamplerState.PointWrap;
            #endregion
            #endregion
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.<see cref="Microsoft.Xna.Framework.GameTime.GameTime"/></param>
        protected override void Update(GameTime gameTime)
        {
            #region LOADS OF OPTIONS
            // When the main menu raises its flag, Exit only requests shutdown, and base.Update
            // still runs for this frame before returning.
            if (BHMainMenu.exiting)
            {
                Exit();

                base.Update(gameTime);
                return;
            }
           
            #endregion
            base.Update(gameTime);

        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.<see cref="Microsoft.Xna.Framework.GameTime.GameTime"/></param>
        protected override void Draw(GameTime gameTime)
        {
            // All drawing is done by the registered components, including the splash screen and
            // gamer services.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Identity transform passed to SpriteBatch.Begin by BHDemoReminder.
        /// </summary>
        public static Matrix defaultSpriteMatrix = Matrix.Identity;
        public static SpriteFont CommandListFont;

        public static string[][] ArvidTestList; 
    }


    /// <summary>
    /// A texture that slides from a start point toward an end point while fading from transparent
    /// to opaque white, then removes and disposes itself.
    /// </summary>
    public class BHDemoReminder : DrawableGameComponent
    {
        public static Texture2D DemoTexture;
        /// <summary>
        /// Shared by all instances: set by the first constructor, cleared only when that instance
        /// reaches its end point.
        /// </summary>
        static bool active = false;
        
        float speed;
        Vector2 pos, endPos;
        SpriteBatch sb;
        public BHDemoReminder(Game game, Vector2 startPos, Vector2 endPos, float speed)
            : base(game)
        {
            // While one reminder is active, a new one disposes itself and returns before adding
            // itself to Components, so it is never updated or drawn.
            if (active)
            {
                Dispose(true);
                return;
            }
            active = true;

            // Loaded once on first use and kept in the static field for later instances.
            if (DemoTexture == null)
            {
                DemoTexture = game.Content.Load<Texture2D>("Interface\\DemoReminder");
            }

            this.speed = speed;
            this.endPos = endPos;
            pos = startPos;
            c = BHRoot.TRANS_WHITE;

            // Registers itself, so callers only construct it; it reads the SpriteBatch that
            // BHRoot.LoadContent registers, so it must be built after that.
            game.Components.Add(this);
            sb = game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
        }

        Color c;
        public override void Update(GameTime gameTime)
        {
            // Both color and position move a fraction dt*speed of the remaining gap each frame; at
            // 60 fps with speed 3 the fraction is 0.05, so a 200 pixel gap becomes 190 after one
            // frame and shrinks geometrically from there.
            c = Color.Lerp(c, Color.White, (float)gameTime.ElapsedGameTime.TotalSeconds * speed);
            Vector2.Lerp(ref pos, ref endPos, (float)gameTime.ElapsedGameTime.TotalSeconds * speed, out pos);
            // Because the lerp only nears the end point, it stops once within 0.0001, then removes
            // and disposes itself and clears the flag so a new reminder can start.
            if (Vector2.Distance(pos, endPos) < 0.0001f)
            {
                Game.Components.Remove(this);
                Dispose(true);
                active = false;
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // NonPremultiplied blending lets the alpha in c, which starts at 0, fade the texture
            // in.
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);
            sb.Draw(DemoTexture, pos, null, c);
            sb.End();
            base.Draw(gameTime);
        }
        
    }
}
