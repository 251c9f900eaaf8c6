using System;
using UnityEngine;

// Talking NPCs, the coin and platinum traders, the footrace NPC and its goal, signs and sign areas.
public static partial class Scenes
{
    // An NPC with its feet at position: a solid body, a talk trigger, a model with its Animator, the
    // floating icon and the camera's view of it; parts added before the script wakes come first.
    static T Npc<T>(string name, Vector3 position, params Type[] parts) where T : MonoBehaviour
    {
        GameObject npc = Make(name, null, position);
        BoxCollider body = npc.AddComponent<BoxCollider>();
        body.center = new Vector3(0f, 1f, 0f);
        body.size = new Vector3(1f, 2f, 1f);
        BoxCollider talk = npc.AddComponent<BoxCollider>();
        talk.center = body.center;
        talk.size = new Vector3(6f, 2f, 6f);
        talk.isTrigger = true;
        Array.ForEach(parts, part => npc.AddComponent(part));
        GameObject model = Make("Model", npc.transform);
        model.AddComponent<MeshRenderer>();
        Transform view = Make("View", npc.transform, new Vector3(2f, 2.5f, 5f)).transform;
        view.LookAt(npc.transform.position + Vector3.up * 1.5f);
        T script = npc.AddComponent<T>();
        Set(script, "uiIcon", Make("Icon", npc.transform, new Vector3(0f, 2.8f, 0f)));
        Set(script, "cameraTransform", view);
        Set(script, "anim", model.AddComponent<Animator>());
        return script;
    }

    static GameObject CrystalPrefab()
    {
        GameObject prefab = Host.Prefab("Crystal");
        prefab.tag = "Crystal";
        prefab.AddComponent<MeshRenderer>().material = new Material("Crystal");
        Host.Prefab("Particles").AddComponent<ParticleSystem>().transform.SetParent(prefab.transform, false);
        Set(prefab.AddComponent<Pickup_Crystal>(), "collectedMaterial", new Material("Collected Crystal"));
        return prefab;
    }

    public static Dialog TalkingNpc(Vector3 position, params string[] lines)
    {
        Dialog dialog = Npc<Dialog>("Talking NPC", position);
        Set(dialog, "dialogText", lines);
        return dialog;
    }

    // Both traders: lines, choices and the crystal prefab; the price field differs.
    static void Trader(MonoBehaviour trader, string price, int cost)
    {
        Set(trader, "preDialogText", new[] { "A crystal for " + cost + " coins?" });
        Set(trader, "dialogYesText", "Yes");
        Set(trader, "dialogNoText", "No");
        Set(trader, "yesDialogText", "A deal!");
        Set(trader, "spawnCrystalDialogText", "There it is.");
        Set(trader, "noDialogText", "Maybe later.");
        Set(trader, "notEnoughDialogText", "Not enough coins.");
        Set(trader, "alreadyExchangedDialogText", "Already traded.");
        Set(trader, price, cost);
        Set(trader, "coinCrystal", CrystalPrefab());
        Set(trader, "coinExchangeSound", Clip("Coins Exchanged"));
        Set(trader, "coinExchangeParticles", Effect("Coin Exchange Particles"));
        Set(trader, "crystalSpawnSound", Clip("Crystal Spawn"));
        Set(trader, "crystalSpawnParticles", Effect("Crystal Spawn Particles"));
    }

    public static Dialog_Coin CoinTrader(Vector3 position, int coinsNeeded)
    {
        Dialog_Coin trader = Npc<Dialog_Coin>("Coin Trader", position);
        Trader(trader, "coinsNeeded", coinsNeeded);
        return trader;
    }

    public static Dialog_Coin_Platinum PlatinumTrader(Vector3 position, int coinsNeeded)
    {
        Dialog_Coin_Platinum trader = Npc<Dialog_Coin_Platinum>("Platinum Trader", position);
        Trader(trader, "platinumCoinsNeeded", coinsNeeded);
        return trader;
    }

