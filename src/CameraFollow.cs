/*
 * Each LateUpdate takes back the previous frame's shake, places the camera, and then adds a new
 * random shake while shakeTime lasts. Placement either eases toward the override transform or puts
 * the camera at the pivot plus targetOffset rotated by the pivot, looking at the target. The pivot
 * turns here only in kart mode or with lockRotation. While camOnPath is set, the camera is left
 * where it is.
 */
using UnityEngine;

// Main camera: sits at targetOffset from a pivot (followTarget) that stays on the target, so the
// pivot's rotation sets the view. Overrides, camera paths and shakes take over when asked.
public class CameraFollow : MonoBehaviour
{
    [SerializeField]
    private Transform targetTransform;
    public Transform followTarget;
    public Vector3 targetOffset = new Vector3(0f, 4f, -9f);
    [SerializeField]
    private float followRotateSpeed = 4f;

    [HideInInspector]
    public bool camOnPath;
    [HideInInspector]
    public bool kartMode;
    [HideInInspector]
    public bool lockRotation;
    [HideInInspector]
    public Quaternion preFlyingRotation = Quaternion.identity;
    [HideInInspector]
    public bool camPositionOverride;
    [HideInInspector]
    public bool useMouseCamera;
    public bool allowDebugFunctions;

    private Transform overridePlace;
    private float overrideSpeed;
    private float shakeMagnitude;
    private float shakeTime;
    private Vector3 shakeOffset;

    // Unassigned (or destroyed), the target is the player.
    public Transform target
    {
        get
        {
            if (!targetTransform)
            {
                GameObject player = GameObject.FindGameObjectWithTag("Player");
                targetTransform = player ? player.transform : null;
            }
            return targetTransform;
        }
        set { targetTransform = value; }
    }

    void Awake()
    {
        if (!followTarget)
        {
            followTarget = new GameObject("CameraPivot").transform;
            // A created pivot copies only the camera's starting yaw, so targetOffset is first
            // applied along the way the camera faced in the scene.
            followTarget.rotation = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
        }
    }

    void LateUpdate()
    {
        if (camOnPath)
        {
            shakeOffset = Vector3.zero;
            return;
        }

        // Last frame's shake is removed first, so shakes never build up in the position and the
        // Lerp below starts from the unshaken spot.
        transform.position -= shakeOffset;
        shakeOffset = Vector3.zero;

        if (camPositionOverride && overridePlace)
        {
            // step is a per-frame fraction of the remaining gap: speed 3 at 60 fps closes 5% per
            // frame, and a step of 1 or more arrives at once because Lerp clamps.
            float step = overrideSpeed * Time.deltaTime;
            transform.position = Vector3.Lerp(transform.position, overridePlace.position, step);
            transform.rotation = Quaternion.Slerp(transform.rotation, overridePlace.rotation, step);
        }
        else
        {
            Transform t = target;
            if (!t)
            {
                return;
            }

            followTarget.position = t.position;

            // Kart and flight turn the pivot to the target's heading, so the camera sits behind it.
            if (kartMode || lockRotation)
            {
                followTarget.rotation = Quaternion.Slerp(followTarget.rotation, Quaternion.Euler(0f, t.eulerAngles.y, 0f), followRotateSpeed * Time.deltaTime);
            }

            // With the default offset (0, 4, -9) and a pivot yaw of 90°, the camera sits at the
            // target plus (-9, 4, 0).
            transform.position = followTarget.position + followTarget.rotation * targetOffset;
            transform.LookAt(t);
        }

        if (shakeTime > 0f)
        {
            shakeTime -= Time.deltaTime;
            // Each axis is random within ±shakeMagnitude and redrawn every frame; CameraShake
            // replaces a running shake rather than adding to it.
            shakeOffset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * shakeMagnitude;
            transform.position += shakeOffset;
        }
    }

    public void SetOverridePosition(Transform place, float speed)
    {
        overridePlace = place;
        overrideSpeed = speed;
        camPositionOverride = true;
    }

    public void CameraShake(float magnitude, float time)
    {
        shakeMagnitude = magnitude;
        shakeTime = time;
    }
}
