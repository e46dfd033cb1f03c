// Replaces the ProjectMercury particle library (its emitter and particles), which cannot be had.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Modifiers;

namespace ProjectMercury
{
    /// <summary>A released value: Value plus a random amount in [-Variation, +Variation].</summary>
    public struct FloatRange
    {
        public float Value;
        public float Variation;

        internal float Sample(Random random)
        {
            return Value + Variation * (float)(random.NextDouble() * 2.0 - 1.0);
        }
    }

    internal class Particle
    {
        public Vector2 Position, Velocity;
        public float Age, Scale, Rotation, Opacity;
        public Vector3 Colour;
    }
}

namespace ProjectMercury.Emitters
{
    public enum EmitterBlendMode
    {
        Additive,
        Premult,
    }

    public class Emitter
    {
        public string ParticleTextureAssetName;
        public EmitterBlendMode BlendMode;
        /// <summary>Particles released by one Trigger.</summary>
        public int ReleaseQuantity;
        /// <summary>Life of a particle, in seconds.</summary>
        public float Term;
        /// <summary>Pixels per second.</summary>
        public FloatRange ReleaseSpeed;
        /// <summary>Angle of travel in radians (0 = right, Pi/2 = down).</summary>
        public FloatRange ReleaseDirection;
        /// <summary>Drawn width in pixels.</summary>
        public FloatRange ReleaseScale;
        public FloatRange ReleaseRotation;
        public FloatRange ReleaseOpacity;
        public Vector3 ReleaseColour;
        public List<Modifier> Modifiers = new List<Modifier>();

        [ContentSerializerIgnore]
        public Texture2D ParticleTexture;

        internal List<Particle> Particles;

        private static readonly Random random = new Random();

        public void Initialise()
        {
            Particles = new List<Particle>();
        }

        public void Trigger(Vector2 position)
        {
            for (int i = 0; i < ReleaseQuantity; i++)
            {
                float direction = ReleaseDirection.Sample(random);
                Particles.Add(new Particle
                {
                    Position = position,
                    Velocity = new Vector2((float)Math.Cos(direction), (float)Math.Sin(direction)) * ReleaseSpeed.Sample(random),
                    Scale = ReleaseScale.Sample(random),
                    Rotation = ReleaseRotation.Sample(random),
                    Opacity = ReleaseOpacity.Sample(random),
                    Colour = ReleaseColour,
                });
            }
        }

        public void Update(float seconds)
        {
            Particles.RemoveAll(particle => (particle.Age += seconds) >= Term);
            foreach (Particle particle in Particles)
            {
                particle.Position += particle.Velocity * seconds;
                foreach (Modifier modifier in Modifiers)
                    modifier.Process(particle, particle.Age / Term);
            }
        }

        public void Terminate()
        {
            Particles.Clear();
        }
    }
}
