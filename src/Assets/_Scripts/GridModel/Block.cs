using System;
using UnityEngine;

namespace GridModel
{
    [Serializable]
    public class Block : IEquatable<Block>
    {
        public Block()
        {
            BlockColor = Color.clear;
        }

        public Block(Color color) : this()
        {
            BlockColor = color;
        }

        /// <summary>
        /// The color of the block, clear if it's empty
        /// </summary>
        public Color BlockColor { get; set; }

        /// <summary>
        /// Blocks are equal when their colors match. other must not be null.
        /// </summary>
        public bool Equals(Block other)
        {
            return this.BlockColor == other.BlockColor;
        }
    }
}
