using TMPro;
using UnityEngine;

// Pickups: coins, platinum coins, crystals, health, the kart part, windmill blades and their
// windmill, and the spilled coin that a broken crate throws out and that goes back to the pool
// after its time.
public static partial class Scenes
{
    static T Pickup<T>(string name, Vector3 position, bool box = false, bool prefab = false) where T : Pickup_Base
    {
        GameObject go = prefab ? Host.Prefab(name) : Make(name, null, position);
        if (box)
        {
            go.AddComponent<BoxCollider>();
        }
        go.AddComponent<MeshRenderer>().material = new Material(name);
        Particles(go.transform);
        T pickup = go.AddComponent<T>();
        pickup.collectSound = Clip(name + " Sound", 0.5f);
        pickup.pickupParticleEffect = Host.Prefab(name + " Sparkle");
        pickup.pickupParticleEffect.AddComponent<ParticleSystem>().duration = 1f;
        return pickup;
    }

    public static Pickup_Coin Coin(Vector3 position)
    {
        return Pickup<Pickup_Coin>("Coin", position);
    }

    public static Pickup_Coin_Platinum PlatinumCoin(Vector3 position)
    {
        return Pickup<Pickup_Coin_Platinum>("Platinum Coin", position);
    }

    public static Pickup_Health HealthPickup(Vector3 position, int amount)
    {
        Pickup_Health health = Pickup<Pickup_Health>("Health", position);
        Set(health, "healAmount", amount);
        return health;
    }

    public static Pickup_KartPart KartPart(Vector3 position, string text)
    {
        Pickup_KartPart part = Pickup<Pickup_KartPart>("Kart Part", position, true);
        Set(part, "pickupText", text);
        return part;
    }

    public static Pickup_Blade_Windmill Blade(Vector3 position, Pickup_Blade_Windmill.piece piece)
    {
        Pickup_Blade_Windmill blade = Pickup<Pickup_Blade_Windmill>("Windmill Blade " + piece, position);
        blade.blade = piece;
        return blade;
    }

    public static WindmillTrigger Windmill(Vector3 position)
    {
        return Trigger<WindmillTrigger>("Windmill", position, new Vector3(2f, 4f, 2f));
    }

    // The prefab of a coin thrown out with a random impulse: a trigger to collect it, a solid child
    // to land on, air drag to keep it near, and a timed return to the pool.
    public static GameObject SpilledCoin(float despawnTime)
    {
        GameObject go = Pickup<Pickup_Coin>("Spilled Coin", Vector3.zero, prefab: true).gameObject;
        go.AddComponent<Rigidbody>().drag = 3f;
        GameObject solid = Make("Spilled Coin Body", go.transform);
        solid.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
        Set(go.AddComponent<ApplyRandomImpulse>(), "physicsCollider", solid.GetComponent<Collider>());
        Set(go.AddComponent<Despawn_PoolManager>(), "despawnTime", despawnTime);
        return go;
    }

    static partial void PlacePickups(int index)
    {
        Panels["CRYSTAL!"] = Get<GameObject[]>(UI, "collectedTextLetters")[0];
        if (index == 0)
        {
            Coin(new Vector3(0f, 1f, 5f));
            Coin(new Vector3(0f, 1f, 6.5f));
            PlatinumCoin(new Vector3(0f, 1f, 8f));
            Crystal("Crystal (Hub)", new Vector3(0f, 1.5f, 12f));
            Hazard hazard = Trigger<Hazard>("Spikes", new Vector3(6f, 0.5f, 10f), new Vector3(2f, 1f, 2f));
            hazard.triggerEnter = true;
            hazard.collisionEnter = false;
            HealthPickup(new Vector3(-6f, 1f, 8f), 1);
        }
        else if (index == 1)
        {
            SceneManager_One one = SceneManager.GetComponent<SceneManager_One>();
            Blade(new Vector3(-22f, 1f, 0f), Pickup_Blade_Windmill.piece.One);
            Blade(new Vector3(-25f, 1f, 0f), Pickup_Blade_Windmill.piece.Two);
            Windmill(new Vector3(-29f, 1f, 0f));
            Get<GameObject>(one, "windmillCrystal").transform.position = new Vector3(-33f, 1.5f, 0f);
            KartPart(new Vector3(-38f, 1f, 0f), "A kart part! Someone could fix a kart with this.");
            // Where a spilled coin is while it can be collected.
            Readout.Show("spilled", () =>
            {
                Despawn_PoolManager coin = Object.FindObjectOfType<Despawn_PoolManager>();
                return coin && coin.GetComponent<Collider>().enabled ? coin.transform.position.ToString() : "";
            });
        }
    }
}
