#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BattleHighLibrary.Input;
using Microsoft.Xna.Framework.Storage;
using CydeVex.SaveData;
using CydeVex;
using CydeVex.SaveData.ReplaySystem;
using CydeVex.Characters;
using CydeVex.Screens.Empty;
using CydeVex.Screens.WorldMap;
using CydeVex.Match;
using System.Xml.Serialization;
using CydeVex.Screens.Title.Background;
using CydeVex.Screens.CustomMatch.MidBlackScreen;
using CydeVex.Achievements;
using CydeVex.Screens.Cutscene;
using BattleHighLibrary;
using CydeVex.Characters.Individual;
using CydeVex.Story.Level.Env.StageIntro;
using CydeVex.Slate;

#endregion

namespace CydeVex
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (BHRoot game = new BHRoot())
            {
                game.Run();
            }
        }
    }
#endif
}
