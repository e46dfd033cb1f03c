#define TRIAL_VERSION
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CydeVex.Characters;
using CydeVex.Characters.Individual;

namespace CydeVex.Menu
{
    public class BHCharSelect : DrawableGameComponent
    {
        public static Texture2D CharIconsDemo = null;

        public static Texture2D[] palettePieces = new Texture2D[4];
        #region Constants

        public static readonly string[] CharacterNames = { "Jiro", "Shinji", "Kazuo", "Michelle", "Bryan", "Ryken",
                                                "Arvid", "Mai", "Khai", "H.W.", 
                                                "Klein", "Jada","Principal"
                                            };

        private readonly Vector2[] _portraitPositions = { new Vector2(78, 60),
                                                          new Vector2(782, 60) };
        private Vector2 CharIconsPosition = new Vector2(518.50f, 63f);
        private byte[] IconBlinks = { 0, 128 };

        #endregion
        #region Variables

        
        public static Texture2D CharIcons;
        public static Rectangle[] CharIconSourceRects;
        public static Color[][][] paletteInfo;
        private Vector2[] topMessageMeasurements;
        private Vector2 startPosition;
        private string[] topMessage = { "PRESS START TO JOIN", "PLEASE WAIT" };


        private Vector2[] NameOrigins = new Vector2[13];

        private BHInput[] inputs = new BHInput[2];
        private BHMenuList[] charLists = new BHMenuList[2];
        private int[] playerChoices = { -1, -1 };
        private int[] playerPalettes = { -1, -1 };
        private BHModeType modeType;
        private bool canPlayAsPrincipal;
        private bool _fromContinue;


        private Buttons[] InputButtons = { Buttons.A,
                                           Buttons.B,
                                           Buttons.X,
                                           Buttons.Y,
                                           Buttons.LeftShoulder,
                                           Buttons.LeftTrigger,
                                           Buttons.RightShoulder,
                                           Buttons.RightTrigger,
                                           Buttons.Start
                                         };
        private BHPaletteSelector[] _paletteSelectors = new BHPaletteSelector[2];

        #region Character Index Constants
        public const int JIRO_INDEX = 0;
        public const int SHINJI_INDEX = 1;
        public const int KAZUO_INDEX = 2;
        public const int MICHELLE_INDEX = 3;
        public const int BRYAN_INDEX = 4;
        public const int RYKEN_INDEX = 5;
        public const int ARVID_INDEX = 6;
        public const int MAI_INDEX = 7;
        public const int KHAI_INDEX = 8;
        public const int HW_INDEX = 9;
        public const int KLEIN_INDEX = 10;
        public const int JADA_INDEX = 11;
        public const int PRINCIPAL_INDEX = 12;
        #endregion

        #endregion
        #region Methods

