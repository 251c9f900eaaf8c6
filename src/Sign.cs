/*
 * Shows a sign image when the player, standing in this trigger, presses Attack. Entering and
 * leaving the trigger set the player's inDialogArea flag and show or hide the prompt, and player
 * is held only while the player is inside.
 */
using UnityEngine;
using Rewired;

public class Sign : MonoBehaviour
{
    [SerializeField]
    Texture2D signImage;
    [SerializeField]
    GameObject uiIcon;

    CameraFollow camFollow;
    PlayerMove player;
    UIManager ui;



    // Use this for initialization
    void Start ()
    {
        camFollow = Camera.main.GetComponent<CameraFollow>();
        ui = camFollow.GetComponent<UIManager>();
    }

    // Update is called once per frame
    void Update()
    {
        // Face the Icon toward the camera
        if (uiIcon)
        {
            Vector3 dirTowardsCam = camFollow.transform.position - uiIcon.transform.position;
            // Zeroing y keeps the icon upright, so it turns only around the vertical axis. The
            // slerp factor of deltaTime*10 eases it toward the camera each frame.
            dirTowardsCam.y = 0;
            uiIcon.transform.rotation = Quaternion.Slerp(uiIcon.transform.rotation, Quaternion.LookRotation(dirTowardsCam), Time.deltaTime * 10);
        }

        // No sign opens while the player's control is disabled.
        if (player && player.inDialogArea && ReInput.players.GetPlayer(0).GetButtonDown("Attack") && !player.disableControl)
        {
            // Display UI sign
            ui.ShowSign(signImage);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            player = other.GetComponent<PlayerMove>();
            player.inDialogArea = true;
            ui.ShowActivationPrompt("Press 'Attack' to view sign");
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            player = null;
            other.GetComponent<PlayerMove>().inDialogArea = false;
            ui.HideActivationPrompt();
        }
    }
}
