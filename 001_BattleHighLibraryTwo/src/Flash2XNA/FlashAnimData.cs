/*
 * Animation data as named children, each with a size and per-frame position, rotation, alpha and
 * scale, which FlashAnimPlayer reads one child frame at a time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Flash2XNA
{
    public class FlashAnimData
    {
        public FlashAnimChild[] Children;

        /// <summary>
        /// Taken from the first child only, so it needs at least one child and assumes every child
        /// has that many frames.
        /// </summary>
        [ContentSerializerIgnore]
        public int NumOfFrames
        {
            get
            {
                return Children[0].Frames.Length;
            }
        }
    }

    public class FlashAnimChild
    {
        public string Name;
        public int Width;
        public int Height;

        public FlashAnimFrame[] Frames;
    }

    public class FlashAnimFrame
    {
        public int Number;

        public float x, y;
        public float rotation;
        public byte alpha;
        public float scaleX, scaleY;

        /// <summary>
        /// Fills the caller's vector in place and also returns it by value.
        /// </summary>
        public Vector2 GetPosVec(ref Vector2 vec)
        {
            vec.X = x;
            vec.Y = y;
            return vec;
        }

        public Vector2 GetScaleVec(ref Vector2 vec)
        {
            vec.X = scaleX;
            vec.Y = scaleY;
            return vec;
        }
    }
}
