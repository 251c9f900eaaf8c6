/*
 * Detects the snowball base reaching this spot and assembles the snowman. It asks SceneManager_Two
 * to run the camera and crystal sequence, then tweens the upper pieces and the base into their
 * built poses.
 */
using UnityEngine;

public class SnowmanBaseTrigger : MonoBehaviour
{
    [SerializeField]
    GameObject pieces;
    [SerializeField]
    Transform baseTransform;
    [SerializeField]
    Transform builtPosition;

    bool alreadyConnected;

    SceneManager_Two scene;

    void Awake()
    {
        scene = GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SceneManager_Two>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (!alreadyConnected)
        {
            if (other.GetComponent<SnowmanBase>())
            {
                alreadyConnected = true;
                // Made kinematic so physics stops fighting the move and rotate tweens.
                // alreadyConnected makes this happen only once.
                other.GetComponent<Rigidbody>().isKinematic = true;
                BuildSnowman(other.gameObject);
            }
        }
    }

    void BuildSnowman (GameObject snowBase)
    {
        scene.SnowmanSequence();

        LeanTween.move(pieces, builtPosition, 2.5f).setEase(LeanTweenType.easeInOutBack);
        LeanTween.move(snowBase, baseTransform.position, 2f).setEase(LeanTweenType.easeOutSine);
        LeanTween.rotate(snowBase, baseTransform.eulerAngles, 2f).setEase(LeanTweenType.easeOutSine);
    }
}
