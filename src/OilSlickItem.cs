/*
 * Pickup that applies a speed penalty and a wiggle to an entering kart.
 */
using UnityEngine;
using Rewired;

public class OilSlickItem : PickupItemBase
{

    protected override void OnPickupCollected(KartController kart)
    {
        kart.SpeedPenalty(0.25f, 1f, 1f);
        kart.Wiggle(1f);
    }

}
