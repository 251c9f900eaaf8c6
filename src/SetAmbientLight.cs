/*
 * Tweens the scene's ambient light when the player crosses a trigger. An Enter zone fades toward
 * its own intensity and pulls the near clip plane in to 0.025. An Exit zone fades back to 1 and
 * restores the near clip plane kept by GameManager.
 */
using UnityEngine;

public class SetAmbientLight : MonoBehaviour
{
    public triggerType trigger;

    [SerializeField]
    float ambientIntensity = 1;
    [SerializeField]
    float transitionTime = 2;

    public enum triggerType
    {
        Enter,
        Exit
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (trigger == triggerType.Enter)
            {
                // Skips the tween when the light is already at the target. Otherwise any running
                // tween on this object is cancelled, so two tweens never write RenderSettings at
                // once.
                if (!Mathf.Approximately(RenderSettings.ambientIntensity, ambientIntensity))
                {
                    // Cancel previous tween as needed
                    if (LeanTween.isTweening(gameObject))
                    {
                        LeanTween.cancel(gameObject);
                    }

                    Camera.main.nearClipPlane = 0.025f;
                    // Starting from the current intensity lets an interrupted fade carry on
                    // smoothly. For example, 1 to 0.3 over 2 s with easeOutQuad changes fastest at
                    // first.
                    LeanTween.value(gameObject, UpdateAmbientIntensity, RenderSettings.ambientIntensity, ambientIntensity, transitionTime).setEase(LeanTweenType.easeOutQuad);

                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (trigger == triggerType.Exit)
            {
                if (!Mathf.Approximately(RenderSettings.ambientIntensity, 1))
                {
                    // Cancel previous tween as needed
                    if (LeanTween.isTweening(gameObject))
                    {
                        LeanTween.cancel(gameObject);
                    }

                    Camera.main.nearClipPlane = GameManager.instance.startingNearClipPlane;
                    LeanTween.value(gameObject, UpdateAmbientIntensity, RenderSettings.ambientIntensity, 1, transitionTime).setEase(LeanTweenType.easeOutQuad);
                }
            }
        }
    }

    void UpdateAmbientIntensity (float newIntensity)
    {
        RenderSettings.ambientIntensity = newIntensity;
    }
}
