using System;
using System.Linq;
using UnityEngine;

namespace GridModel
{
    /// <summary>
    /// Changes a drawable puzzle randomly, to help with certain objectives
    /// </summary>
    public class Randomizer
    {
        /// <summary>
        /// Chance of drawing the given color on a block
        /// </summary>
        private static float drawChance = 0.4f;
        /// <summary>
        /// Chance increase after a block was not drawn
        /// </summary>
        private const float chanceIncrease = 0.06f;
        /// <summary>
        /// Chance decrease after drawing a block while already drawing
        /// </summary>
        private const float chanceDecrease = 0.12f;

        private bool drawing, usingCols;
        /// <summary>
        /// This field and drawChance are static, so they are shared by all instances and persist
        /// between calls. Initialize must run before Randomize.
        /// </summary>
        private static Puzzle puzzle;

        public Randomizer()
        {
            // The traversal order and starting draw state are picked independently for each
            // instance.
            usingCols = UnityEngine.Random.Range(0f, 1f) > 0.5f;
            drawing = UnityEngine.Random.Range(0f, 1f) > 0.5f;
        }

        public static void Initialize(Puzzle puzzle)
        {
            Randomizer.puzzle = puzzle;
        }

        private void RandomizeBlock (int x, int y, Color color)
        {
            if (UnityEngine.Random.Range(0f, 1f) < drawChance)
            {
                // Throws if the puzzle currently has a quarter selected.
                puzzle.ChangeSolutionBlock(x, y, color);
                if (!drawing)
                {
                    // Starting a run squares and doubles the chance: 0.4 becomes 0.32, while 0.8
                    // becomes 1.28 and is clamped to 1.
                    drawChance *= drawChance * 2;
                    drawing = true;
                }
                else
                {
                    drawChance -= chanceDecrease;
                }
            }
            else
            {
                drawChance += chanceIncrease;
                drawing = false;
            }
            // Keeps the chance within 0.1 to 1.
            drawChance = Mathf.Max(0.1f, Mathf.Min(1, drawChance));
        }

        private void RandomizeByCol(Color color)
        {
            for (int x = 0; x < puzzle.Width; x++)
            {
                for (int y = 0; y < puzzle.Height; y++)
                {
                    RandomizeBlock(x, y, color);
                }
            }
        }

        private void RandomizeByRow(Color color)
        {
            for (int y = 0; y < puzzle.Height; y++)
            {
                for (int x = 0; x < puzzle.Width; x++)
                {
                    RandomizeBlock(x, y, color);

                }
            }
        }

        /// <summary>
        /// Randomizes the puzzle with a provided color
        /// </summary>
        public void Randomize(Color color)
        {
            // The walk order decides which neighbours the streak logic sees first.
            if (usingCols)
            {
                RandomizeByCol(color);
            }
            else
            {
                RandomizeByRow(color);
            }
        }
    }
}
