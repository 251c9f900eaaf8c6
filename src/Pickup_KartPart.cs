/*
 * Sets the game-wide hasKartPart flag and does its own collection instead of calling the base: it
 * hides renderer and collider, plays the sound and pooled particles, and shows a dialog message
 * for five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class Pickup_KartPart : Pickup_Base
{
    [SerializeField] private string pickupText = string.Empty;

    public override void CollectObject()
    {
        GameManager.instance.hasKartPart = true;
        StartCoroutine(ShowPickupPrompt());
        GetComponent<Renderer>().enabled = false;
        GetComponent<Collider>().enabled = false;
        if (collectSound)
        {
            SoundManager.PlaySFX(collectSound, false, 0.0f, SoundManager.GetVolumeSFX() * 1.0f, 1.0f, transform.position);
        }
        if (pickupParticleEffect != null)
        {
            // Unlike the base class, the effect takes this object's rotation.
            Transform particleEffectInstance = PoolManager.Pools["PoolManager"].Spawn(pickupParticleEffect.transform, transform.position, transform.rotation);
            PoolManager.Pools["PoolManager"].Despawn(particleEffectInstance, particleEffectInstance.GetComponent<ParticleSystem>().duration);
        }
    }

    private IEnumerator ShowPickupPrompt()
    {
        ui.ShowDialogWindow();
        ui.UpdateDialogMessage(pickupText, 0.02f);
        yield return new WaitForSeconds(5.0f);
        ui.HideDialogWindow();
        // The object is deactivated only at the end, because deactivating it earlier would stop
        // this coroutine before the dialog window closes.
        gameObject.SetActive(false);
    }
}
