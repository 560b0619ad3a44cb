/*
 * Unit tests for the grid puzzle model. They cover rule sets built from a line of coloured blocks,
 * checking those rules against a player's line, cutting a puzzle into four sub-grids, painting
 * cells and editing the solution, the randomizer, and saving a player grid to JSON and loading it
 * back. Small helpers turn colour lists into block lines and puzzle data. Quarters fills a grid so
 * that each quarter has one colour, which lets a sub-grid test check every cell of the quarter it
 * opened against a single expected colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GridModel;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class ModelTests
{
    static readonly Color Red = new Color(1f, 0f, 0f), Green = new Color(0f, 1f, 0f), Blue = new Color(0f, 0f, 1f), White = Color.white;

    /// <summary>
    /// Wraps colours in a BlockArray, the input that RuleSet and Rule read.
    /// </summary>
    static BlockArray Line(params Color[] colors) => new BlockArray { Blocks = colors.Select(color => new Block(color)).ToList() };

    static PuzzleData Data(int width, int height, params Color[] colors) =>
        new PuzzleData { Width = width, Height = height, Blocks = colors.Select(color => new Block(color)).ToList() };

    // Each quarter one colour: top left red, top right green, bottom left blue, bottom right white
    static GridModel.Puzzle Quarters(int width = 4, int height = 4)
    {
        var blocks = new List<Color>();
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                blocks.Add(y < height / 2 ? (x < width / 2 ? Red : Green) : (x < width / 2 ? Blue : White));
        var puzzle = new GridModel.Puzzle();
        puzzle.SetPuzzle(Data(width, height, blocks.ToArray()));
        return puzzle;
    }

    [Fact]
    public void RulesFromALineCountEachColourAndMarkTheBlocksThatRunTogether()
    {
        // Red, Red sit side by side, giving a count of 2 that runs together. The two greens at
        // positions 2 and 4 are split by Blue. The single Blue is expected to be reported as not
        // running together.
        var rules = new RuleSet(Line(Red, Red, Green, Blue, Green)).RuleDictionary;
        Assert.Equal((2, true), (rules[Red].Count, rules[Red].Contiguous));
        Assert.Equal((2, false), (rules[Green].Count, rules[Green].Contiguous));
        Assert.Equal((1, false), (rules[Blue].Count, rules[Blue].Contiguous));

        var reparsed = new RuleSet(Line(Red, Red));
        // Reparsing replaces the earlier rules, so Red from the constructor is gone. Blue is split
        // by Green, giving a count of 2 that does not run together.
        reparsed.ParseRulesFromArray(Line(Blue, Green, Blue));
        Assert.True(reparsed.Colors.SetEquals(new[] { Blue, Green }));
        Assert.Equal(2, reparsed.RuleDictionary.Count);
        Assert.Equal((2, false), (reparsed.RuleDictionary[Blue].Count, reparsed.RuleDictionary[Blue].Contiguous));
    }

    [Fact]
    public void ARuleIsMetOnlyByAPlayersLineThatHasItsBlocksAsItWants()
    {
        var together = new Rule { Color = Red, Count = 2, Contiguous = true };
        var scattered = new Rule { Color = Red, Count = 2, Contiguous = false };
        // Color.clear cells count as unpainted gaps. The together rule wants exactly two reds in
        // one run. Four cells holding three reds fail on the count alone.
        Assert.True(together.ParseBlocks(Line(Color.clear, Red, Red)));
        Assert.True(together.CurrentlyFulfilled);
        Assert.False(together.ParseBlocks(Line(Red, Color.clear, Red)));
        Assert.False(together.CurrentlyFulfilled);
        Assert.False(together.ParseBlocks(Line(Red, Red, Color.clear, Red)));
        Assert.True(scattered.ParseBlocks(Line(Red, Color.clear, Red)));
        // Three reds fail the scattered rule, because the count is 3 rather than 2 and the reds
        // also run together.
        Assert.False(scattered.ParseBlocks(Line(Red, Red, Red)));
    }

    [Fact]
    public void APuzzleThatCannotBeCutInFourIsRefused()
    {
        // A width of 3 can't be halved evenly, so this 3 by 2 data is expected to throw.
        Assert.Throws<Exception>(() => new GridModel.Puzzle().SetPuzzle(Data(3, 2, Red, Red, Red, Red, Red, Red)));
    }

    [Theory]
    [InlineData("Grid_TR", 0f, 1f, 0f)]
    [InlineData("Grid_BR", 1f, 1f, 1f)]
    [InlineData("Grid_TL", 1f, 0f, 0f)]
    [InlineData("Grid_BL", 0f, 0f, 1f)]
    public void EachSubGridOpensItsOwnQuarter(string name, float r, float g, float b)
    {
        // The 6 by 4 grid gives 3 by 2 quarters. The inline data maps each sub-grid name to its
        // quarter's colour: TR green, BR white, TL red, BL blue.
        var puzzle = Quarters(6, 4);
        puzzle.SetSubPuzzle(new GameObject(name, typeof(SubGrid)).GetComponent<SubGrid>().GetIndex());
        for (int x = 0; x < 3; x++)
            for (int y = 0; y < 2; y++)
                Assert.Equal(new Color(r, g, b), puzzle.GetSolutionBlockColor(x, y));
        // The opened quarter has two rows. Each of its columns has two cells of one colour, so it
        // yields a single rule with a count of 2.
        Assert.Equal(2, puzzle.GetRuleSetFromAllRows().Count());
        Assert.Equal(2, puzzle.GetRuleSetFromColumn(1).RuleDictionary.Values.Single().Count);
    }

    [Fact]
    public void PaintingABlockChangesItsRowAndColumnAndTheirRules()
    {
        var puzzle = new GridModel.Puzzle();
        // Row 0 is Red, Green and row 1 is Blue, White. Painting (1, 0) green has to show up both
        // as row 0 index 1 and as column 1 index 0.
        puzzle.SetPuzzle(Data(2, 2, Red, Green, Blue, White));
        var grid = puzzle.GetPlayerGrid();
        grid.SetBlockColor(1, 0, Green);
        Assert.Equal(Green, grid.GetRowBlock(0, 1).BlockColor);
        Assert.Equal(Green, grid.GetColBlock(1, 0).BlockColor);
        Assert.True(puzzle.GetRuleSetFromRow(0).RuleDictionary[Green].CurrentlyFulfilled);
        Assert.True(puzzle.GetRuleSetFromColumn(1).RuleDictionary[Green].CurrentlyFulfilled);
        // Row 0 still lacks its red, so its rules are not all met.
        Assert.False(puzzle.GetRuleSetFromRow(0).AllRulesOk());
    }

    [Fact]
    public void TheSolutionChangesOnlyOnTheWholePuzzleAndItsRulesFollowOnRefresh()
    {
        // Row 0 starts Red, Red, Green, Green and column 0 starts Red, Red, Blue, Blue.
        var puzzle = Quarters();
        puzzle.SetSubPuzzle(0);
        Assert.Throws<Exception>(() => puzzle.ChangeSolutionBlock(0, 0, Blue));
        puzzle.UnsetSubPuzzle();
        puzzle.ChangeSolutionBlock(0, 0, Blue);
        puzzle.ChangeSolutionBlock(1, 0, Blue);
        // Rules keep the old counts until RefreshRules is called.
        Assert.Equal(2, puzzle.GetRuleSetFromRow(0).RuleDictionary[Red].Count);
        puzzle.RefreshRules();
        var row = puzzle.GetRuleSetFromRow(0).RuleDictionary;
        Assert.False(row.ContainsKey(Red));
        Assert.Equal((2, true), (row[Blue].Count, row[Blue].Contiguous));
        // Column 0 becomes Blue, Red, Blue, Blue, which gives 3 blues.
        Assert.Equal(3, puzzle.GetRuleSetFromColumn(0).RuleDictionary[Blue].Count);
    }

    [Fact]
    public void ARemixOfAPuzzleWiderThanItIsTallPaintsOnlyItsOwnBlocks()
    {
        var puzzle = Quarters(6, 4);
        Randomizer.Initialize(puzzle);
        for (int i = 0; i < 20; i++)
            new Randomizer().Randomize(Blue);
        puzzle.RefreshRules();
        // Every row's rule counts must still add up to the full width of 6.
        Assert.All(puzzle.GetRuleSetFromAllRows(), rules => Assert.Equal(6, rules.RuleDictionary.Values.Sum(rule => rule.Count)));
    }

    [Fact]
    public void AGridSavedAsJsonDataLoadsBackWithItsUnpaintedBlocksClear()
    {
        var puzzle = new GridModel.Puzzle();
        puzzle.SetPuzzle(Data(2, 2, Red, Green, Green, Red));
        puzzle.SetBlockColor(1, 0, Green);
        puzzle.SetFullPuzzleSolved(true);
        var data = new JsonData(puzzle.GetPlayerGrid(), new Dictionary<string, Color> { ["Red"] = Red, ["Green"] = Green });
        // Row 0 keeps its unpainted (0, 0) as "Unknown" and the painted (1, 0) as "Green".
        Assert.Equal(new[] { "Unknown", "Green" }, data.puzzle[0]);

        // Loading back keeps the solved flag, and unpainted cells come back as Color.clear in both
        // the cell and row views.
        var loaded = new GridModel.Grid(data);
        Assert.True(loaded.Solved);
        Assert.Equal(Green, loaded.GetBlockColor(1, 0));
        Assert.Equal(Color.clear, loaded.GetBlockColor(0, 0));
        Assert.Equal(Color.clear, loaded.GetRowBlock(1, 1).BlockColor);

        // The solved flag is still read when the colours list is empty.
        var read = new JsonData(JSON.Parse(@"{""width"": 2, ""height"": 2, ""colors"": [], ""puzzle"": [[""Red"", ""Red""], [""Red"", ""Red""]], ""isSolved"": true}"));
        Assert.True(new GridModel.Grid(read).Solved);
    }
}
