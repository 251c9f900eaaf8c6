using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using PigeonCoopToolkit.Effects.Trails;
using Rewired;
using UnityEngine;


/// <summary>
/// Racing character that offers a footrace through its child waypoints, follows them in order once
/// the player accepts, and gives a crystal on a win when the player comes back.
/// </summary>
public class NPC_Race : MonoBehaviour
{
    [Header("Race Configuration")]
    [SerializeField] private float runSpeed = 3.0f;
    [SerializeField] private float jumpForce = 6.0f;
    [SerializeField] private float groundedRaycast = 2.0f;
    /// <summary>
    /// Filled in Start from children tagged "Waypoint" in hierarchy order, which is the order they
    /// are run.
    /// </summary>
    private List<Transform> waypoints = new List<Transform>();
    private int currentWp;
    private bool arrived;
    private float arrivalTime;
    private bool NPCGrounded;
    /// <summary>
    /// Seconds spent grounded; zero while airborne, so a small non-zero value means the NPC just
    /// landed.
    /// </summary>
    private float NPCgroundedCount;
    private float idleMass;
    [SerializeField] private GameObject racingGoalObject;
    [SerializeField] private Transform goalCamPosition;
    [HideInInspector] public bool raceStarted;
    [HideInInspector] public bool playerWon;
    [HideInInspector] public bool playerLost;
    [HideInInspector] public bool NPCfinishedRace;
    private bool raceResultsGiven;

    // Dialog
    [Header("Dialog Variables")]
    [SerializeField] private float letterWaitTime = 0.01f;
    [TextArea(2,10)] [SerializeField] private string[] preDialogText;// Text displayed when interacted with before a new dialog option chosen
    [SerializeField] private string dialogYesText;// Text for on-screen "yes" option
    [SerializeField] private string dialogNoText;//Text for on-screen "no" option
    [SerializeField] [TextArea(2,10)] private string showGoalText; //Text for when NPC shows player his goal is in the race
    [TextArea(2,10)] [SerializeField] private string yesDialogText;// Text displayed if player responds "Yes"
    [TextArea(2,10)] [SerializeField] private string noDialogText;// Text displayed if player responds "No"
    [TextArea(2,10)] [SerializeField] private string raceWonDialogText;// Text displayed if player won the race
    [TextArea(2,10)] [SerializeField] private string raceLostDialogText;// Text displayed if player lost the race
    [TextArea(2,10)] [SerializeField] private string alreadyRacedWonDialogText;// Text displayed if player already raced and won
    [SerializeField] [TextArea(2,10)] private string alreadyRacedLostDialogText; // Text displayed if player already raced and lost
    private bool alreadyRaced;// Boolean to track if NPC has already raced but is now post race
    // Object Assigment
    [Header("Object Assignments")]
    [SerializeField] private GameObject uiIcon;// UI Icon floater
    [SerializeField] private Transform cameraTransform;// Transform to use for special dialog point of view
    [SerializeField] private GameObject npcModel;// Model of NPC - used for rotation
    private Quaternion startingRotation; // Used to hold the starting rotation of the NPC before interaction
    private CameraFollow camFollow;
    private UIManager ui;
    private PlayerMove player;
    private CharacterMotor characterMotor;
    [SerializeField] private Animator anim;
    [SerializeField] private Trail leftTrail;
    [SerializeField] private Trail rightTrail;

    // Race Crystal
    [Header("Race Crystal")]
    [SerializeField] private GameObject raceCrystal;
    [SerializeField] private GameObject crystalSpawnParticles;
    [SerializeField] private AudioClip crystalSpawnSound;

    [Header("Audio Assignments")]
    [SerializeField] private AudioClip landingSound;
    [SerializeField] private AudioClip jumpingSound;
    private bool playLandingSound = true;

    private void Awake()
    {
        characterMotor = GetComponent<CharacterMotor>();
        camFollow = Camera.main.GetComponent<CameraFollow>();
        ui = camFollow.GetComponent<UIManager>();
        startingRotation = transform.rotation;
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMove>();
    }

