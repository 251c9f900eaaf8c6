/*
 * Runs the puzzles and level links of the four scenes — lights out, snowman, sphinx paws, the hub
 * memory game, portals, teleports, platforms, launcher, goal and ambient zones — by walking the
 * player with the stick through WalkTo and pressing Attack at prompts. Scenes builders place the
 * fixtures at known spots. The tests then assert on scene manager fields, crystals, camera state,
 * RenderSettings and the active build index. MemoryGame, Watch and Step share the hub setup:
 * MemoryGame brings the player into the game and places crystals, Watch reads the lit buttons
 * frame by frame, and Step walks onto a chosen button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PuzzlesTests : Play
{
    // Walks there with the stick (camera facing +z) unless control is taken, then stands still.
    static void WalkTo(float x, float z)
    {
        // Walks for at most 600 frames (10 s). It stops within 0.2 of the target on x and z only,
        // or once disableControl is set, so a puzzle that takes over the player ends the walk
        // where that happens.
        for (int i = 0; i < 600; i++)
        {
            Vector3 d = new Vector3(x, 1f, z) - Player.transform.position;
            if (new Vector2(d.x, d.z).magnitude < 0.2f || Move.disableControl)
            {
                break;
            }
            // The stick is the remaining distance clamped to ±1, so the player eases off in the
            // last unit; for example, 0.5 left in x gives Horizontal 0.5.
            Host.SetAction("Horizontal", Mathf.Clamp(d.x, -1f, 1f));
            Host.SetAction("Vertical", Mathf.Clamp(d.z, -1f, 1f));
            Host.Step();
        }
        Host.SetAction("Horizontal", 0f);
        Host.SetAction("Vertical", 0f);
        // Inputs are cleared and 0.3 s is run, so the player comes to rest before the caller
        // asserts.
        Run(0.3f);
    }

    // The buttons the memory game lights for this round, in order, as the player sees them.
    static List<int> Watch(FireSaysController game)
    {
        FireSaysButton[] buttons = Scenes.Get<FireSaysButton[]>(game, "buttons");
        // Lit buttons are recognised by comparison with the first button's lit material.
        Material lit = Scenes.Get<Material>(buttons[0], "litMaterial");
        List<int> shown = new List<int>();
        int last = -1;
        // Runs until the first button lights and then while showingSequence holds, for at most 900
        // frames (15 s). A button lit over several frames is recorded once. The same button shown
        // twice in a row counts twice only if an unlit frame, which sets on to -1, comes between.
        for (int i = 0; i < 900 && (shown.Count == 0 || game.showingSequence); i++)
        {
            Host.Step();
            int on = Array.FindIndex(buttons, b => b.GetComponent<Renderer>().material == lit);
            if (on >= 0 && on != last)
            {
                shown.Add(on);
            }
            last = on;
        }
        return shown;
    }

    static void Step(FireSaysController game, int button)
    {
        // Walks onto the chosen button's x and z.
        Vector3 at = Scenes.Get<FireSaysButton[]>(game, "buttons")[button].transform.position;
        WalkTo(at.x, at.z);
    }

    // The crystals the four scenes offer: the hub's, both traders', the kart race's, the windmill's,
    // lights out's, the snowman's, the footrace's and the sphinx paws'.
    const int Offered = 9;

    // The hub's three-round memory game at (35, 0, 35), the player in its middle, started when
    // every crystal offered is placed.
    FireSaysController MemoryGame(int crystals)
    {
        Load(0);
        // The crystal count is set after the hub has woken, just before the game is used.
        Game.currentCrystals = crystals;
        FireSaysController game = UnityEngine.Object.FindObjectOfType<FireSaysController>();
        // The player starts 10 units short of the game's middle on z and walks in, reaching its
        // prompt area.
        Player.transform.position = new Vector3(35f, 1f, 25f);
        WalkTo(35f, 35f);
        // With every offered crystal, the first Attack places them and the second, 1.1 s later,
        // starts round one. With fewer, the caller drives the prompts itself.
        if (crystals == Offered)
        {
            Press("Attack");
            Run(1.1f);
            Press("Attack");
        }
        return game;
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // Allows 0.1 units and prints the actual position when the check fails.
        Assert.True(Vector3.Distance(expected, actual) < 0.1f, actual.ToString());
    }

    static bool[] Lit(ButtonPress_LightsOut[] buttons)
    {
        // Copies the lit states, so snapshots taken at different times can be compared.
        return Array.ConvertAll(buttons, b => b.lit);
    }

    static GameObject Two(string field)
    {
        // Reads a GameObject field of level two's scene manager by name.
        return Scenes.Get<GameObject>(Scenes.SceneManager.GetComponent<SceneManager_Two>(), field);
    }

    [Fact]
    public void LightsOutSolvedShowsItsCrystalOnce()
    {
        Load(2);
        ButtonPress_LightsOut[] buttons = Scenes.LightsOut(new Vector3(0f, 0f, 4f), new Vector3(4f, 0f, 0f), true, true);
        WalkTo(0f, 4f);
        // Stepping onto the first of the two lit buttons must unlight both and solve the puzzle.
        // Pausing stays off during the reveal and comes back once the crystal shows, 1 s later.
        Assert.Equal(new[] { false, false }, Lit(buttons));
        Assert.False(Game.canPause);
        Run(1f);
        Assert.True(Two("lightsOutCrystal").activeSelf);
        Assert.True(Game.canPause);

        WalkTo(0f, 0f);
        WalkTo(0f, 4f);
        WalkTo(0f, 0f);
        WalkTo(4f, 0f);
        WalkTo(4f, 4f);
        // Walking over the buttons again ends with both unlit a second time, yet canPause stays
        // true, so the reveal does not run again.
        Assert.Equal(new[] { false, false }, Lit(buttons));
        Assert.True(Game.canPause);
    }

    [Fact]
    public void LightsOutResetRestoresTheStartingButtons()
    {
        // The placed buttons and reset area: the footrace NPC placed after them answers Attack in
        // any dialog area that updates after it.
        Load(2);
        ButtonPress_LightsOut[] buttons = Scenes.Get<ButtonPress_LightsOut[]>(Scenes.SceneManager.GetComponent<SceneManager_Two>(), "lightsOutButtons");
        bool[] start = Lit(buttons);
        // Walking to (18, 6) steps on the scene's own buttons and must change the pattern.
        WalkTo(18f, 6f);
        Assert.NotEqual(start, Lit(buttons));

        WalkTo(28f, -6f);
        Assert.Equal("Press 'Attack' to reset the lights", Scenes.Prompt.text);
        // Attack in the reset area takes control, restores the starting pattern within 0.3 s and
        // gives control back by 0.6 s. The prompt stays up because the player is still in the
        // area.
        Press("Attack");
        Assert.True(Move.disableControl);
        Run(0.3f);
        Assert.Equal(start, Lit(buttons));
        Run(0.3f);
        Assert.False(Move.disableControl);
        Assert.True(Scenes.Prompt.gameObject.activeSelf);
    }

    [Fact]
    public void SnowballPushedToItsBaseBuildsTheSnowman()
    {
        Load(2);
        SnowmanBase ball = Scenes.Snowball(new Vector3(-2.5f, 0.75f, 0f));
        SnowmanBaseTrigger spot = Scenes.SnowmanSpot(new Vector3(-5.5f, 1f, 0f), new Vector3(-8f, 1f, 0f));
        GameObject crystal = Two("snowmanCrystal");
        CameraFollow cam = Scenes.MainCamera.GetComponent<CameraFollow>();

        // Holding -x for 4 s pushes the ball from x -2.5 into its base trigger at -5.5. The puzzle
        // then takes control and the camera.
        Hold("Horizontal", -1f, 4f);
        Assert.True(Move.disableControl);
        Assert.True(cam.camPositionOverride);
        Run(2f);
        Assert.True(crystal.activeSelf);
        // The ball must snap to the finish at (-8, 1, 0), with the snowman pieces stacked 1.5
        // above it at y 2.5.
        Assert.Equal(new Vector3(-8f, 1f, 0f), ball.transform.position);
        Assert.Equal(new Vector3(-8f, 2.5f, 0f), Scenes.Get<GameObject>(spot, "pieces").transform.position);
        Run(2f);
        Assert.False(Move.disableControl);
        Assert.False(cam.camPositionOverride);
    }

    [Fact]
    public void KillzoneSendsTheSnowballBackToItsStart()
    {
        Load(2);
        SnowmanBase ball = Scenes.Snowball(new Vector3(-2.5f, 0.75f, 0f));
        Scenes.Trigger<Killzone>("Killzone", new Vector3(-4.5f, 0.5f, 0f), new Vector3(1f, 1f, 4f));
        Host.SetAction("Horizontal", -1f);
        float x = -2.5f;
        // Follows the ball while its x keeps falling or holds, for at most 300 frames. The frame
        // its x jumps back up ends the loop, leaving x as the last position before the reset. The
        // killzone spans x -5 to -4, so x below -3 shows the ball got close.
        for (int i = 0; i < 300 && ball.transform.position.x <= x; i++)
        {
            x = ball.transform.position.x;
            Host.Step();
        }
        Host.SetAction("Horizontal", 0f);

        Assert.True(x < -3f);
        Assert.Equal(new Vector3(-2.5f, 0.75f, 0f), ball.transform.position);
        Assert.Equal(Vector3.zero, ball.GetComponent<Rigidbody>().velocity);
        Assert.False(Player.GetComponent<Health>().dead);
    }

    [Fact]
    public void BreakingTheLastSphinxPawShowsItsCrystal()
    {
        Load(3);
        SceneManager_Three three = Scenes.SceneManager.GetComponent<SceneManager_Three>();
        // The count is preset to 3, so breaking the 1-health stone placed here makes 4, the count
        // at which the crystal shows.
        three.pawsDestroyed = 3;
        Scenes.SphinxPawStone(new Vector3(0f, 0.5f, 3f), 1);

        WalkTo(0f, 1.5f);
        Press("Attack");
        Run(0.1f);
        Assert.Equal(4, three.pawsDestroyed);
        Assert.True(Move.disableControl);
        Run(0.6f);
        Assert.True(three.sphinxCrystal.activeSelf);
        Run(3f);
        Assert.False(Move.disableControl);
        Assert.True(Game.canPause);
    }

    [Fact]
    public void GroundPoundBreaksAPawAtOnceAndCountsIt()
    {
        Load(3);
        SceneManager_Three three = Scenes.SceneManager.GetComponent<SceneManager_Three>();
        Health stone = Scenes.SphinxPawStone(new Vector3(0f, 0.5f, 3f), 5);
        // Dropped from y 4 above a 5-health stone, a ground pound must destroy it at once and
        // count 1. The crystal stays hidden at that count.
        Player.transform.position = new Vector3(0f, 4f, 3f);
        Run(0.1f);
        Press("Attack");
        Press("Attack");
        Run(1.5f);
        Assert.False(stone);
        Assert.Equal(1, three.pawsDestroyed);
        Assert.Null(UnityEngine.Object.FindObjectOfType<SphinxPaw>());
        Assert.False(three.sphinxCrystal.activeSelf);
    }

    [Fact]
    public void MemoryGameRepeatedRightCompletesTheGame()
    {
        FireSaysController game = MemoryGame(Offered);
        foreach (int round in new[] { 1, 2, 3 })
        {
            // Each round must show as many buttons as its number. Stepping on them in order and
            // returning to the middle starts the next round.
            List<int> shown = Watch(game);
            Assert.Equal(round, shown.Count);
            shown.ForEach(b => Step(game, b));
            WalkTo(35f, 35f);
        }
        Assert.False(Scenes.Panels["Title"].activeInHierarchy);
        // After the third round, the title panel must appear within 8 s while control stays taken.
        Run(8f);
        Assert.True(Scenes.Panels["Title"].activeInHierarchy);
        Assert.True(Move.disableControl);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void MemoryGameWrongButtonOrTimeUpHurtsAndStartsOver(bool wrongButton)
    {
        FireSaysController game = MemoryGame(Offered);
        int shown = Watch(game)[0];
        if (wrongButton)
        {
            // The next button round the four, so a shown 3 steps on 0. The other case waits 3.1 s
            // without moving, which must run out the time.
            Step(game, (shown + 1) % 4);
        }
        else
        {
            Run(3.1f);
        }
        // Either failure must cost one of 3 health. The camera is released within 3.5 s, and back
        // in the middle the begin prompt restarts at round one, with a single button shown.
        Assert.Equal(2, Player.GetComponent<Health>().currentHealth);
        Run(3.5f);
        Assert.False(Scenes.MainCamera.GetComponent<CameraFollow>().camPositionOverride);

        WalkTo(35f, 35f);
        Assert.Equal("Press 'Attack' to begin", Scenes.Prompt.text);
        Press("Attack");
        Assert.Single(Watch(game));
    }

    [Fact]
    public void MemoryGamePlacesOnlyTheCollectedCrystals()
    {
        FireSaysController game = MemoryGame(1);
        GameObject[] slots = Scenes.Get<GameObject[]>(game, "emptyCrystals");
        Material filled = Scenes.Get<Material>(game, "filledCrystalMat");
        Func<bool[]> placed = () => Array.ConvertAll(slots, c => c.GetComponent<Renderer>().material == filled);
        // With one crystal, the first Attack must fill only slot 0. The second must leave the
        // placing prompt up and start no sequence.
        Press("Attack");
        Run(1.1f);
        Assert.True(placed()[0]);
        Assert.Single(placed(), true);
        Press("Attack");
        Run(1.1f);
        Assert.Equal("Press 'Attack' to place the Crystals", Scenes.Prompt.text);
        Assert.False(game.showingSequence);

        // Raising the count to every crystal lets the next Attack fill all slots and offer the
        // begin prompt.
        Game.currentCrystals = Offered;
        Press("Attack");
        Run(1.1f);
        Assert.DoesNotContain(false, placed());
        Assert.Equal("Press 'Attack' to begin", Scenes.Prompt.text);
    }

    [Fact]
    public void PortalLoadsItsLevelAndTheHubTakesThePlayerBackToItsExit()
    {
        Load(0);
        // Level two holds a manager of its own: the one kept from the hub stays, with its coins.
        beforeWake = i =>
        {
            // Assigning replaces the handler Load(0) added, so hub loads after this point run
            // without the hook that turns off the title sequence.
            if (i == 2)
            {
                UnityEngine.Object.Instantiate(Scenes.SceneManager.GetComponent<SceneManager_Two>().gameManagerPrefab);
            }
        };
        Game.currentCoins = 4;
        Scenes.Portal(new Vector3(0f, 1f, 3f), 2);
        // Walks into the portal. The scene must still be the hub 2.6 s after entering and level
        // two by 3.6 s, with one GameManager still holding the 4 coins.
        Hold("Vertical", 1f, 0.6f);
        Run(2f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Run(1f);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(GameManager.activeScene.LevelTwo, Game.level);
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(GameManager)));
        Assert.Equal(4, Game.currentCoins);
        beforeWake = null;

        Scenes.Portal(new Vector3(0f, 1f, 3f), 0);
        Hold("Vertical", 1f, 0.6f);
        Run(3f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(GameManager.activeScene.MainHub, Game.level);
        // Returning by portal must put the player at the hub's exit for level two.
        Assert.Equal(Scenes.Get<Transform>(Scenes.SceneManager.GetComponent<SceneManager_Hub>(), "sceneTwoTransform").position, Player.transform.position);

        // Level one's own portal, placed by the start.
        Load(1);
        // Three seconds of Vertical carries the player to level one's portal, and the hub must
        // place it at level one's exit.
        Hold("Vertical", 1f, 3f);
        Run(3f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(Scenes.Get<Transform>(Scenes.SceneManager.GetComponent<SceneManager_Hub>(), "sceneOneTransform").position, Player.transform.position);
    }

    [Fact]
    public void TeleportSwitchesToTheSidescrollerAndBackBehindTheTransition()
    {
        Load(3);
        CameraFollow cam = Scenes.MainCamera.GetComponent<CameraFollow>();
        Vector3 offset = cam.targetOffset;
        // The first teleport leads into sidescroller mode at 0.5 ambient; the second, at x 14,
        // leads back out at ambient 1.
        Scenes.Teleport(new Vector3(0f, 1f, 3f), new Vector3(10f, 1f, 0f), true, 0.5f);
        Scenes.Teleport(new Vector3(14f, 1f, 0f), new Vector3(0f, 1f, -6f), false, 1f);
        WalkTo(0f, 3f);
        Assert.True(Move.disableControl);
        Run(0.3f);
        Near(new Vector3(10f, 1f, 0f), Player.transform.position);
        // The sidescroller offset, a respawn point 5 above the destination and the dimmer light
        // must all be set within 0.3 s. Vertical input must then leave z at 0.
        Assert.Equal(new Vector3(0f, 6f, -12f), cam.targetOffset);
        Assert.Equal(new Vector3(10f, 6f, 0f), Player.GetComponent<Health>().respawnPos);
        Assert.Equal(0.5f, RenderSettings.ambientIntensity);
        Run(0.3f);
        Hold("Vertical", 1f, 0.5f);
        Assert.Equal(0f, Player.transform.position.z);

        WalkTo(14f, 0f);
        Run(1f);
        Near(new Vector3(0f, 1f, -6f), Player.transform.position);
        Assert.Equal(offset, cam.targetOffset);
        Assert.Equal(1f, RenderSettings.ambientIntensity);
        // After leaving, walking toward z -9 must move z freely again.
        WalkTo(0f, -9f);
        Assert.True(Player.transform.position.z < -8f);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PlatformRidesItsPathAndOnlyTheFinalOneReturns(bool final)
    {
        Load(3);
        PlatformTransport platform = Scenes.Platform(new Vector3(0f, 0f, 4f), new Vector3(0f, 0f, 14f), final);
        // The platform runs from z 4 to 14. Attack at its prompt must take control and put the
        // camera on the path within 2 s. By 5 s the player must be at the far end, unparented,
        // with its respawn point 4 above.
        WalkTo(0f, 4f);
        Assert.Equal("Press 'Attack' to start the platform", Scenes.Prompt.text);
        Press("Attack");
        Run(2f);
        Assert.True(Move.disableControl);
        Assert.True(Scenes.MainCamera.GetComponent<CameraFollow>().camOnPath);
        Run(3f);
        Near(new Vector3(0f, 1f, 14f), Player.transform.position);
        Assert.Null(Player.transform.parent);
        Assert.False(Scenes.MainCamera.GetComponent<CameraFollow>().camOnPath);
        Near(new Vector3(0f, 5f, 14f), Player.GetComponent<Health>().respawnPos);

        WalkTo(0f, 18f);
        Assert.Equal(0.8f, RenderSettings.ambientIntensity);
        float low = 0f;
        // Tracks the lowest height over 330 frames (5.5 s). The final platform must dip to -3 and
        // come back to z 4; any other stays at the far end at y 0.
        for (int i = 0; i < 330; i++)
        {
            Host.Step();
            low = Mathf.Min(low, platform.transform.position.y);
        }
        Assert.Equal(final ? -3f : 0f, low, 0.1f);
        Vector3 at = platform.transform.position;
        Near(new Vector3(0f, 0f, final ? 4f : 14f), at);
        WalkTo(at.x, at.z);
        Press("Attack");
        Run(0.5f);
        // Attack on the platform again must take control only on the final one.
        Assert.Equal(final, Move.disableControl);
    }

    [Fact]
    public void LauncherFiresThePlayerTowardItsIsland()
    {
        Load(3);
        Scenes.Launcher(new Vector3(0f, 1f, 3f), new Vector3(0f, 31f, 43f));
        WalkTo(0f, 3f);
        Assert.Equal("Press 'Attack' to fire off", Scenes.Prompt.text);
        // Facing away from the island's axis, the player still flies toward it.
        Player.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
        Press("Attack");
        Near(new Vector3(0f, 1f, 3f), Player.transform.position);
        // Firing leaves the player at the pad for that frame and sets the near clip to 2. Control
        // comes back, with the starting near clip, within 10.3 s.
        Assert.Equal(2f, Camera.main.nearClipPlane);
        Run(1f);
        Assert.True(Player.transform.position.y > 31f);
        Assert.True(Player.transform.position.z > 4f);
        Assert.InRange(Player.transform.position.x, -0.1f, 0.1f);
        Assert.True(Move.disableControl);
        Run(9.3f);
        Assert.False(Move.disableControl);
        Assert.Equal(Game.startingNearClipPlane, Camera.main.nearClipPlane);
    }

    [Fact]
    public void GoalLiftsAndLoadsTheNextLevelOnceStayedIn()
    {
        Load(3);
        Scenes.GoalZone(new Vector3(0f, 1f, 3f), 2);
        WalkTo(0f, 3f);
        Run(0.7f);
        // Walking out after 0.7 s and back in breaks the stay. Back inside, the player is lifted
        // above 1.1 within 1.2 s while the scene is still three, and level two is active 0.8 s
        // later.
        WalkTo(0f, -2f);
        WalkTo(0f, 3f);
        Run(1.2f);
        Assert.True(Player.transform.position.y > 1.1f);
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Run(0.8f);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void AmbientLightZoneDimsInsideAndCameraCullsByLayer()
    {
        Load(3);
        Scenes.AmbientZone(new Vector3(0f, 1f, 4f), new Vector3(4f, 4f, 4f), 0.3f);
        float[] cull = Camera.main.layerCullDistances;
        // Layers 9, 13, 14 and 15 must cull at 250, 100, 200 and 200.
        Assert.Equal(new[] { 250f, 100f, 200f, 200f }, new[] { cull[9], cull[13], cull[14], cull[15] });

        WalkTo(0f, 4f);
        Run(2f);
        // Inside the zone, ambient must be 0.3 and the near clip 0.025; outside, both return to 1
        // and the starting near clip.
        Assert.Equal(0.3f, RenderSettings.ambientIntensity);
        Assert.Equal(0.025f, Camera.main.nearClipPlane);
        WalkTo(0f, 0f);
        Run(2f);
        Assert.Equal(1f, RenderSettings.ambientIntensity);
        Assert.Equal(Game.startingNearClipPlane, Camera.main.nearClipPlane);
    }
}
