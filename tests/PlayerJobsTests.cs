/*
 * Checks the player's movement, combat, powerups and hazards in level one: each test loads the
 * scene through Play, drives input with Host actions and frame steps, and then asserts on the
 * player's position, Rigidbody, Health and non-public PlayerMove fields read by name. Pos, Body,
 * Life and Field wrap those lookups, while Peak and Steps sample state on every frame while input
 * is held. Most tests run in phases, so each later assertion depends on the state the earlier
 * phases leave, such as the player having landed after a Run. The frame loops take 60 steps as one
 * second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Level one's camera faces -z: Horizontal=1 walks to -x, Vertical=-1 to +z.
public class PlayerJobsTests : Play
{
    /// <summary>
    /// These are evaluated on every access rather than cached, so each assertion sees the player's
    /// current position and components.
    /// </summary>
    static Vector3 Pos => Player.transform.position;
    static Rigidbody Body => Player.GetComponent<Rigidbody>();
    static Health Life => Player.GetComponent<Health>();

    /// <summary>
    /// Allows 0.01 units of error, enough for floating error in physics results such as velocities
    /// set by DealDamage or a block returned to its start.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f);

    /// <summary>
    /// The member is named by a string, so the compiler will not catch a renamed PlayerMove field.
    /// </summary>
    static T Field<T>(string name) => Scenes.Get<T>(Move, name);

    // Runs for the time given, holding Jump at first, and returns the highest the player got.
    static float Peak(float seconds, float hold = 0f)
    {
        // Starts from the current height, so a run that never rises returns the starting y rather
        // than zero.
        float top = Pos.y;
        // Host.Step sits in the increment, so Jump is set and y is sampled before each frame. For
        // example, seconds 2.5 gives 150 frames. A hold of 1/60 presses Jump only at i = 0, a
        // one-frame tap, while a hold of 0.3 presses it for i below 18, which is 18 frames.
        for (int i = 0; i < seconds * 60; i++, Host.Step())
        {
            Host.SetAction("Jump", i < hold * 60 ? 1f : 0f);
            top = Math.Max(top, Pos.y);
        }
        return top;
    }

    [Fact]
    public void MoveFollowsCameraAndSidescrollerOnlyX()
    {
        Load(1);
        Hold("Horizontal", 1f, 1f);
        // After a second of Horizontal=1, the player must be over 4 units along the camera's right
        // and face that way, with a dot product above 0.9.
        Vector3 right = Camera.main.transform.right;
        Assert.True(Vector3.Dot(Pos, right) > 4f);
        Assert.True(Vector3.Dot(Player.transform.forward, right) > 0.9f);

        // The pad under the player sends it toward (-10, 1, 5). After it settles, Vertical input
        // must leave z at 5 to one decimal, while Horizontal still moves x past -8.5.
        Scenes.Pad(Pos, new Vector3(-10f, 1f, 5f), true);
        Run(1.5f);
        Hold("Vertical", 1f, 0.5f);
        Hold("Horizontal", 1f, 0.5f);
        Assert.Equal(5f, Pos.z, 1);
        Assert.True(Pos.x > -8.5f);
    }

    [Fact]
    public void HeldJumpGoesHigherAndDoubleJumpsOncePerLanding()
    {
        Load(1);
        // The tap and the 18-frame hold each get 2.5 s; the held jump must peak more than 2 units
        // higher.
        float tap = Peak(2.5f, 1 / 60f), held = Peak(2.5f, 0.3f);
        Assert.True(held > tap + 2f);

        Hold("Jump", 1f, 0.3f);
        Run(0.5f);
        // The first press in the air must lift the player faster than 5 while doubleJumpCount
        // still reads 0. A second press later in the fall must not lift it, and the count reads 1
        // only after landing.
        Press("Jump");
        Assert.True(Body.velocity.y > 5f);
        Assert.Equal(0, Move.doubleJumpCount);
        Run(0.8f);
        float fall = Body.velocity.y;
        Press("Jump");
        Assert.True(Body.velocity.y < fall);
        Run(2f);
        Assert.Equal(1, Move.doubleJumpCount);
    }

    [Fact]
    public void GlideSlowsFallDashSpeedsUpAttackRolls()
    {
        Load(1);
        Hold("Jump", 1f, 0.3f);
        Run(0.6f);
        // Gliding just past the apex of a held jump must hold the fall speed between -2 and -1.5.
        Host.SetAction("Glide", 1f);
        Run(0.3f);
        Assert.InRange(Body.velocity.y, -2f, -1.5f);
        Host.SetAction("Glide", 0f);
        Run(2f);

        // Glide held on the ground while moving must push speed over 12. An Attack then starts a
        // roll with the attack box on, and the speed must match to whole units.
        Host.SetAction("Horizontal", 1f);
        Host.SetAction("Glide", 1f);
        Run(1f);
        float speed = Body.velocity.magnitude;
        Assert.True(speed > 12f);
        Press("Attack");
        Assert.True(Field<bool>("dashRolling"));
        Assert.True(Field<GameObject>("attackBox").activeSelf);
        Assert.Equal(speed, Body.velocity.magnitude, 0);
    }

    [Fact]
    public void AttackDamagesEnemiesAndBreaksBreakables()
    {
        Load(1);
        // The enemy and the crate sit just in front of the player. One attack takes the enemy from
        // 3 health to 2 and knocks it past z 2, and the destroyed crate tests false through
        // Unity's object truth check.
        GameObject enemy = Scenes.Enemy(new Vector3(0.3f, 0.5f, 1.3f));
        GameObject crate = Scenes.Body("Crate", new Vector3(-1.1f, 0.5f, 1.3f), "Breakable", 1);
        Press("Attack");
        Run(0.5f);
        Assert.Equal(2, enemy.GetComponent<Health>().currentHealth);
        Assert.True(enemy.transform.position.z > 2f);
        Assert.False(crate);
    }

    [Fact]
    public void GroundPoundFreezesSlamsAndHurts()
    {
        Load(1);
        GameObject enemy = Scenes.Enemy(new Vector3(0f, 0.5f, 1.6f));
        Hold("Jump", 1f, 0.3f);
        // The first Attack in the air and a second Attack start the pound. The player must then
        // hang at the same height, to two decimals, for half a second, then slam within the next
        // 0.6 s, ending the pound and destroying the enemy.
        Press("Attack");
        Press("Attack");
        Assert.True(Move.groundPounding);
        float y = Pos.y;
        Run(0.5f);
        Assert.Equal(y, Pos.y, 2);
        Run(0.6f);
        Assert.False(Move.groundPounding);
        Assert.False(enemy);
    }

    [Fact]
    public void WallJumpLeapsAwayFromTheWall()
    {
        Load(1);
        // The wall is 1 unit wide at x 2.5, so its face is at x 2. Horizontal=-1 walks toward +x,
        // into the face, and the cling must hold x between 1 and 1.5.
        Scenes.Wall(new Vector3(2.5f, 5f, 0f), new Vector3(1f, 10f, 6f));
        Host.SetAction("Horizontal", -1f);
        Hold("Jump", 1f, 0.3f);
        Run(0.7f);
        Host.SetAction("Horizontal", 0f);
        Assert.InRange(Pos.x, 1f, 1.5f);
        Press("Jump");
        Run(0.1f);
        // A jump from the wall must throw the player toward -x faster than 3 and turn it to face
        // -x.
        Assert.True(Body.velocity.x < -3f);
        Assert.True(Player.transform.forward.x < -0.9f);
    }

    [Fact]
    public void LedgeGrabHangsThenGlideDropsAndJumpPullsUp()
    {
        Load(1);
        // The block spans x -5.5 to -1.5 and reaches y 4. Walking toward -x during a jump catches
        // its top edge.
        Scenes.Wall(new Vector3(-3.5f, 2f, 0f), new Vector3(4f, 4f, 6f));
        Host.SetAction("Horizontal", 1f);
        Hold("Jump", 1f, 0.3f);
        Run(1.7f);
        Host.SetAction("Horizontal", 0f);
        Assert.True(Field<bool>("ledgeGrabbed"));

        // Glide lets go of the ledge and drops to the ground at y 1. A second grab followed by
        // Jump pulls the player up onto the top at y 5, which is 4 plus the same 1 it stands above
        // the floor, and inward past x -2.
        Press("Glide");
        Run(1.5f);
        Assert.Equal(1f, Pos.y, 1);
        Host.SetAction("Horizontal", 1f);
        Hold("Jump", 1f, 0.3f);
        Run(1.7f);
        Host.SetAction("Horizontal", 0f);
        Assert.True(Field<bool>("ledgeGrabbed"));
        Press("Jump");
        Run(1.5f);
        Assert.Equal(5f, Pos.y, 1);
        Assert.True(Pos.x < -2f);
    }

    [Fact]
    public void SwimmingSlowsLiftsStrokesAndJumpsOut()
    {
        Load(1);
        // The water box spans y 0 to 3 and 10 units each way, so the player starts inside it.
        Scenes.Trigger<Water>("Water", new Vector3(0f, 1.5f, 0f), new Vector3(10f, 3f, 10f));
        Host.SetAction("Horizontal", 1f);
        Run(0.1f);
        Assert.True(Field<bool>("playerInWater"));
        // In water, drag must be 0.4 and accel 30; leaving the water must restore drag 0 and accel
        // 70.
        Assert.Equal(0.4f, Body.drag);
        Assert.Equal(30f, Field<float>("accel"), 0);
        Host.SetAction("Horizontal", 0f);
        Press("Jump");
        Assert.True(Body.velocity.y > 8f);
        Run(0.5f);
        Assert.False(Field<bool>("playerInWater"));

        // Steps for at most 300 frames (5 s) until the player, fallen back into the water, is near
        // the surface and rising. This is the state from which Jump leaves the water.
        for (int i = 0; i < 300 && !(Move.nearWaterSurface && Body.velocity.y > 0f); i++)
        {
            Host.Step();
        }
        Assert.True(Field<bool>("playerInWater"));
        Press("Jump");
        Host.SetAction("Horizontal", 1f);
        Run(0.5f);
        Assert.False(Field<bool>("playerInWater"));
        Assert.Equal(0f, Body.drag);
        Assert.Equal(70f, Field<float>("accel"), 0);
    }

    [Fact]
    public void FlyingTakesOffSteersExpiresAndPickupReturns()
    {
        Load(1);
        Collider pickup = Scenes.Powerup<Powerup_Flying>(Pos).GetComponent<Collider>();
        Run(0.1f);
        // The pickup placed on the player is collected within 0.1 s, and its collider is turned
        // off until it returns.
        Assert.False(pickup.enabled);
        Press("Jump");
        Run(0.6f);
        Assert.True(Field<bool>("currentlyFlying"));
        Assert.False(Body.useGravity);
        float yaw = Player.transform.eulerAngles.y;
        Hold("Horizontal", 1f, 1f);
        // DeltaAngle handles the wrap at 360, so a turn across 0 degrees still measures as more
        // than 45.
        Assert.True(Mathf.DeltaAngle(yaw, Player.transform.eulerAngles.y) > 45f);
        // Flight must end, with gravity back on, within 10.5 s; 8.5 s later the pickup's collider
        // must be on again.
        Run(10.5f);
        Assert.True(Body.useGravity);
        Run(8.5f);
        Assert.True(pickup.enabled);
    }

    [Fact]
    public void InvincibilityHurtsEnemiesThenWearsOff()
    {
        Load(1);
        SkinnedMeshRenderer skin = Player.GetComponentInChildren<SkinnedMeshRenderer>();
        // The first shared material is captured before the powerup, so it can be compared once the
        // effect ends.
        Material body = skin.sharedMaterials[0];
        GameObject enemy = Scenes.Enemy(new Vector3(0f, 0.5f, 2.2f));
        Scenes.Powerup<Powerup_Invincibility>(Pos);
        Run(0.1f);
        Assert.Equal("Invincible", skin.materials[1].name);
        // Vertical=-1 walks toward +z, into the enemy at z 2.2, which the invincible player
        // destroys on contact.
        Hold("Vertical", -1f, 0.3f);
        Run(0.2f);
        Assert.False(enemy);
        Run(5f);
        Assert.False(Move.invincibilityActive);
        Assert.Same(body, skin.materials[0]);
    }

    // Step sounds started in a second of running at the given tilt.
    static int Steps(float tilt)
    {
        // Counts distinct AudioSource objects playing a clip whose name starts with Step, seen in
        // any of 60 frames (one second). A sound lasting several frames counts once, and so would
        // one source reused for several steps.
        HashSet<AudioSource> steps = new HashSet<AudioSource>();
        Host.SetAction("Horizontal", tilt);
        for (int i = 0; i < 60; i++, Host.Step())
        {
            steps.UnionWith(Array.FindAll(Object.FindObjectsOfType<AudioSource>(), a => a.clip && a.clip.name.StartsWith("Step")));
        }
        Host.SetAction("Horizontal", 0f);
        return steps.Count;
    }

    [Fact]
    public void FootstepsPlayWhileRunningFasterAtFullTilt()
    {
        Load(1);
        // No tilt must give no steps, half tilt 2 to 3 per second and full tilt 4 to 5.
        Assert.Equal(0, Steps(0f));
        int slow = Steps(0.5f), fast = Steps(1f);
        Assert.InRange(slow, 2, 3);
        Assert.InRange(fast, 4, 5);

        // On a placed body, whose mesh and material the steps read.
        GameObject crate = Scenes.Body("Crate", Pos + new Vector3(-2f, -0.5f, 0f));
        // The crate is stretched to 12 by 4 under the player. Lifting the player by 1 lets it land
        // on top (y above 1.9), where steps must still play without script errors.
        crate.transform.localScale = new Vector3(12f, 1f, 4f);
        Player.transform.position += Vector3.up;
        Run(0.5f);
        Assert.InRange(Steps(0.5f), 2, 3);
        Assert.True(Pos.y > 1.9f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LandingOnEnemyBouncesAndHurtsUnlessImmune()
    {
        Load(1);
        foreach (bool immune in new[] { false, true })
        {
            GameObject enemy = Scenes.Enemy(new Vector3(0f, 0.5f, 0f), immune);
            // Dropped from y 4 onto the enemy, the player must bounce above 6. An enemy that is
            // not immune loses one of its 3 health, and an immune one keeps all 3.
            Player.transform.position = new Vector3(0f, 4f, 0f);
            float top = Peak(1.5f);
            Assert.True(top > 6f);
            Assert.Equal(immune ? 3 : 2, enemy.GetComponent<Health>().currentHealth);
            Object.Destroy(enemy);
            // The enemy is removed and the player left to land, so the second pass starts from the
            // ground.
            Run(1.5f);
        }
    }

    [Fact]
    public void HazardHurtsKillzoneRespawnsRemovesEnemyResetsSnowball()
    {
        Load(1);
        Scenes.Hazard(new Vector3(0f, 0.5f, 1.5f), Vector3.one);
        // Vertical=-1 walks toward +z into the hazard at z 1.5. Health must drop from 3 to 2, the
        // UI counter must read 2, and the knockback must push toward -z faster than 3.
        Hold("Vertical", -1f, 0.4f);
        Assert.Equal(2, Life.currentHealth);
        Assert.Equal("2", Scenes.Get<TMPro.TextMeshProUGUI>(Scenes.UI, "healthCounter").text);
        Assert.True(Body.velocity.z < -3f);

        Hold("Horizontal", 1f, 0.5f);
        // The respawn point is captured before the killzone, so the later check proves the player
        // returns there.
        Vector3 start = Life.respawnPos;
        GameObject snowball = Scenes.Body("Snowball", new Vector3(5f, 0.5f, 5f));
        snowball.AddComponent<SnowmanBase>();
        GameObject enemy = Scenes.Enemy(new Vector3(-5f, 0.5f, -5f));
        Run(0.1f);
        // The killzone spans x -11 to 1 and z -6 to 2. It covers the player, the enemy and the
        // snowball moved into it. The snowball must go back to its spawn at (5, 0.5, 5), not die.
        Scenes.Trigger<Killzone>("Killzone", new Vector3(-5f, 0.5f, -2f), new Vector3(12f, 1f, 8f));
        snowball.transform.position = new Vector3(-5f, 0.5f, -1f);
        Run(0.5f);
        Assert.True(Life.dead && !enemy);
        Near(new Vector3(5f, 0.5f, 5f), snowball.transform.position);
        Run(2f);
        Assert.False(Life.dead);
        Assert.Equal(start, Pos);
        Assert.Equal(3, Life.currentHealth);
    }

    [Fact]
    public void QuickSandSinksPlayerKillsEnemySwallowsBodies()
    {
        Load(1);
        Hold("Horizontal", 1f, 1f);
        // The enemy and the barrel sit 3 units to either side of the player. The quicksand, 8 wide
        // along x, covers both.
        GameObject enemy = Scenes.Enemy(Pos + new Vector3(-3f, -0.5f, 0f));
        GameObject barrel = Scenes.Body("Barrel", Pos + new Vector3(3f, -0.5f, 0f));
        Scenes.Trigger<QuickSand>("QuickSand", Pos, new Vector3(8f, 1f, 2f));
        Run(1f);
        // The player and the barrel must sink below 0.5 within a second. The enemy must be gone by
        // 2.5 s, the player back at its respawn point within 0.2 by 4.5 s, and the barrel gone by
        // 6.5 s.
        Assert.True(Pos.y < 0.5f);
        Assert.True(barrel.transform.position.y < 0.5f);
        Run(1.5f);
        Assert.False(enemy);
        Run(2f);
        Assert.True(Vector3.Distance(Life.respawnPos, Pos) < 0.2f);
        Assert.False(Life.dead);
        Run(2f);
        Assert.False(barrel);
    }

    [Fact]
    public void FallingBlockDropsUnderThePlayerAndComesBack()
    {
        Load(1);
        Transform block = Scenes.FallingBlock(new Vector3(0f, 2.25f, 0f)).transform;
        // The player is dropped onto the block. The block must hold still for 0.2 s, then fall
        // below 1 within the next second, taking the player below 3, and be back within 8 s.
        Player.transform.position = new Vector3(0f, 3.6f, 0f);
        Run(0.2f);
        Assert.Equal(2.25f, block.position.y, 2);
        Run(1f);
        Assert.True(block.position.y < 1f);
        Assert.True(Pos.y < 3f);
        Run(8f);
        Near(new Vector3(0f, 2.25f, 0f), block.position);
    }

    [Fact]
    public void HealthIgnoresHitsWhileFlashingInvincibleOrDead()
    {
        Load(1);
        Health enemy = Scenes.Enemy(new Vector3(8f, 0.5f, 8f)).GetComponent<Health>();
        Scenes.Set(enemy, "spawnOnDeath", Host.Prefab("Remains"));
        enemy.TakeDamage(1);
        // The second hit lands while the enemy is still flashing, so health must go from 3 to 2,
        // not 1.
        enemy.TakeDamage(1);
        Assert.Equal(2, enemy.currentHealth);
        Run(1.1f);
        Assert.False(enemy.flashing);
        // With the flash over after 1.1 s, 2 damage kills the enemy, which must leave a Remains
        // clone at its x of 8.
        enemy.TakeDamage(2);
        Run(0.1f);
        Assert.False(enemy);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Remains(Clone)" && t.position.x == 8f);

        Move.ActivateInvincibilityPowerup();
        Life.TakeDamage(1);
        Assert.Equal(3, Life.currentHealth);
        Move.CancelInvincibilityPowerup();
        // After the 3 damage kills the player, the instant death and the extra hit made while it
        // is dead must not stop the respawn or lower its restored 3 health.
        Life.TakeDamage(3);
        Run(1f);
        Life.PlayerInstantDeath();
        Life.TakeDamage(1);
        Run(1.2f);
        Assert.False(Life.dead);
        Assert.Equal(3, Life.currentHealth);
    }

    [Fact]
    public void DealDamagePushesLevelAwayAndUpThroughChildColliders()
    {
        Load(1);
        DealDamage source = Scenes.Wall(new Vector3(10f, 3f, 10f), Vector3.one).AddComponent<DealDamage>();
        GameObject enemy = Scenes.Enemy(new Vector3(13f, 6f, 14f));
        Rigidbody body = enemy.GetComponent<Rigidbody>();
        body.useGravity = false;
        body.drag = 0f;
        // Gravity and drag are off, so the checked velocity is only what Attack sets.
        body.velocity = new Vector3(0f, -5f, 0f);
        // The hit aimed at a child part must still reach the parent's Health. The offset is (3, 3,
        // 4); its flat part (3, 0, 4) has length 5, so the push is (0.6, 0, 0.8) times 10 plus 2
        // up, giving (6, 2, 8). The earlier -5 fall is replaced, not added to.
        source.Attack(Scenes.Make("Part", enemy.transform), 1, 2f, 10f);
        Host.Step(2);
        Assert.Equal(2, enemy.GetComponent<Health>().currentHealth);
        Near(new Vector3(6f, 2f, 8f), body.velocity);

        body.isKinematic = true;
        // This wait lets the flash end, so the second hit counts. The same velocity is expected
        // even with the body kinematic.
        Run(1.1f);
        source.Attack(enemy, 1, 2f, 10f);
        Host.Step(2);
        Assert.Equal(1, enemy.GetComponent<Health>().currentHealth);
        Near(new Vector3(6f, 2f, 8f), body.velocity);
        // The source attacking its own object, which has no Health, must raise no script error;
        // Dispose asserts that.
        source.Attack(source.gameObject, 1, 2f, 10f);
    }

    [Fact]
    public void MotorStopsWithinReachCapsSpeedAndPinsZInSidescroller()
    {
        Load(1);
        CharacterMotor motor = Scenes.Body("Runner", new Vector3(10f, 0.5f, -10f)).AddComponent<CharacterMotor>();
        Rigidbody body = motor.GetComponent<Rigidbody>();
        Vector3 at = motor.transform.position;
        // Only the flat distance counts: the target is 5 above but 0.05 across, inside the 0.1
        // stop range, so the motor reports arrival. The target at (3, 0, 4) is 5 away and gives
        // false.
        Assert.True(motor.MoveTo(at + new Vector3(0.05f, 5f, 0f), 10f, 0.1f, true));
        Assert.Equal(0.05f, motor.distanceToTarget, 3);
        Assert.False(motor.MoveTo(at + new Vector3(3f, 0f, 4f), 10f, 0.1f));
        Assert.Equal(5f, motor.distanceToTarget, 3);

        body.velocity = new Vector3(30f, -4f, 40f);
        // A flat speed of 50 from (30, 40) is capped at 9 by scaling to (5.4, 7.2), leaving y at
        // -4.
        motor.ManageSpeed(0f, 9f, true);
        Near(new Vector3(5.4f, -4f, 7.2f), body.velocity);
        // With this deceleration and the flag false, the whole velocity, y included, must halve
        // from (5.4, -4, 7.2) to (2.7, -2, 3.6).
        motor.ManageSpeed(0.5f / Time.deltaTime, 20f, false);
        Near(new Vector3(2.7f, -2f, 3.6f), body.velocity);
        Quaternion facing = motor.transform.rotation;
        // A target straight above has no flat direction, so the rotation must not change.
        motor.RotateToDirection(motor.transform.position + Vector3.up, 5f, true);
        Assert.Equal(facing, motor.transform.rotation);

        // Sidescroller mode must freeze z and rotation, set the camera offset and set rotateSpeed
        // to 1.75.
        Player.GetComponent<CharacterMotor>().ToggleSidescroller(true, new Vector3(0f, 6f, -12f));
        Assert.Equal(RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ, Body.constraints);
        Near(new Vector3(0f, 6f, -12f), Camera.main.GetComponent<CameraFollow>().targetOffset);
        Assert.Equal(1.75f, Move.rotateSpeed, 3);
    }
}
