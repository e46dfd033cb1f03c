/*
 * Converts an integer Point into a float Vector2.
 */
using Microsoft.Xna.Framework;

namespace CydeVex
{
    public class VectorHelper
    {
        public static Vector2 PointToVector2(Point point)
        {
            return new Vector2((float)point.X, (float)point.Y);
        }
    }
}
