using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GridModel
{
    /// <summary>
    /// The actual puzzle model, containing the grids, allowing subsets to be generated and allowing rotations
    /// </summary>
    public class Puzzle
    {
        /// <summary>
        /// Grid containing the solution of the puzzle
        /// </summary>
        private Grid FullSolutionGrid;
        /// <summary>
        /// Grid that the user interacts with
        /// </summary>
        private Grid FullPlayerGrid;
        /// <summary>
        /// The current subset of the grid that can be changed
        /// </summary>
        private Grid CurrentSolutionGrid;
        /// <summary>
        /// The Current grids point at the Full grids unless SetSubPuzzle has selected a quarter.
        /// </summary>
        private Grid CurrentPlayerGrid;

        public Puzzle()
        {

        }

        /// <summary>
        /// Set the puzzle to be played, generating the rules for each block array in the grid
        /// </summary>
        public void SetPuzzle(PuzzleData solution, Grid player = null)
        {
            // Each axis is halved for the four quarters, so odd sizes are rejected.
            if (solution.Width % 2 != 0 || solution.Height % 2 != 0)
            {
                throw new Exception("Invalid puzzle size, must be dividable into four parts!");
            }
            List<BlockArray> ColsSolutions = new List<BlockArray>(solution.Width);
             List<BlockArray> ColsPlayers = new List<BlockArray>(solution.Width);
             List<BlockArray> RowSolutions = new List<BlockArray>(solution.Height);
             List<BlockArray> RowPlayers = new List<BlockArray>(solution.Height);

            // A passed player grid is reused only when its dimensions match the solution.
            // Otherwise a fresh empty one is built.
            bool hasPlayerCache = player != null &&
                player.Cols.Count == solution.Width && player.Rows.Count == solution.Height;

            for (int i = 0; i < solution.Width; i++)
            {
                ColsSolutions.Add(new BlockArray());
                ColsPlayers.Add(new BlockArray());
            }
            for (int i = 0; i < solution.Height; i++)
            {
                RowSolutions.Add(new BlockArray());
                RowPlayers.Add(new BlockArray());
            }
            // solution.Blocks is row-major: index = y * Width + x. With Width 4, index 6 gives x
            // 2, y 1.
            foreach (var item in solution.Blocks.Select((block, index) => new { block = block, index = index }))
            {
                // Width and Height are assigned only when Blocks is non-empty.
                Height = solution.Height;
                Width = solution.Width;
                var y = item.index / solution.Width;
                var x = item.index % solution.Width;
                // Solution blocks are shared between row and column lists. The player lists get
                // two separate clear blocks per cell, so player writes must update both (see
                // Grid.SetBlockColor).
                ColsSolutions[x].Blocks.Add(item.block);
                RowSolutions[y].Blocks.Add(item.block);
                ColsPlayers[x].Blocks.Add(new Block() { BlockColor = Color.clear });
                RowPlayers[y].Blocks.Add(new Block() { BlockColor = Color.clear });
            }
            for(int i = 0; i < RowSolutions.Count; i++)
            {
                var solutionRow = RowSolutions[i];
                var playerRow = RowPlayers[i];
                solutionRow.MakeRules();
                // Player arrays hold the same RuleSet object as their solution arrays.
                playerRow.Rules = solutionRow.Rules;
            }
            for(int i = 0; i < ColsSolutions.Count; i++)
            {
                var solutionCol = ColsSolutions[i];
                var playerCol = ColsPlayers[i];
                solutionCol.MakeRules();
                playerCol.Rules = solutionCol.Rules;
            }
            FullSolutionGrid = new Grid { Rows = RowSolutions, Cols = ColsSolutions };
            CurrentSolutionGrid = FullSolutionGrid;
            if (!hasPlayerCache)
            {
                FullPlayerGrid = new Grid() { Rows = RowPlayers, Cols = ColsPlayers };
            }
            else
            {
                // The reused grid is taken as is; its rules are not replaced here.
                FullPlayerGrid = player;
            }
            CurrentPlayerGrid = FullPlayerGrid;
        }

        private List<BlockArray> GetSubArrays(List<BlockArray> arrays, int arraysBegin,
                                                int arrayCount, int blocksBegin, int blockCount)
        {
            // The new arrays hold the same Block instances, so edits made in a quarter reach the
            // full grid.
            return arrays.Skip(arraysBegin).Take(arrayCount).Select(array =>
                    new BlockArray()
                    {
                        Blocks = array.Blocks.Skip(blocksBegin).Take(blockCount).ToList()
                    })
                .ToList();
        }

        /// <summary>
        /// Makes a subset of the grid, dividing it into 4 possible subsets, given an index
        /// This method converts the 2d problem into 1d, duplicating code.
        /// </summary>
        public void SetSubPuzzle(int index)
        {
            // Even indexes take row offset 0 and odd ones the second half of the rows. Indexes 0
            // and 1 take the second half of the columns, and 2 and 3 take column offset 0. With
            // Width 10 and Height 6, index 1 covers rows 3 to 5 and columns 5 to 9.
            var halfWidth = Width / 2;
            var halfHeight = Height / 2;

            var offsetSolutionRow = (index % 2 == 0) ? 0 : halfHeight;
            var offsetSolutionColumn = (index > 1) ? 0 : halfWidth;
            var partitionWidth = Width / 2;
            var partitionHeight = Height / 2;

            CurrentSolutionGrid = new Grid()
            {
                Rows = GetSubArrays(FullSolutionGrid.Rows, offsetSolutionRow, partitionHeight, offsetSolutionColumn, partitionWidth),
                Cols = GetSubArrays(FullSolutionGrid.Cols, offsetSolutionColumn, partitionWidth, offsetSolutionRow, partitionHeight)
            };

            //Converting the two-dimensional array into two one-dimensional arrays
            CurrentPlayerGrid = new Grid()
            {
                Rows = GetSubArrays(FullPlayerGrid.Rows, offsetSolutionRow, partitionHeight, offsetSolutionColumn, partitionWidth),
                Cols = GetSubArrays(FullPlayerGrid.Cols, offsetSolutionColumn, partitionWidth, offsetSolutionRow, partitionHeight)
            };

            // Rules are rebuilt from the quarter's solution so the clues describe only the
            // quarter. The player arrays are checked at once so their fulfilled flags match what
            // is already drawn.
            for (int i = 0; i < CurrentSolutionGrid.Rows.Count; i++)
            {
                var solutionRow = CurrentSolutionGrid.Rows[i];
                var playerRow = CurrentPlayerGrid.Rows[i];
                solutionRow.MakeRules();
                playerRow.Rules = solutionRow.Rules;
                playerRow.CheckRules();
            }
            for (int i = 0; i < CurrentSolutionGrid.Cols.Count; i++)
            {
                var solutionCol = CurrentSolutionGrid.Cols[i];
                var playerCol = CurrentPlayerGrid.Cols[i];
                solutionCol.MakeRules();
                playerCol.Rules = solutionCol.Rules;
                playerCol.CheckRules();
            }
        }

        /// <summary>
        /// Reverts from a subset to the whole puzzle
        /// </summary>
        public void UnsetSubPuzzle()
        {
            // The quarter's rule objects are dropped. The full arrays keep the rules from
            // SetPuzzle or RefreshRules.
            CurrentSolutionGrid = FullSolutionGrid;
            CurrentPlayerGrid = FullPlayerGrid;
        }

        /// <summary>
        /// Exposes the solution grid
        /// </summary>
        public Color GetSolutionBlockColor(int x, int y)
        {
            // Coordinates are relative to the current view, a quarter or the full grid.
            return CurrentSolutionGrid.GetBlock(x, y).BlockColor;
        }

        /// <summary>
        /// Exposes the color given the passed coordinates
        /// </summary>
        public Color GetPlayerBlockColor(int x, int y)
        {
            return CurrentPlayerGrid.GetBlock(x, y).BlockColor;
        }

        /// <summary>
        /// Convenience method to set and test the grid
        /// </summary>
        public void SetBlockColor(int x, int y, Color color)
        {
            CurrentPlayerGrid.SetBlockColor(x, y, color);
        }

        /// <summary>
        /// Retrieves a ruleset given its row index
        /// </summary>
        public RuleSet GetRuleSetFromRow(int row_number)
        {
            return CurrentPlayerGrid.Rows[row_number].Rules;
        }

        /// <summary>
        /// Enumerates a list of rulesets to be used by the UI
        /// </summary>
        public IEnumerable<RuleSet> GetRuleSetFromAllRows()
        {
            return CurrentPlayerGrid.Rows.Select(x => x.Rules);
        }

        /// <summary>
        /// Retrieves a ruleset given its column index
        /// </summary>
        public RuleSet GetRuleSetFromColumn(int col_number)
        {
            return CurrentPlayerGrid.Cols[col_number].Rules;
        }

        /// <summary>
        /// Enumerates a list of rulesets to be used by the UI
        /// </summary>
        public IEnumerable<RuleSet> GetRuleSetFromAllColumns()
        {
            return CurrentPlayerGrid.Cols.Select(x => x.Rules);
                
        }

        /// <summary>
        /// Set the subpuzzle completion status, used for saving and expand other components
        /// </summary>
        public void SetSubPuzzleSolved (bool solved)
        {
            // SetSubPuzzle builds new grid objects, so this flag is false again after the next
            // SetSubPuzzle call.
            CurrentPlayerGrid.Solved = solved;
            CurrentSolutionGrid.Solved = solved;
        }

        /// <summary>
        /// Set the full puzzle's completion status, used for saving and other components
        /// </summary>
        public void SetFullPuzzleSolved (bool solved)
        {
            FullPlayerGrid.Solved = solved;
            FullSolutionGrid.Solved = solved;
        }

        /// <summary>
        /// Returns whether the current subpuzzle is solved or not
        /// </summary>
        public bool IsSubPuzzleSolved ()
        {
            return CurrentPlayerGrid.Solved;
        }

        /// <summary>
        /// Returns whether the full puzzle is solved or not
        /// </summary>
        public bool IsFullPuzzleSolved ()
        {
            return FullPlayerGrid.Solved;
        }

        /// <summary>
        /// Changes a solution block while the puzzle is wholly displayed
        /// </summary>
        public void ChangeSolutionBlock(int x, int y, Color color)
        {
            // Reference comparison. It holds only while no quarter is selected or after
            // UnsetSubPuzzle.
            if (CurrentSolutionGrid != FullSolutionGrid)
                throw new Exception("Don't change the solution while addressing a subgrid!");
            // This does not update any rules; call RefreshRules afterwards.
            FullSolutionGrid.SetBlockColor(x, y, color);
        }

        private BlockArray RuleRefresh(BlockArray player, BlockArray solution)
        {
            // Each player array gets its own RuleSet, no longer shared with the solution array.
            player.Rules = new RuleSet(solution);
            player.CheckRules();
            return player;
        }

        /// <summary>
        /// Refreshes the rules of the entire puzzle. Should only be done after changing the solution!
        /// </summary>
        public void RefreshRules()
        {
            // Zip is lazy, and ToList forces it to run; the list itself is discarded. Zip stops at
            // the shorter of the two lists.
            FullPlayerGrid.Cols.Zip(FullSolutionGrid.Cols,
                (playerCol, solutionCol) => RuleRefresh(playerCol, solutionCol)).ToList();

            FullPlayerGrid.Rows.Zip(FullSolutionGrid.Rows,
                (playerRow, solutionRow) => RuleRefresh(playerRow, solutionRow)).ToList();
        }
        public Grid GetPlayerGrid()
        {
            // Always the full player grid, even while a quarter is selected.
            return this.FullPlayerGrid;
        }

        public int Width
        {
            get;
            private set;
        }

        public int Height
        {
            get;
            private set;
        }
    }
}
