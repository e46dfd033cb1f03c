/*
 * Names a sprite by its file name, which stays empty until set.
 */
using Microsoft.Xna.Framework;

namespace BattleHighLibrary.Animation
{
    public class BHSprite
    {
        public string FileName = "";
    }
}
