#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using CydeVex;
using CydeVex.Characters;
using CydeVex.Match;
using System.Xml.Serialization;
using BattleHighLibrary;
using CydeVex.Characters.Individual;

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
