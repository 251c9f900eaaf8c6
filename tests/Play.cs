using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Base of the job tests: a fresh engine and save folder per test, scenes built by the start's
/// Scenes, input given as the start gives it, and no script error allowed.
/// </summary>
public abstract class Play : IDisposable
{
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "platformer-tests", Guid.NewGuid().ToString("N"));

    // Runs after Scenes builds a scene and before its objects wake, as a scene file's settings would.
    protected Action<int> beforeWake;

    protected Play()
    {
        Restart();
    }

    // A new run of the program over the same save folder.
    protected void Restart()
    {
        Assert.Empty(Host.Errors);
        Host.Reset();
        Host.SaveFolder = saveFolder;
        Host.DataFolder = Path.Combine(saveFolder, "Assets");
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            Scenes.Build(scene.buildIndex);
            beforeWake?.Invoke(scene.buildIndex);
        };
    }

    // Loads a scene; the hub skips its title unless asked for it.
    protected void Load(int index, bool title = false)
    {
        if (index == 0 && !title)
        {
            beforeWake += i =>
            {
                if (i == 0)
                {
                    Scenes.Set(Scenes.SceneManager.GetComponent<SceneManager_Hub>(), "showTitleSequence", false);
                }
            };
        }
        Host.LoadScene(index);
        Host.Run(0.5f);
    }

    protected static void Press(string action)
    {
        Host.SetAction(action, 1f);
        Host.Step();
        Host.SetAction(action, 0f);
        Host.Step();
    }

    protected static void Hold(string action, float value, float seconds)
    {
        Host.SetAction(action, value);
        Host.Run(seconds);
        Host.SetAction(action, 0f);
        Host.Step();
    }

    protected static void Run(float seconds)
    {
        Host.Run(seconds);
    }

    protected static GameObject Player
    {
        get { return Scenes.Player; }
    }

    protected static PlayerMove Move
    {
        get { return Scenes.Player.GetComponent<PlayerMove>(); }
    }

    protected static GameManager Game
    {
        get { return GameManager.instance; }
    }

    public void Dispose()
    {
        string[] errors = Host.Errors.ToArray();
        Host.Reset();
        if (Directory.Exists(saveFolder))
        {
            Directory.Delete(saveFolder, true);
        }
        Assert.Empty(errors);
    }
}
