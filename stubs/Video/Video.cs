// Stand-in for MonoGame's Video (not implemented on DesktopGL): a video's size and length, without frames.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        internal Video(GraphicsDevice graphicsDevice, int width, int height, TimeSpan duration)
        {
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            Duration = duration;
        }

        internal GraphicsDevice GraphicsDevice { get; }

        public int Width { get; }

        public int Height { get; }

        public TimeSpan Duration { get; }
    }
}
