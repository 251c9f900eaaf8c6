using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(SphereCollider))]
public class Pickup_Coin_Platinum : Pickup_Base {

    /// <summary>
    /// Adds one platinum coin, then hides the pickup.
    /// </summary>
    public override void CollectObject()
    {
        // Increment UI coin counter
        ui.AnimatePlatinumCoinCounter();
        // Increment coin counter on game manager
        GameManager.instance.platinumCoins ++;
        // Call base function to finish instance
        base.CollectObject();
    }
}
