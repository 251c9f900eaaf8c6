using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using Prime31.TransitionKit;

/// <summary>
/// Moves the player to destination behind a screen transition, optionally switching to the
/// sidescroller view.
/// </summary>
public class TeleportInsideScene : MonoBehaviour
{
    [Header("General Settings")]
    [SerializeField]
    Transform destination;
    [SerializeField]
    bool switchToSidescroller;
    [SerializeField]
    float transitionDuration = 0.6f;
    [SerializeField]
    Vector3 newCameraOffset = new Vector3(0, 6, -12); // Only if switching to Sidescroller view
    [SerializeField]
    bool setDestinationRespawn = true;

    [Header("Lighting Settings")]
    [SerializeField]
    bool updateAmbientLight = true;
    [SerializeField]
    float ambientIntensity = 1; // Only if updating ambient light

    bool transitioning;
    PlayerMove player;


    void Awake()
    {
        // If switching to topDown cam, set offset back to instance value
        if (!switchToSidescroller)
        {
            // Keeps the camera's current offset so a top-down teleport passes the unchanged offset
            // to ToggleSidescroller.
            newCameraOffset = Camera.main.GetComponent<CameraFollow>().targetOffset;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Blocks a second transition while one runs; cleared in TransitionComplete.
            if (!transitioning)
            {
                player = other.GetComponent<PlayerMove>();
                other.GetComponent<Rigidbody>().velocity = Vector3.zero;
                transitioning = true;
                CallTransition();
            }
        }
    }

    // Start the transition; the character is moved once the screen is obscured
    void CallTransition()
    {
        player.disableControl = true;
        player.ignoreLandSound = true;
        if (GameManager.instance.transitionOutSound)
        {
            SoundManager.PlaySFX(GameManager.instance.transitionOutSound, true, 0, 1 * SoundManager.GetVolumeMusic(), 1, transform.position);
        }
        StartCoroutine(PlayFadeInSound());

        var t = new ImageMaskTransition()
        {
            maskTexture = GameManager.instance.transitionMask,
            duration = transitionDuration,
            backgroundColor = Color.black
        };

        TransitionKit.instance.transitionWithDelegate(t);


        // Sequence when the transition is halfway complete
        TransitionKit.onScreenObscured += TransitionObscured;

        // Both handlers are removed in TransitionComplete so later transitions started elsewhere
        // do not move this player.
        TransitionKit.onTransitionComplete += TransitionComplete;
    }
    IEnumerator PlayFadeInSound()
    {
        // Starts the fade-in sound 0.08 seconds before the end; with the default 0.6 that is 0.52
        // seconds.
        yield return new WaitForSeconds(transitionDuration - 0.08f);

        // Play the fade in sound near the end of the transition
        if (GameManager.instance.transitionInSound)
        {
            SoundManager.PlaySFX(GameManager.instance.transitionInSound, true, 0, 1 * SoundManager.GetVolumeMusic(), 1, transform.position);
        }
    }

    void TransitionObscured()
    {
        // Transition Character
        player.transform.position = destination.position;
        player.transform.rotation = destination.rotation;
        player.GetComponent<CharacterMotor>().ToggleSidescroller(switchToSidescroller, newCameraOffset);
        if (setDestinationRespawn)
        {
            // Respawn is set 5 units above the destination.
            player.GetComponent<Health>().respawnPos = new Vector3(destination.position.x, destination.position.y + 5, destination.position.z);
        }

        if (updateAmbientLight)
        {
            RenderSettings.ambientIntensity = ambientIntensity;
        }
    }

    void TransitionComplete()
    {
        player.ignoreLandSound = false;
        player.disableControl = false;

        // Remove the method from the event
        TransitionKit.onScreenObscured -= TransitionObscured;
        TransitionKit.onTransitionComplete -= TransitionComplete;
        transitioning = false;
    }
}
