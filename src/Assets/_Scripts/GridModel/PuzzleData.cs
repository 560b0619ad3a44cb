using System.Collections.Generic;
using UnityEngine;

namespace GridModel
{
    /// <summary>
    /// Contains the data needed to generate a picross puzzle
    /// </summary>
    public class PuzzleData
    {
        /// <summary>
        /// Blocks are read row by row, Width per row. Width and Height must both be even for
        /// Puzzle.SetPuzzle.
        /// </summary>
        public PuzzleData()
        {

        }
        /// <summary>
        /// The color blocks that make up the puzzle
        /// </summary>
        public List<Block> Blocks {
            get;
            set;
        }
        /// <summary>
        /// The set of unique colors in this picross
        /// </summary>
        public List<Color> Colors { get; private set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
