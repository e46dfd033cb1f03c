/*
 * Keeps a static table of achievement records and maps each record to an unlock flag in the save
 * data. LoadAchievement must run before anything reads achievements, because the table stays null
 * until then. Each record is parsed from one row of a string-table content asset. A charID of -1
 * or -2 selects one of two game-wide flags. Any other charID indexes per-character save data, and
 * achievementID then picks which flag.
 */
using System;
using Microsoft.Xna.Framework.Content;
using CydeVex.Characters;
using BattleHighLibrary;

namespace CydeVex.Menu
{
    public class BHAchievementSet
    {
        /// <summary>
        /// Null until LoadAchievement runs; the array order is the row order of the content file.
        /// </summary>
        public static BHAchievementSet.BHAchievement[] achievements;
        public struct BHAchievement
        {
            public uint ID;
            public string title;
            public string lockedText;
            public string unlockedText;
            public BHAchievementType achivementType;
            public string dataLoad;

            public int charID;
            public int achievementID;

            /// <summary>
            /// Returns the save-data flag as it is stored. BHJournal counts any non-null result as
            /// unlocked, so null is the locked state.
            /// </summary>
            public bool? IsUnlocked()
            {
                if (charID == -1)
                {
                    return BHSaveLoad.GameData.playedBattleHigh.unlocked;
                }
                else if (charID == -2)
                {
                    return BHSaveLoad.GameData.unlockedAllAchievements.unlocked;
                }
                else
                {
                    // IDs 1 to 9 pick specific flags; any other value, including 0, falls through
                    // to usedOnce.
                    switch (achievementID)
                    {
                        case 1://complete arcade
                            return BHSaveLoad.GameData.CharacterData[charID].completedArcade.unlocked;
                        case 2://complete arcade VH
                            return BHSaveLoad.GameData.CharacterData[charID].completedArcadeOnHard.unlocked;
                        case 3://complete arcade W/OL
                            return BHSaveLoad.GameData.CharacterData[charID].completedArcadeWithoutLosing.unlocked;
                        case 4://complete arcade D/M
                            return BHSaveLoad.GameData.CharacterData[charID].completedArcadeDreamMatch.unlocked;
                        case 5://complete 8 challenges
                            return BHSaveLoad.GameData.CharacterData[charID].completedHalfChallenges.unlocked;
                        case 6://complete all challenges
                            return BHSaveLoad.GameData.CharacterData[charID].completedAllChallenges.unlocked;
                        case 7://complete 1st secret challenge
                            return BHSaveLoad.GameData.CharacterData[charID].completedSecret0.unlocked;
                        case 8://complete 2nd secret challenge
                            return BHSaveLoad.GameData.CharacterData[charID].completedSecret1.unlocked;
                        case 9://complete 3rd secret challenge
                            return BHSaveLoad.GameData.CharacterData[charID].completedSecret2.unlocked;
                        default:
                            return BHSaveLoad.GameData.CharacterData[charID].usedOnce.unlocked;
                    }
                }
            }

            /// <summary>
            /// Lays entries out column by column in a grid six rows tall. For example, charID 2 and
            /// achievementID 3 give skip = 1 + 20 + 3 = 24, so row 0 and col 4. The -1 entry takes
            /// cell (0,0) and the -2 entry takes (5,21), the last cell of a 6 by 22 grid.
            /// </summary>
            internal void GetRowCol(out int row, out int col)
            {
                if (charID == -1)
                {
                    row = 0;
                    col = 0;
                }
                else if (charID == -2)
                {
                    row = 5;
                    col = 21;
                }
                else
                {
                    int skip = 1 + charID * 10 + achievementID;
                    row = skip % 6;
                    // For the non-negative skip values reached here, this floor equals integer
                    // division by 6.
                    col = (int)Math.Floor((float)skip / 6);
                }
            }
        }

        /// <summary>
        /// Column 4 holds the integer value of this enum, read in declaration order 0 to 3.
        /// </summary>
        public enum BHAchievementType
        {
            Backstory,//LoadOnto a string
            Ending,//couple of strings
            Palette,
            Special,//Some kind of picture?
        }

        /// <summary>
        /// Linear search. When nothing matches it returns a default record: IDs 0 and null strings.
        /// </summary>
        public static BHAchievement GetAchievement(int charID, int achievementID)
        {
            foreach (BHAchievement a in achievements)
            {
                if (a.charID == charID && a.achievementID == achievementID)
                {
                    return a;
                }
            }
            return new BHAchievement();
        }

        public static void LoadAchievement(ContentManager content)
        {
            // Loads only once; later calls keep the existing table.
            if (achievements != null) return;

            // Every row must have at least 8 columns, and columns 0, 4, 6 and 7 must parse as
            // numbers, or Convert throws.
            string[][] data = content.Load<string[][]>("Interface\\Achievements");

            achievements = new BHAchievement[data.Length];

            for (int i = 0; i<data.Length; i++)
            {
                achievements[i] = new BHAchievement()
                {
                    ID = Convert.ToUInt32(data[i][0]),
                    title = data[i][1],
                    lockedText = data[i][2],
                    unlockedText = data[i][3],
                    achivementType = (BHAchievementType)Convert.ToInt32(data[i][4]),
                    dataLoad = data[i][5],

                    charID = Convert.ToInt32(data[i][6]),
                    achievementID = Convert.ToInt32(data[i][7]),
                };
            }
        }
    }
}
