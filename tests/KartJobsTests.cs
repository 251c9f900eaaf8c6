using System;
using UnityEngine;
using Xunit;

// The kart jobs on level one: repair, race start, driving, laps and finish, track items.
public class KartJobsTests : Play
{
    /// <summary>
    /// Looked up on every read, so after a Load it finds the new scene's kart rather than one from
    /// an earlier scene.
    /// </summary>
    static KartController Kart
    {
        get { return GameObject.FindGameObjectWithTag("Kart").GetComponent<KartController>(); }
    }

    static SceneManager_One One
    {
        get { return Scenes.SceneManager.GetComponent<SceneManager_One>(); }
    }

    static KartEnterTrigger Enter
    {
        get { return UnityEngine.Object.FindObjectOfType<KartEnterTrigger>(); }
    }

    /// <summary>
    /// Drops the vertical part before taking the length, so jumps and falls do not count; a
    /// velocity of (3, 4, 4) gives 5.
    /// </summary>
    static float Speed
    {
        get { return Vector3.Scale(Kart.GetComponent<Rigidbody>().velocity, new Vector3(1f, 0f, 1f)).magnitude; }
    }

    /// <summary>
    /// World yaw as eulerAngles reports it, from 0 to 360, so a left quarter turn reads near 270
    /// rather than -90; the tests compare it through ranges or Mathf.DeltaAngle.
    /// </summary>
    static float Heading
    {
        get { return Kart.transform.eulerAngles.y; }
    }

    // A UI text as the status line shows it, null when hidden.
    static string Shown(string text)
    {
        // Uses activeInHierarchy, not activeSelf, so a text under a hidden parent also reads as
        // null.
        return Scenes.Texts[text].gameObject.activeInHierarchy ? Scenes.Texts[text].text : null;
    }

    /// <summary>
    /// Counts only the sources playing that clip right now, so starting the same sound twice on two
    /// sources gives 2.
    /// </summary>
    static int Playing(AudioClip clip)
    {
        return Array.FindAll(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip == clip && s.isPlaying).Length;
    }

    // From the spawn into the trigger at the kart, as the start walks it.
    static void WalkToKart()
    {
        // Timed holds rather than a target point: 1.3 s left, then 3 s back. A change to the spawn
        // or the walk speed would leave the player outside the trigger.
        Hold("Horizontal", -1f, 1.3f);
        Hold("Vertical", -1f, 3f);
    }

    // Thrust with a steer held together, as the start's "Jump=1 Horizontal=-1 1.5".
    static void Drive(float steer, float seconds)
    {
        Host.SetAction("Jump", 1f);
        Host.SetAction("Horizontal", steer);
        Run(seconds);
        // Both actions are released and one more frame is stepped, so the next call starts from
        // neutral input.
        Host.SetAction("Jump", 0f);
        Host.SetAction("Horizontal", 0f);
        Host.Step();
    }

    // Level one with the kart part: walk to the kart, repair it, start the race and wait for GO.
    void Race(int laps = 4)
    {
        Load(1);
        // The countdown test shows the scene's own count as 4, so Race() keeps it and Race(2)
        // shortens the race.
        One.totalLaps = laps;
        Game.hasKartPart = true;
        WalkToKart();
        Press("Attack");
        // 3.5 s covers the repair, whose drive prompt is up by 3.1 s in the repair test. The 4.4 s
        // after the second press reaches past GO, which shows at 4 s.
        Run(3.5f);
        Press("Attack");
        Run(4.4f);
        Assert.True(Kart.canDrive);
    }

    // Puts a body into a checkpoint and out again, as if it drove through.
    static void Through(Transform body, int checkpoint)
    {
        body.position = One.raceCheckpoints[checkpoint].transform.position;
        Run(0.05f);
        // The point (0, 0.5, 90) serves as the spot outside the checkpoints; each 0.05 s run gives
        // the enter and the exit a frame of their own.
        body.position = new Vector3(0f, 0.5f, 90f);
        Run(0.05f);
    }

    [Fact]
    public void RepairWithThePartFixesTheKart()
    {
        Load(1);
        Renderer body = Kart.kartRenderers[0];
        Assert.Same(Scenes.Get<Material>(Enter, "dirtyMaterial"), body.sharedMaterial);
        Game.hasKartPart = true;
        WalkToKart();
        Assert.Equal("Press 'Attack' to fix the Kart", Shown("prompt"));

        Press("Attack");
        ParticleSystem particles = Scenes.Get<ParticleSystem>(Enter, "fixingParticles");
        // The fix starts on the press itself, with particles running and control off before any
        // time passes.
        Assert.True(particles.isPlaying && Move.disableControl);
        // By 1.8 s the screen has faded, the material has been swapped and the particles have
        // stopped; 1.3 s more brings the drive prompt and gives control back.
        Run(1.8f);
        Assert.True(Scenes.Get<CanvasGroup>(Scenes.UI, "fadeMask").gameObject.activeSelf);
        Assert.Same(Scenes.Get<Material>(Enter, "fixedMaterial"), body.sharedMaterial);
        Assert.False(particles.isPlaying);
        Run(1.3f);
        Assert.Equal("Press 'Attack' to drive the Kart", Shown("prompt"));
        Assert.False(Move.disableControl);
    }

