using UnityEngine;

// At the windmill: a player carrying both blades attaches them and the crystal appears, once.
public class WindmillTrigger : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Collider>().isTrigger = true;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            SceneManager_One scene = GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SceneManager_One>();
            if (scene.hasWindmillBlade1 && scene.hasWindmillBlade2 && scene.canSpawnWindmillCrystal)
            {
                scene.SpawnWindmillCrystal();
            }
        }
    }
}
