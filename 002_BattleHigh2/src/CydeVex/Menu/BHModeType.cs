using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace CydeVex.Menu
{
    /// <summary>
    /// Represents the "place holder" for the current mode selected.
    /// </summary>
    public enum BHModeType
    {
        /// <summary>
        /// Arcade Mode.
        /// </summary>
        Arcade,
        /// <summary>
        /// Versus single-player game.
        /// </summary>
        Versus,
        /// <summary>
        /// Challenge Mode.
        /// </summary>
        Challenge,
        /// <summary>
        /// Training single-player game.
        /// </summary>
        Training,
        /// <summary>
        /// Journal/Stats.
        /// </summary>
        Journal,
        /// <summary>
        /// Options.
        /// </summary>
        Options,
        /// <summary>
        /// Honor Roll.
        /// </summary>
        HonorRoll = 10,
        /// <summary>
        /// Extracurriculars.
        /// </summary>
        Extracurriculars = 11,
        /// <summary>
        /// Exit.
        /// </summary>
        Exit = 12,
        /// <summary>
        /// For XBOX 360: ExCar.
        /// For Windows Phone 7: Challenge Mode menu.
        /// </summary>
        ExCar = 110,
        /// <summary>
        /// For XBOX 360: ExVolley.
        /// For Windows Phone 7: Versus Mode menu.
        /// </summary>
        ExVolley = 111,
        /// <summary>
        /// For XBOX 360: ExBall.
        /// For Windows Phone 7: Options menu.
        /// </summary>
        ExBall = 112
    }
}
