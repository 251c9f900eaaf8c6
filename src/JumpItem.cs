/*
 * Pickup that calls Jump(1f) on any kart entering its trigger.
 */
using UnityEngine;
using Rewired;

public class JumpItem : PickupItemBase
{

    protected override void OnPickupCollected(KartController kart)
    {
        kart.Jump(1f);
    }

}
