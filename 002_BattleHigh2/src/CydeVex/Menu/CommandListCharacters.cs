/*
 * Defines sixteen special characters for command-list notation, directions first and then button
 * groups, at the code points just past '~'. It also builds two strings for the quarter-circle
 * motions from them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CydeVex.Characters;
namespace CydeVex.Menu
{
    public class CommandListCharacters
    {
        /// <summary>
        /// '~' is code 126, so the sequence runs from 127 for DOWN_RIGHT to 142 for THROW, beyond
        /// printable ASCII.
        /// </summary>
        public static readonly char DOWN_RIGHT = (char)(System.Convert.ToUInt16('~') + 1);
        public static readonly char DOWN = (char)(System.Convert.ToUInt16('~') + 2);
        public static readonly char DOWN_LEFT = (char)(System.Convert.ToUInt16('~') + 3);
        public static readonly char LEFT = (char)(System.Convert.ToUInt16('~') + 4);
        public static readonly char UP_LEFT = (char)(System.Convert.ToUInt16('~') + 5);
        public static readonly char UP = (char)(System.Convert.ToUInt16('~') + 6);
        public static readonly char UP_RIGHT = (char)(System.Convert.ToUInt16('~') + 7);
        public static readonly char RIGHT = (char)(System.Convert.ToUInt16('~') + 8);
        public static readonly char ALL_KICK = (char)(System.Convert.ToUInt16('~') + 9);
        public static readonly char ALL_PUNCH = (char)(System.Convert.ToUInt16('~') + 10);
        public static readonly char HEAVY_KICK = (char)(System.Convert.ToUInt16('~') + 11);
        public static readonly char HEAVY_PUNCH = (char)(System.Convert.ToUInt16('~') + 12);
        public static readonly char LIGHT_KICK = (char)(System.Convert.ToUInt16('~') + 13);
        public static readonly char LIGHT_PUNCH = (char)(System.Convert.ToUInt16('~') + 14);
        public static readonly char OVERHEAD = (char)(System.Convert.ToUInt16('~') + 15);
        public static readonly char THROW = (char)(System.Convert.ToUInt16('~') + 16);
        /// <summary>
        /// Quarter circle forward: down, down-right, right.
        /// </summary>
        public static readonly string QCF = new string(new char[] { DOWN, DOWN_RIGHT, RIGHT });
        /// <summary>
        /// Quarter circle back: down, down-left, left.
        /// </summary>
        public static readonly string QCB = new string(new char[] { DOWN, DOWN_LEFT, LEFT });
    }
}
