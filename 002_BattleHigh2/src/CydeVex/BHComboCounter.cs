/*
 * Queues combo counts for two players and shows each one in turn as a number that slides in from
 * that player's side of the screen. AddCombo appends to the player's queue and starts that
 * player's element only when the queue was empty. Update advances both elements, and when one
 * finishes it drops the front entry and starts the next queued count. Each element builds its
 * digits from the shared texture array, so addTextures must run before any combo is shown, because
 * Activate reads texture widths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CydeVex
{
    public class BHComboCounter
    {
        /// <summary>
        /// One queue per player index. Entry 0 is the count currently on screen, and it stays in
        /// the list until its element finishes.
        /// </summary>
        List<int>[] ComboList = new List<int>[2] { new List<int>(), new List<int>() };//This is a double method, first is player, second is ComboAmount
        BHComboElement[] ComboElements = new BHComboElement[2];

        Texture2D[] textures = new Texture2D[11];
        Rectangle[] RectangleShapes = new Rectangle[11];
        public static List<int>[] ChallengeComboList = new List<int>[2] { new List<int>(), new List<int>() };

        

        public BHComboCounter()
        {
            ComboList[0].RemoveRange(0, ComboList[0].Count);
            ComboList[1].RemoveRange(0, ComboList[1].Count);

            ComboElements[0] = new BHComboElement(0);
            ComboElements[1] = new BHComboElement(1);
        }

        public void addTextures(ref Texture2D[] tex)
        {
            // Keeps the caller's array itself, and the elements read widths and draw from it.
            // Entries 0 to 9 serve as digit images, and entry 10 is drawn after the digits.
            textures = tex;

            for (int i = 0; i < tex.Length; i++)
            {
                RectangleShapes[i] = new Rectangle(0, 0, tex[i].Width, tex[i].Height);
            }
        }
        public void AddCombo(int player, int combo)
        {
            // A count of 0 or 1 is never shown.
            if (combo < 2) { return; }

            ComboList[player].Add(combo);

            // A count of 1 means nothing was queued or showing, so this combo starts at once.
            // Later ones wait for Update to start them.
            if (ComboList[player].Count == 1)
            {
                ComboElements[player].Activate(ComboList[player][0], ref textures);
            }
        }

        public void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            foreach (BHComboElement element in ComboElements)
            {
                if (element.active)
                {
                    element.Update(elapsedSeconds);

                    // The element went inactive during this update, so its shown count is removed
                    // before the next queued one, if any, is started.
                    if (!element.active)
                    {
                        //We remove as it is active.
                        ComboList[element.playerIndex].RemoveAt(0);

                        if (ComboList[element.playerIndex].Count > 0)
                        {
                            element.Activate(ComboList[element.playerIndex][0], ref textures);
                        }
                    }
                }
            }
        }

        public void Draw(ref SpriteBatch sb)
        {
            foreach (BHComboElement element in ComboElements)
            {
                element.Draw(ref sb, ref textures);
            }
        }

        class BHComboElement
        {
            public int playerIndex;

            Vector2 origin = Vector2.Zero;
            Vector2 startPosition = new Vector2(0, 330), 
                goalPosition = new Vector2(0, 330), 
                curPosition = Vector2.Zero;

            /// <summary>
            /// The slots hold the tens digit, the ones digit and the fixed texture 10, in drawing
            /// order.
            /// </summary>
            public int[] texIndexes = new int[] { -1, -1, 10 }; //-1 indicates a Null Value... This means we do not need to draw it. 
            public Vector2[] texVecs = { Vector2.Zero, Vector2.Zero, Vector2.Zero }; //The offset of this texture.

            float timer;

            public bool active = false;

            public BHComboElement(int player)
            {
                playerIndex = player;

                // Player 0 starts 500 pixels off the left edge and stops at x 80. Player 1 starts
                // 500 past the right edge of a 1280-wide screen and stops at 1200. SmoothStep with
                // 0 places the element at its start.
                startPosition.X = (player == 0) ? -500 : 1280 + 500;
                goalPosition.X = (player == 0) ? 80 : 1200;

                Vector2.SmoothStep(ref startPosition, ref goalPosition, 0f, out curPosition);
            }

            public void Update(float elapsedSeconds)
            {
                if (!active) { return; }

                timer += elapsedSeconds;

                // Timer times 1.10 reaches 1 after about 0.91 seconds, so the slide ends there.
                // The number then rests at the goal until 1.5 seconds, when it snaps back to the
                // start and turns inactive.
                Vector2.SmoothStep(ref startPosition, ref goalPosition, Math.Min(1f, timer * 1.10f), out curPosition);

                if (timer > 1.5f)
                {
                    Vector2.SmoothStep(ref startPosition, ref goalPosition, 0f, out curPosition);
                    timer = 0f;
                    active = false;
                }
            }

            public void Activate(int combo, ref Texture2D[] texs)
            {
                // A call while the element is already showing is ignored. The counter only calls
                // this after the element has gone inactive or when its queue was empty.
                if (!active)
                {
                    if (combo > 99)
                    {
                        combo = 99;
                    }

                    // Counts above 99 are clamped. For 37, tens is floor(3.7) = 3 and ones is 37 −
                    // 30 = 7. For 5, tens is −1 (not drawn), and Math.Max makes ones 5 − 0 = 5.
                    texIndexes[0] = (combo >= 10) ? (int)Math.Floor(combo * 0.1f) : -1;
                    texIndexes[1] = combo - Math.Max(0, texIndexes[0]) * 10;

                    // Player 0 lays the pieces rightward from curPosition. Each offset is the sum
                    // of the widths before it, and an absent tens slot adds no width.
                    if (playerIndex == 0)
                    {
                        texVecs[0] = Vector2.Zero;
                        texVecs[1].X = (texIndexes[0] > -1) ? texs[texIndexes[0]].Width : 0;
                        texVecs[2].X = texVecs[1].X + texs[texIndexes[1]].Width;
                    }
                    else
                    {
                        // Player 1 lays the pieces leftward so the last one ends at curPosition:
                        // texture 10 first, then the ones digit, then the tens digit, each shifted
                        // left by its own width.
                        texVecs[2].X = -texs[texIndexes[2]].Width;
                        texVecs[1].X = texVecs[2].X - texs[texIndexes[1]].Width;
                        texVecs[0].X = (texIndexes[0] > -1) ? texVecs[1].X - texs[texIndexes[0]].Width : 0;
                    }
                    active = true;
                }
            }

            public void Draw(ref SpriteBatch sb, ref Texture2D[] texs)
            {
                if (!active) { return; }

                for (int i = 0; i < texIndexes.Length; i++)
                {
                    // Skips the empty tens slot.
                    if (texIndexes[i] != -1)
                    {
                        sb.Draw(texs[texIndexes[i]], curPosition + texVecs[i], null, Color.White);
                    }
                }
            }
        }

    }
}
