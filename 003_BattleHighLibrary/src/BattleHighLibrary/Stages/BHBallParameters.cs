/*
 * Describes a stage ball. Its entry time, texture, box, motion vectors and bounce strength are
 * serialized, while runtime fields are skipped.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace BattleHighLibrary.Stages
{
    [Serializable]
    public class BHBallParameters
    {
        /// <summary>
        /// Takes one of the STATE_ constants. A fresh instance holds 0, which is STATE_INACTIVE.
        /// </summary>
        [ContentSerializerIgnore]
        public byte activityState;
        [ContentSerializerIgnore]
        public float angle;
        [ContentSerializerIgnore]
        public float hitTime;

        public float entryTime;
        public string textureName;
        public Rectangle boundingBox;
        public Vector2 position, speed, gravity;
        public float bounceStrength;
        public const byte
            STATE_ACTIVE = 1,
            STATE_INACTIVE = 0,
            STATE_HARMLESS = 2,
            STATE_OFF = 3;
    }
}
