using Rewired;
using System.Collections;
using UnityEngine;

public class PlatformTransport : MonoBehaviour
{
    #region Variables
    private bool platformMoving = false;

	private bool platformCanMove = true;
    [Header("General Configuration")]
    [SerializeField]
    private bool isFinalPlatform = false;
    private Vector3 startingPos;
    private bool inThisTrigger;
    private bool transitionCalled = false;

    [SerializeField]
    private bool switchToSidescroller = true;
    [SerializeField]
    private Vector3 newCameraOffset = new Vector3(0.0f, 6.0f, -12.0f);
    [SerializeField]
    private bool setDestinationRespawn = true;

    [Header("Lighting Settings")]
    [SerializeField]
    private bool updateAmbientLight = true;
    [SerializeField]
    private float ambientIntensity = 1.0f;
    [SerializeField]
    private float percentageToTransition = 80.0f;
    [SerializeField]
    private float transitionTime = 2.0f;

    [Header("Object Assignments")]
    [SerializeField]
    private Transform playerPosition;
    [SerializeField]
    private CameraPathAnimator movePath;
    [Header("Camera Configuration")]
    [SerializeField]
    private CameraPathAnimator cameraPath;

    private PlayerMove player;
    private UIManager ui;
    #endregion

    #region Core Functions
    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    private void Awake()
    {
        ui = Camera.main.GetComponent<UIManager>();
        CameraPath movePathPath = movePath.GetComponent<CameraPath>();
        movePath.animationObject = transform;
        // Pins the first path node to where the platform sits in the scene, so the ride starts
        // from the platform's placed position rather than the node's authored one.
        movePathPath[0].worldPosition = movePath.animationObject.position;
        movePathPath.RecalculateStoredValues();

        if (!switchToSidescroller)
        {
            // With no sidescroller switch, the current follow offset is captured here so the later
            // ToggleSidescroller call keeps the camera where it was.
            newCameraOffset = Camera.main.GetComponent<CameraFollow>().targetOffset;
        }

        startingPos = transform.position;
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {
        if (platformMoving)
        {
            // The player is parented to the platform but still snapped to the marker every frame
            // while moving, so their position follows the marker rather than their own movement.
            player.transform.position = playerPosition.position;

            // Start the lighting tween to change the level lighting after a certain percentage.
            if (updateAmbientLight && !transitionCalled && movePath.percentage >= (percentageToTransition * 0.01f))
            {
                LeanTween.value(gameObject, UpdateAmbientIntensity, RenderSettings.ambientIntensity, ambientIntensity, transitionTime).setEase(LeanTweenType.easeInQuad);
                // Set so the fade tween is started only once per platform instance; it is never
                // reset, so a returned platform does not fade again.
                transitionCalled = true;
            }

            // Arrival is taken just below 1 so that a path ending a hair short of exactly 1 still
            // counts as finished.
            if (movePath.percentage > 0.9999f)
            {
                ArrivedAtDestination();
            }
        }

        if (inThisTrigger && player != null && player.inDialogArea && ReInput.players.GetPlayer(0).GetButtonDown("Attack") && !player.disableControl && platformCanMove && !platformMoving)
        {
            ui.HideActivationPrompt();
            player.transform.parent = transform;
            player.disableControl = true;
            CameraFollow camScript = Camera.main.GetComponent<CameraFollow>();
            camScript.camOnPath = true;
            camScript.followTarget.transform.eulerAngles = Vector3.zero;
            platformMoving = true;
            StartCoroutine(StartPlatformPath());
            // Cleared right away so the trigger and button checks cannot start a second ride while
            // this one runs.
            platformCanMove = false;
        }
    }
    #endregion

    #region Trigger Functions
    /// <summary>
    /// Sent when another object enters a trigger collider attached to this object.
    /// </summary>
    /// <param name="other">The other Collider involved in this collision.</param>
    private void OnTriggerEnter(Collider other)
    {
        // Entry is ignored while the platform cannot move, so no prompt shows during a ride or
        // after arrival on a non-final platform.
        if (other.CompareTag("Player") && platformCanMove)
        {
            player = other.GetComponent<PlayerMove>();
            player.inDialogArea = true;
            inThisTrigger = true;
            ui.ShowActivationPrompt("Press 'Attack' to start the platform");
        }
    }

    /// <summary>
    /// Sent when another object leaves a trigger collider attached to this object.
    /// </summary>
    /// <param name="other">The other Collider involved in this collision.</param>
    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Uses the player cached on entry, so this expects OnTriggerEnter to have set it
            // first.
            player.inDialogArea = false;
            ui.HideActivationPrompt();
            inThisTrigger = false;
        }
    }
    #endregion

    #region Player Functions
    /// <summary>
    /// Starts the animator timer to start the platform transition.
    /// </summary>
    private IEnumerator StartPlatformPath()
    {
        CameraPath platformCamPath = cameraPath.GetComponent<CameraPath>();

        // The camera is slerped toward the first node of the camera path until it is within 1
        // unit, so the path animation does not snap the camera on its first frame.
        while (Get.IsInRange(Camera.main.transform, platformCamPath[0].worldPosition, 1) == false)
        {
            Camera.main.transform.LookAt(player.transform);
            Camera.main.transform.position = Vector3.Slerp(Camera.main.transform.position, platformCamPath[0].worldPosition, Time.deltaTime * 2.5f);
            yield return null;
        }

        // The first camera node is then moved to the animated camera object's position and stored
        // values recalculated, one frame before both paths play.
        platformCamPath[0].worldPosition = cameraPath.animationObject.position;
        platformCamPath.RecalculateStoredValues();
        yield return new WaitForEndOfFrame();

        cameraPath.Play();
        movePath.Play();
    }

    /// <summary>
    /// Called when we're at the end of the platform path, resets the player.
    /// </summary>
    private void ArrivedAtDestination()
    {
        // Non-final platforms stay disabled after one ride; only ReturnPlatform sets this back to
        // true.
        platformCanMove = false;
        movePath.Stop();
        cameraPath.Stop();
        platformMoving = false;

        player.transform.parent = null;

        Camera.main.GetComponent<CameraFollow>().camOnPath = false;
        player.GetComponent<CharacterMotor>().ToggleSidescroller(switchToSidescroller, newCameraOffset);
        if (setDestinationRespawn)
        {
            // The respawn point sits 5 units above the platform's arrival position, e.g. a
            // platform at y 10 gives a respawn at y 15.
            player.GetComponent<Health>().respawnPos = new Vector3(transform.position.x, transform.position.y + 5, transform.position.z);
        }
        player.disableControl = false;
        inThisTrigger = false;

        if (isFinalPlatform)
        {
            StartCoroutine(ReturnPlatform());
        }
    }

    private IEnumerator ReturnPlatform()
    {
        yield return new WaitForSeconds(5);

        // The drop tweens 3 units down over 1 second; after the matching 1 second wait the drop is
        // cancelled, so its last step cannot land after the reset to the start.
        LeanTween.move(gameObject, new Vector3(transform.position.x, transform.position.y - 3, transform.position.z), 1.0f).setEase(LeanTweenType.easeInOutQuad);
        yield return new WaitForSeconds(1);

        inThisTrigger = false;
        player.inDialogArea = false;
        ui.HideActivationPrompt();

        LeanTween.cancel(gameObject);
        transform.position = startingPos;
        platformCanMove = true;
    }

    /// <summary>
    /// Called whenever the lighting needs to be updated.
    /// </summary>
    private void UpdateAmbientIntensity(float newIntensity)
    {
        RenderSettings.ambientIntensity = newIntensity;
    }
    #endregion
}
