using System;
using System.Collections.Generic;

namespace GridModel
{
    /// <summary>
    /// The one-dimensional array used to create the grid
    /// </summary>
    [Serializable]
    public class BlockArray
    {

        public BlockArray()
        {
            Blocks = new List<Block>();
        }

        public bool MatchesRules()
        {
            // Rules must already be set. Each rule's CurrentlyFulfilled flag is updated as a side
            // effect.
            return Rules.CheckArrayAgainstRules(this);
        }

        /// <summary>
        /// Checks the current rules and updates their fulfilled status
        /// </summary>
        public void CheckRules()
        {
            // The result is discarded; this is called only to refresh the fulfilled flags.
            MatchesRules();
        }

        /// <summary>
        /// Generates the rule for this array based on its blocks
        /// </summary>
        public void MakeRules()
        {
            // Rules describe the blocks as they are now, so call this after the array is filled.
            Rules = new RuleSet(this);
        }

        /// <summary>
        /// The blocks contained in the 1-dimensional array
        /// </summary>
        public List<Block> Blocks { get; set; }
        /// <summary>
        /// The ruleset that will make the array valid
        /// </summary>
        public RuleSet Rules { get; set; }
    }

}
