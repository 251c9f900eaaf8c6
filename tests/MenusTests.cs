/*
 * Drives the game's menus through simulated input and checks the UI, pause and saved-settings
 * state that results. Small helpers read the current selection, whether a named panel is active,
 * the visible text of a named label and private UI members. Nudge, Choose and OpenPauseOptions
 * build menu moves out of Hold and Press. Each test loads a scene with Load and advances time with
 * Run, and several call Restart so values read back from the save folder can be checked. The step
 * counts depend on the order of items in each panel, so reordering buttons or changing navigation
 * changes which item a given number of moves reaches.
 */
using System.IO;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Title, story, pause, options, navigation, delete save, ending, music, screenshots and quit.
public class MenusTests : Play
{
    /// <summary>
    /// The EventSystem's selected object; it is null when nothing is selected, as the resume test
    /// expects.
    /// </summary>
    static GameObject Selected => Scenes.Events.currentSelectedGameObject;

    static bool Shown(string panel) => Scenes.Panels[panel].activeInHierarchy;

    /// <summary>
    /// Returns an empty string while the text's object is inactive, so hidden text compares equal
    /// to "" whatever it still holds.
    /// </summary>
    static string Said(string text) => Scenes.Texts[text].gameObject.activeInHierarchy ? Scenes.Texts[text].text : "";

    /// <summary>
    /// Reads a named member of the UI object through Scenes.Get; used here for members such as
    /// acceptButton, keyboardEnter and inputPanel.
    /// </summary>
    static T Field<T>(string name) => Scenes.Get<T>(Scenes.UI, name);

