using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CydeVex
{
    public class HelperRandom
    {
        private System.Random random;

        public HelperRandom()
        {
            random = new Random();
        }

        /// <summary>
        /// The same seed repeats the same sequence of results.
        /// </summary>
        public HelperRandom(int seed)
        {
            random = new Random(seed);
        }

        /// <summary>
        /// Returns a random integer between the 2 inputs.
        /// </summary>
        public int RandInt(int a, int b)
        {
            int num = 0;

            //just in case a is a bigger number than b
            if (a < b)
            {
                // Next excludes its upper bound, so adding 1 lets b be returned. When a equals b,
                // the else branch returns that value.
                num = random.Next(a, b + 1);
            }
            else
            {
                num = random.Next(b, a + 1);
            }

            return num;
        }

        public T RandomChoiceFromList<T>(List<T> collection)
        {
            int itemCount = collection.Count;

            // An empty list returns default(T), which looks the same as a stored default element.
            if (itemCount == 0)
                return default(T);

            return collection[random.Next(0,itemCount)];
        }

        /// <summary>
        /// Returns a random element of the given items.
        /// </summary>
        public T RandChoiceFromArray<T>(params T[]parameters)
        {
            //Using method T[]RandChoiceFromArray(new T[]{t1,t2}) is recommended because it is faster.
            //Using method T[]RandChoiceFromArray(t1, t2) is slower because an array is contructed behind the scenes.
            //Method T[]RandChoiceFromArray(t1, t2) is there for readability in certain cases.

            int length = parameters.Length;

            //if user decides to pass an empty parameter
            if (length == 0)
                return default(T);


            return parameters[random.Next(0, length)];
        }

        /// <summary>
        /// Returns a random float value between the 2 inputs.
        /// </summary>
        public float RandFloat(float a, float b)
        {
            float num = 0;

            if (a < b)
            {
                // NextDouble is below 1, so the result lies in [a, b) and never reaches the upper
                // bound. For 2 and 5 it is 2 + r * 3.
                num = (float)random.NextDouble() * (b - a) + a;
            }
            else
            {
                num = (float)random.NextDouble() * (a - b) + b;
            }

            return num;
        }

        /// <summary>
        /// Returns a random float value between 0 and 1.0.
        /// </summary>
        public float RandFloat()
        {
            return (float)random.NextDouble();
        }

        public object Choose(List<Object> list)
        {

            int i = list.Count - 1;

            // Unlike RandomChoiceFromList, an empty list throws here instead of returning default.
            if (i == -1)
                throw new Exception("List must have at least one memeber");

            // i is the last index and RandInt includes both ends, so every member can be picked.
            int j = RandInt(0, i);

            return list[j];
        }

        #region Random vectors

        public Vector2 RandVec2(float xMin, float yMin, float xMax, float yMax)
        {
            return new Vector2(this.RandFloat(xMin, xMax), this.RandFloat(yMin, yMax));
        }

        public Vector2 RandVec2(Vector2 Vec1, Vector2 Vec2)
        {
            return new Vector2(this.RandFloat(Vec1.X, Vec2.X), this.RandFloat(Vec1.Y, Vec2.Y));
        }

        public Vector3 RandVec3(float xMin, float yMin, float zMin, float xMax, float yMax, float zMax)
        {
            return new Vector3(this.RandFloat(xMin, xMax), this.RandFloat(yMin, yMax), this.RandFloat(zMin, zMax));
        }

        public Color RandColor(float minR, float maxR, float minG, float maxG, float minB, float maxB)
        {
            return new Color(this.RandFloat(minR, maxR), this.RandFloat(minG, maxG), this.RandFloat(minB, maxB));
        }

        public Color RandColor(float minR, float maxR, float minG, float maxG, float minB, float maxB, float minA, float maxA)
        {
            Color color = this.RandColor(minR, maxR, minG, maxG, minB, maxB);
            // The scaled value is truncated to a byte, so a range of 0 to 1 gives 0 to 254. For
            // example, 0.999 becomes 254.
            color.A = (byte)(this.RandFloat(minA, maxA) * 255);

            return color;
        }
        #endregion

        public bool RollDie(int sides)
        {
            // Returns true with chance 1 in sides, so 6 gives 1 in 6. A sides of 1 always returns
            // true.
            if (this.RandInt(1, sides) == 1)
                return true;

            return false;
        }
    }

}
