/*
 * Groups a recorded sequence of input moments with an ID, difficulty, energy requirement and an
 * optional maximum distance.
 */
using System;
using BattleHighLibraryTwo;

namespace BattleHighLibraryTwo.Input
{
    public class BHRecordSet
    {
        public string ID = "";
        public float difficulty;
        public float energyReq = 0f;
        public Nullable<float> maxDistance = null;

        public BHRecordMoment[] recordedMoments;
    }
}
