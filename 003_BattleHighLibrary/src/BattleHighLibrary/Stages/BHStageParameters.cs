/*
 * Holds a stage's bounds, name, background, song, animation file names and a plain color.
 */
using System;
using Microsoft.Xna.Framework;

namespace BattleHighLibrary.Stages
{
    [Serializable]
    public class BHStageParameters
    {
        //Battle Characteristics
        public Rectangle Bounds = new Rectangle();
        /// <summary>
        /// Text fields start as "undefined" and the array starts empty, so none of them is null.
        /// </summary>
        public string Name = "undefined";

        //Background
        public string BackgroundFile = "undefined";

        //Song
        public string SongFile = "undefined";

        //Animations
        public string[] AnimationFiles = new string[0];

        //Plain
        public Color Color = new Color(0xc0, 0xc0, 0xc0);
    }
}
