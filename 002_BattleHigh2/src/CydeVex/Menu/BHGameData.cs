using System;
using System.Linq;
using BattleHighLibraryTwo.Input;

namespace CydeVex.Menu
{
    /// <summary>
    /// Represents an achievement unlock state and its associated date when performed.
    /// </summary>
    public struct UnlockStatus
    {
        /// <summary>
        /// Represents an unlock state.
        /// </summary>
        public bool? unlocked;
        /// <summary>
        /// Date of when the achievement was unlockd.
        /// </summary>
        public DateTime dateTime;
    }

    /// <summary>
    /// Represents the file which holds all the character data to be saved.
    /// </summary>
    public struct BHGameData
    {
        /// <summary>
        /// The build version.
        /// </summary>
        public float Version;
        /// <summary>
        /// The data associated with each character.
        /// </summary>
        public CharacterData[] CharacterData;
        /// <summary>
        /// An array of highscores for Arcade Mode.
        /// </summary>
        public ulong[] ArcadeScores;
        /// <summary>
        /// The characters coorilated with the highscores in the Arcade Mode.
        /// </summary>
        public int[] ArcadeScoreCharacterIDs;
        /// <summary>
        /// An array of highscores for Car Game Extracurricular.
        /// </summary>
        public ulong[] CarGameScores;
        /// <summary>
        /// An array of highscores for Ball Game Extracurricular.
        /// </summary>
        public ulong[] BallGameScores;
        /// <summary>
        /// A player's input configuration for X.
        /// </summary>
        public BHInputButtons[] XInput;
        /// <summary>
        /// A player's input configuration for Y.
        /// </summary>
        public BHInputButtons[] YInput;
        /// <summary>
        /// A player's input configuration for A.
        /// </summary>
        public BHInputButtons[] AInput;
        /// <summary>
        /// A player's input configuration for B.
        /// </summary>
        public BHInputButtons[] BInput;
        /// <summary>
        /// A player's input configuration for LeftTrigger.
        /// </summary>
        public BHInputButtons[] LeftTrigInput;
        /// <summary>
        /// A player's input configuration for RightTrigger.
        /// </summary>
        public BHInputButtons[] RightTrigInput;
        /// <summary>
        /// A player's input configuration for LeftBumper.
        /// </summary>
        public BHInputButtons[] LeftBumTrigInput;
        /// <summary>
        /// A player's input configuration for RightBumper.
        /// </summary>
        public BHInputButtons[] RightBumTrigInput;
        /// <summary>
        /// Represents the state of having played with the Battle High characters.
        /// </summary>
        public UnlockStatus playedBattleHigh;
        /// <summary>
        /// Represents the state of unlocking all the player's achievements.
        /// </summary>
        public UnlockStatus unlockedAllAchievements;
        /// <summary>
        /// The selected round time.
        /// </summary>
        public float RoundTimer;
        /// <summary>
        /// Difficulty from 0-1
        /// </summary>
        public float Difficulty;
        /// <summary>
        /// Music Volume from 0-10
        /// </summary>
        public int BGMVol;
        /// <summary>
        /// Sound Volume from 0-10
        /// </summary>
        public int SFXVol;
        /// <summary>
        /// The names used in Arcade Mode.
        /// </summary>
        public string[] ArcadeNames;

        /// <summary>
        /// Whether to use the alternate keyboard control scheme.  Nullable for older save compatibility.
        /// </summary>
        public bool? usingAlternateKeyboard;

        /// <summary>
        /// Voice Volume from 0-10
        /// </summary>
        public int VOVol;
    }
}