    /// <summary>
    /// Waypoints are collected before they are unparented, because after SetParent(null) they are
    /// no longer children of this transform.
    /// </summary>
    private void Start()
    {
        // Assign waypoints
        foreach (Transform child in transform)
        {
            if (child.CompareTag("Waypoint"))
            {
                waypoints.Add(child);
            }
        }
        // Detatch all waypoints so they are not parented to race NPC
        foreach (Transform t in waypoints)
        {
            // Unparented so the points stay fixed in the world while the NPC moves; if they stayed
            // children, every target would move with the runner.
            t.SetParent(null);
        }
        // The goal stays hidden and cannot be triggered until the player accepts the race.
        racingGoalObject.GetComponent<Collider>().enabled = false;
        racingGoalObject.GetComponent<MeshRenderer>().enabled = false;
        // Ensure particle FX are not set to play
        leftTrail.Emit = false;
        rightTrail.Emit = false;
    }

    private void Update()
    {
        // Count how long since character was grounded
        NPCgroundedCount = NPCGrounded ? NPCgroundedCount + Time.deltaTime : 0.0f;
        // Rotate UI Icon relative to main camera
        Vector3 iconRot = camFollow.transform.position - uiIcon.transform.position;
        iconRot.y = 0.0f;
        // Slerp factor of deltaTime * 10 lets the icon ease toward the camera over a few frames
        // instead of snapping.
        uiIcon.transform.rotation = Quaternion.Slerp(uiIcon.transform.rotation, Quaternion.LookRotation(iconRot), Time.deltaTime * 10.0f);

        // If player is in dialog area and is ready to race, listen for interaction
        if (player && player.inDialogArea && !raceStarted && ReInput.players.GetPlayer(0).GetButtonDown("Attack") && !player.disableControl )
        {
            StartCoroutine(StartDialog());
        }

        HandleRace();
    }

    private void FixedUpdate()
    {
        // Ground check runs in FixedUpdate, so the landing timer in Update reads the latest
        // physics result.
        NPCGrounded = Grounded();
        anim.SetBool("Grounded", NPCGrounded);
        anim.SetFloat("YVelocity", GetComponent<Rigidbody>().velocity.y);
        if (raceStarted)
        {
            // Move NPC and make him rotate in the direction of movement
            characterMotor.ManageSpeed(8.0f, runSpeed / 3.0f);
            characterMotor.RotateToVelocity(0.7f);
        }
    }