        public BHCharSelect(Microsoft.Xna.Framework.Game game, BHModeType modeType, bool fromContinue)
            : base(game)
        {

#if (TRIAL_VERSION)
            if (BHRoot.GuideIsInTrial && CharIconsDemo == null)
            {
                CharIconsDemo = game.Content.Load<Texture2D>(@"Interface\CharacterSelect\CharSelectSpriteSheet_DEMO");
            }
#endif

            Console.WriteLine(modeType);
            _fromContinue = fromContinue;
            inputs[0] = BHInput.GenerateInput(game, BHRoot.ControllingPlayer);
            this.modeType = modeType;
            canPlayAsPrincipal = false;
            BHAchievementSet.LoadAchievement(game.Content);
            foreach (BHAchievementSet.BHAchievement ach in BHAchievementSet.achievements)
            {
                if (ach.charID >= 0 && ach.achievementID == 6 /* complete all challenges */)
                {
                    if (ach.IsUnlocked() != null)
                    {
                        canPlayAsPrincipal = true;
                        break;
                    }
                }
            }
            Console.WriteLine("PLAYER AS PRINCIPAL:  " + canPlayAsPrincipal);
            charLists[0] = new BHMenuList(new int[][]{  new int[] {PRINCIPAL_INDEX,   PRINCIPAL_INDEX,    PRINCIPAL_INDEX,     PRINCIPAL_INDEX}, 
                                                    new int[] {0,               2,                 3,                   1},
                                                    new int[] {7,               8,                 JADA_INDEX,          9},
                                                    new int[] {KLEIN_INDEX,     4,                 6,                   5}}, true, 0, 1);
            switch (modeType)
            {
                case (BHModeType.Versus):
                case (BHModeType.ExVolley):
                case (BHModeType.ExCar):
                    if (BHRoot.SubPlayer != BHRoot.ControllingPlayer)
                    {
                        inputs[1] = BHInput.GenerateInput(game, BHRoot.SubPlayer);
                        charLists[1] = charLists[0].Clone(3, 1);
                        BHMatchCar.playerNumber = 2;
                    }
                    break;
            }
            
            int nameIndex = 0;
            foreach (string s in CharacterNames)
            {
                NameOrigins[nameIndex] = BHRoot.fontDebug.MeasureString(s) * 0.5f;
                nameIndex++;
            }
            topMessageMeasurements = new Vector2[topMessage.Length];
            for (var i = 0; i < topMessage.Length; i++)
            {
                topMessageMeasurements[i] = BHRoot.fontDebug.MeasureString(topMessage[i]);
            }
            startPosition = new Vector2(Game.GraphicsDevice.PresentationParameters.BackBufferWidth, Game.GraphicsDevice.PresentationParameters.BackBufferHeight) * 0.5f;
        }

