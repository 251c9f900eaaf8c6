/*
 * Builds the puzzle and travel objects for the scene whose build index PlacePuzzles receives, and
 * the Readout component that reports their state. Scripts that read their fields in Awake are made
 * with Dormant, filled in through Set, then activated with Rouse. Objects that only read fields
 * later are made active straight away with Trigger. Readout.Show gives each reported value a text
 * under Scenes.Texts and refreshes it every frame from a callback. Program.Status prints those
 * texts only while they are non-empty.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

// Puzzle and travel jobs, placed in the scenes that hold them.
public static partial class Scenes
{
    // For scripts whose Awake reads their fields: built inactive, woken once the fields are set.
    static GameObject Dormant(string name, Vector3 position, Vector3 size)
    {
        GameObject go = Trigger<MeshRenderer>(name, position, size).gameObject;
        // Awake of a component added to an inactive object waits until the object is activated, so
        // fields set before Rouse are in place when it runs.
        go.SetActive(false);
        return go;
    }

    static T Rouse<T>(T component) where T : Component
    {
        // Activating runs the pending Awake of every component added while the object was
        // inactive; returning the component lets callers finish with return Rouse(x).
        component.gameObject.SetActive(true);
        return component;
    }

    // A row of lights-out buttons, each linked to its neighbours, given to SceneManager_Two.
    public static ButtonPress_LightsOut[] LightsOut(Vector3 first, Vector3 step, params bool[] lit)
    {
        ButtonPress_LightsOut[] buttons = new ButtonPress_LightsOut[lit.Length];
        Material on = new Material("Lit"), off = new Material("Unlit");
        for (int i = 0; i < lit.Length; i++)
        {
            buttons[i] = Trigger<ButtonPress_LightsOut>("Lights Out " + i, first + step * i, new Vector3(2f, 0.5f, 2f));
            buttons[i].gameObject.AddComponent<MeshRenderer>().material = off;
            buttons[i].lit = lit[i];
            Set(buttons[i], "litMaterial", on);
            Set(buttons[i], "unlitMaterial", off);
        }
        for (int i = 0; i < lit.Length; i++)
        {
            // A button links only the buttons whose index differs from its own by one. With three
            // buttons, button 1 links 0 and 2, while button 0 links only 1.
            Set(buttons[i], "linkedButtons", Array.FindAll(buttons, b => Math.Abs(Array.IndexOf(buttons, b) - i) == 1));
        }
        // The whole row is handed to SceneManager_Two in order, so its array indexes match the
        // button names.
        Set(SceneManager.GetComponent<SceneManager_Two>(), "lightsOutButtons", buttons);
        return buttons;
    }

    public static SnowmanBase Snowball(Vector3 position)
    {
        GameObject go = Make("Snowball", null, position);
        // With the centre placed at height 0.75, as in scene 2, the 0.75 radius puts the bottom of
        // the sphere at height 0.
        go.AddComponent<SphereCollider>().radius = 0.75f;
        go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        SnowmanBase ball = go.AddComponent<SnowmanBase>();
        Set(ball, "resetParticles", Effect("Snow Puff"));
        return ball;
    }

    // The base tweens to `position`, the pieces drop onto it.
    public static SnowmanBaseTrigger SnowmanSpot(Vector3 trigger, Vector3 position)
    {
        SnowmanBaseTrigger spot = Trigger<SnowmanBaseTrigger>("Snowman Base Trigger", trigger, new Vector3(2f, 2f, 2f));
        // The pieces start 12 units above the base position so they have room to drop onto it; the
        // built position is 1.5 above the base.
        Set(spot, "pieces", Make("Snowman Pieces", null, position + new Vector3(0f, 12f, 0f)));
        Set(spot, "baseTransform", Make("Snowman Base", null, position).transform);
        Set(spot, "builtPosition", Make("Snowman Built", null, position + new Vector3(0f, 1.5f, 0f)).transform);
        return spot;
    }

    // A breakable paw of the sphinx: breaking it spawns a SphinxPaw, which counts it.
    public static Health SphinxPawStone(Vector3 position, int health)
    {
        GameObject go = Dormant("Sphinx Paw Stone", position, new Vector3(2f, 1f, 2f));
        // Dormant's collider is a trigger; the stone needs a solid one so it can be hit and stood
        // against.
        go.GetComponent<Collider>().isTrigger = false;
        Surface(go.GetComponent<MeshRenderer>());
        go.tag = "Breakable";
        // Kinematic, so the stone stays put when struck.
        go.AddComponent<Rigidbody>().isKinematic = true;
        Health stone = go.AddComponent<Health>();
        stone.originalHealth = health;
        // The prefab from Host.Prefab carries the SphinxPaw that the death spawn brings into the
        // scene.
        Set(stone, "spawnOnDeath", Host.Prefab("Sphinx Paw").AddComponent<SphinxPaw>().gameObject);
        return Rouse(stone);
    }

    // Buttons 0 to 3 at the area's corners (-x-z, +x-z, -x+z, +x+z), crystal slots on its +z side:
    // as many as the scenes offer crystals, since each crystal held fills the next slot.
    public static FireSaysController MemoryGame(Vector3 center, int slots, int rounds)
    {
        // The area is raised one unit so the 4-unit-high box sits from height -1 to 3 around the
        // centre.
        GameObject go = Dormant("Memory Game", center + Vector3.up, new Vector3(12f, 4f, 12f));
        go.AddComponent<DealDamage>();
        FireSaysController game = go.AddComponent<FireSaysController>();
        Set(game, "totalSequences", rounds);
        Set(game, "filledCrystalMat", new Material("Filled Crystal"));
        foreach (string field in new[] { "failedSound", "completedSound", "filledCrystalSound", "allFilledCrystalSound", "filledCrystalParticles", "allFilledCrystalParticles" })
        {
            // The cast to object lets the two branches, a clip and an effect, share one
            // conditional type.
            Set(game, field, field.EndsWith("Sound") ? Clip(field) : (object)Effect(field));
        }
        // The game camera sits 12 above and 10 toward -z of the centre, looking down at it.
        Transform cam = Make("Memory Camera", null, center + new Vector3(0f, 12f, -10f)).transform;
        cam.LookAt(center);
        Set(game, "gameCamLocation", cam);
        GameObject[] empty = new GameObject[slots];
        for (int i = 0; i < slots; i++)
        {
            // Slots are centred on the x of the area, 1.5 apart, 5 toward +z. With 9 slots, i = 0
            // gives x offset (0 - 4) * 1.5 = -6 and i = 8 gives +6.
            empty[i] = Make("Empty Crystal " + i, null, center + new Vector3((i - (slots - 1) / 2f) * 1.5f, 1f, 5f));
            empty[i].AddComponent<MeshRenderer>().material = new Material("Empty Crystal");
            Particles(empty[i].transform);
        }
        Set(game, "emptyCrystals", empty);
        FireSaysButton[] buttons = new FireSaysButton[4];
        Material lit = new Material("Fire Lit");
        for (int i = 0; i < 4; i++)
        {
            // i % 2 picks x and i / 2 picks z, each as -3 or +3: 0 at (-3, -3), 1 at (3, -3), 2 at
            // (-3, 3), 3 at (3, 3).
            GameObject b = Trigger<MeshRenderer>("Memory Button " + i, center + new Vector3(i % 2 * 6f - 3f, 0f, i / 2 * 6f - 3f), new Vector3(2f, 0.5f, 2f)).gameObject;
            b.GetComponent<Renderer>().material = new Material("Fire Unlit");
            b.AddComponent<Animator>();
            buttons[i] = b.AddComponent<FireSaysButton>();
            Set(buttons[i], "buttonNumber", i);
            Set(buttons[i], "litMaterial", lit);
            Set(buttons[i], "litSound", Clip("Fire Lit"));
            Set(buttons[i], "controller", game);
        }
        Set(game, "buttons", buttons);
        return Rouse(game);
    }

    public static PortalEnter_Level Portal(Vector3 position, int scene)
    {
        PortalEnter_Level portal = Trigger<PortalEnter_Level>("Portal " + scene, position, new Vector3(2f, 3f, 2f));
        Set(portal, "sceneToLoad", scene);
        Set(portal, "enterSound", Clip("Portal"));
        portal.cameraLocation = Make("Portal Camera", null, position + new Vector3(6f, 3f, 0f)).transform;
        // The portal camera stands 6 toward +x and 3 up, facing the portal.
        portal.cameraLocation.LookAt(position);
        return portal;
    }

    public static TeleportInsideScene Teleport(Vector3 position, Vector3 destination, bool sidescroller, float ambient)
    {
        TeleportInsideScene teleport = Dormant("Teleport", position, new Vector3(2f, 3f, 2f)).AddComponent<TeleportInsideScene>();
        Set(teleport, "destination", Make("Teleport Destination", null, destination).transform);
        Set(teleport, "switchToSidescroller", sidescroller);
        Set(teleport, "ambientIntensity", ambient);
        return Rouse(teleport);
    }

    // Rides from `from` to `to`, the camera on a path beside it.
    public static PlatformTransport Platform(Vector3 from, Vector3 to, bool final)
    {
        GameObject go = Dormant("Moving Platform", from, new Vector3(3f, 1f, 3f));
        // Raising the centre by 0.5 makes the 1-high box span from the platform's origin up to one
        // unit above it.
        go.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
        PlatformTransport platform = go.AddComponent<PlatformTransport>();
        Set(platform, "isFinalPlatform", final);
        Set(platform, "switchToSidescroller", false);
        Set(platform, "ambientIntensity", 0.8f);
        // The seat is a child one unit up, so it rides with the platform.
        Set(platform, "playerPosition", Make("Platform Seat", go.transform, Vector3.up).transform);
        Set(platform, "movePath", Path("Platform Path", 4f, from, to));
        // The camera path runs parallel to the move path, 6 up and 10 toward -z, matching the side
        // view of the scene camera.
        Vector3 side = new Vector3(0f, 6f, -10f);
        CameraPathAnimator cam = Path("Platform Camera Path", 4f, from + side, to + side);
        cam.animationObject = MainCamera.transform;
        Set(platform, "cameraPath", cam);
        return Rouse(platform);
    }

    public static PropelToIsland Launcher(Vector3 position, Vector3 target)
    {
        PropelToIsland launcher = Trigger<PropelToIsland>("Launcher", position, new Vector3(2f, 3f, 2f));
        Set(launcher, "fireLocation", Make("Island", null, target).transform);
        return launcher;
    }

    // Lifts what stays inside and loads `next` after two seconds of the player's stay.
    public static Goal GoalZone(Vector3 position, int next)
    {
        CapsuleCollider capsule = Make("Goal", null, position).AddComponent<CapsuleCollider>();
        capsule.radius = 1.5f;
        capsule.height = 12f;
        Goal goal = capsule.gameObject.AddComponent<Goal>();
        goal.nextLevelIndex = next;
        goal.loadDelay = 2f;
        goal.lift = 11f;
        return goal;
    }

    // Dims to `intensity` on entering, back to 1 on leaving.
    public static SetAmbientLight AmbientZone(Vector3 position, Vector3 size, float intensity)
    {
        SetAmbientLight enter = Trigger<SetAmbientLight>("Ambient Light Zone", position, size);
        Set(enter, "ambientIntensity", intensity);
        // Both components share the one collider: the added one is switched to Exit, while the
        // first keeps its default type and carries the set intensity.
        enter.gameObject.AddComponent<SetAmbientLight>().trigger = SetAmbientLight.triggerType.Exit;
        return enter;
    }

    static partial void PlacePuzzles(int index)
    {
        // Every scene index gets the culling component, before any branch.
        MainCamera.AddComponent<Camera_LayerCulling>();
        if (index == 0)
        {
            // Each level's portal, with the hub's exit from that level just in front of it.
            string[] exits = { "sceneOneTransform", "sceneTwoTransform", "sceneThreeTransform" };
            for (int i = 0; i < 3; i++)
            {
                Transform exit = Get<Transform>(SceneManager.GetComponent<SceneManager_Hub>(), exits[i]);
                // For i = 0, 1, 2 the portal to scene i + 1 stands at z = -8, 0, 8 with x = -25.
                // The hub's exit for that level goes 4 units toward +x at x = -21, turned 90
                // degrees to face +x, away from the portal.
                exit.position = Portal(new Vector3(-25f, 1f, 8f * i - 8f), i + 1).transform.position + new Vector3(4f, 0f, 0f);
                exit.rotation = Quaternion.Euler(0f, 90f, 0f);
            }
            // The game centred at (35, 0, 35) has 9 slots and 3 rounds. Its readout is empty when
            // no button is lit, so the fire entry drops out of the status line.
            Readout.Show("fire", Readout.Lit(Get<FireSaysButton[]>(MemoryGame(new Vector3(35f, 0f, 35f), 9, 3), "buttons"), ""));
        }
        else if (index == 1)
        {
            Portal(new Vector3(0f, 1f, -20f), 0);
        }
        else if (index == 2)
        {
            // Three buttons at x = 12, 18, 24 start lit, unlit, lit. The readout shows none rather
            // than empty, so the lights entry always stays in the status line.
            Readout.Show("lights", Readout.Lit(LightsOut(new Vector3(12f, 0f, 6f), new Vector3(6f, 0f, 0f), true, false, true), "none"));
            Trigger<LightsOutReset>("Lights Out Reset", new Vector3(28f, 1f, -6f), new Vector3(3f, 3f, 3f));
            Portal(new Vector3(20f, 1f, -14f), 0);
            Snowball(new Vector3(-22f, 0.75f, 4f));
            SnowmanSpot(new Vector3(-27f, 1f, 4f), new Vector3(-30f, 1f, 4f));
            Set(Trigger<Killzone>("Killzone", new Vector3(-22f, 0.5f, 7.5f), new Vector3(4f, 1f, 2f)), "killParticles", Effect("Splash"));
        }
        else if (index == 3)
        {
            for (int i = 0; i < 4; i++)
            {
                // The four stones stand at x = -5 or 5 and z = 22 or 38, each with 2 health.
                SphinxPawStone(new Vector3(i % 2 * 10f - 5f, 0.5f, i / 2 * 16f + 22f), 2);
            }
            AmbientZone(new Vector3(30f, 1f, 0f), new Vector3(6f, 4f, 6f), 0.3f);
            Teleport(new Vector3(40f, 1f, -10f), new Vector3(70f, 1f, -30f), true, 0.6f);
            Teleport(new Vector3(80f, 1f, -30f), new Vector3(40f, 1f, -16f), false, 1f);
            Platform(new Vector3(40f, 0f, 10f), new Vector3(70f, 0f, 10f), true);
            Launcher(new Vector3(60f, 1f, 6f), new Vector3(60f, 40f, 30f));
            GoalZone(new Vector3(85f, 1f, 0f), 0);
            Portal(new Vector3(88f, 1f, -10f), 0);
            SceneManager_Three three = SceneManager.GetComponent<SceneManager_Three>();
            Readout.Show("paws", () => three.pawsDestroyed + "/" + three.pawsToDestroy);
            Readout.Show("light", () => string.Format(CultureInfo.InvariantCulture, "{0:0.00} near {1}", RenderSettings.ambientIntensity, Camera.main.nearClipPlane));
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
        // The reporting object is a child of the main camera; only its text matters, not where it
        // is.
        Readout shown = Scenes.Make(reported, Scenes.MainCamera.transform).AddComponent<Readout>();
        shown.read = read;
        shown.text = shown.gameObject.AddComponent<TextMeshProUGUI>();
        // Registering under the reported name replaces any earlier text with that key in
        // Scenes.Texts.
        Scenes.Texts[reported] = shown.text;
    }

    // The indexes of the buttons showing their lit material, or `none`.
    public static Func<string> Lit(Component[] lamps, string none)
    {
        // The lit material is read from the first lamp only, so every lamp must share that one
        // material, as both button builders here do; an empty array throws.
        Material lit = Scenes.Get<Material>(lamps[0], "litMaterial");
        return () =>
        {
            // Each lamp maps to its index when its renderer shows the lit material, or to -1
            // otherwise; the -1s are then dropped. With lamps 0 and 2 lit, the result is "0,2".
            string on = string.Join(",", Array.FindAll(Array.ConvertAll(lamps, l => l.GetComponent<Renderer>().material == lit ? Array.IndexOf(lamps, l) : -1), i => i >= 0));
            return on.Length > 0 ? on : none;
        };
    }

    /// <summary>
    /// LateUpdate runs after every Update of the frame, so the text shows the state that frame
    /// settled on.
    /// </summary>
    void LateUpdate()
    {
        text.text = read();
    }
}
