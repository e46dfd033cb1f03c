// Stand-in for MonoGame's VideoPlayer (not implemented on DesktopGL): plays for the video's length, showing a blank frame.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class VideoPlayer : IDisposable
    {
        private readonly Stopwatch _clock = new Stopwatch();
        private Video _video;
        private Texture2D _frame;

        public float Volume { get; set; }

        public bool IsDisposed { get; private set; }

        public MediaState State
        {
            get { return _clock.IsRunning && _clock.Elapsed < _video.Duration ? MediaState.Playing : MediaState.Stopped; }
        }

        public void Play(Video video)
        {
            _video = video;
            _clock.Restart();
        }

        public void Stop()
        {
            _clock.Reset();
        }

        public Texture2D GetTexture()
        {
            // The frame is made once and stays black, where MonoGame's player returns the video's
            // current frame.
            if (_frame == null)
            {
                _frame = new Texture2D(_video.GraphicsDevice, _video.Width, _video.Height);
                Color[] pixels = new Color[_video.Width * _video.Height];
                Array.Fill(pixels, Color.Black);
                _frame.SetData(pixels);
            }
            return _frame;
        }

        public void Dispose()
        {
            if (_frame != null) _frame.Dispose();
            IsDisposed = true;
        }
    }
}
