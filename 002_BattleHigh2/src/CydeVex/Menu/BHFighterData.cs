/*
 * Describes one fighter to load: the content asset names, the class to build it with, a palette
 * number and the character index.
 */
using System;

namespace CydeVex.Menu
{
    public struct BHFighterData
    {
        public string spriteString;
        public string paletteString;
        public string parameterString;
        public string extraString;
        /// <summary>
        /// BHPreMatchLoader invokes this type's first constructor with eight arguments, so that
        /// constructor's parameter order must match.
        /// </summary>
        public Type type;
        public int paletteID;
        /// <summary>
        /// Indexes the large portrait array and is also passed to the arcade AI input.
        /// </summary>
        public int index;

        public BHFighterData(string spriteString, string paletteString, string parameterString, string extraString, Type type, int paletteID, int index)
        {
            this.index = index;
            this.spriteString = spriteString;
            this.paletteString = paletteString;
            this.parameterString = parameterString;
            this.extraString = extraString;
            this.type = type;
            this.paletteID = paletteID;
        }
    }
}
