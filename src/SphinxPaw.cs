/*
 * Each instance counts itself once into pawsDestroyed on Start, triggers the reward on reaching
 * the target, then destroys itself.
 */
using UnityEngine;

public class SphinxPaw : MonoBehaviour
{
    void Start ()
    {
        SceneManager_Three scene = GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SceneManager_Three>();
        scene.pawsDestroyed++;
        if (scene.pawsDestroyed == scene.pawsToDestroy)
        {
            scene.AllSphinxPawsDestroyed();
        }

        Destroy(gameObject);
    }
}
