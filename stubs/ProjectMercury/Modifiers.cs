// Replaces the ProjectMercury particle library (its modifiers), which cannot be had.
using Microsoft.Xna.Framework;

namespace ProjectMercury.Modifiers
{
    public abstract class Modifier
    {
        /// <summary>Changes a live particle; lifeFraction runs from 0 (released) to 1 (end of its Term).</summary>
        internal abstract void Process(Particle particle, float lifeFraction);
    }

    /// <summary>Colour goes Initial, Middle (half its life), Final; opacity goes Initial to Final.</summary>
    public class ColourInterpolatorModifier : Modifier
    {
        public Vector3 InitialColour;
        public Vector3 MiddleColour;
        public Vector3 FinalColour;
        public float InitialOpacity;
        public float FinalOpacity;

        internal override void Process(Particle particle, float lifeFraction)
        {
            particle.Colour = lifeFraction < 0.5f
                ? Vector3.Lerp(InitialColour, MiddleColour, lifeFraction * 2f)
                : Vector3.Lerp(MiddleColour, FinalColour, lifeFraction * 2f - 1f);
            particle.Opacity = MathHelper.Lerp(InitialOpacity, FinalOpacity, lifeFraction);
        }
    }
}
