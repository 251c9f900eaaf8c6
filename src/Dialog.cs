/*
 * Runs a scripted NPC conversation: trigger enter and exit track the player and toggle the speak
 * prompt, and Update starts StartDialog when Attack is pressed inside the area. StartDialog
 * freezes player control and pausing, turns the NPC and player to face each other and moves the
 * camera. It then steps through dialogText one ShowDialog at a time, where UIManager types each
 * line out and Jump presses finish or advance it. Once the lines are done, the window, camera,
 * rotation, animation and controls are restored in that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dialog : MonoBehaviour
{
    /// <summary>
    /// Lines are shown in order, one per ShowDialog call; an empty array opens the window and
    /// closes it again without any text.
    /// </summary>
    [SerializeField][TextArea(2, 10)] private string[] dialogText;

    [Header("Object Assignments")]
    [SerializeField] private GameObject uiIcon;
    [SerializeField] private Transform cameraTransform;

    /// <summary>
    /// Captured in Awake so StartDialog can undo the LookAt toward the player when the conversation
    /// ends.
    /// </summary>
    private Quaternion startingRotation;

    private CameraFollow camFollow;
    private UIManager ui;
    private PlayerMove player;
    [SerializeField] private Animator anim;

    [SerializeField] private float letterWaitTime = 0.01f;

    private void Awake()
    {
        camFollow = Camera.main.GetComponent<CameraFollow>();
        ui = camFollow.GetComponent<UIManager>();

        startingRotation = transform.rotation;
    }

    private void Update()
    {
        // NPC indicator icon rotation toward camera

        Vector3 lookAtPos = camFollow.transform.position - uiIcon.transform.position;
        // Zeroing y keeps the icon turning only around the vertical axis. The Slerp factor of
        // Time.deltaTime*10 eases it toward the camera, for example about 0.17 of the remaining
        // turn per frame at 60 fps.
        lookAtPos.y = 0;
        uiIcon.transform.rotation = Quaternion.Slerp(uiIcon.transform.rotation, Quaternion.LookRotation(lookAtPos), Time.deltaTime * 10);

        // StartCoroutine runs StartDialog up to its first yield at once, and that part sets
        // disableControl, so later Attack presses cannot start a second conversation while one is
        // running.
        if (player && player.inDialogArea && Rewired.ReInput.players.GetPlayer(0).GetButtonDown("Attack") && !player.disableControl)
        {
            StartCoroutine(StartDialog());
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            player = other.GetComponent<PlayerMove>();
            player.inDialogArea = true;

            ui.ShowActivationPrompt("Press 'Attack' to speak");
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            player = null;
            other.GetComponent<PlayerMove>().inDialogArea = false;

            ui.HideActivationPrompt();
        }
    }

    IEnumerator StartDialog() // this includes calling all sub-functions of the dialog process
    {
        player.disableControl = true;
        GameManager.instance.canPause = false;
        ui.HideActivationPrompt();
        uiIcon.SetActive(false);

        Vector3 playerPosition = player.transform.position;
        playerPosition.y = transform.position.y;
        transform.LookAt(playerPosition);
        Vector3 NPCPosition = transform.position;
        NPCPosition.y = player.transform.position.y;
        player.transform.LookAt(NPCPosition);

        anim.SetBool("Talking", true);

        camFollow.SetOverridePosition(cameraTransform, 8f);
        ui.ShowDialogWindow();

        yield return new WaitForSeconds(0.5f);

        if (dialogText.Length > 0)
        {
            foreach (string t in dialogText)
            {
                yield return StartCoroutine(ShowDialog(t));
            }
        }

        ui.HideDialogWindow();
        camFollow.camPositionOverride = false;
        transform.rotation = startingRotation;

        anim.SetBool("Talking", false);

        yield return new WaitForSeconds(0.5f);

        // Control comes back only after the extra half second, so Update cannot restart the
        // conversation until the window has closed.
        player.disableControl = false;
        GameManager.instance.canPause = true;
        uiIcon.SetActive(true);
        ui.ShowActivationPrompt("Press 'Attack' to speak");
    }
    
    IEnumerator ShowDialog(string text)
    {
        ui.UpdateDialogMessage(text, letterWaitTime);

        while (true)
        {
            if (Rewired.ReInput.players.GetPlayer(0).GetButtonDown("Jump"))
            {
                if (ui.finishedTypingDialog)
                {
                    // Pausing past the frame of the press keeps the same Jump press from being
                    // read by the next line's ShowDialog.
                    yield return new WaitForSeconds(0.02f);
                    break;
                }
                else
                {
                    // The first press while typing jumps to the full text, and a second press is
                    // needed to advance.
                    ui.ShowFullDialogMessage(text);
                    yield return new WaitForSeconds(0.02f);
                }
            }
            yield return null;
        }
    }
}