        public override void Initialize()
        {

            base.Initialize(); 
        }
#region Update
        public override void Update(GameTime gameTime)
        {
            if (BHRoot.GuideIsVisible)
            {
                base.Update(gameTime);
                return;
            }
            if (inputs[1] == null)
            {
                BHMatchCar.playerNumber = 1;
                if (modeType==BHModeType.Versus || modeType==BHModeType.ExVolley || modeType == BHModeType.ExCar)
                {
                    for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                    {
                        if (i != BHRoot.ControllingPlayer)
                        {
                            if (GamePad.GetState(i).IsButtonDown(Buttons.Start))
                            {
                                BHRoot.SubPlayer = i;
                                inputs[1] = BHInput.GenerateInput(Game, BHRoot.SubPlayer);
                                charLists[1] = charLists[0].Clone(3, 1);
                                BHMatchCar.playerNumber = 2;
                                break;
                            }
                        }
                    }
                }
                
            }
            for (int i = 0; i < inputs.Length; i++)
            {
                if (inputs[i] != null)
                {
                    inputs[i].Update(gameTime);
                    if (_paletteSelectors[i] != null && inputs[i].CheckGamePadPress(Buttons.Back))
                    {
                        _paletteSelectors[i] = null;
                    }
                    else if (playerChoices[i] > -1)
                    {
                        if (inputs[i].CheckGamePadPress(Buttons.Back))
                        {
                            playerChoices[i] = -1;
                            if (modeType==BHModeType.Training || modeType==BHModeType.Challenge)
                            {
                                inputs[1 - i].Dispose();
                                inputs[1 - i] = null;
                                charLists[1 - i] = null;
                                _paletteSelectors[1 - i] = null;
                            }
                        }
                    }
                    else
                    {
                        if (inputs[i].CheckGamePadPress(Buttons.Back))
                        {
                            Dispose();
                            Game.Components.Remove(this);
                            if (modeType==BHModeType.ExCar || modeType==BHModeType.ExVolley || modeType==BHModeType.ExBall || modeType==BHModeType.Extracurriculars)
                            {
                                BHMatchBalls.level = -1;
                                BHMiniGameSelect miniGameSelect = new BHMiniGameSelect(Game);
                                Game.Components.Add(miniGameSelect);
                            }
                            else
                            {
                                BHMainMenu mainMenu = new BHMainMenu(Game);
                                Game.Components.Add(mainMenu);
                            }
                            return;
                        }
                        if (inputs[i].CheckGamePadPress(Buttons.DPadDown) || inputs[i].CheckThumbStickPress(true, true, true, -0.1f))
                        {
                            if (_paletteSelectors[i] == null)
                            {
                                charLists[i].moveDown();
                            }
                            else
                            {
                                _paletteSelectors[i].index = (_paletteSelectors[i].index + 1) % BHPaletteSelector.PALETTE_TOTAL;
                            }
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol * 0.01f, 0f, (2 * i) - 1);
                        }
                        else if (inputs[i].CheckGamePadPress(Buttons.DPadUp) || inputs[i].CheckThumbStickPress(true, true, false, 0.1f))
                        {
                            if (_paletteSelectors[i] == null)
                            {
                                charLists[i].moveUp();
                            }
                            else
                            {
                                _paletteSelectors[i].index = (_paletteSelectors[i].index - 1 + BHPaletteSelector.PALETTE_TOTAL) % BHPaletteSelector.PALETTE_TOTAL;
                            }
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol * 0.01f, 0f, (2 * i) - 1);
                        }
                        if (inputs[i].CheckGamePadPress(Buttons.DPadLeft) || inputs[i].CheckThumbStickPress(true, false, true, -0.1f))
                        {
                            if (_paletteSelectors[i] == null)
                            {
                                charLists[i].moveLeft();
                                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol * 0.01f, 0f, (2 * i) - 1);
                            }
                        }
                        if (inputs[i].CheckGamePadPress(Buttons.DPadRight) || inputs[i].CheckThumbStickPress(true, false, false, 0.1f))
                        {
                            if (_paletteSelectors[i] == null)
                            {
                                charLists[i].moveRight();
                                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol * 0.01f, 0f, (2 * i) - 1);
                            }
                        }
                        for (int j = 0; j < InputButtons.Length; j++)
                        {
                            if (inputs[i].CheckGamePadPress(InputButtons[j]))
                            {
                                if (!canPlayAsPrincipal && charLists[i].CurrentChoice == PRINCIPAL_INDEX)
                                {
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Buzz, BHSaveLoad.GameData.SFXVol * 0.01f, 0);
                                    return;
                                }
                                int paletteIndex = j;
                                if (_paletteSelectors[i] == null)
                                {
                                    if (j == InputButtons.Length - 1)
                                    {
                                        Console.WriteLine("Palette Editor Opened");
                                        _paletteSelectors[i] = new BHPaletteSelector(i == 0, paletteInfo[charLists[i].CurrentChoice], charLists[i].CurrentChoice);
                                        break;
                                    }
                                }
                                else
                                {
                                    if (!_paletteSelectors[i].Locked)
                                    {
                                        paletteIndex = _paletteSelectors[i].index;
                                        _paletteSelectors[i] = null;
                                    }
                                    else
                                    {
                                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Buzz, BHSaveLoad.GameData.SFXVol * 0.01f, 0);
                                        return;
                                    }
                                }
#if TRIAL_VERSION
                                if (BHRoot.GuideIsInTrial)
                                {
                                    switch(charLists[i].CurrentChoice)
                                    {
                                        case 0:
                                        case 3:
                                        case 2:
                                        case 1:
                                            break;
                                        default:
                                            {
                                                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Buzz, BHSaveLoad.GameData.SFXVol * 0.01f, 0);
                                                new BHDemoReminder(Game, new Vector2((1280 - BHDemoReminder.DemoTexture.Width) / 2f, 0), new Vector2((1280 - BHDemoReminder.DemoTexture.Width) / 2f, 200), 5.25f);
                                                return;
                                            }
                                    }
                                }
#endif
                                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, BHSaveLoad.GameData.SFXVol * 0.01f, 0f, (2 * i) - 1);
                                playerChoices[i] = charLists[i].CurrentChoice;
#if TRIAL_VERSION
                                if (BHRoot.GuideIsInTrial)
                                {
                                    playerPalettes[i] = Math.Min(paletteIndex, 4);
                                }
                                else
                                {
#endif
                                    playerPalettes[i] = paletteIndex;
#if (TRIAL_VERSION)
                                }
