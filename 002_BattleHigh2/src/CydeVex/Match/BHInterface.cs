/*
 * Registers as an XNA GameComponent that holds shared health and energy bar textures plus origin
 * and size values for laying them out. Initialize and Update only run the base GameComponent
 * behaviour.
 */
using CydeVex.Match;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using CydeVex.Characters;

namespace CydeVex.Match
{
    public class BHInterface : GameComponent
    {
        /// <summary>
        /// Static, so every instance shares one pair of textures.
        /// </summary>
        public static Texture2D TextureHealthBar, TextureEnergyBar;
        Vector2 energyOrigin = new Vector2(4f, 19),
                healthOrigin = new Vector2(197, 24),
                energySize = new Vector2(182, 40),
                originSize = new Vector2(197f, 50f);

        public BHInterface(Game game) : base(game)
        {

        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
