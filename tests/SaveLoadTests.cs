/*
 * Checks that saved game data reaches a file under the test data folder and loads back. It also
 * checks that loading data of another version, or loading in trial mode, starts fresh data, and
 * that a load finding no signed-in profile does not wipe a later save. Each test sets a value,
 * saves, changes it and loads, going through Run.
 */
using System;
using System.IO;
using System.Threading;
using CydeVex;
using CydeVex.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace BattleHigh2.Tests
{
    public class SaveLoadTests : FreshGameData
    {
        public SaveLoadTests()
        {
            BHRoot.ControllingPlayer = PlayerIndex.One;
        }

        /// <summary>
        /// Requests the device, then polls for the finish action up to 500 times at 10 ms, about
        /// five seconds, because completion is known only through that callback.
        /// </summary>
        static void Run(BHSaveLoad saveLoad, bool save)
        {
            bool done = false;
            if (save)
                saveLoad.SaveFinishAction = () => done = true;
            else
                saveLoad.LoadFinishAction = () => done = true;
            Assert.True(saveLoad.RequestDevice(save));
            for (int i = 0; i < 500 && !done; i++)
                Thread.Sleep(10);
            Assert.True(done);
        }

        string SaveFile
        {
            get { return Path.Combine(dataHome, "SavedGames", "BattleHigh2", "SaveData.xml"); }
        }

        [Fact]
        public void SavedDataIsWrittenToAFileAndLoadedBackInTheFullGame()
        {
            Guide.SimulateTrialMode = false;
            BHSaveLoad saveLoad = new BHSaveLoad();
            Run(saveLoad, false);
            BHSaveLoad.GameData.BGMVol = 37;
            Run(saveLoad, true);
            Assert.True(File.Exists(SaveFile), SaveFile);

            BHSaveLoad.GameData.BGMVol = 0;
            Run(saveLoad, false);
            Assert.Equal(37, BHSaveLoad.GameData.BGMVol);
        }

        [Fact]
        public void LoadingDataOfAnotherVersionOrInTrialStartsNewData()
        {
            Guide.SimulateTrialMode = false;
            BHSaveLoad saveLoad = new BHSaveLoad();
            Run(saveLoad, false);
            BHSaveLoad.GameData.BGMVol = 37;
            // Saving with 0.5 as the version makes the next load see data of another version,
            // which is expected to come back at the current Version with the volume reset.
            BHSaveLoad.GameData.Version = 0.5f;
            Run(saveLoad, true);

            Run(saveLoad, false);
            Assert.Equal(BHSaveLoad.Version, BHSaveLoad.GameData.Version);
            Assert.NotEqual(37, BHSaveLoad.GameData.BGMVol);

            BHSaveLoad.GameData.BGMVol = 37;
            Run(saveLoad, true);
            Guide.SimulateTrialMode = true;
            Run(saveLoad, false);
            Assert.NotEqual(37, BHSaveLoad.GameData.BGMVol);
        }

        [Fact]
        public void SavingAfterALoadThatFoundNoSignedInPlayerKeepsWhatWasPlayed()
        {
            BHSaveLoad saveLoad = new BHSaveLoad();
            BHRoot.ControllingPlayer = PlayerIndex.Two; // no profile is signed in there: nothing is loaded, play starts on new data
            Assert.False(saveLoad.RequestDevice(false));
            BHRoot.ControllingPlayer = PlayerIndex.One;
            BHSaveLoad.GameData.BGMVol = 37;
            // The save after the failed request is expected to keep the 37 set during play rather
            // than replacing it with new data.
            Run(saveLoad, true);

            Assert.Equal(37, BHSaveLoad.GameData.BGMVol);
        }
    }
}
