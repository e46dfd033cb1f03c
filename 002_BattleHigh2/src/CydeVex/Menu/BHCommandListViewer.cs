/*
 * Shows a scrollable list of command-list banner textures, each with a caption on a
 * half-transparent black strip beneath it, over a dimmed screen. Layout positions live in static
 * arrays shared by every instance and are built once, by the first constructor call, from the
 * static textures, strings and font, which must already be loaded. The scroll offset is then used
 * in Draw to shift every entry up. While open, the viewer reads gamepad input to scroll with
 * acceleration, jump to the top or close itself, and closing or disposing re-enables the parent
 * component.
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
using Microsoft.Xna.Framework.Media;
using CydeVex.Characters;

namespace CydeVex.Menu
{
    public class BHCommandListViewer : Microsoft.Xna.Framework.DrawableGameComponent
    {
        private const int DRAW_X_POSITION = 100;
        public static Texture2D[] CommandListTextures;
        public static string[] CommandListStrings;
        public static SpriteFont CommandListFont;
        /// <summary>
        /// Built only while null, so later instances reuse the first layout; it has 14 slots and
        /// assumes CommandListTextures has no more entries.
        /// </summary>
        private static Vector2[] CommandListPositions;
        /// <summary>
        /// X and height are fixed at layout time, while Y is rewritten every Draw to follow
        /// scrolling.
        /// </summary>
        private static Rectangle[] CommandListRects;
        private const int BANNER_HEIGHT = 159;

        BHInput input;
        GameComponent parent;

        public static int[] Y_POSITIONS;

        Rectangle drawRect = new Rectangle(280, 25, 720, 670);
        Rectangle viewRect = new Rectangle(0, 3, 720, 670);
        Vector2 viewVec = Vector2.Zero;

        /// <summary>
        /// Keeps viewRect.Y and viewVec.Y equal, so the offset subtracted in Draw always matches
        /// the stored scroll value.
        /// </summary>
        int yPos
        {
            get
            {
                return viewRect.Y;
            }
            set
            {
                viewRect.Y = value;
                viewVec.Y = value;
            }
        }

        readonly Color CommandBackdropColor = new Color(0f, 0f, 0f, 0.5f);
        /// <summary>
        /// Pixels moved per frame while a scroll direction is held; it grows by one each frame, so
        /// holding down for four frames moves 0+1+2+3 = 6 pixels.
        /// </summary>
        int incAmount = 0;
        public BHCommandListViewer(Game game, GameComponent parent, BHInput input, int FighterIndex)
            : base(game)
        {
            this.input = input;
            this.parent = parent;

            // Calculate the draw positions.
            if (CommandListPositions == null)
            {
                CommandListPositions = new Vector2[14];
                CommandListRects = new Rectangle[14];
                // This local shadows the yPos property inside the block; the assignment after the
                // block sets the property.
                float yPos = BHRoot.RECT_TITLE_SAFE.Top + 10;

                for (int idx = 0; idx < CommandListTextures.Length; idx++ )
                    if (CommandListTextures[idx] != null)
                    {
                        CommandListPositions[idx] = new Vector2(DRAW_X_POSITION, yPos);
                        Vector2 strSize = CommandListFont.MeasureString(CommandListStrings[idx]);

                        CommandListRects[idx] = new Rectangle(DRAW_X_POSITION, (int)(yPos + BANNER_HEIGHT), CommandListTextures[idx].Width, (int)strSize.Y);

                        // Each entry stacks below the previous one by its texture height plus its
                        // caption height; null slots take no space.
                        yPos += CommandListTextures[idx].Height + strSize.Y;
                    }
            }

            // Starts scrolled to the entry after FighterIndex, raised 35 pixels so its top edge is
            // visible.
            yPos = (int)CommandListPositions[FighterIndex + 1].Y - 35; 
        }

        public override void Initialize()
        {           
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // Input is not read while the guide overlay is shown.
            if (BHRoot.GuideIsVisible)
            {
                base.Update(gameTime);
                return;
            }

            input.Update(gameTime);

            if (input.IsGamePadButtonDown(Buttons.DPadDown) || input.IsGamePadButtonDown(Buttons.LeftThumbstickDown))
            {
                // The lower clamp is the last entry's offset from the first entry's top, so
                // scrolling stops with the last entry at the top edge.
                yPos = Math.Min(yPos + incAmount, (int)CommandListPositions[CommandListPositions.Length - 1].Y - (BHRoot.RECT_TITLE_SAFE.Top + 10));
                incAmount++;
            }

            if (input.IsGamePadButtonDown(Buttons.DPadUp) || input.IsGamePadButtonDown(Buttons.LeftThumbstickUp))
            {
                yPos = Math.Max(yPos - incAmount, 0);
                incAmount++;
            }

            if (input.CheckGamePadRelease(Buttons.LeftThumbstickDown) ||
                input.CheckGamePadRelease(Buttons.LeftThumbstickUp) ||
                input.CheckGamePadRelease(Buttons.DPadDown) ||
                input.CheckGamePadRelease(Buttons.DPadUp))
                incAmount = 0;

            if (input.CheckGamePadPress(Buttons.RightShoulder) || input.CheckGamePadPress(Buttons.B))
            {
                // Throw this component away!
                Game.Components.Remove(this);
                
                // Disabling stops any further Update calls, and re-enabling the parent hands
                // control back to it.
                Enabled = false;
                parent.Enabled = true;
            }

            // Y jumps straight back to the first entry.
            if (input.CheckGamePadPress(Buttons.Y))
                yPos = 0;

            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposal also detaches the viewer and re-enables the parent, so the parent regains
            // control even if the viewer is disposed without pressing B or RightShoulder.
            Game.Components.Remove(this);
            parent.Enabled = true;
            
            base.Dispose(disposing);
        }

        private void DrawIntstructions(ref SpriteBatch sb)
        {
            sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("CmdList_Slide", BHRoot.usingAlternateKeyboard), new Vector2(828, 150), Color.White);
            sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("CmdList_Basic", BHRoot.usingAlternateKeyboard), new Vector2(828, 250), Color.White);
            sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("CmdList_Exit", BHRoot.usingAlternateKeyboard), new Vector2(828, 350), Color.White);
        }

        public override void Draw(GameTime gameTime)
        {
            // The SpriteBatch must have been registered as a game service before Draw is called.
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);


            // Dims the whole game window behind the list using alpha 192 out of 255.
            sb.Draw(BHRoot.pixel, BHRoot.RECT_GAME_WINDOW, new Color(0, 0, 0, 192));

            // Draw the textures, as well as the character names with a black backdrop.
            for (int idx = 0; idx < CommandListTextures.Length; idx++)
                if (CommandListTextures[idx] != null)
                {
                    Vector2 drawPos = CommandListPositions[idx] - viewVec;
                    sb.Draw(CommandListTextures[idx], drawPos, Color.White);

                    // The caption sits BANNER_HEIGHT below the texture's top and 5 pixels right of
                    // it.
                    drawPos.Y += BANNER_HEIGHT;
                    drawPos.X += 5;
                    CommandListRects[idx].Y = (int)drawPos.Y;

                    sb.Draw(BHRoot.pixel, CommandListRects[idx], CommandBackdropColor);
                    sb.DrawString(CommandListFont, CommandListStrings[idx], drawPos, Color.White);
                }

            DrawIntstructions(ref sb);

            sb.End();
            base.Draw(gameTime);
        }
    }
}
