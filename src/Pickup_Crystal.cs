using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(SphereCollider))]
public class Pickup_Crystal : Pickup_Base {
    [SerializeField]
    private Material collectedMaterial;
    private bool hasBeenCollected;

    // Check if this has been collected already before
    private void OnEnable()
    {
        // The key joins slot, file, tag, scene build index and object name, so crystals with the
        // same name in one scene share one saved status.
        if (ES2.Exists(GameManager.instance.saveSlot + "Firewing64.sav" + "?tag=CrystalCollectedStatus" + SceneManager.GetActiveScene().buildIndex + gameObject.name))
        {
            hasBeenCollected = ES2.Load<bool>(GameManager.instance.saveSlot + "Firewing64.sav" + "?tag=CrystalCollectedStatus" + SceneManager.GetActiveScene().buildIndex + gameObject.name);
        }
        // If this has already been collected, hide it
        if (hasBeenCollected)
        {
            GetComponent<Collider>().enabled = false;
            // Collected crystals stay visible with a different material but cannot be picked up
            // again.
            GetComponent<Renderer>().material = collectedMaterial;
            GetComponentInChildren<ParticleSystem>().Stop();
        }
    }
    public override void CollectObject()
    {
        // Animate the crystal UI
        ui.AnimateCrystalCounter();
        // Show saving text
        ui.DisplayUpdateMessagePrompt("Game Saved", 3.0f);
        // Call the crystal count funtion so score manager and UI update
        GameManager.instance.IncrementCrystal();
        // Call base function to finish instance
        base.CollectObject();
        // Track this has been collected
        hasBeenCollected = true;
        // Saved after IncrementCrystal so the count below already includes this crystal.
        ES2.Save(hasBeenCollected, GameManager.instance.saveSlot + "Firewing64.sav" + "?tag=CrystalCollectedStatus" + SceneManager.GetActiveScene().buildIndex + gameObject.name);
        // Save count
        ES2.Save(GameManager.instance.currentCrystals, GameManager.instance.saveSlot + "Firewing64.sav" + "?tag=CrystalCount");
    }
}
