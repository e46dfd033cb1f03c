using System;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Animation;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization.Formatters.Binary;

namespace CydeVex.Menu
{
    /// <summary>
    /// Grid navigator for menus. Each cell holds a choice value, and cells equal to EmptyChoice are
    /// holes that moves skip over. Rows may differ in length.
    /// </summary>
    public class BHMenuList
    {
        /// <summary>
        /// Represents a 2D array
        /// </summary>
        private int[][] choices;
        /// <summary>
        /// Represents the current integer value
        /// </summary>
        int currentChoice;
        /// <summary>
        /// Represents the empty value
        /// </summary>
        public static readonly int EmptyChoice = int.MinValue;

        int currentCol;
        int currentRow;
        bool loop;
        public int Rows
        {
            get { return choices.Length; }
        }
        /// <summary>
        /// Counts the columns of the current row only, because rows can have different lengths.
        /// </summary>
        public int Cols
        {
            get { return choices[currentRow].Length; }
        }
        public int CurrentCol
        {
            get { return currentCol; }
            set { currentCol = value; }
        }
        public int CurrentRow
        {
            get { return currentRow; }
            set { currentRow = value; }
        }
        public int CurrentChoice
        {
            get { return choices[currentRow][currentCol]; }
        }
        /// <summary>
        /// Keeps the given array itself, not a copy, and starts at row 0, column 0.
        /// </summary>
        public BHMenuList(int[][] choices, bool loop)
        {
            this.choices = choices;
            this.loop = loop;
        }
        public BHMenuList(int[][] choices, bool loop, int startCol, int startRow)
        {
            this.choices = choices;
            this.loop = loop;
            currentCol = startCol;
            currentRow = startRow;
        }
        /// <summary>
        /// Takes the row first. An index outside the grid writes the exception to the console and
        /// returns int.MaxValue instead of throwing.
        /// </summary>
        public int GetColRow(int row, int col)
        {
            try
            {
                return choices[row][col];
            }
            catch (System.IndexOutOfRangeException E)
            {
                System.Console.Write(E);
                return int.MaxValue;
            }
        }
        /// <summary>
        /// Moves one row down and skips holes. With loop set, moving past the last row wraps to row
        /// 0; without it the position stays.
        /// </summary>
        public void moveDown()
        {
            if (currentRow + 1 < choices.Length)
            {
                currentRow++;
                // A hole is skipped by recursing. If the cell reached is still a hole, the row
                // steps back by one.
                if (choices[currentRow][currentCol] == EmptyChoice)
                {
                    moveDown();
                    if (choices[currentRow][currentCol] == EmptyChoice)
                        currentRow--;
                }
            }
            else
            {
                if (loop)
                {
                    currentRow = 0;
                    if (choices[currentRow][currentCol] == EmptyChoice)
                    {
                        moveDown();
                        return;
                    }
                }
                currentChoice = choices[currentRow][currentCol];
            }
        }
        /// <summary>
        /// Mirrors moveDown, but wraps from row 0 to the last row.
        /// </summary>
        public void moveUp()
        {
            if (currentRow - 1 >= 0)
            {
                currentRow--;
                if (choices[currentRow][currentCol] == EmptyChoice)
                {
                    moveUp();
                    if (choices[currentRow][currentCol] == EmptyChoice)
                        currentRow++;
                }
            }
            else
            {
                if (loop)
                {
                    currentRow = choices.Length - 1;
                    if (choices[currentRow][currentCol] == EmptyChoice)
                    {
                        moveUp();
                        return;
                    }
                }
                currentChoice = choices[currentRow][currentCol];
            }
        }
        public BHMenuList Clone(int StartCol, int StartRow)
        {
            // Array.Clone copies only the outer array, so the clone shares its row arrays with
            // this list. The start position is not checked against the grid.
            var clone = new BHMenuList((int[][])(choices.Clone()), loop)
            {
                currentCol = StartCol,
                currentRow = StartRow
            };
            return clone;
        }
        public void moveLeft()
        {
            if (currentCol - 1 >= 0)
            {
                currentCol--;
                if (choices[currentRow][currentCol] == EmptyChoice)
                {
                    moveLeft();
                    if (choices[currentRow][currentCol] == EmptyChoice)
                        currentCol++;
                }
            }
            else
            {
                if (loop)
                {
                    currentCol = choices[currentRow].Length - 1;
                    if (choices[currentRow][currentCol] == EmptyChoice)
                    {
                        moveLeft();
                        return;
                    }
                }
                currentChoice = choices[currentRow][currentCol];
            }
        }
        public void moveRight()
        {
            // The bound uses the current row's length, so each row wraps at its own end.
            if (currentCol + 1 < choices[currentRow].Length)
            {
                currentCol++;
                if (choices[currentRow][currentCol] == EmptyChoice)
                {
                    moveRight();
                    if (choices[currentRow][currentCol] == EmptyChoice)
                        currentCol--;
                }
            }
            else
            {
                if (loop)
                {
                    currentCol = 0;
                    if (choices[currentRow][currentCol] == EmptyChoice)
                    {
                        moveRight();
                        return;
                    }
                }
                currentChoice = choices[currentRow][currentCol];
            }
        }
    }
}