    private void HandleRace()
    {
        // Stops processing once results are given, so the finish branch that sets the tag and
        // kinematic flag runs only until the player returns.
        if (raceStarted && !raceResultsGiven)
        {
            // Play landing sound if just landed
            if (NPCgroundedCount != 0.0f && NPCgroundedCount < 0.1f && playLandingSound && landingSound)
            {
                SoundManager.PlaySFX(landingSound, false, 0.0f, 0.6f, Random.Range(0.9f, 1.0f), transform.position);
                playLandingSound = false;
            }

            if (!NPCfinishedRace)
            {
                if (!arrived)
                {
                    // Arrive and stop at each waypoint
                    if (Vector3.Distance(transform.position, waypoints[currentWp].position) < 0.5f)
                    {

                        arrivalTime = Time.time;
                        arrived = true;
                    }
                    // Navigate to next waypoint
                    characterMotor.MoveTo(waypoints[currentWp].position, runSpeed, 0.7f);
                    anim.SetBool("Running", true);
                }
                else
                {
                    // arrivalTime is Time.time at arrival, so this passes on the next frame with a
                    // later time; there is no real pause.
                    if (Time.time > arrivalTime)
                    {
                        // A waypoint named exactly "Jump" makes the NPC jump as it leaves that
                        // point.
                        if (waypoints[currentWp].name == "Jump")
                        {
                            if (jumpingSound)
                            {
                                SoundManager.PlaySFX(jumpingSound, false, 0.0f, 0.6f, Random.Range(0.8f, 1.2f), transform.position);
                            }
                            // jumpForce is scaled by 100 as an impulse, so the default 6 gives an
                            // impulse of 600 along the NPC's up axis.
                            GetComponent<Rigidbody>().AddForce(transform.up * (jumpForce * 100.0f), ForceMode.Impulse);
                            playLandingSound = true;
                        }
                        currentWp++;
                        // Determine if race is over
                        if (currentWp == waypoints.Count)
                        {
                            NPCfinishedRace = true;
                        }
                        arrived = false;
                        anim.SetBool("Running", false);
                    }
                }
            }
            else if (NPCfinishedRace)
            {
                leftTrail.Emit = false;
                rightTrail.Emit = false;
                anim.SetBool("Running", false);
                // Change tag so player can go behind this NPC to interact
                transform.tag = "IgnoreCamera";
                // Kinematic keeps the finished NPC in place; PostRaceDialog clears it again.
                GetComponent<Rigidbody>().isKinematic = true;
                // Clearing raceStarted lets the trigger callbacks react to the returning player.
                raceStarted = false;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Determine when player enters NPCs trigger range
        if (other.CompareTag("Player") && !raceStarted)
        {
            // Give race result if player returns
            if (NPCfinishedRace && !raceResultsGiven)
            {
                raceResultsGiven = true;
                StartCoroutine(PostRaceDialog());
                return;
            }
            // Tell player what to do to interact
            player.inDialogArea = true;
            ui.ShowActivationPrompt("Press 'Attack' to speak");
        }
    }

    // Attempting to fix edge cases of race not ending at NPC
    private void OnTriggerStay(Collider other)
    {
        // Covers a player who is already inside the trigger when the NPC finishes, where no new
        // Enter event fires.
        if (!raceResultsGiven && NPCfinishedRace && other.CompareTag("Player") && !raceStarted)
        {
            raceResultsGiven = true;
            StartCoroutine(PostRaceDialog());
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player") && !raceStarted)
        {
            player.inDialogArea = false;
            ui.HideActivationPrompt();
        }
    }

    /// <summary>
    /// Ends the race: shows the win or loss text, spawns the crystal on a win, then gives control
    /// back.
    /// </summary>
    IEnumerator PostRaceDialog()
    {
        // Disable goal object when race ends
        racingGoalObject.GetComponent<Collider>().enabled = false;
        racingGoalObject.GetComponent<MeshRenderer>().enabled = false;
        player.disableControl = true;
        GameManager.instance.canPause = false;
        ui.HideActivationPrompt();
        uiIcon.SetActive(false);
        // Turn to player to start dialog
        Vector3 playerPosition = player.transform.position;
        // Y is flattened to the NPC's height so LookAt only turns around the vertical axis.
        playerPosition.y = transform.position.y;
        transform.LookAt(playerPosition);
        // Turn player toward NPC to start dialog
        Vector3 NPCPosition = transform.position;
        NPCPosition.y = player.transform.position.y;
        player.transform.LookAt(NPCPosition);

        // Begin Dialog
        // Show talking animation
        anim.SetBool("Talking", true);
        // Show dialog window and set camera view to NPC's view
        camFollow.SetOverridePosition(cameraTransform, 8.0f);
        ui.ShowDialogWindow();
        // Delay a moment for camera swap to  be enjoyed
        yield return new WaitForSeconds(0.5f);
        // If player won, show won dialog
        if (playerWon)
        {
            yield return StartCoroutine(ShowDialog(raceWonDialogText));
            //Spawn crystal next to player
            Vector3 crystalSpawnPos = player.transform.position;
            // The crystal appears 4 units above the player.
            crystalSpawnPos.y += 4.0f;
            yield return new WaitForSeconds(0.2f);
            GameObject crystal = Instantiate(raceCrystal, crystalSpawnPos, transform.rotation);
            crystal.name = "Crystal (Race)";
            if (crystalSpawnSound)
            {
                SoundManager.PlaySFX(crystalSpawnSound, false, 0.0f, SoundManager.GetVolumeSFX() * 1.0f, 1.0f, crystalSpawnPos);
            }
            if (crystalSpawnParticles)
            {
                // The effect comes from the "PoolManager" pool and goes back after 4 s.
                Transform crystalParticleEffectInstance = PoolManager.Pools["PoolManager"].Spawn(crystalSpawnParticles.transform, crystalSpawnPos, Quaternion.identity);
                PoolManager.Pools["PoolManager"].Despawn(crystalParticleEffectInstance, 4.0f);
            }
            yield return new WaitForSeconds(1.0f);

        }
        // Else print lost dialog
        else
        {
            yield return StartCoroutine(ShowDialog(raceLostDialogText));
        }
        yield return new WaitForSeconds(0.5f);
        // Fade out dialog and reset camera position
        ui.HideDialogWindow();
        camFollow.camPositionOverride = false;
        transform.rotation = startingRotation;
        // Stop talking animation
        anim.SetBool("Talking", false);
        // End Dialog
        yield return new WaitForSeconds(0.5f);
        player.disableControl = false;
        GameManager.instance.canPause = true;
        uiIcon.SetActive(true);
        // The player stands at the racer, so the talk prompt shown here answers Attack.
        player.inDialogArea = true;
        ui.ShowActivationPrompt("Press 'Attack' to speak");
        // Clears the shared choice flag so a later dialog does not see an old "yes".
        GameManager.instance.dialogChoseYes = false;
        alreadyRaced = true;
        GetComponent<Rigidbody>().isKinematic = false;
    }

    /// <summary>
    /// First talk or talk after the race; a "yes" starts the race before control is returned.
    /// </summary>
    IEnumerator StartDialog()
    {
       
        player.disableControl = true;
        GameManager.instance.canPause = false;
        ui.HideActivationPrompt();
        uiIcon.SetActive(false);
        // Turn to player to start dialog
        Vector3 playerPosition = player.transform.position;
        playerPosition.y = transform.position.y;
        transform.LookAt(playerPosition);
        // Turn player toward NPC to start dialog
        Vector3 NPCPosition = transform.position;
        NPCPosition.y = player.transform.position.y;
        player.transform.LookAt(NPCPosition);

        // Begin Dialog
        // Show talking animation
        anim.SetBool("Talking", true);
        // Show dialog window and set camera view to NPC's view
        camFollow.SetOverridePosition(cameraTransform, 8.0f);
        ui.ShowDialogWindow();
        // Delay a moment for camera swap to  be enjoyed
        yield return new WaitForSeconds(0.5f);

        // If NPC has already raced this player
        if (alreadyRaced)
        {
            // Player won last race
            if (playerWon)
            {
                yield return StartCoroutine(ShowDialog(alreadyRacedWonDialogText));
            }
            // Player Lost Last Time
            else
            {
                yield return StartCoroutine(ShowDialog(alreadyRacedLostDialogText));
            }
        }
        else
        {
            // Print any pre dialog text assigned
            if (preDialogText.Length > 0)
            {
                foreach (string s in preDialogText)
                {
                    yield return StartCoroutine(ShowDialog(s));
                }
            }
            
            // Show on screen choice
            yield return StartCoroutine(ShowDialogChoices());
            // Hide options
            ui.HideDialogChoices();
            

            // Short wait so the button press that picked the choice is not read again as a dialog
            // advance.
            yield return new WaitForSeconds(0.02f);
            // If yes pressed
            if (GameManager.instance.dialogChoseYes)
            {
                // Track and show race goal
                racingGoalObject.GetComponent<Collider>().enabled = true;
                racingGoalObject.GetComponent<MeshRenderer>().enabled = true;
                // Set camera view to focus on goal
                camFollow.SetOverridePosition(goalCamPosition, 8.0f);
                // Delay a moment for camera swap to  be enjoyed
                yield return new WaitForSeconds(1.0f);
                // Play show goal dialog
                yield return StartCoroutine(ShowDialog(showGoalText));
                // Return camera to dialog view
                camFollow.SetOverridePosition(cameraTransform, 8.0f);
                // Delay a moment for camera swap to  be enjoyed
                yield return new WaitForSeconds(1.0f);
                // Play yes dialog
                yield return StartCoroutine(ShowDialog(yesDialogText));
                // Start particle FX
                leftTrail.Emit = true;
                rightTrail.Emit = true;
                // Set last, after all the dialog, so the NPC does not start running while the
                // player is still reading.
                raceStarted = true;
            }
            // If no pressed
            else
            {
                // Play no dialog
                yield return StartCoroutine(ShowDialog(noDialogText));
                yield return new WaitForSeconds(0.5f);
            }
        }

        

        // Fade out dialog and reset camera position
        ui.HideDialogWindow();
        camFollow.camPositionOverride = false;
        transform.rotation = startingRotation;
        // Stop talking animation
        anim.SetBool("Talking", false);
        // End Dialog
        if (!raceStarted)
        {
            GameManager.instance.canPause = true;
            uiIcon.SetActive(true);
            ui.ShowActivationPrompt("Press 'Attack' to speak");
            GameManager.instance.dialogChoseYes = false;
            yield return new WaitForSeconds(0.5f);
        }
        // Hide activation prompt since dialog has been given.
        else
        {
            ui.HideActivationPrompt();
        }
        player.disableControl = false;
        if (raceStarted)
        {
            // Cleared by hand because OnTriggerExit ignores the player while a race is running.
            player.inDialogArea = false;
        }
    }

    /// <summary>
    /// The first "Jump" press while text is typing shows the full text; a press after typing has
    /// finished closes it.
    /// </summary>
    private IEnumerator ShowDialog(string text)
    {
        ui.UpdateDialogMessage(text, letterWaitTime);

        while (true)
        {
            // Wait until player interacts to quit dialog
            if (ReInput.players.GetPlayer(0).GetButtonDown("Jump"))
            {
                // Wait until dialog is done printing 
                if (ui.finishedTypingDialog)
                {
                    yield return new WaitForSeconds(0.02f);
                    break;
                }
                else
                {
                    ui.ShowFullDialogMessage(text);
                    yield return new WaitForSeconds(0.02f);
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Waits until some other code clears GameManager.awaitingDialogChoice; the 0.5 s delay comes
    /// first so a held press does not choose at once.
    /// </summary>
    private IEnumerator ShowDialogChoices()
    {
        // Show options on screen
        ui.ShowDialogChoices(dialogYesText, dialogNoText);

        GameManager.instance.awaitingDialogChoice = true;
        yield return new WaitForSeconds(0.5f);
        while (GameManager.instance.awaitingDialogChoice)
        {
            yield return null;
        }
    }


    /// <summary>
    /// The ray starts one unit above the feet, so groundedRaycast 2 reaches one unit below them.
    /// Trigger hits count as not grounded. As a side effect, the model is tilted to match the
    /// ground normal.
    /// </summary>
    bool Grounded()
    {
        RaycastHit groundedInfo;
        if (Physics.Raycast(transform.position + transform.up, -transform.up, out groundedInfo, groundedRaycast))
        {
            if (groundedInfo.transform.GetComponent<Collider>().isTrigger == false)
            {
                // Start - Normal mapped to character
                Vector3 projectedForward =
                    npcModel.transform.forward - (Vector3.Dot(npcModel.transform.forward, groundedInfo.normal) * groundedInfo.normal);
                npcModel.transform.rotation =
                    Quaternion.Slerp(npcModel.transform.rotation, Quaternion.LookRotation(projectedForward, groundedInfo.normal), Time.deltaTime * 4);
                // Ensure model z stays straight
                npcModel.transform.localEulerAngles = new Vector3(npcModel.transform.localEulerAngles.x, 0, npcModel.transform.localEulerAngles.z);
                // END - Normal mapped to character
                return true;
            }
            return false;
        }
        return false;
    }

    public void Attack()
    {
        anim.Play("Attack");
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        foreach (Transform child in transform)
        {
            if (child.tag == "Waypoint")
            {
                Gizmos.DrawSphere(child.position, 0.7F);
            }
        }
    }
}
