/*
 * Pickup that applies a speed penalty and Spin(2f) to an entering kart.
 */
using UnityEngine;
using Rewired;

public class SpeedPenatlyItem : PickupItemBase
{

    protected override void OnPickupCollected(KartController kart)
    {
        kart.SpeedPenalty();
        kart.Spin(2f);
    }

}