    [Fact]
    public void AttackAtTheFixedKartStartsTheRaceAfterTheCountdown()
    {
        Load(1);
        Game.hasKartPart = true;
        WalkToKart();
        Press("Attack");
        Run(3.5f);
        Press("Attack");

        Assert.False(One.raceGateLeft.GetComponent<Animator>().GetBool("Open") || One.raceGateRight.GetComponent<Animator>().GetBool("Open"));
        Assert.False(Player.GetComponentInChildren<Renderer>().enabled);
        Assert.True(Kart.playerModel.activeSelf && Kart.kartSource.isPlaying);
        CameraFollow cam = Scenes.MainCamera.GetComponent<CameraFollow>();
        Assert.True(cam.kartMode && cam.target == Kart.transform);
        Assert.Same(One.raceMusic, SoundManager.CurrentMusic);
        Assert.Equal("Lap: 1 / 4", Shown("laps"));
        Assert.Equal("Race Time: 00:00:000", Shown("race"));
        Assert.Null(Shown("prompt"));

        // Thrust held through the count does nothing until GO has been up a moment.
        Host.SetAction("Jump", 1f);
        // Each 1 s run lands inside the next count, so the text reads 3 after 1 s and GO after 4
        // s. At 4 s the kart has not moved although thrust was held, and 0.5 s later it is above
        // 5.
        foreach (string count in new[] { "3", "2", "1", "GO" })
        {
            Run(1f);
            Assert.Equal(count, Shown("countdown"));
        }
        Assert.True(Speed < 0.1f && !Game.raceStarted);
        Run(0.5f);
        Assert.True(Game.raceStarted && Speed > 5f);
    }

