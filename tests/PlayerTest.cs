/*
 * Base for tests that drive the game through Player.Command strings. Each test gets its own
 * temporary folder, which holds the 4 by 4 puzzle as Test.json and serves as the streaming assets
 * path. The persistent data path points to a data subfolder inside it. Console output and errors
 * are captured so that tests can read the log. Dispose restores the console and deletes the
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is shared: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays a 4 by 4 puzzle that the test writes, through the player's commands, with saves in a temporary folder
public abstract class PlayerTest : IDisposable
{
    protected static readonly Color Red = new Color(1f, 0f, 0f), Blue = new Color(0f, 0f, 1f);
    protected const string PUZZLE = @"{""name"": ""Test"", ""width"": 4, ""height"": 4,
        ""colors"": [{""name"": ""Red"", ""r"": 255, ""g"": 0, ""b"": 0}, {""name"": ""Blue"", ""r"": 0, ""g"": 0, ""b"": 255}],
        ""puzzle"": [[""Red"", ""Red"", ""Blue"", ""Red""], [""Blue"", ""Red"", ""Red"", ""Red""],
                     [""Red"", ""Blue"", ""Blue"", ""Blue""], [""Red"", ""Red"", ""Red"", ""Blue""]]}";
    // Each quarter's blocks Block_0_0, Block_1_0, Block_0_1, Block_1_1: R red, B blue
    protected static readonly (string grid, string colors)[] Quarters = { ("Grid_TR", "BRRR"), ("Grid_BR", "BBRB"), ("Grid_TL", "RRBR"), ("Grid_BL", "RBRR") };

    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts with a fresh folder.
    /// </summary>
    protected readonly string folder = Directory.CreateTempSubdirectory().FullName;
    protected readonly StringWriter log = new StringWriter(), errors = new StringWriter();
    /// <summary>
    /// Kept so that Dispose can put the console back.
    /// </summary>
    readonly TextWriter standardOutput = Console.Out, standardError = Console.Error;

    protected PlayerTest()
    {
        Application.persistentDataPath = Path.Combine(folder, "data");
        Application.streamingAssetsPath = folder;
        File.WriteAllText(Path.Combine(folder, "Test.json"), PUZZLE);
        Console.SetOut(log);
        Console.SetError(errors);
    }

    public void Dispose()
    {
        Console.SetOut(standardOutput);
        Console.SetError(standardError);
        Directory.Delete(folder, true);
    }

    protected static void Play(params string[] commands)
    {
        foreach (var command in commands) Player.Command(command);
    }

    protected static T Get<T>(string path) => GameObject.Find(path).GetComponent<T>();

    protected static string Line => Get<TMPro.TMP_Text>("Text Box/TextMeshPro Text").text;

    protected static void Paint(string grid, string colors)
    {
        Play("click " + grid);
        // Block i sits at x = i % 2, y = i / 2. For "BRRR", Block_0_0 gets blue, and Block_1_0,
        // Block_0_1 and Block_1_1 get red. 'R' selects swatch Paint_0 and any other letter selects
        // Paint_1, before each block click.
        for (int i = 0; i < colors.Length; i++) Play("click Paint_" + (colors[i] == 'R' ? 0 : 1), $"click {grid}/Block_{i % 2}_{i / 2}");
    }

    /// <summary>
    /// Single throws unless exactly one camera AudioSource plays a clip with this name.
    /// </summary>
    protected static AudioSource Track(string clip) => GameObject.Find("Main Camera").GetComponents<AudioSource>().Single(source => source.clip?.name == clip);
}
