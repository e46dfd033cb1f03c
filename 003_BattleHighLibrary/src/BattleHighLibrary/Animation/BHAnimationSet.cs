/*
 * Pairs a jagged array of animations with a jagged array of rectangles.
 */
using Microsoft.Xna.Framework;

namespace BattleHighLibrary.Animation
{
    public class BHAnimationSet
    {
        public BHAnimation[][] Animations;
        public Rectangle[][] HitBoxes;            
    }
}