#endif
                                switch (modeType)
                                {
                                    case BHModeType.Versus:
                                    case BHModeType.ExVolley:
                                        break;
                                    case BHModeType.Arcade:
                                    case BHModeType.ExBall:
                                        if (playerChoices[1 - i] < 0)
                                        {
                                            playerChoices[1 - i] = playerChoices[i];
                                        }
                                        break;
                                    case BHModeType.ExCar:
                                        if (BHMatchCar.playerNumber == 1 && playerChoices[1 - i] < 0)
                                        {
                                            playerChoices[1 - i] = playerChoices[i];
                                        }
                                        break;
                                    case BHModeType.Challenge:
                                    case BHModeType.Training:
                                        if (inputs[1 - i] == null)
                                        {
                                            inputs[1 - i] = BHInput.GenerateInput(Game, BHRoot.ControllingPlayer);
                                            charLists[1 - i] = charLists[i].Clone(3, 1);
                                        }
                                        break;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            if (playerChoices[0] > -1 && playerChoices[1] > -1)
            {
                Game.Components.Remove(this);
                MakeSelection();
                Dispose();
            }
            base.Update(gameTime);
        }
        #endregion
        private void MakeSelection()
        {
            if (playerPalettes[0] == playerPalettes[1] && playerChoices[0] == playerChoices[1])
            {
                playerPalettes[1]++;
                if (playerPalettes[1] > 3)
                {
                    playerPalettes[1] = 0;
                }
            }
            BHFighterData data0 = new BHFighterData();
            CreateData(ref data0, playerChoices[0], playerPalettes[0]);
            BHFighterData data1 = new BHFighterData();
            CreateData(ref data1, playerChoices[1], playerPalettes[1]);
            switch (modeType)
            {
                case (BHModeType.Arcade):
                    if (BHSaveLoad.GameData.CharacterData[playerChoices[0]].usedOnce.unlocked == null)
                    {
                        BHSaveLoad.GameData.CharacterData[playerChoices[0]].usedOnce.unlocked = false;
                        BHSaveLoad.GameData.CharacterData[playerChoices[0]].usedOnce.dateTime = DateTime.Now;
                        BHPopupManager.Instance.AddPopup(playerChoices[0], 0);
                    }
                    GameObserver.PlayerColor = playerPalettes[0];
                    BHPreMatchLoader preMatchLoader = new BHPreMatchLoader(Game, modeType, data0, data1, _fromContinue);
                    Game.Components.Add(preMatchLoader);
                    break;
                default:
                    BHStageSelect stageSelect = new BHStageSelect(Game, modeType, data0, data1);
                    Game.Components.Add(stageSelect);
                    break;
            }
            Game.Components.Remove(this);
            Dispose();
        }
        #region CreateData
        public static void CreateData(ref BHFighterData data, int choice, int paletteChoice)
        {
            switch (choice)
            {
                case MICHELLE_INDEX:
                    data = new BHFighterData(@"Characters\Michelle\Spritesheet\MichelleSpriteSheet", @"Characters\Michelle\Palette\Michellepalette", @"Characters\Michelle\PlayerData\MichelleCharacter", @"Characters\Michelle\PlayerData\MichelleExtra", typeof(BHMichelle), paletteChoice, MICHELLE_INDEX);
                    break;
                case KLEIN_INDEX:
                    data = new BHFighterData(@"Characters\Klein\Spritesheet\KleinSpriteSheet", @"Characters\Klein\Palette\Kleinpalette", @"Characters\Klein\PlayerData\KleinCharacter", @"Characters\Klein\PlayerData\KleinExtra", typeof(BHKlein), paletteChoice, KLEIN_INDEX);
                    break;
                case JADA_INDEX:
                    data = new BHFighterData(@"Characters\Jada\Spritesheet\JadaSpriteSheet", @"Characters\Jada\Palette\Jadapalette", @"Characters\Jada\PlayerData\JadaCharacter", @"Characters\Jada\PlayerData\JadaExtra", typeof(BHJada), paletteChoice, JADA_INDEX);
                    break;
                case KAZUO_INDEX:
                    data = new BHFighterData(@"Characters\Kazuo\Spritesheet\KazuoSpriteSheet", @"Characters\Kazuo\Palette\Kazuopalette", @"Characters\Kazuo\PlayerData\KazuoCharacter", @"Characters\Kazuo\PlayerData\KazuoExtra", typeof(BHKazuo), paletteChoice, KAZUO_INDEX);
                    break;
                case KHAI_INDEX:
                    data = new BHFighterData(@"Characters\Khai\Spritesheet\KhaiSpriteSheet", @"Characters\Khai\Palette\khaiPalette", @"Characters\Khai\PlayerData\KhaiCharacter", @"Characters\Khai\PlayerData\KhaiExtra", typeof(BHKhai), paletteChoice, KHAI_INDEX);
                    break;
                case SHINJI_INDEX:
                    data = new BHFighterData(@"Characters\Shinji\Spritesheet\ShinjiSpriteSheet", @"Characters\Shinji\Palette\Shinjipalette", @"Characters\Shinji\PlayerData\ShinjiCharacter", @"Characters\Shinji\PlayerData\ShinjiExtra", typeof(BHShinji), paletteChoice, SHINJI_INDEX);
                    break;
                case HW_INDEX:
                    data = new BHFighterData(@"Characters\HW\Spritesheet\HWSpriteSheet", @"Characters\HW\Palette\HWpalette", @"Characters\HW\PlayerData\HWCharacter", @"Characters\HW\PlayerData\HWExtra", typeof(BHHW), paletteChoice, HW_INDEX);
                    break;
                case BRYAN_INDEX:
                    data = new BHFighterData(@"Characters\Bryan\Spritesheet\BryanSpriteSheet", @"Characters\Bryan\Palette\Bryanpalette", @"Characters\Bryan\PlayerData\BryanCharacter", @"Characters\Bryan\PlayerData\BryanExtra", typeof(BHBryan), paletteChoice, BRYAN_INDEX);
                    break;
                case RYKEN_INDEX:
                    data = new BHFighterData(@"Characters\Ryken\Spritesheet\RykenSpriteSheet", @"Characters\Ryken\Palette\Rykenpalette", @"Characters\Ryken\PlayerData\RykenCharacter", @"Characters\Ryken\PlayerData\RykenExtra", typeof(BHRyken), paletteChoice, RYKEN_INDEX);
                    break;
                case ARVID_INDEX:
                    data = new BHFighterData(@"Characters\Arvid\Spritesheet\ArvidSpriteSheet", @"Characters\Arvid\Palette\Arvidpalette", @"Characters\Arvid\PlayerData\ArvidCharacter", @"Characters\Arvid\PlayerData\ArvidExtra", typeof(BHArvid), paletteChoice, ARVID_INDEX);
                    break;
                case MAI_INDEX:
                    data = new BHFighterData(@"Characters\Mai\Spritesheet\MaiSpriteSheet", @"Characters\Mai\Palette\Maipalette", @"Characters\Mai\PlayerData\MaiCharacter", @"Characters\Mai\PlayerData\MaiExtra", typeof(BHMai), paletteChoice, MAI_INDEX);
                    break;
                case PRINCIPAL_INDEX:
                    data = new BHFighterData(@"Characters\Principal\Spritesheet\PrincipalSpriteSheet", @"Characters\Principal\Palette\Principalpalette", @"Characters\Principal\PlayerData\PrincipalCharacter", @"Characters\Principal\PlayerData\PrincipalExtra", typeof(BHPrincipal), paletteChoice, PRINCIPAL_INDEX);
                    break;
                default:
                    data = new BHFighterData(@"Characters\Jiro\Spritesheet\JiroSpriteSheet", @"Characters\Jiro\Palette\JiroPalette", @"Characters\Jiro\PlayerData\JiroCharacter", @"Characters\Jiro\PlayerData\JiroExtra", typeof(BHJiro), paletteChoice, JIRO_INDEX);
                    break;
            }
        }
        #endregion
        protected override void Dispose(bool disposing)
        {
            if (inputs[0] != null)
                inputs[0].Dispose();
            if (inputs[1] != null)
                inputs[1].Dispose();

            base.Dispose(disposing);
        }


        private void DrawInstruction(ref SpriteBatch sb)
        {
            

            sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("Character_Select", BHRoot.usingAlternateKeyboard), new Vector2(90f, 580f), Color.White);
                  

            string text = StringHelper.GetInstructionalText("Palette_Select", BHRoot.usingAlternateKeyboard);

            sb.DrawString(
                BHRoot.fontMedium,
                text,
                new Vector2(1190f, 580f),
                Color.White,
                0f,
                new Vector2(BHRoot.fontMedium.MeasureString(text).X, 0f),
                1f,
                SpriteEffects.None,
                0f
           );
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            Game.GraphicsDevice.Clear(Color.Black);
            sb.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);
            
            sb.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 1f);
            sb.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0.999f);
            if (canPlayAsPrincipal == false)
            {
                sb.Draw(CharIcons, CharIconsPosition + new Vector2(8, 0), CharIconSourceRects[1], Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.49f);
            }
