using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GridModel
{
    /// <summary>
    /// The grid that the user interacts with, made from multiple 1-dimensional arrays
    /// </summary>
    [Serializable]
    public class Grid
    {

        public Grid()
        {
            Rows = new List<BlockArray>();
            Cols = new List<BlockArray>();
            Solved = false;
        }

        /// <summary>
        /// Each cell is one Block object shared by its row and its column, so changing it through
        /// either list affects both.
        /// </summary>
        public Grid(JsonData data) : this()
        {
            var dict = new Dictionary<String, Color>();
            Solved = data.isSolved;
            for (int i = 0; i < data.colors.Length; i++)
            {
                // A duplicate color name throws from Dictionary.Add.
                dict.Add(data.colors[i].name, data.colors[i].GetUnityColor());
            }
            for (int i = 0; i < data.width; i++)
            {
                Cols.Add(new BlockArray());
            }
            for (int i = 0; i < data.height; i++)
            {
                Rows.Add(new BlockArray());
            }
            // puzzle is indexed [row][column], and every row needs at least width entries.
            for (int i = 0; i < data.height; i++)
            {
                for (int j = 0; j < data.width; j++)
                {
                    var block = new Block();
                    // Names missing from the color table, such as "Unknown", leave the block
                    // clear, which means empty.
                    if (dict.ContainsKey(data.puzzle[i][j]))
                    {
                        block = new Block(dict[data.puzzle[i][j]]);
                    }
                    Cols[j].Blocks.Add(block);
                    Rows[i].Blocks.Add(block);
                }
            }
        }

        /// <summary>
        /// Gets the block at the coordinates, indexes start by 0 and are not dependent on sub-puzzle position
        /// </summary>
        public Block GetBlock(int x, int y)
        {
            // x selects the column and y the row.
            return GetColBlock(x, y);
        }
        public Block GetRowBlock(int y, int x)
        {
            return Rows[y].Blocks[x];
        }

        public Block GetColBlock(int x, int y)
        {
            return Cols[x].Blocks[y];
        }

        /// <summary>
        /// Simple convenience method to get the color at the given coordinates
        /// </summary>
        public Color GetBlockColor(int x, int y)
        {
            return GetBlock(x, y).BlockColor;
        }

        /// <summary>
        /// Simple convenience method to set the color at the given coordinates
        /// </summary>
        public void SetBlockColor(int x, int y, Color color)
        {
            // Both writes are needed. Player grids built by Puzzle.SetPuzzle hold separate Block
            // objects for a cell's row and column, while grids from JsonData share one.
            GetBlock(x, y).BlockColor = color;
            GetRowBlock(y, x).BlockColor = color;
            // Only the column and row containing the cell can change state, so only they are
            // re-checked.
            Cols[x].CheckRules();
            Rows[y].CheckRules();
        }

        private bool IsInValidState()
        {
            var rows = Rows.All(row => row.MatchesRules());
            var cols = Cols.All(col => col.MatchesRules());
            return rows && cols;
        }

        /// <summary>
        /// Set of rows
        /// </summary>
        public List<BlockArray> Rows { get; set; }
        /// <summary>
        /// Set of columns
        /// </summary>
        public List<BlockArray> Cols { get; set; }
        /// <summary>
        /// Whether the grid is solved
        /// </summary>
        public bool Solved { get; set; }
    }
}
