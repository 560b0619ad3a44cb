/*
 * End-to-end play of the test puzzle. The first test paints the solution of all four quarters,
 * then checks the remixed solution and its rules, and checks that a two-minute clock logs
 * "THINGS!" once when it reaches zero. The second test follows the palette's position as a quarter
 * opens, a swatch is hovered, the pointer leaves, and the player goes back.
 */
using System.Linq;
using System.Reflection;
using GridModel;
using TMPro;
using UnityEngine;
using Xunit;

public class RemixAndPaletteTests : PlayerTest
{
    [Fact]
    public void SolvingEveryQuarterRemixesThePuzzleAgainstATwoMinuteClock()
    {
        Player.Start();
        Play("click Puzzle_0");
        foreach (var (grid, colors) in Quarters)
        {
            Paint(grid, colors);
            // Grid_BL is the last quarter painted, so it finishes the puzzle and gets the final
            // message.
            Assert.StartsWith(grid == "Grid_BL" ? "Congratulations! You've finished the puzzle!" : "Amazing!", Line);
            Play("click Back Arrow");
        }
        Assert.StartsWith("This is quite the composition", Line);

        // The remixed puzzle is read from PuzzleManager's private currentPuzzle field.
        var puzzle = (GridModel.Puzzle)typeof(PuzzleManager).GetField("currentPuzzle", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(Get<PuzzleManager>("PuzzleManager"));
        for (int y = 0; y < 4; y++)
        {
            var row = Enumerable.Range(0, 4).Select(x => puzzle.GetSolutionBlockColor(x, y)).ToList();
            Assert.All(row, color => Assert.Contains(color, new[] { Red, Blue }));
            // Each row's rule counts must equal how many of its cells hold that colour, so the
            // rules match the new solution.
            Assert.All(puzzle.GetRuleSetFromRow(y).RuleDictionary, rule => Assert.Equal(row.Count(color => color == rule.Key), rule.Value.Count));
        }

        var clock = Get<TMP_Text>("ClockText");
        // Right after the remix the clock reads just under two minutes.
        Assert.Equal("1:59.97", clock.text);
        Play("wait 60");
        Assert.StartsWith("0:59.", clock.text);
        Assert.DoesNotContain("THINGS!", log.ToString());
        Play("wait 60");
        Assert.Equal("0:00.00", clock.text);
        // After the full two minutes, exactly one log line is "THINGS!".
        Assert.Single(log.ToString().Split('\n'), line => line == "THINGS!");
    }

    [Fact]
    public void ThePaletteOpensFurtherUnderThePointerAndClosesBackWhenItLeaves()
    {
        Player.Start();
        var palette = GameObject.Find("Palette").transform;
        string hidden = palette.localPosition.ToString();
        Play("click Puzzle_0", "click Grid_TR", "wait 1");
        Assert.Equal(new Vector3(-65f, -55f).ToString(), palette.localPosition.ToString());
        Play("hover Palette/Paint_0", "wait 0.25");
        // A quarter second into the hover, the palette is partway along its slide from (-65, -55)
        // toward (-45, -35).
        Assert.InRange(palette.localPosition.x, -64f, -46f);
        Play("wait 0.5");
        Assert.Equal(new Vector3(-45f, -35f).ToString(), palette.localPosition.ToString());
        Play("hover Palette/Paint_1", "hover Grid_TR", "wait 0.6");
        // Moving the pointer off the palette slides it back to its open position, and going back
        // returns it to where it started.
        Assert.Equal(new Vector3(-65f, -55f).ToString(), palette.localPosition.ToString());
        Play("click Back Arrow", "wait 1");
        Assert.Equal(hidden, palette.localPosition.ToString());
    }
}
