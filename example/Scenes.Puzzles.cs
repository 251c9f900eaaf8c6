using System;
using System.Globalization;
using TMPro;
using UnityEngine;

/// <summary>
/// Puzzles and travel: lights out and the snowman (level two), the sphinx paws, teleports, moving
/// platform, launcher, goal and ambient light zones (level three), the memory game and the portals
/// (hub), and layer culling on every main camera.
/// </summary>
public static partial class Scenes
{
    // Built inactive and woken once its fields are set, in a live scene as in a loading one.
    static GameObject Asleep(string name, Vector3 position, Vector3 size, bool trigger = true)
    {
        GameObject go = Make(name, null, position);
        go.SetActive(false);
        if (size != Vector3.zero)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
        }
        return go;
    }

    static T Wake<T>(T component) where T : Component
    {
        component.gameObject.SetActive(true);
        return component;
    }

    // A row of lights-out buttons, each linked to its neighbours, given to SceneManager_Two.
    public static ButtonPress_LightsOut[] LightsOut(Vector3 first, Vector3 step, params bool[] lit)
    {
        ButtonPress_LightsOut[] buttons = new ButtonPress_LightsOut[lit.Length];
        Material on = Material("Lit"), off = Material("Unlit");
        for (int i = 0; i < lit.Length; i++)
        {
            GameObject go = Asleep("Lights Out " + i, first + step * i, new Vector3(2f, 0.5f, 2f));
            go.AddComponent<MeshRenderer>().material = off;
            buttons[i] = go.AddComponent<ButtonPress_LightsOut>();
            buttons[i].lit = lit[i];
            Set(buttons[i], "litMaterial", on);
            Set(buttons[i], "unlitMaterial", off);
        }
        for (int i = 0; i < lit.Length; i++)
        {
            Set(buttons[i], "linkedButtons", Array.FindAll(buttons, b => Math.Abs(Array.IndexOf(buttons, b) - i) == 1));
        }
        Set(SceneManager.GetComponent<SceneManager_Two>(), "lightsOutButtons", buttons);
        Array.ForEach(buttons, b => Wake(b));
        return buttons;
    }

    public static LightsOutReset LightsReset(Vector3 position)
    {
        return Wake(Asleep("Lights Out Reset", position, new Vector3(3f, 3f, 3f)).AddComponent<LightsOutReset>());
    }

    public static SnowmanBase Snowball(Vector3 position)
    {
        GameObject go = Asleep("Snowball", position, Vector3.zero);
        go.AddComponent<SphereCollider>().radius = 0.75f;
        go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        return Wake(go.AddComponent<SnowmanBase>());
    }

    // The base tweens to `position`, the head and arms drop onto it from above.
    public static SnowmanBaseTrigger SnowmanSpot(Vector3 trigger, Vector3 position)
    {
        SnowmanBaseTrigger spot = Asleep("Snowman Base Trigger", trigger, new Vector3(2f, 2f, 2f)).AddComponent<SnowmanBaseTrigger>();
        Set(spot, "pieces", Make("Snowman Pieces", null, position + new Vector3(0f, 12f, 0f)));
        Set(spot, "baseTransform", Make("Snowman Base", null, position).transform);
        Set(spot, "builtPosition", Make("Snowman Built", null, position + new Vector3(0f, 1.5f, 0f)).transform);
        return Wake(spot);
    }

    // A breakable paw of the sphinx: breaking it spawns a SphinxPaw, which counts it.
    public static Health SphinxPawStone(Vector3 position, int health)
    {
        GameObject go = Asleep("Sphinx Paw Stone", position, new Vector3(2f, 1f, 2f), false);
        go.tag = "Breakable";
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<MeshRenderer>();
        Health stone = go.AddComponent<Health>();
        stone.originalHealth = health;
        GameObject paw = Host.Prefab("Sphinx Paw");
        paw.AddComponent<SphinxPaw>();
        Set(stone, "spawnOnDeath", paw);
        return Wake(stone);
    }

    // Area around `center`: buttons 0 to 3 at its corners (-x-z, +x-z, -x+z, +x+z), crystal slots along +z.
    public static FireSaysController MemoryGame(Vector3 center, int slots, int rounds)
    {
        GameObject go = Asleep("Memory Game", center + Vector3.up, new Vector3(12f, 4f, 12f));
        go.AddComponent<DealDamage>();
        FireSaysController game = go.AddComponent<FireSaysController>();
        Set(game, "totalSequences", rounds);
        Set(game, "failedSound", Clip("Memory Failed"));
        Set(game, "completedSound", Clip("Memory Completed"));
        Set(game, "filledCrystalMat", Material("Filled Crystal"));
        Set(game, "filledCrystalSound", Clip("Crystal Placed"));
        Set(game, "allFilledCrystalSound", Clip("Crystals Filled"));
        Transform cam = Make("Memory Camera", null, center + new Vector3(0f, 12f, -10f)).transform;
        cam.LookAt(center);
        Set(game, "gameCamLocation", cam);
        GameObject[] empty = new GameObject[slots];
        for (int i = 0; i < slots; i++)
        {
            empty[i] = Make("Empty Crystal " + i, null, center + new Vector3((i - (slots - 1) / 2f) * 1.5f, 1f, 5f));
            empty[i].AddComponent<MeshRenderer>().material = Material("Empty Crystal");
            Particles(empty[i].transform);
        }
        Set(game, "emptyCrystals", empty);
        FireSaysButton[] buttons = new FireSaysButton[4];
        Material lit = Material("Fire Lit");
        for (int i = 0; i < 4; i++)
        {
            GameObject b = Make("Memory Button " + i, null, center + new Vector3(i % 2 == 0 ? -3f : 3f, 0f, i < 2 ? -3f : 3f));
            BoxCollider box = b.AddComponent<BoxCollider>();
            box.size = new Vector3(2f, 0.5f, 2f);
            box.isTrigger = true;
            b.AddComponent<MeshRenderer>().material = Material("Fire Unlit");
            b.AddComponent<Animator>();
            buttons[i] = b.AddComponent<FireSaysButton>();
            Set(buttons[i], "buttonNumber", i);
            Set(buttons[i], "litMaterial", lit);
            Set(buttons[i], "litSound", Clip("Fire Lit"));
            Set(buttons[i], "controller", game);
        }
        Set(game, "buttons", buttons);
        return Wake(game);
    }

    public static PortalEnter_Level Portal(Vector3 position, int scene)
    {
        PortalEnter_Level portal = Asleep("Portal " + scene, position, new Vector3(2f, 3f, 2f)).AddComponent<PortalEnter_Level>();
        Set(portal, "sceneToLoad", scene);
        Set(portal, "enterSound", Clip("Portal"));
        portal.cameraLocation = Make("Portal Camera", null, position + new Vector3(6f, 3f, 0f)).transform;
        portal.cameraLocation.LookAt(position);
        return Wake(portal);
    }

    public static TeleportInsideScene Teleport(Vector3 position, Vector3 destination, bool sidescroller, float ambient)
    {
        TeleportInsideScene teleport = Asleep("Teleport", position, new Vector3(2f, 3f, 2f)).AddComponent<TeleportInsideScene>();
        Set(teleport, "destination", Make("Teleport Destination", null, destination).transform);
        Set(teleport, "switchToSidescroller", sidescroller);
        Set(teleport, "ambientIntensity", ambient);
        return Wake(teleport);
    }

    // Rides from `from` to `to`, the camera on a path beside it.
    public static PlatformTransport Platform(Vector3 from, Vector3 to, bool final, bool sidescroller)
    {
        GameObject go = Asleep("Moving Platform", from, new Vector3(3f, 1f, 3f));
        go.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
        go.AddComponent<MeshRenderer>();
        PlatformTransport platform = go.AddComponent<PlatformTransport>();
        Set(platform, "isFinalPlatform", final);
        Set(platform, "switchToSidescroller", sidescroller);
        Set(platform, "ambientIntensity", 0.8f);
        Set(platform, "playerPosition", Make("Platform Seat", go.transform, Vector3.up).transform);
        Set(platform, "movePath", Path("Platform Path", 4f, from, to));
        Vector3 side = new Vector3(0f, 6f, -10f);
        CameraPathAnimator cam = Path("Platform Camera Path", 4f, from + side, to + side);
        cam.animationObject = MainCamera.transform;
        Set(platform, "cameraPath", cam);
        return Wake(platform);
    }

    public static PropelToIsland Launcher(Vector3 position, Vector3 target)
    {
        PropelToIsland launcher = Asleep("Launcher", position, new Vector3(2f, 3f, 2f)).AddComponent<PropelToIsland>();
        Set(launcher, "fireLocation", Make("Island", null, target).transform);
        return Wake(launcher);
    }

    public static Goal GoalZone(Vector3 position, int next, float delay, float lift)
    {
        GameObject go = Asleep("Goal", position, Vector3.zero);
        CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
        capsule.radius = 1.5f;
        capsule.height = 12f;
        Goal goal = go.AddComponent<Goal>();
        goal.nextLevelIndex = next;
        goal.loadDelay = delay;
        goal.lift = lift;
        return Wake(goal);
    }

    // Dims to `intensity` on entering, back to 1 on leaving.
    public static SetAmbientLight AmbientZone(Vector3 position, Vector3 size, float intensity)
    {
        GameObject go = Asleep("Ambient Light Zone", position, size);
        SetAmbientLight enter = go.AddComponent<SetAmbientLight>();
        Set(enter, "ambientIntensity", intensity);
        go.AddComponent<SetAmbientLight>().trigger = SetAmbientLight.triggerType.Exit;
        return Wake(enter);
    }

    static partial void PlacePuzzles(int index)
    {
        MainCamera.AddComponent<Camera_LayerCulling>();
        if (index == 0)
        {
            // Each level's portal, with the hub's exit from that level just in front of it.
            SceneManager_Hub hub = SceneManager.GetComponent<SceneManager_Hub>();
            string[] exits = { "sceneOneTransform", "sceneTwoTransform", "sceneThreeTransform" };
            for (int i = 0; i < 3; i++)
            {
                Portal(new Vector3(-25f, 1f, 8f * i - 8f), i + 1);
                Transform exit = Get<Transform>(hub, exits[i]);
                exit.position = new Vector3(-21f, 1f, 8f * i - 8f);
                exit.rotation = Quaternion.Euler(0f, 90f, 0f);
            }
            FireSaysButton[] buttons = Get<FireSaysButton[]>(MemoryGame(new Vector3(35f, 0f, 35f), 5, 3), "buttons");
            Readout.Show("fire", Readout.Lit(buttons, Get<Material>(buttons[0], "litMaterial"), ""));
        }
        else if (index == 2)
        {
            ButtonPress_LightsOut[] buttons = LightsOut(new Vector3(12f, 0f, 6f), new Vector3(6f, 0f, 0f), true, false, true);
            Readout.Show("lights", Readout.Lit(buttons, Get<Material>(buttons[0], "litMaterial"), "none"));
            LightsReset(new Vector3(28f, 1f, -6f));
            Portal(new Vector3(20f, 1f, -14f), 0);
            Snowball(new Vector3(-22f, 0.75f, 4f));
            SnowmanSpot(new Vector3(-27f, 1f, 4f), new Vector3(-30f, 1f, 4f));
            Trigger<Killzone>("Killzone", new Vector3(-22f, 0.5f, 7.5f), new Vector3(4f, 1f, 2f));
        }
        else if (index == 3)
        {
            foreach (Vector3 paw in new[] { new Vector3(-5f, 0.5f, 22f), new Vector3(5f, 0.5f, 22f), new Vector3(-5f, 0.5f, 38f), new Vector3(5f, 0.5f, 38f) })
            {
                SphinxPawStone(paw, 2);
            }
            AmbientZone(new Vector3(30f, 1f, 0f), new Vector3(6f, 4f, 6f), 0.3f);
            Teleport(new Vector3(40f, 1f, -10f), new Vector3(70f, 1f, -30f), true, 0.6f);
            Teleport(new Vector3(80f, 1f, -30f), new Vector3(40f, 1f, -16f), false, 1f);
            Platform(new Vector3(40f, 0f, 10f), new Vector3(70f, 0f, 10f), true, false);
            Launcher(new Vector3(60f, 1f, 0f), new Vector3(70f, 10f, 0f));
            GoalZone(new Vector3(85f, 1f, 0f), 0, 2f, 11f);
            Portal(new Vector3(88f, 1f, -10f), 0);
            SceneManager_Three three = SceneManager.GetComponent<SceneManager_Three>();
            Readout.Show("paws", () => three.pawsDestroyed + "/" + three.pawsToDestroy);
            Readout.Show("light", () => RenderSettings.ambientIntensity.ToString("0.00", CultureInfo.InvariantCulture) + " near " + Camera.main.nearClipPlane.ToString("0.###", CultureInfo.InvariantCulture));
        }
    }
}

// Reports a state the screen would show, under its own name in the status line.
public class Readout : MonoBehaviour
{
    Func<string> read;
    TextMeshProUGUI text;

    public static void Show(string reported, Func<string> read)
    {
        Readout shown = Scenes.Make(reported, Scenes.MainCamera.transform).AddComponent<Readout>();
        shown.read = read;
        shown.text = shown.gameObject.AddComponent<TextMeshProUGUI>();
        Scenes.Texts[reported] = shown.text;
    }

    // The indexes of the lamps showing the lit material, or `none`.
    public static Func<string> Lit(Component[] lamps, Material lit, string none)
    {
        return () =>
        {
            string on = string.Join(",", Array.FindAll(Array.ConvertAll(lamps, l => l.GetComponent<Renderer>().material == lit ? Array.IndexOf(lamps, l) : -1), i => i >= 0));
            return on.Length > 0 ? on : none;
        };
    }

    void LateUpdate()
    {
        text.text = read();
    }
}
