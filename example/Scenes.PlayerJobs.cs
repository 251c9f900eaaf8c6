using UnityEngine;

// The player's jobs: enemies and breakables to hit, hazards, kill zones, quicksand, falling blocks,
// walls and ledges, water, powerups and a sidescroller pad, in level one east of the spawn.
public static partial class Scenes
{
    public static GameObject Wall(Vector3 position, Vector3 size, string name = "Wall", string tag = "Untagged")
    {
        GameObject go = Make(name, null, position, tag);
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    // What the player can stand on and see carries a mesh and a material: the footsteps read them.
    static void Surface(MeshRenderer renderer)
    {
        renderer.material = new Material(renderer.name);
        renderer.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
    }

    // A loose body; drag stands for the ground friction that stops it after a knock.
    public static GameObject Body(string name, Vector3 position, string tag = "Untagged", int health = 0)
    {
        GameObject go = Wall(position, Vector3.one, name, tag);
        Surface(go.AddComponent<MeshRenderer>());
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.constraints = RigidbodyConstraints.FreezeRotation;
        body.drag = 4f;
        if (health > 0)
        {
            Health life = go.AddComponent<Health>();
            life.originalHealth = life.currentHealth = health;
        }
        return go;
    }

    public static GameObject Enemy(Vector3 position, bool immune = false)
    {
        EnemyAI enemy = Body(immune ? "Immune Enemy" : "Enemy", position, "Enemy", 3).AddComponent<EnemyAI>();
        enemy.immuneToBounceAttack = immune;
        Set(enemy, "bounceSound", Clip("Bounce", 0.3f));
        return enemy.gameObject;
    }

    public static Hazard Hazard(Vector3 position, Vector3 size)
    {
        Hazard hazard = Wall(position, size, "Hazard").AddComponent<Hazard>();
        hazard.hitSound = Clip("Hazard Hit", 0.3f);
        return hazard;
    }

    public static FallingBlock FallingBlock(Vector3 position)
    {
        GameObject block = Wall(position, new Vector3(3f, 0.5f, 3f), "Falling Block");
        Surface(block.AddComponent<MeshRenderer>());
        // Falls level: the stand-in's contacts do not stop a spin, so a tipped block would tumble on.
        block.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        BoxCollider top = Make("Falling Block Top", block.transform, new Vector3(0f, 0.4f, 0f)).AddComponent<BoxCollider>();
        top.size = new Vector3(2.8f, 0.5f, 2.8f);
        top.isTrigger = true;
        FallingBlock falling = block.AddComponent<FallingBlock>();
        Set(falling, "fallSound", Clip("Block Fall", 0.5f));
        return falling;
    }

    public static T Powerup<T>(Vector3 position) where T : Component
    {
        GameObject go = Wall(position, Vector3.one, typeof(T).Name);
        go.AddComponent<MeshRenderer>();
        Make("Powerup Light", go.transform).AddComponent<Light>();
        T powerup = go.AddComponent<T>();
        Set(powerup, "pickupSound", Clip("Powerup", 0.5f));
        return powerup;
    }

    public static TeleportInsideScene Pad(Vector3 position, Vector3 destination, bool sidescroller)
    {
        // Built inactive so Awake sees the fields, as it would in a scene file.
        GameObject go = Make("Teleport Pad", null, position);
        go.SetActive(false);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(2f, 1f, 2f);
        box.isTrigger = true;
        TeleportInsideScene pad = go.AddComponent<TeleportInsideScene>();
        Set(pad, "destination", Make("Pad Destination", null, destination).transform);
        Set(pad, "switchToSidescroller", sidescroller);
        Set(pad, "setDestinationRespawn", false);
        go.SetActive(true);
        return pad;
    }

    static partial void PlacePlayerJobs(int index)
    {
        if (index != 1)
        {
            return;
        }
        // The camera faces -z here: Horizontal=-1 walks east (+x), Vertical=-1 north (+z). The rows
        // z = 4 and z = -4 are kept free to walk along. Combat row, z = 0.
        Set(Body("Crate", new Vector3(30f, 0.5f, 0f), "Breakable", 1).GetComponent<Health>(), "spawnOnDeath", SpilledCoin(30f));
        Enemy(new Vector3(38f, 0.5f, 0f));
        Enemy(new Vector3(46f, 0.5f, 0f));
        Enemy(new Vector3(54f, 0.5f, 0f), true);
        Powerup<Powerup_Invincibility>(new Vector3(64f, 1f, 0f));
        Enemy(new Vector3(68f, 0.5f, 0f));
        Powerup<Powerup_Flying>(new Vector3(80f, 1f, 0f));

        // Movement row, z = 10.
        Wall(new Vector3(30f, 5f, 10f), new Vector3(1f, 10f, 4f));
        Wall(new Vector3(44f, 2f, 10f), new Vector3(4f, 4f, 4f), "Ledge");
        Trigger<Water>("Water", new Vector3(58f, 1.5f, 10f), new Vector3(8f, 3f, 6f));
        Pad(new Vector3(72f, 0.5f, 10f), new Vector3(78f, 1f, 10f), true);
        Pad(new Vector3(88f, 0.5f, 10f), new Vector3(88f, 1f, 4f), false);

        // Damage row, z = -10: from the free row z = -4, knock the enemies and push the bodies south
        // into the pits.
        Hazard(new Vector3(30f, 0.5f, -10f), new Vector3(1f, 1f, 2f));
        Trigger<Killzone>("Killzone", new Vector3(44f, 0.5f, -12.25f), new Vector3(6f, 1f, 5.5f));
        Enemy(new Vector3(42.5f, 0.5f, -8f));
        GameObject snowball = Body("Snowball", new Vector3(45.5f, 1f, -8.4f));
        snowball.transform.localScale = Vector3.one * 2f;
        snowball.AddComponent<SnowmanBase>();
        Trigger<QuickSand>("QuickSand", new Vector3(60f, 0.5f, -12.25f), new Vector3(6f, 1f, 5.5f));
        Enemy(new Vector3(58.5f, 0.5f, -8f));
        Body("Barrel", new Vector3(61.5f, 1f, -8.4f)).transform.localScale = Vector3.one * 2f;
        FallingBlock(new Vector3(74f, 2.25f, -10f));
        Panels["Invincible"] = Get<GameObject>(Player.GetComponent<PlayerMove>(), "invincibilityBox");
    }
}
