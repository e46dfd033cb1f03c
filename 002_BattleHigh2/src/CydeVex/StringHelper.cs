/*
 * Provides static text helpers for on-screen display. A shared table of instructional strings is
 * installed with SetInstructionalText and read by the lookups. Other helpers wrap text by measured
 * width and build date text limited to a font's glyphs. SetInstructionalText must run before any
 * lookup or keyboard conversion, since both index the table directly.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Globalization;

namespace CydeVex
{
    public class StringHelper
    {
        private static Dictionary<string, string> _instructionalText;

        public static void SetInstructionalText(Dictionary<string, string> dict)
        {
            _instructionalText = dict;
        }

        /// <summary>
        /// Swaps the first character of each gamepad button entry for the first character of a
        /// keyboard key entry. When p is true the Z/X/A/S set is used; otherwise the J/K/U/I set is
        /// used. LeftRight is replaced as a whole string, and a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        private static void ConvertValueToKeyboard(ref string value, bool p)
        {
            value = value.Replace(_instructionalText["Btn_Start"][0], _instructionalText["K_Enter"][0]);
            value = value.Replace(_instructionalText["Btn_Back"][0], _instructionalText["K_Backspace"][0]);
            value = value.Replace(_instructionalText["Btn_A"][0], _instructionalText[p ? "K_Z" : "K_J"][0]);
            value = value.Replace(_instructionalText["Btn_B"][0], _instructionalText[p ? "K_X" : "K_K"][0]);
            value = value.Replace(_instructionalText["Btn_X"][0], _instructionalText[p ? "K_A" : "K_U"][0]);
            value = value.Replace(_instructionalText["Btn_Y"][0], _instructionalText[p ? "K_S" : "K_I"][0]);
            value = value.Replace(_instructionalText["Btn_RightBumper"][0], _instructionalText[p ? "K_C" : "K_L"][0]);
            value = value.Replace(_instructionalText["Btn_LeftBumper"][0], _instructionalText[p ? "K_D" : "K_O"][0]);
            value = value.Replace(_instructionalText["Btn_RightTrigger"][0], _instructionalText[p ? "K_V" : "K_SemiColon"][0]);
            value = value.Replace(_instructionalText["Btn_LeftTrigger"][0], _instructionalText[p ? "K_F" : "K_P"][0]);
            value = value.Replace(_instructionalText["LeftRight"], _instructionalText[p ? "LeftRight_B" : "LeftRight_A"]);
        }

        /// <summary>
        /// Returns the stored string unchanged; a missing key throws KeyNotFoundException.
        /// </summary>
        public static string GetInstructionalText(string key, bool? usingAlternateKeyboard)
        {
            return _instructionalText[key];
        }

        public static string WrapString(string originalText, SpriteFont font, float widthLimit)
        {
            string wrappedText;
            WrapString(ref originalText, font, widthLimit, out wrappedText);
            return wrappedText;
        }

        public static string ConvertDateTimeToString(DateTime dateTime, SpriteFont font)
        {
            // Outside en-US, characters with no glyph in the SpriteFont are replaced with spaces,
            // so the text holds only characters the font can measure and draw.
            if (CultureInfo.CurrentCulture.Name == "en-US") return dateTime.ToLongDateString();

            var characters = dateTime.ToLongDateString().ToCharArray();
            var characterLength = characters.Length;
            for (var index = 0; index < characterLength; index++)
            {
                if (font.Characters.IndexOf(characters[index]) < 0)
                {
                    characters[index] = '\u0020';
                }
            }

            return new string(characters);
        }

        public static void WrapString(ref string originalText, SpriteFont font, float widthLimit, out string finalText)
        {
            char[] charArray = originalText.ToCharArray();
            finalText = "";
            Vector2 sizeOfText;
            string subString = "";
            for (int i = 0; i < charArray.Length; ++i)
            {
                if (!char.IsWhiteSpace(charArray[i]))
                {
                    // Each whitespace character ends a word and becomes a single space, so tabs
                    // and line breaks in the input are not kept.
                    subString += charArray[i];
                }
                else
                {
                    subString += " ";
                    // Tests the text built so far plus this word against the limit. For "ab cd"
                    // with room only for "ab ", the last word moves to a new line, giving "ab
                    // \ncd". A word wider than the limit is never split, and one that fails at the
                    // very start leaves a leading newline.
                    sizeOfText = font.MeasureString(finalText + subString);
                    if (sizeOfText.X <= widthLimit)
                    {
                        finalText += subString;
                    }
                    else
                    {
                        finalText += "\n" + subString;
                    }
                    subString = "";
                }
            }
            // The last word has no trailing whitespace to close it, so it gets the same fit test
            // here.
            sizeOfText = font.MeasureString(finalText + subString);
            if (sizeOfText.X <= widthLimit)
            {
                finalText += subString;
            }
            else
            {
                finalText += "\n" + subString;
            }
            subString = "";
            charArray = null;
        }
    }
}
