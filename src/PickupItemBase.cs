using UnityEngine;
using Rewired;

/// <summary>
/// Base class for track pickups, where each subclass supplies the effect.
/// </summary>
public abstract class PickupItemBase : MonoBehaviour
{

    // abstract methods
    protected abstract void OnPickupCollected(KartController kart);

    // monobehaviour methods
    void OnTriggerEnter(Collider other)
    {
        // Colliders without a rigidbody are ignored, and the kart is looked up on the rigidbody,
        // so child colliders of the kart still count.
        if (other.attachedRigidbody == null)
        {
            return;
        }

        KartController kart = other.attachedRigidbody.GetComponent<KartController>();

        // Trigger the pick up callback
        if (kart != null)
        {
            OnPickupCollected(kart);
        }

    }

    // PickupItemBase methods
    void Hide()
    {
        gameObject.SetActive(false);
    }

    void Show()
    {
        gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {

    }

}
