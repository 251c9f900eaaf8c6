/*
 * Launches the player from a trigger zone toward fireLocation. Entering the zone stores the
 * player, sets inDialogArea and shows a prompt, and leaving clears all three. While a player is
 * stored and in the area, an Attack press starts FirePlayer, which snaps the player to this
 * object, applies an impulse, and restores camera and control ten seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class PropelToIsland : MonoBehaviour
{
    [SerializeField] Transform fireLocation;
    UIManager ui;
    PlayerMove player;

    [SerializeField] float fireForce = 100f;

    void Awake()
    {
        ui = Camera.main.GetComponent<UIManager>();
    }

    void Update()
    {
        if (player)
        {
            // The disableControl check blocks a second launch while FirePlayer is still running.
            if (player.inDialogArea && ReInput.players.GetPlayer(0).GetButtonDown("Attack") && !player.disableControl)
            {
                StartCoroutine(FirePlayer(player.GetComponent<Rigidbody>(), player));
            }
        }
    }
    
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            player = other.GetComponent<PlayerMove>();
            player.inDialogArea = true;
            ui.ShowActivationPrompt("Press 'Attack' to fire off");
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

    IEnumerator FirePlayer(Rigidbody playerRB, PlayerMove pl)
    {
        pl.disableControl = true;

        float originalClip = Camera.main.nearClipPlane;
        // Anything closer than 2 units to the camera is clipped during the flight, and the earlier
        // value is put back at the end.
        Camera.main.nearClipPlane = 2f;

        playerRB.useGravity = false;
        playerRB.transform.position = transform.position;
        
        yield return new WaitForSeconds(0.25f);
        
        // With ForceMode.Impulse, a fireForce of 100 on a body of mass 1 gives an instant speed
        // change of 100 units per second along dir.
        Vector3 dir = fireLocation.position - transform.position;
        dir = dir.normalized;
        // dir is a world vector, so it is applied in world axes whatever the player's rotation.
        playerRB.AddForce(dir * fireForce, ForceMode.Impulse);

        yield return new WaitForSeconds(10f);

        Camera.main.nearClipPlane = originalClip;
        pl.disableControl = false;
    }
}