    // One menu move: the axis for one frame, then released.
    static void Nudge(string axis, float value, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            // A hold of zero seconds sets the axis and releases it at once, so each pass counts as
            // a separate move.
            Hold(axis, value, 0f);
        }
    }

    // Moves the selection up (down when negative), presses it and waits out the panel swap.
    static void Choose(int up)
    {
        // The sign of up picks the direction and its size the number of moves: Choose(-1) makes
        // one downward move, and Choose(0) makes none but still presses Submit.
        Nudge("Vertical", up < 0 ? -1f : 1f, System.Math.Abs(up));
        Press("Submit");
        Run(0.5f);
    }

    // Pauses and opens the options, then the panel that many buttons above Close.
    static void OpenPauseOptions(int up = 0)
    {
        Press("Pause");
        // From Resume, one move down reaches Options, as the pause test's selection check shows,
        // and Submit opens it.
        Choose(-1);
        // With the default 0 the options panel stays on its first selection; the tests pass 2 for
        // Graphics and 3 for Sound.
        if (up > 0)
        {
            Choose(up);
        }
    }

    // A new run of the program over the same save folder.
    void Restart(int index, bool title = false)
    {
        // The base Restart runs first and the scene is then loaded again; title is passed on so
        // the reload can begin at the title screen.
        Restart();
        Load(index, title);
    }

    [Fact]
    public void NewGameShowsTitleStoryThenGameAndIsSaved()
    {
        // Pausing stays refused until the story has been dismissed.
        Load(0, true);
        SceneManager_Hub hub = Scenes.SceneManager.GetComponent<SceneManager_Hub>();
        Assert.True(Shown("Title"));
        Assert.False(Game.canPause);
        Run(7.5f);
        Assert.True(Shown("Title Menu"));
        Assert.Equal("Start", Selected.name);
        // Opening the next item down and cancelling back must leave Start selected after one
        // upward move.
        Choose(-1);
        Press("Cancel");
        Run(0.5f);
        Nudge("Vertical", 1f);
        Assert.Equal("Start", Selected.name);

        Press("Submit");
        // Starting runs a sequence of about twelve seconds that swaps the title crystal for the
        // broken one and shows the hub's story text with its prompt.
        Run(12f);
        Assert.False(Scenes.Get<GameObject>(hub, "titleCrystal").activeSelf);
        Assert.True(Scenes.Get<GameObject>(hub, "brokenCrystal").activeSelf);
        Assert.Equal(hub.storyText, Said("title"));
        Assert.Equal("Press Enter to begin", Said("enter"));

        // A second Submit dismisses the story, which hands back control, pausing, the main canvas
        // and the scene's music.
        Press("Submit");
        Run(2.5f);
        Assert.False(Shown("Title"));
        Assert.True(Scenes.UI.mainCanvas.activeSelf);
        Assert.Same(hub.sceneMusic, SoundManager.CurrentMusic);
        Assert.False(Move.disableControl);
        Assert.True(Game.canPause);
        // The options the title faded out show again from the pause menu.
        OpenPauseOptions();
        Assert.Equal(1f, Scenes.UI.optionsCanvas.GetComponent<CanvasGroup>().alpha);

        // On a new run over the same save the hub skips the title, because starting the game saved
        // that it was started.
        Restart(0, true);
        Assert.False(Scenes.SceneManager.GetComponent<SceneManager_Hub>().showingTitle);
        Assert.False(Shown("Title"));
    }

    [Fact]
    public void PauseFreezesPlayAndResumeGoesOnFromThere()
    {
        // Horizontal stays held through the jump so the player is moving when the game pauses.
        Load(1);
        Host.SetAction("Horizontal", 1f);
        Hold("Jump", 1f, 0.2f);
        Press("Pause");
        Host.SetAction("Horizontal", 0f);
        Vector3 stopped = Player.transform.position;
        Assert.True(Player.GetComponent<Rigidbody>().isKinematic);
        Assert.True(Game.gamePaused);
        Assert.True(Shown("Pause"));
        Assert.Equal("Resume", Selected.name);
        Assert.False(Move.enabled);

        RawImage accept = Field<RawImage>("acceptButton");
        Assert.Same(Field<Texture2D>("keyboardEnter"), accept.texture);
        Host.SetController(Rewired.ControllerType.Joystick);
        // Holding Horizontal for two seconds while paused gives the prompt time to switch to the
        // gamepad texture, and it also shows that the paused player stays in place.
        Hold("Horizontal", 1f, 2f);
        Assert.Same(Field<Texture2D>("gamepadEnter"), accept.texture);
        Nudge("Vertical", -1f);
        Assert.Equal("Options", Selected.name);
        Assert.Equal(stopped, Player.transform.position);

        // Move back up to Resume. After Submit the jump's upward velocity is still above 1, so
        // pausing held the body's motion and did not zero it.
        Nudge("Vertical", 1f);
        Press("Submit");
        Assert.False(Game.gamePaused);
        Assert.False(Shown("Pause"));
        Assert.True(Move.enabled);
        Assert.True(Player.GetComponent<Rigidbody>().velocity.y > 1f);
        Run(0.1f);
        Assert.True(Player.transform.position.y > stopped.y);
    }

    [Fact]
    public void SoundSlidersSetVolumesKeptForTheNextStart()
    {
        Load(2);
        OpenPauseOptions(3);
        Nudge("Vertical", 1f, 2);
        Assert.Equal("Music Volume", Selected.name);
        Nudge("Horizontal", -1f, 3);
        Nudge("Vertical", -1f);
        Nudge("Horizontal", -1f);
        // Both the stored level and the playing music source are checked, so moving the slider
        // applies the change at once.
        Assert.Equal(0.7f, SoundManager.GetVolumeMusic(), 3);
        Assert.Equal(0.7f, SoundManager.MusicSourceVolume, 3);
        Assert.Equal(0.9f, SoundManager.GetVolumeSFX(), 3);

        // The restart reads both levels back from the save, and the Sound slider opens on the
        // stored music value.
        Restart(1);
        Assert.Equal(0.7f, SoundManager.GetVolumeMusic(), 3);
        Assert.Equal(0.9f, SoundManager.GetVolumeSFX(), 3);
        OpenPauseOptions(3);
        Assert.Equal(0.7f, Scenes.Panels["Sound"].GetComponentInChildren<Slider>().value, 3);
    }

    [Fact]
    public void GraphicsApplySetsAndSavesResolutionAndFullscreen()
    {
        Load(0, true);
        Run(7.5f);
        Choose(-1);
        Choose(2);
        // Three upward moves reach the resolution choice, which opens on the current 2560 x 1440.
        // Two left steps go two entries down the list, to 1600 x 900.
        Nudge("Vertical", 1f, 3);
        Assert.Equal("2560 x 1440", Said("resolution"));
        Nudge("Horizontal", -1f, 2);
        Assert.Equal("1600 x 900", Said("resolution"));
        // The first Submit, one move down, clears fullscreen. The second, one more move down,
        // applies. Applying closes the panel and returns the selection to the Graphics button.
        Nudge("Vertical", -1f);
        Press("Submit");
        Nudge("Vertical", -1f);
        Press("Submit");
        Assert.Equal(1600, Screen.width);
        Assert.False(Screen.fullScreen);
        Run(0.5f);
        Assert.Equal("Graphics", Selected.name);
        Assert.False(Shown("Graphics"));

        Restart(1);
        Assert.Equal(900, Screen.height);
        Assert.False(Screen.fullScreen);
        Assert.False(Scenes.UI.fullscreenToggle.isOn);
        OpenPauseOptions(2);
        Assert.Equal("1600 x 900", Said("resolution"));

        // A saved choice past this display's list starts on its last resolution.
        ES2.Save(9, "Firewing64Settings.sav?tag=ResolutionSelected");
        // After the restart the width is 2560, the same entry the resolution list opened on at the
        // start of this test.
        Restart(1);
        Assert.Equal(2560, Screen.width);
    }

    [Fact]
    public void CancelWalksBackOnePanelAtATimeFromTheInputMap()
    {
        Load(3);
        OpenPauseOptions();
        // One upward move in Options reaches Input, and Submit opens the control mapper.
        Nudge("Vertical", 1f);
        Press("Submit");
        ControlMapper mapper = Field<GameObject>("inputPanel").GetComponent<ControlMapper>();
        Assert.True(mapper.isOpen);
        // The first Cancel lands on the Input panel's back button rather than leaving the panel.
        Press("Cancel");
        Run(0.5f);
        Assert.True(Shown("Input"));
        Assert.Equal("Back From Input", Selected.name);

        // Two more Cancels close the mapper and the Input panel, returning to Options with the
        // Input button selected.
        Press("Cancel");
        Press("Cancel");
        Run(0.5f);
        Assert.False(mapper.isOpen);
        Assert.False(Shown("Input"));
        Assert.True(Shown("Options"));
        Assert.Equal("Input", Selected.name);

        // Cancel from Options returns to the pause menu and hides the options canvas while the
        // game stays paused. A final Cancel resumes play.
        Press("Cancel");
        Run(0.5f);
        Assert.True(Shown("Pause"));
        Assert.False(Scenes.UI.optionsCanvas.activeSelf);
        Assert.Equal("Options", Selected.name);
        Assert.True(Game.gamePaused);

        Press("Cancel");
        Assert.False(Game.gamePaused);
        Assert.False(Shown("Pause"));
    }

    [Theory]
    [InlineData("Cancel")]
    [InlineData("Back")]
    public void LeavingGraphicsWithoutApplyRevertsTheChoice(string way)
    {
        Load(1);
        OpenPauseOptions(2);
        // This is the apply test's route with one left step, 2560 x 1440 to 1920 x 1080, followed
        // by Submit on fullscreen.
        Nudge("Vertical", 1f, 3);
        Nudge("Horizontal", -1f);
        Nudge("Vertical", -1f);
        Press("Submit");
        Assert.Equal("1920 x 1080", Said("resolution"));
        Assert.False(Game.tempRunInFullscreen);
        // For Back, two more moves down pass Apply to reach the back button, and Submit presses
        // it. For Cancel no move is made and Cancel is pressed.
        Nudge("Vertical", -1f, way == "Back" ? 2 : 0);
        Press(way == "Back" ? "Submit" : "Cancel");
        Run(0.5f);
        // Either way, the applied 2560-wide fullscreen mode and its toggle are restored.
        Assert.Equal(2560, Screen.width);
        Assert.True(Screen.fullScreen);
        Assert.True(Scenes.UI.fullscreenToggle.isOn);

        // Reopening Graphics shows the applied resolution again, and one left step still gives
        // 1920 x 1080, so the list position was reset as well.
        Press("Submit");
        Run(0.5f);
        Assert.Equal("2560 x 1440", Said("resolution"));
        Nudge("Vertical", 1f, 3);
        Nudge("Horizontal", -1f);
        Assert.Equal("1920 x 1080", Said("resolution"));
    }

    [Fact]
    public void MenuMovesFollowNavigationAndHighlightTheSelection()
    {
        Load(1);
        OpenPauseOptions(3);
        Nudge("Vertical", 1f);
        Assert.Equal("Effects Volume", Selected.name);
        // Label reads each item's Selected animator flag, so the highlight follows the selection:
        // the new item's flag is on and the other's is off.
        Assert.True(Label("Effects Volume Label"));
        Assert.False(Label("Music Volume Label"));
        Nudge("Vertical", 1f, 2);
        Assert.Equal("Music Volume", Selected.name);
        Assert.True(Label("Music Volume Label"));

        Nudge("Vertical", -1f, 2);
        // A right move goes to Back From Sound. Pressing it returns to Options with Sound both
        // selected and highlighted.
        Nudge("Horizontal", 1f);
        Assert.Equal("Back From Sound", Selected.name);
        Assert.True(Label("Back From Sound Label"));
        Press("Submit");
        Run(0.5f);
        Assert.Equal("Sound", Selected.name);
        Assert.True(Label("Sound Label"));
    }

    /// <summary>
    /// Searches every Animator under the main camera, inactive ones included because of the true
    /// argument, and returns the flag of the first one with that name. An unknown name throws
    /// instead of returning false.
    /// </summary>
    static bool Label(string name)
    {
        foreach (Animator animator in Scenes.MainCamera.GetComponentsInChildren<Animator>(true))
        {
            if (animator.name == name)
            {
                return animator.GetBool("Selected");
            }
        }
        throw new System.ArgumentException(name);
    }

    [Fact]
    public void DeleteSaveRemovesSlotSavesAndKeepsSettings()
    {
        // One collected crystal and a music level of 0.4 let the test tell slot data apart from
        // settings after the delete.
        Load(1);
        Scenes.Crystal("Crystal", Player.transform.position);
        Run(0.5f);
        Assert.Equal(1, Game.currentCrystals);
        Game.musicLevel = 0.4f;
        Game.SaveVolumeLevels();

        Restart(0, true);
        Assert.Equal(1, Game.currentCrystals);
        Run(7.5f);
        // From Start, two moves down reach Delete Save.
        Nudge("Vertical", -1f, 2);
        Assert.Equal("Delete Save", Selected.name);
        Press("Submit");
        // The notice shows at once and is hidden within four seconds, after which Said returns "".
        Assert.Equal("Successfully deleted the save file", Said("notice"));
        Run(4f);
        Assert.Equal("", Said("notice"));

        // The next run starts with no crystals, but the music level is still 0.4.
        Restart(1);
        Assert.Equal(0, Game.currentCrystals);
        Assert.Equal(0.4f, SoundManager.GetVolumeMusic(), 3);
    }

    [Fact]
    public void GameCompletePlaysTheEndingAndSubmitRestartsTheHub()
    {
        Load(0);
        SceneManager_Hub hub = Scenes.SceneManager.GetComponent<SceneManager_Hub>();
        // As the memory game's win does before the ending.
        Game.canPause = false;
        // CallGameComplete hides the main canvas and puts the camera on the final path. Five
        // seconds later the final crystal has replaced the broken one and the title panel shows.
        hub.CallGameComplete();
        Run(1f);
        Assert.False(Scenes.UI.mainCanvas.activeSelf);
        Assert.True(Scenes.MainCamera.GetComponent<CameraFollow>().camOnPath);
        Assert.True(Scenes.Get<CameraPathAnimator>(hub, "finalSequencePath").isPlaying);
        Run(5f);
        Assert.True(Scenes.Get<GameObject>(hub, "finalCrystal").activeSelf);
        Assert.False(Scenes.Get<GameObject>(hub, "finalBrokenCrystal").activeSelf);
        Assert.True(Shown("Title"));
        // Submit starts the ending text, which is in place with the restart prompt after ten
        // seconds.
        Press("Submit");
        Run(10f);
        Assert.Equal(hub.gameCompleteText, Said("title"));
        Assert.Equal("Press Enter to restart", Said("enter"));

        Press("Submit");
        Run(0.5f);
        // A destroyed Unity object compares false, so this checks that reloading scene 0 destroyed
        // the old hub manager.
        Assert.False(hub);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.True(Scenes.UI.mainCanvas.activeSelf);
        Assert.False(Shown("Title"));
        // Pause works again afterwards, so the reload restored the canPause that the test set to
        // false.
        Press("Pause");
        Assert.True(Game.gamePaused && Shown("Pause"));
    }

    [Fact]
    public void SceneMusicStartsAndAJingleLowersItUntilItEnds()
    {
        Load(1);
        Assert.Same(Scenes.SceneManager.GetComponent<SceneManager_One>().sceneMusic, SoundManager.CurrentMusic);
        Assert.Equal(1f, SoundManager.MusicSourceVolume);

        Scenes.Crystal("Crystal", Player.transform.position);
        Run(0.5f);
        // Collecting a crystal lowers music to 0.3, both as stored and on the source, and within
        // two more seconds both are back at 1.
        Assert.Equal(0.3f, SoundManager.GetVolumeMusic(), 3);
        Assert.Equal(0.3f, SoundManager.MusicSourceVolume, 3);
        Run(2f);
        Assert.Equal(1f, SoundManager.GetVolumeMusic());
        Assert.Equal(1f, SoundManager.MusicSourceVolume);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void F8WritesAScreenshotOnlyWithDebugFunctions(bool allowed)
    {
        // The flag is set in a beforeWake handler, so it is in place before the scene's objects
        // wake.
        beforeWake += i => Scenes.MainCamera.GetComponent<CameraFollow>().allowDebugFunctions = allowed;
        Load(2);
        Host.PressKey(KeyCode.F8);
        Run(0.1f);
        string folder = Path.Combine(saveFolder, "screenshots");
        Assert.Equal(allowed, Scenes.MainCamera.GetComponent<Showcase_HDScreenshots>().enabled);
        // Without debug functions the screenshot component is disabled and F8 creates no
        // screenshots folder under the save folder.
        Assert.Equal(allowed, Directory.Exists(folder));
        if (allowed)
        {
            // Exactly one Screen_*.png must exist, and its first four bytes must match a fixed
            // header.
            byte[] png = File.ReadAllBytes(Assert.Single(Directory.GetFiles(folder, "Screen_*.png")));
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[..4]);
        }
    }

    [Fact]
    public void TitleQuitEndsTheProgram()
    {
        bool quit = false;
        // The quitting event sets the flag, so it shows that choosing Quit ended the program.
        // Three moves down from Start reach Quit.
        Application.quitting += () => quit = true;
        Load(0, true);
        Run(7.5f);
        Nudge("Vertical", -1f, 3);
        Assert.Equal("Quit", Selected.name);
        Assert.False(quit);
        Press("Submit");
        Assert.True(quit);
    }

    [Theory]
    [InlineData("Pause")]
    [InlineData("Cancel")]
    public void EachWayToResumeGivesPlayBack(string action)
    {
        Load(3);
        Press("Pause");
        // Both ways of resuming clear the selection, re-enable movement and make the body
        // non-kinematic. Half a second of forward input then carries the player past z = 1.
        Press(action);
        Assert.False(Game.gamePaused);
        Assert.False(Shown("Pause"));
        Assert.Null(Selected);
        Assert.True(Move.enabled);
        Assert.False(Player.GetComponent<Rigidbody>().isKinematic);
        Hold("Vertical", 1f, 0.5f);
        Assert.True(Player.transform.position.z > 1f);
    }

    [Fact]
    public void PauseIsRefusedWhileTitleSignOrOptionsHoldIt()
    {
        Load(0, true);
        // Pause is ignored while the title shows.
        Press("Pause");
        Assert.False(Game.gamePaused);

        Restart(1);
        // A blank 8 by 8 texture is enough to show a sign. Pause is refused until Jump dismisses
        // the sign.
        Scenes.UI.ShowSign(new Texture2D(8, 8));
        Run(0.5f);
        Press("Pause");
        Assert.False(Game.gamePaused);
        Press("Jump");
        Run(0.5f);
        Assert.False(Game.showingSign);
        Press("Pause");
        Assert.True(Game.gamePaused);

        // With Options open, two Pause presses neither resume the game nor close Options.
        Nudge("Vertical", -1f);
        Press("Submit");
        Press("Pause");
        Run(0.5f);
        Press("Pause");
        Assert.True(Game.gamePaused);
        Assert.True(Shown("Options"));
    }
}