    [Fact]
    public void KartInputThrustsReversesSteersAndTakesTheDebugKeys()
    {
        Race();
        Drive(0f, 1f);
        Assert.True(Speed > 19f && Kart.transform.position.z > 40f);
        // A full left steer for 0.75 s at speed brings the yaw near 270, within 255 to 285.
        Drive(-1f, 0.75f);
        Assert.InRange(Heading, 255f, 285f);
        // Attack is the reverse action: after 2 s the velocity along the nose is below -10, and
        // the 3 s at zero keep it apart from the key checks.
        Hold("Attack", 1f, 2f);
        Assert.True(Vector3.Dot(Kart.GetComponent<Rigidbody>().velocity, Kart.transform.forward) < -10f);
        Hold("Attack", 0f, 3f);

        // Each debug key is pressed once. Space lifts the kart above 2; Q and E each swing it off
        // its heading, and it is back within a degree 2 s later; LeftShift lets thrust pass 28; S
        // keeps it under 10.5.
        Host.PressKey(KeyCode.Space);
        Run(0.3f);
        Assert.True(Kart.transform.position.y > 2f);
        Run(2f);
        float heading = Heading;
        Host.PressKey(KeyCode.Q);
        Run(0.4f);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(heading, Heading)) > 30f);
        Run(2f);
        Assert.InRange(Mathf.DeltaAngle(heading, Heading), -1f, 1f);
        Host.PressKey(KeyCode.E);
        Run(0.1f);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(heading, Heading)) > 5f);
        Run(2f);
        Assert.InRange(Mathf.DeltaAngle(heading, Heading), -1f, 1f);
        Host.PressKey(KeyCode.LeftShift);
        Drive(0f, 1.5f);
        Assert.True(Speed > 28f);
        Host.PressKey(KeyCode.S);
        Drive(0f, 1f);
        Assert.True(Speed < 10.5f);
    }

    [Fact]
    public void LapsInOrderFinishTheRaceAndResetTheKart()
    {
        Race(2);
        // 2.9 s straight from the start, then each lap is two 1.5 s left steers, each followed by
        // 2 s straight, which carries the kart through the checkpoints in order.
        Drive(0f, 2.9f);
        for (int lap = 1; lap <= 2; lap++)
        {
            Assert.Equal("Lap: " + lap + " / 2", Shown("laps"));
            Drive(-1f, 1.5f);
            Drive(0f, 2f);
            Drive(-1f, 1.5f);
            Drive(0f, 2f);
        }
        Assert.Equal("Finished!", Shown("finish"));
        Assert.Null(Shown("slow"));
        // Once finished, the time lies between 10 s and the time to beat and stays fixed through a
        // further second.
        float time = Game.raceTime;
        Assert.InRange(time, 10f, One.raceTimeToBeat);
        Run(1f);
        Assert.Equal(time, Game.raceTime);
        GameObject crystal = Scenes.Get<GameObject>(One, "raceCrystal");
        Assert.True(crystal.activeSelf);
        Assert.Same(crystal.transform, Scenes.MainCamera.GetComponent<CameraFollow>().target);

        // 4.5 s after the finish, the player is back at the kart's exit point within 0.05, with
        // control and a visible model, the kart is back at its start and the scene music plays
        // again.
        Run(4.5f);
        Assert.True((Kart.exitTransform.position - Player.transform.position).magnitude < 0.05f);
        Assert.True(Player.GetComponentInChildren<Renderer>().enabled && !Move.disableControl && !Kart.playerModel.activeSelf);
        Assert.Equal(Kart.startingPosition, Kart.transform.position);
        Assert.Same(One.sceneMusic, SoundManager.CurrentMusic);
    }

    [Theory]
    [InlineData(typeof(JumpItem))]
    [InlineData(typeof(SpeedBoostItem))]
    [InlineData(typeof(OilSlickItem))]
    [InlineData(typeof(SpeedPenatlyItem))]
    public void TrackItemsChangeTheKartsMotion(Type item)
    {
        Race();
        // 15 units along z is straight ahead, because the kart starts at yaw 0, so thrust alone
        // carries it onto the item.
        Scenes.TrackItem(item, Kart.transform.position + new Vector3(0f, 0f, 15f));
        float height = 0f, fastest = 0f, turned = 0f, slowest = 99f;
        Host.SetAction("Jump", 1f);
        // 90 steps with thrust held. The slowest speed is taken only after frame 60, so the launch
        // from rest does not count as slow. Comparing each bool with the item type also checks
        // that no other item trips the same test.
        for (int frame = 0; frame < 90; frame++)
        {
            Host.Step();
            height = Mathf.Max(height, Kart.transform.position.y);
            turned = Mathf.Max(turned, Mathf.Abs(Mathf.DeltaAngle(0f, Heading)));
            fastest = Mathf.Max(fastest, Speed);
            slowest = frame > 60 ? Mathf.Min(slowest, Speed) : slowest;
        }
        Assert.Equal(item == typeof(JumpItem), height > 2f);
        Assert.Equal(item == typeof(SpeedBoostItem), fastest > 21f);
        Assert.Equal(item == typeof(OilSlickItem), turned > 5f && turned < 25f && slowest < 6f);
        Assert.Equal(item == typeof(SpeedPenatlyItem), turned > 90f && slowest < 10f);
    }

    [Fact]
    public void RepairNeedsThePartAndTheDrivePromptComesOnReentry()
    {
        Load(1);
        WalkToKart();
        Assert.Equal("The Kart appears to be broken", Shown("prompt"));
        Press("Attack");
        // Without the part the press changes nothing: after 2 s the material is still the dirty
        // one and the player can move.
        Run(2f);
        Assert.Same(Scenes.Get<Material>(Enter, "dirtyMaterial"), Kart.kartRenderers[0].sharedMaterial);
        Assert.False(Move.disableControl);

        // With the part the prompt changes on the next entry; a second press while fixing starts nothing.
        Game.hasKartPart = true;
        // 0.5 s forward leaves the trigger and hides the prompt; walking back re-enters it, and
        // the prompt is chosen again on entry.
        Hold("Vertical", 1f, 0.5f);
        Assert.Null(Shown("prompt"));
        Hold("Vertical", -1f, 0.5f);
        Assert.Equal("Press 'Attack' to fix the Kart", Shown("prompt"));
        Press("Attack");
        Run(0.3f);
        // This press lands mid-repair, so exactly one source may be playing the fixing sound.
        Press("Attack");
        Assert.Equal(1, Playing(Scenes.Get<AudioClip>(Enter, "fixingSound")));
        Run(3f);
        Hold("Vertical", 1f, 0.5f);
        Assert.Null(Shown("prompt"));
        Hold("Vertical", -1f, 0.5f);
        Assert.Equal("Press 'Attack' to drive the Kart", Shown("prompt"));
    }

    [Fact]
    public void OnlyTheKartPassingCheckpointsInOrderCountsAndPauseStopsTheClock()
    {
        Race(2);
        Transform kart = Kart.transform;
        // Checkpoints 1 and 2 out of order, then the player's body through 0, leave the next
        // checkpoint at 0.
        Through(kart, 1);
        Through(kart, 2);
        Through(Player.transform, 0);
        Assert.Equal(0, One.nextCheckpoint);
        // The point (9.5, 1, 27.5) is inside the kart's trigger, the same point the crystal test
        // uses; during a race no prompt shows there.
        Player.transform.position = new Vector3(9.5f, 1f, 27.5f);
        Run(0.1f);
        Assert.Null(Shown("prompt"));
        // Two passes through 0 advance only once, to 1; then 1 and 2 wrap it back to 0 and start
        // lap 2.
        Through(kart, 0);
        Through(kart, 0);
        Assert.Equal(1, One.nextCheckpoint);
        Through(kart, 1);
        Through(kart, 2);
        Assert.Equal(0, One.nextCheckpoint);
        Assert.Equal("Lap: 2 / 2", Shown("laps"));

        // While paused, a second of running leaves the race clock unchanged; 0.5 s after unpausing
        // it has grown.
        Press("Pause");
        float time = Game.raceTime;
        Run(1f);
        Assert.Equal(time, Game.raceTime);
        Press("Pause");
        Run(0.5f);
        Assert.True(Game.raceTime > time);

        // One more pass through 0, 1 and 2 on the last lap ends the race and takes away the kart's
        // drive.
        for (int checkpoint = 0; checkpoint < 3; checkpoint++)
        {
            Through(kart, checkpoint);
        }
        Assert.False(Game.raceStarted || Kart.canDrive);
        Assert.Equal("Finished!", Shown("finish"));
        Run(6f);
    }

    [Fact]
    public void OnlyTheFirstRaceWithinTheTimeEarnsTheCrystal()
    {
        Race(1);
        GameObject crystal = Scenes.Get<GameObject>(One, "raceCrystal");
        // A time to beat of 0 fails the first race; it is then raised to 60, so the second race
        // earns the crystal and the third, though also under 60 s, does not and plays the failed
        // jingle instead.
        One.raceTimeToBeat = 0f;
        foreach (bool earns in new[] { false, true, false })
        {
            // A finished race leaves the kart undrivable, so later rounds re-enter the trigger and
            // press Attack; the first round skips this because Race has already started it.
            if (!Kart.canDrive)
            {
                // Back into the trigger for the next race.
                Player.transform.position = new Vector3(9.5f, 1f, 27.5f);
                Run(0.1f);
                Assert.Equal("Press 'Attack' to drive the Kart", Shown("prompt"));
                Press("Attack");
                Run(4.4f);
            }
            for (int checkpoint = 0; checkpoint < 3; checkpoint++)
            {
                Through(Kart.transform, checkpoint);
            }
            Run(1f);
            Assert.Equal(earns, crystal.activeSelf && Shown("slow") == null);
            Assert.Equal(earns ? 0 : 1, Playing(Game.failedJingle));
            // 5 s covers the finish wind-up, which the lap test shows done after 4.5 s, before the
            // next round.
            Run(5f);
            One.raceTimeToBeat = 60f;
        }
    }

    [Fact]
    public void KartSteersOnlyWhileRollingAndASpinIgnoresASecond()
    {
        Race();
        // A track item ignores a body without a kart: the player standing by.
        Scenes.TrackItem(typeof(JumpItem), Player.transform.position);
        // With no thrust the kart is at rest, so a full left steer for 1 s keeps the yaw within
        // 0.1 of 0.
        Hold("Horizontal", -1f, 1f);
        Assert.InRange(Mathf.DeltaAngle(0f, Heading), -0.1f, 0.1f);
        Assert.InRange(Player.GetComponent<Rigidbody>().velocity.y, -1f, 1f);

        // Backwards, a left steer turns the nose right.
        Host.SetAction("Attack", 1f);
        Run(1f);
        Hold("Horizontal", -1f, 0.3f);
        Hold("Attack", 0f, 2f);
        float heading = Heading;
        // A yaw between 10 and 60 is a turn to the right, which matches the left steer made while
        // reversing.
        Assert.InRange(Mathf.DeltaAngle(0f, heading), 10f, 60f);

        // The second Q comes 0.5 s into the first spin and must add nothing; 2.5 s later the
        // heading is back within a degree, as after a single Q.
        Host.PressKey(KeyCode.Q);
        Run(0.5f);
        Host.PressKey(KeyCode.Q);
        Run(2.5f);
        Assert.InRange(Mathf.DeltaAngle(heading, Heading), -1f, 1f);
    }
}
