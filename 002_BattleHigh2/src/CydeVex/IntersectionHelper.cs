/*
 * Tests whether 2D line segments cross each other or the edges of an axis-aligned rectangle.
 * LineRectIntersection turns each rectangle edge into a segment and passes it to the coordinate
 * overload. That overload writes its hit point into the static throwAwayVec, which the
 * Intersection property then reads. All calls share the same static fields, so Intersection
 * reflects whichever such call ran last.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace CydeVex
{
    public class IntersectionHelper
    {
        /// <summary>
        /// Marks "no intersection point"; NaN never equals itself, so it must be tested with
        /// float.IsNaN rather than ==.
        /// </summary>
        public static readonly Vector2 NullVector2 = new Vector2(float.NaN);

        private static Vector2 throwAwayVec = Vector2.Zero;

        public static Vector2 Intersection
        {
            get { return throwAwayVec; }
        }

        /// <summary>
        /// Scratch copies of the eight coordinates, overwritten on every LineLineIntersection call.
        /// </summary>
        private static Vector2 point1 = Vector2.Zero;
        private static Vector2 point2 = Vector2.Zero;
        private static Vector2 point3 = Vector2.Zero; 
        private static Vector2 point4 = Vector2.Zero; 

        /// <summary>
        /// Edges are tried top, right, bottom, left, and the first hit returns. A segment lying
        /// wholly inside the rectangle touches no edge and yields false. Right and Bottom are
        /// X+Width and Y+Height.
        /// </summary>
        public static bool LineRectIntersection(Rectangle testRect,
                                          Vector2 point1, Vector2 point2)
        {

            if (LineLineIntersection(testRect.Left, testRect.Top,
                                      testRect.Right, testRect.Top,
                                      point1.X, point1.Y, point2.X, point2.Y))
            {
                System.Console.WriteLine("INTERSECT TOP");
                return true;
            }
            if (LineLineIntersection(testRect.Right, testRect.Top,
                                      testRect.Right, testRect.Bottom,
                                      point1.X, point1.Y, point2.X, point2.Y))
            {
                System.Console.WriteLine("INTERSECT RIGHT");
                return true;
            }
            if (LineLineIntersection(testRect.Left, testRect.Bottom,
                                      testRect.Right, testRect.Bottom,
                                      point1.X, point1.Y, point2.X, point2.Y))
            {
                System.Console.WriteLine("INTERSECT Bottom");
                return true;
            }
            if (LineLineIntersection(testRect.Left, testRect.Top,
                                      testRect.Left, testRect.Bottom,
                                      point1.X, point1.Y, point2.X, point2.Y))
            {
                System.Console.WriteLine("INTERSECT Left");
                return true;
            }
            return false;
        }

        public static bool LineLineIntersection(float x1, float y1, float x2, float y2,
                                                float x3, float y3, float x4, float y4)
        {
            return LineLineIntersection(x1,y1, x2, y2, x3, y3, x4, y4, out throwAwayVec);
        }

        public static bool LineLineIntersection(float x1, float y1, float x2, float y2,
                                         float x3, float y3, float x4, float y4,
                                         out Vector2 intersectionPoint)
        {
            //returns true if (line segments 1 and 2) intersect:
            // intersection point may be stored in intersectionPoint
            // if no intersection point exists, value is (NaN, NaN)

            intersectionPoint = NullVector2;

            point1.X = x1;
            point1.Y = y1;
            point2.X = x2;
            point2.Y = y2;
            point3.X = x3;
            point3.Y = y3;
            point4.X = x4;
            point4.Y = y4;

            // Despite its name, this is the numerator of ua, the hit's position along segment 1 (0
            // at point1, 1 at point2). numerator1 is the numerator of ub along segment 2, and
            // numerator2 is their shared denominator.
            float denomenator = (point4.X - point3.X) * (point1.Y - point3.Y) -
                                    (point4.Y - point3.Y) * (point1.X - point3.X);
            float numerator1 = (point2.X - point1.X) * (point1.Y - point3.Y) - 
                                    (point2.Y - point1.Y) * (point1.X-point3.X);
            float numerator2 = (point4.Y-point3.Y) * 
                                    (point2.X - point1.X) - (point4.X - point3.X) * 
                                    (point2.Y - point1.Y);

            bool retVal = false;

            // A near-zero shared denominator means the segments are parallel; the tolerance is
            // absolute, not scaled to coordinate size.
            if (Math.Abs(numerator2) <= 0.00001f) // check for colinear
            {
                // Parallel segments count as touching only when they lie on one line and their x
                // and y extents overlap; the point reported is then the midpoint of segment 1.
                if (Math.Abs(denomenator) <= 0.00001f 
                    && Math.Abs(numerator1) <= 0.00001f
                    && Math.Max(Math.Min(x1, x2), Math.Min(x3, x4)) <= Math.Min(Math.Max(x1, x2), Math.Max(x3, x4))
                    && Math.Max(Math.Min(y1, y2), Math.Min(y3, y4)) <= Math.Min(Math.Max(y1, y2), Math.Max(y3, y4)))
                {
                    retVal = true;  // both zero -> colinear
                    intersectionPoint = (point1 + point2) / 2.0f;
                }
            }
            else // check if lines cross
            {
                // Example: segment 1 (0,0)-(2,2) and segment 2 (0,2)-(2,0) give -4, -4 and -8, so
                // ua = ub = 0.5. Both lie within [0,1], so the segments cross at (1,1).
                denomenator /= numerator2;
                numerator1 /= numerator2;

                if (denomenator >= 0 && denomenator <= 1 
                    && numerator1 >= 0 && numerator1 <= 1)
                {
                    retVal = true;

                    intersectionPoint.X = point1.X + denomenator * (point2.X - point1.X);
                    intersectionPoint.Y = point1.Y + denomenator * (point2.Y - point1.Y);
                }
            }

            return retVal;
        }
    }
}
