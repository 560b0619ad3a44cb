/*
 * Derives, from one block array, a rule for each distinct color, empty clear blocks included,
 * stating its count and whether it forms a single run. It then checks other arrays against those
 * rules. The private list and RuleDictionary hold the same Rule objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GridModel
{
    /// <summary>
    /// List of rules generated from checking a block array
    /// </summary>
    [Serializable]
    public class RuleSet
    {
        private List<Rule> Rules = new List<Rule>();

        public RuleSet()
        {
            Colors = new HashSet<Color>();
            RuleDictionary = new Dictionary<Color, Rule>();
        }

        public RuleSet(BlockArray array) : this()
        {
            ParseRulesFromArray(array);
        }
        /// <summary>
        /// The set of unique colors of the array
        /// </summary>
        public HashSet<Color> Colors
        {
            get; set;
        }

        public Dictionary<Color, Rule> RuleDictionary
        {
            get;
            set;
        }

        public void AddColor(Color color)
        {
            Colors.Add(color);
        }

        public bool AllRulesOk()
        {
            // Reads the flags left by the last CheckArrayAgainstRules without reparsing; with no
            // rules it returns true.
            return RuleDictionary.Select(pair => pair.Value).All(rule => rule.CurrentlyFulfilled);
        }

        public bool CheckArrayAgainstRules(BlockArray array)
        {
            var done = true;
            foreach (var rule in Rules)
            {
                // Parsing before the && lets every rule update its CurrentlyFulfilled flag even
                // after an earlier one has failed.
                done = rule.ParseBlocks(array) && done;
            }
            return done;
        }

        public void ParseRulesFromArray(BlockArray array)
        {
            // Clearing all three stops a reparse from adding duplicates, which RuleDictionary.Add
            // would reject.
            Rules.Clear();
            Colors.Clear();
            RuleDictionary.Clear();
            foreach (var block in array.Blocks)
            {
                AddColor(block.BlockColor);
            }
            foreach (var color in Colors)
            {
                var occurrences = array.Blocks.Where(block => block.BlockColor == color).Count();
                Predicate<Block> colorPredicate = block => block.BlockColor == color;
                var firstPosition = array.Blocks.FindIndex(colorPredicate);
                var lastPosition = array.Blocks.FindLastIndex(colorPredicate);
                // Example: in [R, R, clear, R], R occurs 3 times across indices 0 to 3, a span of
                // 4, so it is not contiguous; a color that occurs once is never marked contiguous.
                var isContiguous = (occurrences != 1 && lastPosition - firstPosition + 1 == occurrences);

                var rule = new Rule { Color = color, Contiguous = isContiguous, Count = occurrences };
                Rules.Add(rule);
                RuleDictionary.Add(color, rule);
            }
        }
    }
}
