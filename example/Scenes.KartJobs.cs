using System;
using System.Globalization;
using TMPro;
using UnityEngine;

// The kart jobs on level one: the repair and race trigger at the kart, and the track items.
public static partial class Scenes
{
    // The trigger at the kart that repairs it and starts the race; wide enough to reach before the kart.
    public static KartEnterTrigger KartEnter(KartController kart)
    {
        KartEnterTrigger enter = Trigger<KartEnterTrigger>("Kart Enter Trigger", kart.transform.position, new Vector3(4.5f, 2f, 8f));
        Set(enter, "fixingParticles", Particles(enter.transform));
        Set(enter, "fixingSound", Clip("Fixing"));
        Set(enter, "dirtyMaterial", new Material("Dirty Kart"));
        Set(enter, "fixedMaterial", new Material("Fixed Kart"));
        return enter;
    }

    // A jump, boost, oil slick or penalty on the track (PickupItemBase types).
    public static Component TrackItem(System.Type item, Vector3 position)
    {
        GameObject go = Make(item.Name, null, position);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(2f, 1f, 2f);
        box.isTrigger = true;
        return go.AddComponent(item);
    }

    // A status line entry that reads the game's state each frame, shown when not empty.
    class KartReadout : TextMeshProUGUI
    {
        public Func<string> read;

        void Update()
        {
            text = read();
        }
    }

    static void KartReport(string key, Func<string> read)
    {
        KartReadout readout = Ui<KartReadout>(key + " Readout", UI.mainCanvas.transform);
        readout.read = read;
        Texts[key] = readout;
    }

    static partial void PlaceKartJobs(int index)
    {
        if (index != 1)
        {
            return;
        }
        KartController kart = GameObject.FindGameObjectWithTag("Kart").GetComponent<KartController>();
        Set(kart.GetComponent<KartInput>(), "allowDebugInputs", true);
        KartEnter(kart);
        // Beside the racing line, on the inside of the loop: steer into them to take them.
        TrackItem(typeof(SpeedBoostItem), new Vector3(7f, 0.5f, 60f));
        TrackItem(typeof(SpeedPenatlyItem), new Vector3(7f, 0.5f, 76f));
        TrackItem(typeof(JumpItem), new Vector3(-7.5f, 0.5f, 75f));
        TrackItem(typeof(OilSlickItem), new Vector3(-7.5f, 0.5f, 50f));
        // Where the kart is, its heading and speed once it has left its start; the race crystal once it appears.
        Rigidbody body = kart.GetComponent<Rigidbody>();
        KartReport("kart", () =>
        {
            Transform t = kart.transform;
            bool rest = (t.position - kart.startingPosition).magnitude < 0.05f && Quaternion.Angle(t.rotation, kart.startingRotation) < 1f && body.velocity.magnitude < 0.05f;
            return rest ? "" : string.Format(CultureInfo.InvariantCulture, "{0} heading={1:0} speed={2:0.0}", t.position, t.eulerAngles.y, body.velocity.magnitude);
        });
        GameObject crystal = Get<GameObject>(SceneManager.GetComponent<SceneManager_One>(), "raceCrystal");
        KartReport("raceCrystal", () => crystal.activeInHierarchy && crystal.GetComponent<Collider>().enabled ? crystal.transform.position.ToString() : "");
    }
}
