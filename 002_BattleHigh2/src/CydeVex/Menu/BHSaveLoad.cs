/*
 * Saves game progress as an XML file in a storage container and builds default data when nothing
 * usable can be read. RequestDevice checks that the controlling player is signed in and starts the
 * storage device selector if no device is cached. It then hands the work to a new thread running
 * AttempSave or AttemptLoad. That thread polls until a device is chosen, reads or writes
 * SaveData.xml through OpenContainer, and ends in Finish, which applies button bindings on loads,
 * fires the one-shot callback and clears the busy flag. Loaded or created data lives in the static
 * GameData.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Threading;
using System.IO;
using System.Xml.Serialization;
using CydeVex.Characters;
using BattleHighLibraryTwo.Input;

namespace CydeVex.Menu
{
    /// <summary>
    /// Per-character statistics and unlock flags, kept in the CharacterData array of the save.
    /// Because this is a struct, each array element is edited in place through its index, as
    /// NewData does.
    /// </summary>
    public struct CharacterData
    {
        public UInt32 numberOfUses;
        public UInt32 wins;
        public UInt32 losses;

        public UInt32 highestCombo;
        public UInt32 arcadeHighScore;
        public UInt32 carHighScore;

        /// <summary>
        /// NewData sizes this to 15 flags.
        /// </summary>
        public bool[] challengesCompleted;

        public UnlockStatus usedOnce;

        public UnlockStatus completedArcade;

        public UnlockStatus completedArcadeOnHard;
        public UnlockStatus completedArcadeWithoutLosing;
        public UnlockStatus completedHalfChallenges;
        public UnlockStatus completedAllChallenges;
        public UnlockStatus completedArcadeDreamMatch;

        public UnlockStatus completedSecret0;
        public UnlockStatus completedSecret1;
        public UnlockStatus completedSecret2;

        /// <summary>
        /// Returns the highest open palette index. It is 7 by default and 3 in trial mode;
        /// otherwise it adds one for each of eight unlock fields whose unlocked value is non-null,
        /// so the result runs from 7 to 15. Only null-ness is tested, so a field set to false still
        /// counts. Example: if only completedArcadeOnHard and completedSecret0 are set, the result
        /// is 9.
        /// </summary>
        public int GetColorsUnlocked()
        {
            int i = 7;
            if (BHRoot.GuideIsInTrial)
            {
                i = 3;
            }
            else
            {
                if (completedArcadeOnHard.unlocked.HasValue) i++;
                if (completedSecret0.unlocked.HasValue) i++;
                if (completedSecret1.unlocked.HasValue) i++;
                if (completedSecret2.unlocked.HasValue) i++;
                if (completedArcadeDreamMatch.unlocked.HasValue) i++;
                if (completedAllChallenges.unlocked.HasValue) i++;
                if (completedHalfChallenges.unlocked.HasValue) i++;
                if (completedArcadeWithoutLosing.unlocked.HasValue) i++;
            }
            return i;
        }
    }

    /// <summary>
    /// A quick way to save and load a game instance
    /// </summary>
    public class BHSaveLoad
    {
        /// <summary>
        /// Written into new saves and compared with a loaded file's Version. Any mismatch replaces
        /// the loaded data with defaults.
        /// </summary>
        public const float Version = 0.85f;

        /// <summary>
        /// Length of the CharacterData array built in NewData.
        /// </summary>
        public const int NUM_OF_CHARACTERS = 13;

        /// <summary>
        /// Static, so all instances and threads share it. The worker threads replace it whole.
        /// </summary>
        public static BHGameData GameData;

        /// <summary>
        /// Pending selector call. The worker threads poll IsCompleted on it while device is null.
        /// </summary>
        IAsyncResult result;
        /// <summary>
        /// Busy flag. It is set before a worker thread starts and cleared only in Finish, so a
        /// second request is refused until the first one ends.
        /// </summary>
        bool deviceRequest;
        /// <summary>
        /// Becomes true after a successful load or save. AttempSave uses it to decide whether to
        /// build fresh data.
        /// </summary>
        bool _hasGameData;

        Thread thread;
        ThreadStart threadStart;
        /// <summary>
        /// Kept between requests so the selector is shown only when none is cached. It is reset to
        /// null after a storage failure so the next request asks again.
        /// </summary>
        StorageDevice device;

        /// <summary>
        /// Invoked at most once from Finish on the worker thread and then cleared, so it must be
        /// set again before each request.
        /// </summary>
        public Action LoadFinishAction;
        public Action SaveFinishAction;

        public BHSaveLoad()
        {
        }

        public bool RequestDevice(bool save)
        {
            return RequestDevice(save, false);
        }

        /// <summary>
        /// Returns true only when a worker thread was started. With no signed-in controlling
        /// player, a load fills GameData with defaults, and a save shows a warning only if
        /// explicitSave is set. Neither case touches the device or the busy flag.
        /// </summary>
        public bool RequestDevice(bool save, bool explicitSave)
        {
            bool sign = false;

            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                Console.WriteLine(gamer);
                if (BHRoot.ControllingPlayer == gamer.PlayerIndex)
                {
                    sign = true;

                }
            }

            if (!sign)
            {
                Console.WriteLine("CANNOT LOAD");
                if (save == false)
                    GameData = NewData();
                else
                {
                    if (explicitSave)
                        Guide.BeginShowMessageBox(BHRoot.ControllingPlayer, "Sign-In Required!",
                        "You must sign in to save data.", new String[] { "OK" }, 0, MessageBoxIcon.Warning, null, null);
                }
                return false;
            }

            // Refuses overlapping requests and any request while the guide overlay is up.
            if (deviceRequest || BHRoot.GuideIsVisible)
                return false;

            deviceRequest = true;

            // The selector starts only when no device is cached. With a cached device, the worker
            // uses it at once without reading result.
            if (device == null)
            {
                result = StorageDevice.BeginShowSelector(BHRoot.ControllingPlayer, null, null);
            }

            if (save)
                threadStart = new ThreadStart(AttempSave);
            else
                threadStart = new ThreadStart(AttemptLoad);

            thread = new Thread(threadStart);
            thread.Start();

            return true;
        }

        /// <summary>
        /// Blocks the worker thread until the asynchronous open completes, then ends the call and
        /// closes the wait handle. The caller disposes the returned container.
        /// </summary>
        private StorageContainer OpenContainer(string directory)
        {
            IAsyncResult res = device.BeginOpenContainer(directory, null, null);
            res.AsyncWaitHandle.WaitOne();

            StorageContainer contain = device.EndOpenContainer(res);
            res.AsyncWaitHandle.Close();

            return contain;
        }

        private void AttempSave()
        {
            // Each pass either writes the file, when a device exists, or checks whether the
            // selector has returned. A null device from the selector means none was chosen, which
            // ends the loop as a failed save.
            while (true)
            {
                if (device != null)
                {
                    try
                    {
                        using (StorageContainer container = OpenContainer("BattleHigh2"))
                        {
                            string fileName = "SaveData.xml";
                            // FileMode.Create replaces any existing save with the current
                            // GameData.
                            Stream xmlFile = container.OpenFile(fileName, FileMode.Create);
                            XmlSerializer Xseri = new XmlSerializer(typeof(BHGameData));
                            // Builds defaults when nothing has been loaded yet, so a first save
                            // before any load writes a record that includes character data.
                            if (!_hasGameData && GameData.CharacterData == null)
                            {
                                GameData = NewData();
                            }
                            Xseri.Serialize(xmlFile, GameData);
                            xmlFile.Close();
                            container.Dispose();
                            _hasGameData = true;
                            Finish(true, false);
                            return;

                        }
                    }
                    catch
                    {
                        // Dropping the device makes the selector appear again on the next request.
                        device = null;
                        Finish(false, false);
                        return;
                    }
                }

                if (result.IsCompleted)
                {
                    device = StorageDevice.EndShowSelector(result);
                    if (device == null)
                        break;
                }
            }
            Finish(false, false);
        }

        private void AttemptLoad()
        {
            // Loops because it Attempts Loading.
            while (true)
            {
                if (device != null) // Don't need to attempt twice
                {
                    try
                    {
                        using (StorageContainer cont = OpenContainer("BattleHigh2"))
                        {
                            string fileName = "SaveData.xml";

                            // A missing file counts as a successful load with defaults, so Finish
                            // applies their default bindings.
                            if (!cont.FileExists(fileName))
                            {
                                GameData = NewData();
                                cont.Dispose();
                                _hasGameData = true;
                                Finish(true, true);
                                return;
                            }

                            using Stream xmlFile = cont.OpenFile(fileName, FileMode.Open, FileAccess.Read);
                            XmlSerializer Xseri = new XmlSerializer(typeof(BHGameData));
                            GameData = (BHGameData)Xseri.Deserialize(xmlFile);
                            // Trial mode discards the file contents and plays on defaults.
                            if (BHRoot.GuideIsInTrial)
                            {
                                GameData = NewData();
                            }
                            else if (GameData.Version != Version)
                            {
                                // The message box appears only when the controlling player is
                                // still signed in. Defaults replace the data either way.
                                bool sign = false;

                                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                                {
                                    if (gamer.PlayerIndex == BHRoot.ControllingPlayer)
                                    {
                                        sign = true;
                                        break;
                                    }
                                }

                                if (sign)
                                    Guide.BeginShowMessageBox(BHRoot.ControllingPlayer, "New Data",
                                "This is Version " + Version.ToString() +
                                ".  You are using Version " + GameData.Version.ToString()
                                 + ".  New Data Will Be Created.", new String[] { "Back" }, 0, MessageBoxIcon.Alert, null, null);
                                Console.WriteLine("DEF");
                                GameData = NewData();
                            }
                            xmlFile.Close();
                            cont.Dispose();
                            _hasGameData = true;
                            Finish(true, true);
                            return;

                        }
                    }
                    catch
                    {
                        // Any failure while opening or reading leaves GameData on defaults and
                        // drops the device, and the load is reported as failed.
                        device = null;
                        GameData = NewData();
                        Finish(false, true);
                        return;
                    }
                }

                // Same selector polling as in AttempSave; a null device ends the loop, and the
                // load fails with defaults.
                if (result.IsCompleted)
                {
                    device = StorageDevice.EndShowSelector(result);
                    if (device == null)
                        break;
                }
            }
            GameData = NewData();
            Finish(false, true);
        }

        /// <summary>
        /// Runs on the worker thread. After a successful load it copies the saved bindings for both
        /// players, entries 0 and 1 of each binding array, into BHInput's dictionaries. After a
        /// failed load it resets both players to BHInput's defaults, and saves leave bindings
        /// alone. The matching callback then runs once and is cleared. deviceRequest is released
        /// last, so a callback that calls RequestDevice again is refused.
        /// </summary>
        private void Finish(bool success, bool load)
        {
            if (load && success != false)
            {
                Console.WriteLine("DEF");
                BHInput.InputDictionaries[0][Buttons.A] = GameData.AInput[0];
                BHInput.InputDictionaries[0][Buttons.B] = GameData.BInput[0];
                BHInput.InputDictionaries[0][Buttons.X] = GameData.XInput[0];
                BHInput.InputDictionaries[0][Buttons.Y] = GameData.YInput[0];
                BHInput.InputDictionaries[0][Buttons.LeftTrigger] = GameData.LeftTrigInput[0];
                BHInput.InputDictionaries[0][Buttons.LeftShoulder] = GameData.LeftBumTrigInput[0];
                BHInput.InputDictionaries[0][Buttons.RightTrigger] = GameData.RightTrigInput[0];
                BHInput.InputDictionaries[0][Buttons.RightShoulder] = GameData.RightBumTrigInput[0];

                BHInput.InputDictionaries[1][Buttons.A] = GameData.AInput[1];
                BHInput.InputDictionaries[1][Buttons.B] = GameData.BInput[1];
                BHInput.InputDictionaries[1][Buttons.X] = GameData.XInput[1];
                BHInput.InputDictionaries[1][Buttons.Y] = GameData.YInput[1];
                BHInput.InputDictionaries[1][Buttons.LeftTrigger] = GameData.LeftTrigInput[1];
                BHInput.InputDictionaries[1][Buttons.LeftShoulder] = GameData.LeftBumTrigInput[1];
                BHInput.InputDictionaries[1][Buttons.RightTrigger] = GameData.RightTrigInput[1];
                BHInput.InputDictionaries[1][Buttons.RightShoulder] = GameData.RightBumTrigInput[1];

            } else if (load && success == false)
            {
                BHInput.InputDictionaries[0][Buttons.A] = BHInput.DefaultInputDict[Buttons.A];
                BHInput.InputDictionaries[0][Buttons.B] = BHInput.DefaultInputDict[Buttons.B];
                BHInput.InputDictionaries[0][Buttons.X] = BHInput.DefaultInputDict[Buttons.X];
                BHInput.InputDictionaries[0][Buttons.Y] = BHInput.DefaultInputDict[Buttons.Y];
                BHInput.InputDictionaries[0][Buttons.LeftTrigger] = BHInput.DefaultInputDict[Buttons.LeftTrigger];
                BHInput.InputDictionaries[0][Buttons.LeftShoulder] = BHInput.DefaultInputDict[Buttons.LeftShoulder];
                BHInput.InputDictionaries[0][Buttons.RightTrigger] = BHInput.DefaultInputDict[Buttons.RightTrigger];
                BHInput.InputDictionaries[0][Buttons.RightShoulder] = BHInput.DefaultInputDict[Buttons.RightShoulder];

                BHInput.InputDictionaries[1][Buttons.A] = BHInput.DefaultInputDict[Buttons.A];
                BHInput.InputDictionaries[1][Buttons.B] = BHInput.DefaultInputDict[Buttons.B];
                BHInput.InputDictionaries[1][Buttons.X] = BHInput.DefaultInputDict[Buttons.X];
                BHInput.InputDictionaries[1][Buttons.Y] = BHInput.DefaultInputDict[Buttons.Y];
                BHInput.InputDictionaries[1][Buttons.LeftTrigger] = BHInput.DefaultInputDict[Buttons.LeftTrigger];
                BHInput.InputDictionaries[1][Buttons.LeftShoulder] = BHInput.DefaultInputDict[Buttons.LeftShoulder];
                BHInput.InputDictionaries[1][Buttons.RightTrigger] = BHInput.DefaultInputDict[Buttons.RightTrigger];
                BHInput.InputDictionaries[1][Buttons.RightShoulder] = BHInput.DefaultInputDict[Buttons.RightShoulder];
            }
            if (load && LoadFinishAction != null) LoadFinishAction();
            if (!load && SaveFinishAction != null) SaveFinishAction();
            if (load) LoadFinishAction = null; else SaveFinishAction = null;
            deviceRequest = false;
        }

        /// <summary>
        /// Builds a complete default record: the version stamp, default score tables, bindings
        /// taken from BHInput's defaults for both players, and cleared statistics for each of the
        /// NUM_OF_CHARACTERS characters.
        /// </summary>
        private BHGameData NewData()
        {

            BHGameData NewData = new BHGameData();

            NewData.Version = Version;

            // Thirteen entries each, the same count as NUM_OF_CHARACTERS.
            NewData.CarGameScores = new ulong[] { 100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000 };
            NewData.BallGameScores = new ulong[] { 100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000 };

            // Five arcade leaderboard rows; scores, names and character IDs line up by index.
            NewData.ArcadeScores = new ulong[] { 30000000000, 15000000000, 7250000000, 5000000000, 1000000000 };
            NewData.ArcadeNames = new String[] { "Tomkat", "Jin R", "Ember09", "Lydia", "PixelForge" };
            NewData.ArcadeScoreCharacterIDs = new int[] { 0, 1, 2, 3, 4 };

            // Each array holds two entries, read by Finish as player 0 and player 1.
            NewData.YInput = new BHInputButtons[] { BHInput.DefaultInputDict[Buttons.Y], BHInput.DefaultInputDict[Buttons.Y] };
            NewData.XInput = new BHInputButtons[] { BHInput.DefaultInputDict[Buttons.X], BHInput.DefaultInputDict[Buttons.X] };
            NewData.AInput = new BHInputButtons[] { BHInput.DefaultInputDict[Buttons.A], BHInput.DefaultInputDict[Buttons.A] };
            NewData.BInput = new BHInputButtons[] { BHInput.DefaultInputDict[Buttons.B], BHInput.DefaultInputDict[Buttons.B] };
            NewData.LeftBumTrigInput = new BHInputButtons[] { BHInput.DefaultInputDict[Buttons.LeftShoulder], BHInput.DefaultInputDict[Buttons.LeftShoulder] };
            NewData.LeftTrigInput = new BHInputButtons[] { BHInput.DefaultInputDict[Buttons.LeftTrigger], BHInput.DefaultInputDict[Buttons.LeftTrigger] };
            NewData.RightBumTrigInput = new BHInputButtons[] { BHInput.DefaultInputDict[Buttons.RightShoulder], BHInput.DefaultInputDict[Buttons.RightShoulder] };
            NewData.RightTrigInput = new BHInputButtons[] { BHInput.DefaultInputDict[Buttons.RightTrigger], BHInput.DefaultInputDict[Buttons.RightTrigger] };

            // This flag starts as false, while the others start as null; code that tests only
            // HasValue treats false as set.
            NewData.playedBattleHigh = new UnlockStatus() { unlocked = false };

            NewData.unlockedAllAchievements = new UnlockStatus() { unlocked = null };

            // A fresh array of structs, so every field starts at its default before the loop below
            // sets it.
            NewData.CharacterData = new CharacterData[NUM_OF_CHARACTERS];
            for (int i = 0; i < NUM_OF_CHARACTERS; i++)
            {
                NewData.CharacterData[i].arcadeHighScore = 0;
                NewData.CharacterData[i].carHighScore = 0;

                NewData.CharacterData[i].challengesCompleted = new bool[15];
                for (int j = 0; j < 15; j++)
                {
                    NewData.CharacterData[i].challengesCompleted[j] = false;
                }

                // A null unlocked value means not yet earned. GetColorsUnlocked adds one palette
                // for each of these fields, except completedArcade, once it becomes non-null.
                NewData.CharacterData[i].completedAllChallenges = new UnlockStatus() { unlocked = null };
                NewData.CharacterData[i].completedArcade = new UnlockStatus() { unlocked = null };
                NewData.CharacterData[i].completedArcadeDreamMatch = new UnlockStatus() { unlocked = null };
                NewData.CharacterData[i].completedArcadeOnHard = new UnlockStatus() { unlocked = null };
                NewData.CharacterData[i].completedArcadeWithoutLosing = new UnlockStatus() { unlocked = null };
                NewData.CharacterData[i].completedHalfChallenges = new UnlockStatus() { unlocked = null };

                NewData.CharacterData[i].completedSecret0 = new UnlockStatus() { unlocked = null };
                NewData.CharacterData[i].completedSecret1 = new UnlockStatus() { unlocked = null };
                NewData.CharacterData[i].completedSecret2 = new UnlockStatus() { unlocked = null };

                NewData.CharacterData[i].highestCombo = 0;
                NewData.CharacterData[i].losses = 0;
                NewData.CharacterData[i].numberOfUses = 0;
                NewData.CharacterData[i].usedOnce = new UnlockStatus() { unlocked = null };
                NewData.CharacterData[i].wins = 0;

            }

            // Volume levels, round timer and difficulty start at these values in every new save.
            NewData.SFXVol = 50;
            NewData.BGMVol = 50;
            NewData.VOVol = 50;

            NewData.RoundTimer = 99;
            NewData.Difficulty = 4;

            NewData.usingAlternateKeyboard = null;

            return NewData;
        }
    }
}
