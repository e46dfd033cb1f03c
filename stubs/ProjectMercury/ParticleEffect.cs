// Replaces the ProjectMercury particle library (its effect: a set of emitters), which cannot be had.
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;

namespace ProjectMercury
{
    public class ParticleEffect : IEnumerable<Emitter>
    {
        public List<Emitter> Emitters = new List<Emitter>();

        public Emitter this[int index]
        {
            get { return Emitters[index]; }
        }

        public void Initialise()
        {
            foreach (Emitter emitter in Emitters)
                emitter.Initialise();
        }

        public void LoadContent(ContentManager content)
        {
            foreach (Emitter emitter in Emitters)
                if (!string.IsNullOrEmpty(emitter.ParticleTextureAssetName))
                    emitter.ParticleTexture = content.Load<Texture2D>(emitter.ParticleTextureAssetName);
        }

        public void Trigger(ref Vector2 position)
        {
            foreach (Emitter emitter in Emitters)
                emitter.Trigger(position);
        }

        public void Update(float seconds)
        {
            foreach (Emitter emitter in Emitters)
                emitter.Update(seconds);
        }

        public IEnumerator<Emitter> GetEnumerator()
        {
            return Emitters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
