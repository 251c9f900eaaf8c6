/*
 * Runs the whole program from Program.Main for a given scene, feeding a scripted input through
 * stdin and keeping only the status lines that begin with "t=". One test walks from the title menu
 * through the story screen into player control. The other checks that in levels 1 to 3 the player
 * starts grounded, walks, jumps and lands. Each test instance saves into its own temporary folder,
 * which Dispose deletes after resetting the host.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : IDisposable
{
    /// <summary>
    /// A fresh GUID per instance keeps parallel or repeated tests from sharing saved files.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "platformer-tests", Guid.NewGuid().ToString("N"));

    string Start(string scene, string input)
    {
        Host.Reset();
        Host.SaveFolder = folder;
        // The real console streams are kept and restored in the finally block, so a throwing Main
        // cannot leave later tests reading the script or writing into this buffer.
        TextReader stdin = Console.In;
        TextWriter stdout = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        try
        {
            Program.Main(new[] { scene });
        }
        finally
        {
            Console.SetIn(stdin);
            Console.SetOut(stdout);
        }
        // Only the "t=" status lines are kept, so indexes into the result count status lines and
        // not other output.
        return string.Join("\n", Array.FindAll(output.ToString().Split('\n'), l => l.StartsWith("t=")));
    }

    [Fact]
    public void NewGameShowsTitleThenStoryThenControl()
    {
        // The script waits on the title, submits Start, waits through the story, submits again,
        // then holds Horizontal at 1 for one second.
        string[] lines = Start("0", "wait 8\nSubmit\nwait 15\nSubmit\nwait 3\nHorizontal=1 1\n").Trim().Split('\n');

        Assert.Contains("selected=Start shown=Title,Title Menu", lines[1]);
        Assert.Contains("title=\"The crystal", lines[3]);
        Assert.Contains("enter=\"Press Enter to begin\"", lines[3]);
        Assert.DoesNotContain("shown=Title", lines[5]);
        // After the Horizontal hold the player position must differ from the line before, which
        // proves control was handed over.
        Assert.NotEqual(Position(lines[5]), Position(lines[6]));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData("1")]
    [InlineData("2")]
    [InlineData("3")]
    public void LevelPlayerWalksAndJumps(string scene)
    {
        string[] lines = Start(scene, "wait 1\nVertical=1 1\nJump=1 0.3\nwait 0.2\nwait 3\n").Trim().Split('\n');

        Assert.Equal("0.00, 1.00, 0.00", Position(lines[1]));
        // Holding Vertical for a second must carry the player more than 3 units along z, in either
        // direction.
        Assert.True(Math.Abs(float.Parse(Position(lines[2]).Split(", ")[2])) > 3f);
        Assert.True(float.Parse(Position(lines[4]).Split(", ")[1]) > 2f);
        // By the last line, after three more seconds, the jump has ended and the player is back at
        // height 1.
        Assert.Equal("1.00", Position(lines[5]).Split(", ")[1]);
        Assert.Empty(Host.Errors);
    }

    static string Position(string status)
    {
        // Takes the text between " player=(" and the next ")", for example "0.00, 1.00, 0.00".
        return status.Split(" player=(")[1].Split(')')[0];
    }

    public void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }
}
