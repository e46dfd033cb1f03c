/*
 * Counts down from a start time and calls a callback when the count reaches zero, then resets to
 * the start time. When nullify is true it stops after one firing; otherwise it repeats.
 * Reinitialize starts it again with new values.
 */
using Microsoft.Xna.Framework;

namespace CydeVex
{
    public class BHTimer
    {
        public delegate void BHTimerEndFunction();
        BHTimerEndFunction endFunction;

        bool nullify;

        float startTime;
        float time;
        bool off;

        public byte tag;

        public BHTimer(float time, BHTimerEndFunction endFunction, bool nullify)
        {
            this.time = time;
            startTime = time;
            this.endFunction = endFunction;
            this.nullify = nullify;
        }

        public void Reinitialize(float time, bool nullify)
        {
            Reinitialize(time, endFunction, nullify);
        }
        public void Reinitialize(float time, BHTimerEndFunction endFunction, bool nullify)
        {
            this.time = time;
            startTime = time;
            this.endFunction = endFunction;
            this.nullify = nullify;
            off = false;
        }

        /// <summary>
        /// Returns the fraction of time left: it is 1 at the start, and with time 2 after an update
        /// of 0.5 it is 0.75.
        /// </summary>
        public float GetPercentage()
        {
            return (time / startTime);
        }

        public void Update(float elapsedSeconds)
        {
            if (!off)
            {
                this.time -= elapsedSeconds;
                if (this.time <= 0f)
                {
                    // The reset happens before the callback runs, so a callback that calls
                    // Reinitialize keeps its new values. Any overshoot, for example a time of
                    // -0.3, is discarded.
                    this.time = startTime;
                    off = nullify;
                    if (endFunction != null)
                        endFunction();
                }
            }
        }

        public void Update(GameTime gameTime)
        {
            Update((float)gameTime.ElapsedGameTime.TotalSeconds);
        }
    }
}
