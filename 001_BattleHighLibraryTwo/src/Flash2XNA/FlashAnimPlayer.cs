/*
 * Plays a FlashAnimData clip by stepping one shared frame index on a seconds-per-frame timer, and
 * draws any child's transform at that frame; Draw shows whatever frame the last Update left.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Flash2XNA
{
    public class FlashAnimPlayer
    {
        FlashAnimData _data;

        /// <summary>
        /// Seconds per frame, and also the play flag: any negative value means stopped.
        /// </summary>
        float _timerMax = 1.0f / 60.0f;
        int _currentFrame = 0;
        float _timer = 0.0f;

        Vector2 _posVec = new Vector2();
        Vector2 _scaleVec = new Vector2();

        Color _color = Color.White;

        public bool Loop = true;
        public bool IsPlaying { get { return _timerMax >= 0; } }

        public FlashAnimPlayer(FlashAnimData data, bool startPlaying)
        {
            _data = data;
            
            if (!startPlaying)
            {
                _timerMax = -1;
                _currentFrame = 0;
            }
        }

        /// <summary>
        /// Layer depth is the child's index over the child count, so child 1 of 4 draws at 0.25.
        /// </summary>
        public void Draw(ref SpriteBatch spriteBatch, ref Texture2D texture, int childID)
        {
            FlashAnimFrame frame = _data.Children[childID].Frames[_currentFrame];
            _color.A = frame.alpha;

            spriteBatch.Draw(texture, frame.GetPosVec(ref _posVec),
                null, _color, frame.rotation, Vector2.Zero,
                frame.GetScaleVec(ref _scaleVec), SpriteEffects.None,
                (float)childID / _data.Children.Length
                );
        }

        public void Play()
        {
            _timerMax = 1.0f / 60.0f;
        }
        /// <summary>
        /// Rate is seconds per frame, not frames per second; a negative rate stops playback.
        /// </summary>
        public void Play(float rate)
        {
            _timerMax = rate;
        }

        /// <summary>
        /// Resets the frame but keeps whatever time is left in _timer.
        /// </summary>
        public void Play(int startFrame)
        {
            _currentFrame = startFrame;
            Play();
        }

        public void Update(GameTime gameTime)
        {
            Update((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        /// <summary>
        /// Advances at most one frame per call and carries the overshoot, so with 1/60 s frames an
        /// update of 0.05 s moves one frame and leaves about 0.033 s.
        /// </summary>
        public void Update(float elapsedSeconds)
        {
            if (IsPlaying)
                _timer += elapsedSeconds;
            if (IsPlaying && _timer >= _timerMax)
            {
                _timer -= _timerMax;
                _currentFrame++;
                if (_currentFrame >= _data.NumOfFrames)
                {
                    if (Loop)
                    {
                        _currentFrame = 0;
                    } else
                    {
                        _currentFrame = _data.NumOfFrames - 1;
                        _timerMax = -1;
                    }
                }
            }
        }
    }
}