#if (TRIAL_VERSION)
            sb.Draw((BHRoot.GuideIsInTrial ? CharIconsDemo : CharIcons), CharIconsPosition, CharIconSourceRects[0], Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
#else
            sb.Draw(CharIcons, CharIconsPosition, CharIconSourceRects[0], Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
#endif
            int modeRectIndex = 0;
            switch (modeType)
            {
                case (BHModeType.Versus):
                    modeRectIndex = (int)BHModeType.Versus;
                    break;
                case (BHModeType.Challenge):
                    modeRectIndex = (int)BHModeType.Challenge;
                    break;
                case (BHModeType.Training):
                    modeRectIndex = (int)BHModeType.Training;
                    break;
                case (BHModeType.Arcade):
                    modeRectIndex = (int)BHModeType.Arcade;
                    break;
                default:
                    modeRectIndex = (int)BHModeType.Extracurriculars;
                    break;
            }
            sb.Draw(BHMainMenu.selections, new Vector2(640, 620), BHMainMenu.ModesRects[modeRectIndex], Color.White, 0f, new Vector2(BHMainMenu.selections.Width * 0.5f,0), 1f, SpriteEffects.None, 0f);
            Color titleColor = Color.White;

            for (int i = 0; i < charLists.Length; ++i)
            {
                if (charLists[i] != null)
                {
                    Vector2 iconPos = Vector2.Zero;
                    SpriteEffects iconFlip = SpriteEffects.None;
                    int iconIndex = (i == 0 ? 2 : 3);
                    if (charLists[i].CurrentRow == 0)
                    {
                        iconPos = new Vector2(526f, 57f);
                        iconIndex += 2;

                    }
                    else
                    {
                        iconPos.X = 517 + charLists[i].CurrentCol * 61;
                        if (charLists[i].CurrentCol == 0 || charLists[i].CurrentCol == 3)
                        {
                            iconPos.Y = 65;
                        }
                        else
                        {
                            iconPos.Y = 107;
                        }
                        iconPos.Y += (-1 + charLists[i].CurrentRow) * 173;
                        if (charLists[i].CurrentCol > 1)
                        {
                            iconFlip = SpriteEffects.FlipHorizontally;
                        }
                    }
                    if (IconBlinks[i]++ % 6 <= 3 || playerChoices[i] >= 0)
                    {
                        sb.Draw(CharIcons, iconPos, CharIconSourceRects[iconIndex], Color.White, 0f, Vector2.Zero, 1f, iconFlip, 0.25f);
                    }
                    sb.Draw(CharIcons, new Vector2(i == 0 ? 67f : 771f, 49f), CharIconSourceRects[6], Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.825f);
                    titleColor = charLists[i].CurrentChoice != PRINCIPAL_INDEX || canPlayAsPrincipal == true ? Color.White : Color.Black;
                    sb.Draw(BHRoot.CharLargePortraits[charLists[i].CurrentChoice], _portraitPositions[i], null, titleColor, 0f, Vector2.Zero, 1f, i == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0.8f + 0.01f * i);
                    if (i == 0)
                    {
                        if (titleColor != Color.Black)
                        {
                            sb.DrawString(BHRoot.fontLarge,
                                          CharacterNames[charLists[i].CurrentChoice],
                                          new Vector2(BHRoot.RECT_TITLE_SAFE.X + 45, 55),
                                          Color.Black,
                                          0f,
                                          Vector2.Zero,
                                          1f,
                                          SpriteEffects.None,
                                          0.5f);

                            sb.DrawString(BHRoot.fontLarge,
                                          CharacterNames[charLists[i].CurrentChoice],
                                          new Vector2(BHRoot.RECT_TITLE_SAFE.X + 40, 50),
                                          titleColor,
                                          0f,
                                          Vector2.Zero,
                                          1f,
                                          SpriteEffects.None,
                                          0.4f);
                        }
                    }
                    else
                    {
                        sb.DrawString(BHRoot.fontLarge,
                                      CharacterNames[charLists[i].CurrentChoice],
                                      new Vector2(BHRoot.RECT_TITLE_SAFE.Right - 45, 55),
                                      Color.Black,
                                      0f,
                                      BHRoot.fontLarge.MeasureString(CharacterNames[charLists[i].CurrentChoice]) * new Vector2(1f, 0f),
                                      1f,
                                      SpriteEffects.None,
                                      0.5f);

                        sb.DrawString(BHRoot.fontLarge,
                                      CharacterNames[charLists[i].CurrentChoice],
                                      new Vector2(BHRoot.RECT_TITLE_SAFE.Right - 40, 50),
                                      titleColor,
                                      0f,
                                      BHRoot.fontLarge.MeasureString(CharacterNames[charLists[i].CurrentChoice]) * new Vector2(1f, 0f),
                                      1f,
                                      SpriteEffects.None,
                                      0.4f);
                    }
                    if (modeType == BHModeType.ExCar)
                    {
                        string message = "High Score:  " + BHSaveLoad.GameData.CarGameScores[charLists[i].CurrentChoice];
                        Vector2 vMeasure = BHRoot.fontMedium.MeasureString(message) * i;
                        vMeasure.Y = 0;
                        sb.DrawString(BHRoot.fontMedium,
                                      message,
                                      5 * Vector2.One + new Vector2(80 + i * 1120, 75),
                                      Color.Black,
                                      0f,
                                      vMeasure,
                                      1f,
                                      SpriteEffects.None,
                                      0.5f);

                        sb.DrawString(BHRoot.fontMedium,
                                      message,
                                      new Vector2(80 + i * 1120, 75),
                                      Color.White,
                                      0f,
                                      vMeasure,
                                      1f,
                                      SpriteEffects.None,
                                      0.4f);
                    }
                }


            }

            if (modeType == BHModeType.Versus || modeType==BHModeType.ExCar  || modeType==BHModeType.ExVolley)
            {
                if (IconBlinks[0] % 64 < 32)
                {
                    if (inputs[1] == null || inputs[0] == null)
                    {
                        

                        sb.DrawString(BHRoot.fontDebug,
                                      topMessage[0],
                                      new Vector2(1200, 60),
                                      Color.White,
                                      0f,
                                      new Vector2(topMessageMeasurements[0].X, 0f),
                                      1f,
                                      SpriteEffects.None,
                                      0f);
                        

                    }
                }
            }
            for (int i = 0; i < 2; i++)
            {
                if (_paletteSelectors[i] != null)
                    _paletteSelectors[i].Draw(sb);

            }
            DrawInstruction(ref sb);
            sb.End();
            base.Draw(gameTime);
        }
        #endregion
    }
}
