using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class Pickup_Coin : Pickup_Base {


    /// <summary>
    /// Adds one coin, then hides the pickup.
    /// </summary>
    public override void CollectObject()
    {
        // Increment UI coin counter
        ui.AnimateCoinCounter();
        // Increment coin counter on game manager
        GameManager.instance.currentCoins ++;
        // Call base function to finish instance
        base.CollectObject();
    }

}
