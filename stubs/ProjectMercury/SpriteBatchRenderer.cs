// Replaces the ProjectMercury particle library (its SpriteBatch renderer), which cannot be had.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;

namespace ProjectMercury.Renderers
{
    public class SpriteBatchRenderer
    {
        public IGraphicsDeviceService GraphicsDeviceService { get; set; }

        private Texture2D blankTexture;

        public void LoadContent(ContentManager content)
        {
            // Emitters without a texture name draw as plain squares.
            blankTexture = new Texture2D(GraphicsDeviceService.GraphicsDevice, 1, 1);
            blankTexture.SetData(new[] { Color.White });
        }

        /// <summary>Draws the emitter's live particles into a batch the caller has begun (with the blend state of the emitter's BlendMode).</summary>
        public void RenderEmitter(Emitter emitter, SpriteBatch spriteBatch)
        {
            Texture2D texture = emitter.ParticleTexture ?? blankTexture;
            Vector2 origin = new Vector2(texture.Width, texture.Height) / 2f;
            foreach (Particle particle in emitter.Particles)
                spriteBatch.Draw(texture, particle.Position, null, new Color(new Vector4(particle.Colour, particle.Opacity)),
                    particle.Rotation, origin, particle.Scale / texture.Width, SpriteEffects.None, 0f);
        }
    }
}
