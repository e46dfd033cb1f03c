using System;
using System.IO;
using CydeVex;
using Microsoft.Xna.Framework.GamerServices;

namespace BattleHigh2.Tests
{
    // Each test of a class built on this starts on fresh game data, as on a first start, in a folder of its own,
    // and leaves the trial as it found it.
    public abstract class FreshGameData : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder from a new
        /// GUID.
        /// </summary>
        protected readonly string dataHome = Path.Combine(Path.GetTempPath(), "bh2-" + Guid.NewGuid().ToString("N"));

        protected FreshGameData()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            BHRoot.GlobalSaveLoad = null; // a program starts with none; an earlier game of this test process may have left one
        }

        public virtual void Dispose()
        {
            Guide.SimulateTrialMode = true;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            // Only when something was written there: Directory.Delete throws on a missing folder.
            if (Directory.Exists(dataHome))
                Directory.Delete(dataHome, true);
        }
    }
}
