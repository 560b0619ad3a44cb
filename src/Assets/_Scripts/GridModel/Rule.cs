using System;
using System.Linq;
using UnityEngine;

namespace GridModel
{
    /// <summary>
    /// Defines how a block array behaves for the given color
    /// </summary>
    [Serializable]
    public class Rule
    {

        public Rule()
        {

        }

        /// <summary>
        /// The target color
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// The number of blocks of Color the array must contain.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// True if the blocks of the given color should appear together
        /// </summary>
        public bool Contiguous { get; set; }
        /// <summary>
        /// True if current state of the array fullfills the rule
        /// </summary>
        public bool CurrentlyFulfilled { get; private set; }

        public bool ParseBlocks(BlockArray array)
        {
            CurrentlyFulfilled = (Contiguous) ? 
                ParseContiguous(array) : ParseNonContiguous(array);
            return CurrentlyFulfilled;
        }

        private bool ParseContiguous(BlockArray array)
        {
            // Counts the first run of Color. It passes only when that run is exactly Count long
            // and no more blocks of the color follow. With Count 3, [A A A B] passes and [A A B A]
            // fails.
            var canFinish = (array == null) ? null : array.Blocks
                .SkipWhile(block => block.BlockColor != Color);
            var blockCount = Count;

            foreach (var block in canFinish)
            {
                if (block.BlockColor != Color)
                {
                    break;
                }
                --blockCount;
            }
            // A run longer than Count leaves blockCount negative, so it fails here.
            return blockCount == 0 && canFinish.Count(block => block.BlockColor == Color) == Count;
        }

        private bool ParseNonContiguous(BlockArray array)
        {
            // Only the total count matters; positions are ignored.
            return array.Blocks.Where(block => block.BlockColor == Color).Count() == Count;
        }
    }
}
