// Stand-in for XNA's video content reader: reads a placeholder video (Int32 width, Int32 height, Single seconds).
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public class VideoPlaceholderReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            IGraphicsDeviceService graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            return new Video(graphics.GraphicsDevice, input.ReadInt32(), input.ReadInt32(), TimeSpan.FromSeconds(input.ReadSingle()));
        }
    }
}
