/*
 * Pickup that calls SpeedBoost on any kart entering its trigger.
 */
using UnityEngine;
using Rewired;

public class SpeedBoostItem : PickupItemBase
{

    protected override void OnPickupCollected(KartController kart)
    {
        kart.SpeedBoost();
    }

}
