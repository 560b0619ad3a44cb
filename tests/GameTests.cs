/*
 * Drives the game through its player with scripted steps such as "click", "drag", "hover", "slide"
 * and "wait" seconds, then checks the scene after each one. Objects are found by slash-separated
 * paths. The tests cover the select screen, laying out a puzzle's quarters, clues and palette,
 * painting and solving, saving and reopening, the music crossfades, the talking text box, Bob's
 * pop-in, the brush cursor, quitting and broken files. Every frame advances a fixed 1/32 second,
 * so a wait always covers the same number of frames, and mid-fade values fall in repeatable
 * ranges.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : PlayerTest
{
    [Fact]
    public void TheSelectScreenShowsEachCanvasWithMenuMusicAndAWelcome()
    {
        Player.Start();
        Assert.True(Get<SpriteRenderer>("Puzzle_0").enabled);
        Assert.True(Get<SpriteRenderer>("Puzzle_0/Easel").enabled);
        // No PuzzlePixel exists before any progress; later tests find them on the canvas after
        // going back and after a restart.
        Assert.Empty(GameObject.FindGameObjectsWithTag("PuzzlePixel"));
        Assert.True(Track("Menu").isPlaying);
        Assert.StartsWith("Welcome to Bob PicRoss!", Line);
        Assert.False(Get<Image>("Back Arrow").enabled);
    }

    [Fact]
    public void ClickingACanvasLaysOutTheQuartersWithThePuzzleMusic()
    {
        Player.Start();
        // One second covers the whole crossfade, so the Puzzle track is at full volume and Menu
        // has stopped by the asserts.
        Play("click Puzzle_0", "wait 1");
        Assert.False(Get<SpriteRenderer>("Puzzle_0").enabled);
        Assert.True(Get<SpriteRenderer>("Backdrop").enabled);
        Assert.True(Get<Image>("Back Arrow").enabled);
        // 16 is four quarters of two by two blocks, with indexes 0 and 1; there are two outlines
        // per block, so 32.
        Assert.Equal(16, GameObject.FindGameObjectsWithTag("Block").Length);
        Assert.Equal(32, GameObject.FindGameObjectsWithTag("BlockOutline").Length);
        Assert.True(Get<SpriteRenderer>("Grid_BL/Block_1_1").enabled);
        // Blocks are shown but take no clicks until their quarter is opened; compare
        // Grid_TR/Block_0_0 at 728.
        Assert.False(Get<BoxCollider2D>("Grid_BL/Block_1_1").enabled);
        Assert.Equal((true, 1f), (Track("Puzzle").isPlaying, Track("Puzzle").volume));
        Assert.False(Track("Menu").isPlaying);
        Assert.StartsWith("Let's focus in on the canvas.", Line);
    }

    [Fact]
    public void OpeningAQuarterShowsItsCluesPaletteHelpAndBrush()
    {
        Player.Start();
        Play("click Puzzle_0", "click Grid_TR", "wait 1");
        string row0 = "Grid_TR/Number Canvas/NumberRow_0/Number_Circle_0_", col1 = "Grid_TR/Number Canvas/NumberCol_1/Number_Circle_0_";
        Assert.Equal(("1", Red), (Get<Text>(row0 + "0/Number_0_0").text, Get<Text>(row0 + "0/Number_0_0").color));
        Assert.Equal(("1", Blue), (Get<Text>(row0 + "1/Number_0_1").text, Get<Text>(row0 + "1/Number_0_1").color));
        Assert.False(Get<Image>(row0 + "0").enabled);
        // Column 1 has a single clue "2", so its second number is switched off at 726.
        Assert.Equal(("2", true), (Get<Text>(col1 + "0/Number_0_0").text, Get<Image>(col1 + "0").enabled));
        Assert.False(Get<Text>(col1 + "1/Number_0_1").enabled);
        // While one quarter is open, the other quarters' blocks are hidden.
        Assert.False(Get<SpriteRenderer>("Grid_TL/Block_0_0").enabled);
        Assert.True(Get<BoxCollider2D>("Grid_TR/Block_0_0").enabled);
        Assert.Equal((true, Blue), (Get<Image>("Paint_1").enabled, Get<Image>("Paint_1").color));
        Assert.False(Get<Image>("Paint_2").enabled);
        // Both sides go through ToString with two decimals, so float noise in the layout cannot
        // fail the check.
        Assert.Equal(new Vector3(-65f, -55f).ToString(), GameObject.Find("Palette").transform.localPosition.ToString());
        Assert.True(Get<Image>("Help Button").enabled);
        // The brush starts with the first paint, red, before any pick.
        Assert.Equal((true, Red), (Get<Image>("PaintBrush/Paint").enabled, Get<Image>("PaintBrush/Paint").color));
    }

    [Fact]
    public void PickingAPaintGivesTheBrushItsColour()
    {
        Player.Start();
        Play("click Puzzle_0", "click Grid_TR", "click Paint_1");
        Assert.Equal(Blue, Get<Image>("PaintBrush/Paint").color);
        // The manager's current colour and the brush's paint agree after a pick.
        Assert.Equal(Blue, Get<PuzzleManager>("PuzzleManager").GetCurrentColor());
    }

    [Fact]
    public void PaintingDimsTheMetCluesAndSolvesTheQuarter()
    {
        Player.Start();
        // The drag paints each block it passes with the current colour, still red.
        Play("click Puzzle_0", "click Grid_TR", "drag Grid_TR/Block_1_0 Grid_TR/Block_1_1 Grid_TR/Block_0_1");
        Assert.Equal(Red, Get<SpriteRenderer>("Grid_TR/Block_0_1").color);
        string redInRow0 = "Grid_TR/Number Canvas/NumberRow_0/Number_Circle_0_0/Number_0_0";
        // 0.42352942 is 108/255: a met clue is dimmed to that alpha and its outline hidden.
        Assert.Equal(0.42352942f, Get<Text>(redInRow0).color.a);
        Assert.Equal(0f, Get<Outline>(redInRow0).effectColor.a);
        // The blue clue in the same row keeps full alpha until a blue block is painted.
        Assert.Equal(1f, Get<Text>("Grid_TR/Number Canvas/NumberRow_0/Number_Circle_0_1/Number_0_1").color.a);
        Assert.StartsWith("Pick colors", Line);
        Play("click Paint_1", "click Grid_TR/Block_0_0");
        Assert.StartsWith("Amazing! This piece of the puzzle is finished.", Line);
    }

    [Fact]
    public void ASolvedQuarterCountsOnceHoweverOftenItIsRepaintedOrReopened()
    {
        Player.Start();
        Play("click Puzzle_0");
        foreach (var (grid, colors) in Quarters.Take(3))
        {
            Paint(grid, colors);
            // Clicking a solved block twice repaints it; the solved line must still show each
            // time.
            Play($"click {grid}/Block_1_1", $"click {grid}/Block_1_1");
            Assert.StartsWith("Amazing!", Line);
            Play("click Back Arrow");
        }
        // After three quarters are done, repainting a block in the reopened first quarter gives a
        // different line, because that solve is not counted again.
        Play("click Grid_TR", "click Paint_0", "click Grid_TR/Block_1_1");
        Assert.StartsWith("This looks great!", Line);
    }

    [Fact]
    public void GoingBackSavesTheProgressWhichTheCanvasAndTheReopenedPuzzleShow()
    {
        Player.Start();
        // The first Back Arrow leaves the quarter for the four-quarter view, where the other
        // quarters take clicks again (781).
        Play("click Puzzle_0", "click Grid_TR", "click Paint_1", "click Grid_TR/Block_0_0", "click Back Arrow");
        Assert.True(Get<BoxCollider2D>("Grid_TL").enabled);
        Assert.True(Get<SpriteRenderer>("Grid_TL/Block_0_0").enabled);
        Play("click Back Arrow");
        // After the second Back Arrow the select screen is shown, the blocks are gone and a save
        // file exists for the puzzle.
        Assert.True(File.Exists(Path.Combine(folder, "data", "Puzzles", "Test.dat")));
        Assert.True(Get<SpriteRenderer>("Puzzle_0").enabled);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Block"));
        Assert.Equal(Blue, GameObject.FindGameObjectsWithTag("PuzzlePixel")[2].GetComponent<SpriteRenderer>().color);

        // A second start in the same test reads that save back: the greeting changes and the
        // canvas still shows the blue pixel.
        Player.Start();
        Assert.StartsWith("Welcome back!", Line);
        Assert.Equal(Blue, GameObject.FindGameObjectsWithTag("PuzzlePixel")[2].GetComponent<SpriteRenderer>().color);
        Play("click Puzzle_0");
        Assert.Equal(Blue, Get<SpriteRenderer>("Grid_TR/Block_0_0").color);
        // Blocks never painted come back clear after reloading.
        Assert.Equal(Color.clear, Get<SpriteRenderer>("Grid_TR/Block_1_0").color);
    }

    [Fact]
    public void TheTracksCrossfadeAndTheVolumeAndAudioCallsActOnTheCurrentOne()
    {
        Player.Start();
        // Half a second, 16 frames, into the crossfade, both tracks are between 0.3 and 0.7.
        Play("click Puzzle_0", "wait 0.5");
        Assert.InRange(Track("Menu").volume, 0.3f, 0.7f);
        Assert.InRange(Track("Puzzle").volume, 0.3f, 0.7f);
        // The slider acts on the current track, now Puzzle.
        Play("wait 1", "slide Volume Slider 0.5");
        Assert.Equal(0.5f, Track("Puzzle").volume);
        var music = Camera.main.GetComponent<BackgroundAudioManager>();
        music.PauseCurrentAudio();
        // The state is read through AudioSource's ToString: clip name, volume to two decimals,
        // then playing, paused or stopped, and muted.
        Assert.Equal("Puzzle volume 0.50 paused", Track("Puzzle").ToString());
        music.UnpauseCurrentAudio();
        music.MuteCurrentAudio();
        Assert.Equal("Puzzle volume 0.50 playing muted", Track("Puzzle").ToString());
        music.UnmuteCurrentAudio();
        music.StopCurrentAudio();
        Assert.False(Track("Puzzle").isPlaying);
        music.PlayCurrentAudio();
        // Each fade gets 1.5 seconds to finish before its volume is checked.
        music.FadeCurrentAudio(0.2f);
        Play("wait 1.5");
        Assert.Equal((true, 0.2f), (Track("Puzzle").isPlaying, Track("Puzzle").volume));
        music.FadeCurrentAudio(0.4f);
        Play("wait 1.5");
        Assert.Equal(0.4f, Track("Puzzle").volume);
        music.FadeCurrentAudio(0.1f);
        // A fade is gradual: right after asking for 0.1 the volume is still 0.4.
        Assert.Equal(0.4f, Track("Puzzle").volume);
        Play("wait 1.5");
        music.PlayTitle();
        Play("wait 1.5");
        // PlayTitle crossfades to the Title track, which comes in at the slider's 0.5, and stops
        // Puzzle.
        Assert.Equal((true, 0.5f), (Track("Title").isPlaying, Track("Title").volume));
        Assert.False(Track("Puzzle").isPlaying);
    }

    [Fact]
    public void EachLineFadesInTypesOutWhileBobTalksAndFadesAfterItsDuration()
    {
        Player.Start();
        var text = Get<TMP_Text>("Text Box/TextMeshPro Text");
        // At about three frames the text box is fading in and no character is visible yet.
        Play("wait 0.1");
        Assert.True(Get<Image>("Text Box").enabled);
        Assert.InRange(Get<Image>("Text Box").color.a, 0.01f, 0.99f);
        Assert.Equal(0, text.maxVisibleCharacters);
        Play("wait 0.2");
        // 0.3 seconds in, a few characters are typed.
        Assert.InRange(text.maxVisibleCharacters, 1, 9);
        Play("wait 0.5");
        // At 0.8 seconds Bob talks while the line is still partly typed; at 1.8 seconds (847) it
        // is fully typed and he has stopped.
        Assert.True(Get<Animator>("Bob").GetBool("isTalking"));
        Assert.InRange(text.maxVisibleCharacters, 1, text.text.Length - 1);
        Play("wait 1");
        Assert.False(Get<Animator>("Bob").GetBool("isTalking"));
        Assert.Equal(text.text.Length, text.maxVisibleCharacters);
        // Opening a quarter starts a new line: it still shows after 6 seconds and both box and
        // text are off after 7.
        Play("click Puzzle_0", "click Grid_TR", "wait 6");
        Assert.True(Get<Image>("Text Box").enabled);
        Play("wait 1");
        Assert.False(Get<Image>("Text Box").enabled);
        Assert.False(text.enabled);
    }

    [Fact]
    public void BobPopsInFromHisStartScaleAndPositionAndReplaysOrStopsOnCall()
    {
        Player.Start();
        var bob = GameObject.Find("Bob").transform;
        // Bob starts at scale zero and reaches scale 1 at (-4, -3) after 1.5 seconds.
        Assert.Equal(Vector3.zero.ToString(), bob.localScale.ToString());
        Play("wait 0.5");
        Assert.InRange(bob.localScale.x, 0.3f, 0.7f);
        Assert.InRange(bob.localPosition.x, -2.8f, -1.2f);
        Play("wait 1");
        Assert.Equal("(1.00, 1.00, 1.00) (-4.00, -3.00, 0.00)", bob.localScale + " " + bob.localPosition);
        var popIn = bob.GetComponent<JuicyUI>();
        popIn.useOffset = true;
        popIn.startPosition = new Vector3(0f, 1f);
        popIn.RunAnimation();
        Play("wait 1.5");
        // RunAnimation resets at once, before any frame runs: scale zero at the end position plus
        // the offset, (-4, -3) + (0, 1) = (-4, -2).
        popIn.RunAnimation();
        Assert.Equal("(0.00, 0.00, 0.00) (-4.00, -2.00, 0.00)", bob.localScale + " " + bob.localPosition);
        Play("wait 0.5");
        // StopAnimation freezes the pop-in where it is, halfway after 0.5 seconds.
        popIn.StopAnimation();
        float stoppedAt = bob.localScale.x;
        Play("wait 1");
        Assert.Equal(stoppedAt, bob.localScale.x);
        Assert.InRange(stoppedAt, 0.3f, 0.7f);
    }

    [Fact]
    public void TheBrushFollowsThePointerInPlaceOfTheCursor()
    {
        Player.Start();
        Assert.False(Cursor.visible);
        Play("hover Exit Button", "click Puzzle_0");
        // The brush stands at the pointer's position in place of the hidden cursor; its paint
        // shows only once a quarter is open (890).
        Assert.Equal(GameObject.Find("Puzzle_0").transform.position.ToString(), GameObject.Find("PaintBrush").transform.position.ToString());
        Assert.False(Get<Image>("PaintBrush/Paint").enabled);
        Play("click Grid_BL");
        Assert.True(Get<Image>("PaintBrush/Paint").enabled);
        Play("click Grid_BL/Block_1_1");
        Assert.Equal(GameObject.Find("Grid_BL/Block_1_1").transform.position.ToString(), GameObject.Find("PaintBrush").transform.position.ToString());
    }

    [Fact]
    public void TheExitButtonQuitsThePlayer()
    {
        // Steps are read from standard input here; after the exit click the log must hold no Main
        // Camera audio line.
        Console.SetIn(new StringReader("click Exit Button\nshow\n"));
        Player.Main();
        Assert.DoesNotContain("Main Camera: audio", log.ToString());
    }

    [Fact]
    public void ACanvasWhosePuzzleFileIsMissingLogsAndStaysOnTheSelectScreen()
    {
        Player.Start();
        // The puzzle file is deleted after start, so only the click finds it missing and the error
        // names its path.
        File.Delete(Path.Combine(folder, "Test.json"));
        Play("click Puzzle_0");
        Assert.Contains("Cannot load puzzle " + folder + "/Test.json!", errors.ToString());
        Assert.True(Get<SpriteRenderer>("Puzzle_0").enabled);
        Assert.False(Get<Image>("Back Arrow").enabled);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Block"));
    }

    [Fact]
    public void ASaveThatIsNotASaveLogsAndThePuzzleStartsFresh()
    {
        Directory.CreateDirectory(Path.Combine(folder, "data", "Puzzles"));
        // A save file holding plain text is logged as unreadable, and all 16 blocks start clear.
        File.WriteAllText(Path.Combine(folder, "data", "Puzzles", "Test.dat"), "not a save");
        Player.Start();
        Play("click Puzzle_0");
        Assert.Contains("formed badly for deserializing", errors.ToString());
        Assert.Equal(16, GameObject.FindGameObjectsWithTag("Block").Count(block => block.GetComponent<SpriteRenderer>().color == Color.clear));
    }
}
