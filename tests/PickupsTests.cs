/*
 * Tests level one's pickups and the hub crystal. PickupPlay loads a scene with objects created in
 * a hook before it wakes, then walks the player along a fixed lane until a condition holds.
 * Pickups are placed at set distances along the lane, so they are reached in order of distance.
 * The checks cover counters and their pop, hiding what was picked up, crystal status saved per
 * scene and name across restarts, healing limits, windmill blades, and pooled coins that despawn
 * and can be spawned again.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Pickups in level one on the line z = 6 west of x = -50 (the player is put at its east end and
/// walks west with Horizontal), or the hub's crystal placed by the start.
/// </summary>
public abstract class PickupPlay : Play
{
    /// <summary>
    /// Pickups sit at Lane plus Vector3.left times a distance, so a larger distance is reached
    /// later in the walk.
    /// </summary>
    protected static readonly Vector3 Lane = new Vector3(-50f, 1f, 6f);

    // Loads a scene with objects built as part of it, then puts the player at the lane's start.
    protected void Level(int index, Action build, bool lane = true)
    {
        // Handlers added with += stay for the rest of the test; the index check limits this one to
        // its own scene.
        beforeWake += i =>
        {
            if (i == index)
            {
                build();
            }
        };
        Load(index);
        // Passing false leaves the player where the scene placed it, as the kart test does.
        if (lane)
        {
            Player.transform.position = Lane;
        }
    }

    /// <summary>
    /// Holds Horizontal at direction for up to seconds × 60 Host steps, stopping early once done is
    /// true; the default is at most 300 steps. It then releases, steps once more and asserts done,
    /// so a walk that never reaches its goal fails here.
    /// </summary>
    protected static void WalkUntil(Func<bool> done, float direction = 1f, float seconds = 5f)
    {
        Host.SetAction("Horizontal", direction);
        for (int i = 0; i < seconds * 60 && !done(); i++)
        {
            Host.Step();
        }
        Host.SetAction("Horizontal", 0f);
        Host.Step();
        Assert.True(done());
    }

    protected static SceneManager_One One
    {
        get { return Scenes.SceneManager.GetComponent<SceneManager_One>(); }
    }

    /// <summary>
    /// Returns the named counter text's transform, whose scale shows the pop animation.
    /// </summary>
    protected static Transform Counter(string field)
    {
        return Scenes.Get<TextMeshProUGUI>(Scenes.UI, field).transform;
    }
}

public class CoinTests : PickupPlay
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TouchedCoinHidesStopsParticlesCountsAndPops(bool platinum)
    {
        Pickup_Base coin = null;
        Level(1, () => coin = platinum ? Scenes.PlatinumCoin(Lane + Vector3.left * 3f) : Scenes.Coin(Lane + Vector3.left * 3f));
        Func<int> count = () => platinum ? Game.platinumCoins : Game.currentCoins;
        Transform counter = Counter(platinum ? "platinumCoinsCounter" : "coinsCounter");
        Assert.True(coin.GetComponentInChildren<ParticleSystem>().isPlaying);

        WalkUntil(() => count() == 1);
        // After a short run the counter's pop has begun, with scale above 1.05. A second later the
        // scale is back to one and the count is still 1.
        Run(0.05f);

        Assert.True(counter.localScale.x > 1.05f);
        Assert.Equal("1", counter.GetComponent<TextMeshProUGUI>().text);
        Assert.False(coin.GetComponent<Renderer>().enabled);
        Assert.False(coin.GetComponent<Collider>().enabled);
        Assert.False(coin.GetComponentInChildren<ParticleSystem>().isPlaying);
        Run(1f);
        Assert.Equal(Vector3.one, counter.localScale);
        Assert.Equal(1, count());
    }

    [Fact]
    public void KartCollectsButAnyOtherBodyDoesNot()
    {
        Pickup_Coin ahead = null, underCrate = null;
        // One coin sits 2.5 units ahead of the kart along z. Another lies under a crate that falls
        // onto it from 3 units up. The player stays at the scene's start.
        Level(1, () =>
        {
            ahead = Scenes.Coin(GameObject.FindGameObjectWithTag("Kart").transform.position + new Vector3(0f, 0f, 2.5f));
            underCrate = Scenes.Coin(Lane + Vector3.left * 3f);
            GameObject crate = Scenes.Make("Crate", null, Lane + new Vector3(-3f, 3f, 0f));
            crate.AddComponent<BoxCollider>();
            crate.AddComponent<Rigidbody>();
        }, false);
        One.StartRace();

        // The kart collects the coin ahead, while the crate lands on the other coin without taking
        // it, for a total of one.
        Hold("Jump", 1f, 0.3f);
        Run(0.5f);

        Assert.False(ahead.GetComponent<Collider>().enabled);
        Assert.True(underCrate.GetComponent<Collider>().enabled);
        Assert.Equal(1, Game.currentCoins);
    }
}

public class CrystalTests : PickupPlay
{
    // The hub's own crystal at (0, 1.5, 12), walked to from the start of the pickups' area.
    static void WalkToHubCrystal()
    {
        // From (0, 1, 4), 1.3 seconds of forward input carries the player through the crystal.
        Player.transform.position = new Vector3(0f, 1f, 4f);
        Hold("Vertical", 1f, 1.3f);
    }

    static GameObject Crystal(string name)
    {
        // Only active crystals are searched. Array.Find returns null when no name matches, so a
        // wrong name throws on .gameObject.
        return Array.Find(UnityEngine.Object.FindObjectsOfType<Pickup_Crystal>(), c => c.name == name).gameObject;
    }

    [Fact]
    public void CrystalCountsSavesAndStaysCollectedWhenStartedAgain()
    {
        Load(0);
        GameObject crystal = Crystal("Crystal (Hub)");

        WalkToHubCrystal();

        Assert.Equal(1, Game.currentCrystals);
        Assert.True(Counter("crystalsCounter").localScale.x > 1f);
        Assert.True(Scenes.Panels["CRYSTAL!"].activeInHierarchy);
        Assert.Equal("Game Saved", Scenes.Texts["saved"].text);
        Assert.True(Scenes.Texts["saved"].gameObject.activeInHierarchy);
        Assert.False(crystal.GetComponentInChildren<ParticleSystem>().isPlaying);

        // After a restart the crystal loads as collected, with its collectedMaterial and no
        // particles. Walking through it again adds nothing and shows no save notice.
        Restart();
        Load(0);
        crystal = Crystal("Crystal (Hub)");
        Assert.Equal(1, Game.currentCrystals);
        Assert.Same(Scenes.Get<Material>(crystal.GetComponent<Pickup_Crystal>(), "collectedMaterial"), crystal.GetComponent<Renderer>().material);
        Assert.False(crystal.GetComponentInChildren<ParticleSystem>().isPlaying);
        WalkToHubCrystal();
        Assert.Equal(1, Game.currentCrystals);
        Assert.False(Scenes.Texts["saved"].gameObject.activeInHierarchy);
    }

    [Fact]
    public void CollectedStatusIsPerSceneAndNameAndTheCountAddsUp()
    {
        Load(0);
        WalkToHubCrystal();
        Assert.Equal(1, Game.currentCrystals);

        // A crystal of the same name in another scene is its own.
        beforeWake = null;
        // The copy in level one starts collectable, so the saved status depends on the scene as
        // well as the name. Collecting it brings the total to two.
        Level(1, () => Scenes.Crystal("Crystal (Hub)", Lane + Vector3.left * 3f));
        GameObject same = Crystal("Crystal (Hub)");
        Assert.True(same.GetComponent<Collider>().enabled);
        WalkUntil(() => Game.currentCrystals == 2);

        // On the next run level one's copy loads with its collider off, and the count of 2
        // includes both scenes.
        Restart();
        Load(1);
        Assert.Equal(2, Game.currentCrystals);
        Assert.False(Crystal("Crystal (Hub)").GetComponent<Collider>().enabled);
    }
}

public class HealthPickupTests : PickupPlay
{
    /// <summary>
    /// Places a health pickup of the given amount three units along the lane and returns it after
    /// the scene loads.
    /// </summary>
    Pickup_Health LoadWithHealth(int amount)
    {
        Pickup_Health pickup = null;
        Level(1, () => pickup = Scenes.HealthPickup(Lane + Vector3.left * 3f, amount));
        return pickup;
    }

    [Fact]
    public void HealthPickupHealsByItsAmount()
    {
        Pickup_Health pickup = LoadWithHealth(1);
        Health health = Player.GetComponent<Health>();
        // Starting from full health of 3, 2 damage followed by a heal of 1 leaves 2.
        health.TakeDamage(2);

        // 0.6 seconds of walking reaches the pickup.
        Hold("Horizontal", 1f, 0.6f);

        Assert.Equal(2, health.currentHealth);
        Assert.False(pickup.GetComponent<Collider>().enabled);
    }

    [Theory]
    [InlineData(1, 2, 3, true)]
    [InlineData(0, 2, 3, false)]
    public void HealingStopsAtFullHealthAndAFullPlayerLeavesIt(int damage, int amount, int expected, bool collected)
    {
        // With damage 1 and amount 2, health is capped at 3 and the pickup is used up. With no
        // damage, health stays at 3 and the pickup keeps its collider and renderer.
        Pickup_Health pickup = LoadWithHealth(amount);
        Health health = Player.GetComponent<Health>();
        health.TakeDamage(damage);

        Hold("Horizontal", 1f, 0.6f);

        Assert.Equal(expected, health.currentHealth);
        Assert.Equal(collected, !pickup.GetComponent<Collider>().enabled);
        Assert.Equal(collected, !pickup.GetComponent<Renderer>().enabled);
    }
}

public class KartPartTests : PickupPlay
{
    [Fact]
    public void KartPartShowsItsTextForFiveSecondsThenIsGone()
    {
        Pickup_KartPart part = null;
        Level(1, () => part = Scenes.KartPart(Lane + Vector3.left * 3f, "Kart part!"));

        WalkUntil(() => Game.hasKartPart);
        // The dialog still shows one second after pickup. After 4.6 more seconds, 5.6 in all, the
        // part is deactivated and the dialog hidden.
        Run(1f);

        Assert.Equal("Kart part!", Scenes.Texts["dialog"].text);
        Assert.True(Scenes.Texts["dialog"].gameObject.activeInHierarchy);
        Assert.False(part.GetComponent<Renderer>().enabled);
        Run(4.6f);
        Assert.False(part.gameObject.activeSelf);
        Assert.False(Scenes.Texts["dialog"].gameObject.activeInHierarchy);
    }
}

public class WindmillTests : PickupPlay
{
    /// <summary>
    /// The windmill crystal held by level one's scene manager, read once the scene has loaded.
    /// </summary>
    GameObject crystal;

    void LoadBlades(float second)
    {
        Level(1, () =>
        {
            // Blade One is 2 units along the lane and the windmill is at 6. A second of 4 puts
            // both blades before the windmill; 9 puts blade Two past it.
            Scenes.Blade(Lane + Vector3.left * 2f, Pickup_Blade_Windmill.piece.One);
            Scenes.Blade(Lane + Vector3.left * second, Pickup_Blade_Windmill.piece.Two);
            Scenes.Windmill(Lane + Vector3.left * 6f);
        });
        crystal = Scenes.Get<GameObject>(One, "windmillCrystal");
    }

    [Fact]
    public void BothBladesAtTheWindmillShowItsCrystal()
    {
        LoadBlades(4f);
        Assert.False(crystal.activeSelf);

        WalkUntil(() => crystal.activeSelf);

        Assert.True(One.hasWindmillBlade1 && One.hasWindmillBlade2);
    }

    [Fact]
    public void OneBladeIsNotEnoughAndTheCrystalShowsOnce()
    {
        LoadBlades(9f);
        // Passing the windmill at x below Lane.x - 7 with only blade One leaves the crystal
        // hidden.
        WalkUntil(() => Player.transform.position.x < Lane.x - 7f);
        Assert.True(One.hasWindmillBlade1);
        Assert.False(One.hasWindmillBlade2);
        Assert.False(crystal.activeSelf);

        // Walking on picks up blade Two at 9, and walking back east to the windmill shows the
        // crystal and clears canSpawnWindmillCrystal.
        WalkUntil(() => One.hasWindmillBlade2);
        WalkUntil(() => crystal.activeSelf, -1f);
        Assert.False(One.canSpawnWindmillCrystal);
        // Once hidden, the crystal stays hidden when the player passes the windmill again in both
        // directions.
        crystal.SetActive(false);
        WalkUntil(() => Player.transform.position.x > Lane.x - 4f, -1f);
        WalkUntil(() => Player.transform.position.x < Lane.x - 8f);
        Assert.False(crystal.activeSelf);
    }
}

public class ImpulseAndDespawnTests : PickupPlay
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ImpulseThrowsUpWithScatterAndCollidesAfterATick(bool sidescroller)
    {
        GameObject coin = null;
        beforeWake += i => Player.GetComponent<CharacterMotor>().sidescroller = sidescroller;
        // Both handlers run before scene 1 wakes, so the motor's mode is set and the coin's throw
        // starts with the scene.
        beforeWake += i => coin = (GameObject)UnityEngine.Object.Instantiate(Scenes.SpilledCoin(30f), Lane + Vector3.left * 3f, Quaternion.identity);
        Host.LoadScene(1);
        // The collider on the coin's second child stays disabled for the first steps after the
        // throw and is enabled by 0.3 seconds.
        Collider body = coin.transform.GetChild(1).GetComponent<Collider>();
        Host.Step(3);

        Vector3 moved = coin.transform.position - (Lane + Vector3.left * 3f);
        Assert.True(moved.y > 0.2f);
        Assert.NotEqual(0f, moved.x);
        // In sidescroller mode the throw has no z part. Otherwise the test expects z to equal x to
        // five places.
        Assert.Equal(sidescroller ? 0f : moved.x, moved.z, 5);
        Assert.False(body.enabled);
        Run(0.3f);
        Assert.True(body.enabled);
        Run(4f);
        // Four seconds later the coin has come down, with y between 0 and 0.3.
        Assert.InRange(coin.transform.position.y, 0f, 0.3f);
    }

    [Fact]
    public void BrokenCrateSpillsACoinThatGoesBackToThePoolAfterItsTime()
    {
        Load(1);
        // The pooled prefab is read from the breakable crate's Health so it can be spawned again
        // later.
        GameObject spilled = Scenes.Get<GameObject>(GameObject.FindGameObjectWithTag("Breakable").GetComponent<Health>(), "spawnOnDeath");
        // 3.2 seconds of walking left followed by Attack breaks the crate, and the spilled coin is
        // found by its Despawn_PoolManager.
        Hold("Horizontal", -1f, 3.2f);
        Press("Attack");
        Run(0.5f);
        GameObject coin = UnityEngine.Object.FindObjectOfType<Despawn_PoolManager>().gameObject;
        Assert.True(coin.transform.position.y > 2f);
        Run(2.5f);
        Vector3 crate = new Vector3(30f, 0f, 0f), landed = coin.transform.position;
        // Seen from above, it lands more than half a unit from the crate at (30, 0, 0) and is not
        // collected.
        Assert.True(Vector3.Distance(crate, new Vector3(landed.x, 0f, landed.z)) > 0.5f);
        Assert.Equal(0, Game.currentCoins);

        // At 0.5 + 2.5 + 26.8 = 29.8 seconds after the attack the coin is still active. By 30.3 it
        // has gone back to the pool.
        Run(26.8f);
        Assert.True(coin.activeSelf);
        Run(0.5f);
        Assert.False(coin.activeSelf);
        // Spawning the same prefab returns that very transform, so the pool reused the instance.
        Assert.Same(coin.transform, PathologicalGames.PoolManager.Pools["PoolManager"].Spawn(spilled.transform, Vector3.zero, Quaternion.identity));

        // Spawned again from the pool, it goes back after its time once more.
        Run(30.5f);
        Assert.False(coin.activeSelf);
    }
}