    // The racer with its feet at position, its waypoints (feet heights; the one at jumpAt is named
    // "Jump") and the goal, a trigger at goal.
    public static NPC_Race RaceNpc(Vector3 position, Vector3 goal, int jumpAt, params Vector3[] points)
    {
        NPC_Race racer = Npc<NPC_Race>("Race NPC", position, typeof(Rigidbody), typeof(CharacterMotor));
        GameObject npc = racer.gameObject;
        Rigidbody body = npc.GetComponent<Rigidbody>();
        body.mass = 100f;
        // Drag stops its slide once the race ends, as ground friction would.
        body.drag = 4f;
        body.constraints = RigidbodyConstraints.FreezeRotation;
        for (int i = 0; i < points.Length; i++)
        {
            Make(i == jumpAt ? "Jump" : "Waypoint " + i, npc.transform, points[i] - position, "Waypoint");
        }
        GameObject finish = Make("Race Goal", null, goal);
        BoxCollider line = finish.AddComponent<BoxCollider>();
        line.size = new Vector3(8f, 2f, 2f);
        line.isTrigger = true;
        finish.AddComponent<MeshRenderer>();
        // The goal reads its racer on waking, so it wakes once that is set.
        finish.SetActive(false);
        NPC_RaceGoal judge = finish.AddComponent<NPC_RaceGoal>();
        Set(judge, "racerNPC", npc);
        Set(judge, "winningSound", Clip("Race Won"));
        Set(judge, "losingSound", Clip("Race Lost"));
        finish.SetActive(true);
        Set(racer, "racingGoalObject", finish);
        Set(racer, "goalCamPosition", Make("Goal View", null, goal + new Vector3(0f, 5f, 8f)).transform);
        Set(racer, "runSpeed", 72f);
        Set(racer, "jumpForce", 10f);
        Set(racer, "npcModel", Get<Animator>(racer, "anim").gameObject);
        Transform model = Get<Animator>(racer, "anim").transform;
        Set(racer, "leftTrail", Make("Left Trail", model).AddComponent<PigeonCoopToolkit.Effects.Trails.Trail>());
        Set(racer, "rightTrail", Make("Right Trail", model).AddComponent<PigeonCoopToolkit.Effects.Trails.Trail>());
        Set(racer, "preDialogText", new[] { "Race me to the goal?" });
        Set(racer, "dialogYesText", "Yes");
        Set(racer, "dialogNoText", "No");
        Set(racer, "showGoalText", "The goal is over there.");
        Set(racer, "yesDialogText", "Go!");
        Set(racer, "noDialogText", "Scared?");
        Set(racer, "raceWonDialogText", "You won! Take this.");
        Set(racer, "raceLostDialogText", "Too slow!");
        Set(racer, "alreadyRacedWonDialogText", "You beat me already.");
        Set(racer, "alreadyRacedLostDialogText", "I won last time.");
        Set(racer, "raceCrystal", CrystalPrefab());
        Set(racer, "crystalSpawnSound", Clip("Crystal Spawn"));
        Set(racer, "crystalSpawnParticles", Effect("Crystal Spawn Particles"));
        Set(racer, "jumpingSound", Clip("NPC Jump"));
        Set(racer, "landingSound", Clip("NPC Land"));
        return racer;
    }

    public static Sign Sign(Vector3 position)
    {
        Sign sign = Trigger<Sign>("Sign", position, new Vector3(4f, 2f, 4f));
        Texture2D image = new Texture2D(64, 64);
        image.name = "Sign Image";
        Set(sign, "signImage", image);
        Set(sign, "uiIcon", Make("Icon", sign.transform, new Vector3(0f, 2f, 0f)));
        return sign;
    }

    public static SignAreaNoInput SignArea(Vector3 position, bool oneTime)
    {
        SignAreaNoInput area = Trigger<SignAreaNoInput>(oneTime ? "One-time Sign Area" : "Sign Area", position, new Vector3(6f, 2f, 4f));
        area.oneTimeUse = oneTime;
        return area;
    }

    static void Coins<T>(float x, int count) where T : Pickup_Base
    {
        for (int i = 0; i < count; i++)
        {
            GameObject coin = Make(typeof(T).Name, null, new Vector3(x, 1f, -16f - 2f * i), "Coin");
            coin.AddComponent<MeshRenderer>();
            coin.AddComponent<T>();
        }
    }

    // Hub, z -15 to -70: the coins to pay with lead to the traders.
    static partial void PlaceTalkers(int index)
    {
        if (index == 2)
        {
            // The racer takes Attack wherever the player's dialog flag is set, so it stands in a
            // level away from the hub's memory game and level one's kart, whose Attack may do nothing.
            RaceNpc(new Vector3(10f, 0f, -20f), new Vector3(10f, 1f, -50f), 1, new Vector3(18f, 0f, -26f), new Vector3(18f, 0f, -40f), new Vector3(13f, 0f, -50f));
        }
        if (index != 0)
        {
            return;
        }
        TalkingNpc(new Vector3(0f, 0f, -22f), "Hello there!", "The crystal is in pieces.");
        Coins<Pickup_Coin>(-12f, 5);
        CoinTrader(new Vector3(-12f, 0f, -30f), 5);
        Coins<Pickup_Coin_Platinum>(12f, 3);
        PlatinumTrader(new Vector3(12f, 0f, -30f), 3);
        Sign(new Vector3(-24f, 1f, -24f));
        SignArea(new Vector3(24f, 1f, -24f), false);
        SignArea(new Vector3(24f, 1f, -36f), true);
    }
}
