/*
 * Sends the player from a portal trigger into another scene. OnTriggerEnter starts ChangeScene,
 * which removes the player, records the target and source scenes on GameManager and starts
 * LoadLevel alongside a two-second camera drift. LoadLevel begins an async load that is held back
 * from activating. ChangeScene then starts a mask transition, and TransitionObscured lets the new
 * scene activate once the screen is covered.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31.TransitionKit;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PortalEnter_Level : MonoBehaviour
{
    /// <summary>
    /// Build index passed to LoadSceneAsync; the values 0 to 3 also pick the GameManager level
    /// value, and any other value leaves that value unchanged.
    /// </summary>
    [SerializeField] int sceneToLoad;
    [SerializeField] public Transform cameraLocation;
    [SerializeField] AudioClip enterSound;
    
    AsyncOperation levelLoad;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            PlayerMove player = other.GetComponent<PlayerMove>();
            StartCoroutine(ChangeScene(player));
        }
    }

    IEnumerator ChangeScene(PlayerMove player)
    {
        if (enterSound)
        {
            SoundManager.PlaySFX(enterSound, false, 0, SoundManager.GetVolumeSFX() * 1f, 1, player.transform.position, null, SoundDuckingSetting.DoNotDuck, 0, 1f);
        }

        SoundManager.StopMusic();

        player.disableControl = true;
        // The coroutine runs on this portal, not on the player, so it keeps going after the player
        // object is destroyed.
        Destroy(player.gameObject);
        Camera.main.GetComponent<CameraFollow>().SetOverridePosition(cameraLocation, 10f);
        
        if (sceneToLoad == 0)
        {
            GameManager.instance.level = GameManager.activeScene.MainHub;
        }
        if (sceneToLoad == 1)
        {
            GameManager.instance.level = GameManager.activeScene.LevelOne;
        }
        if (sceneToLoad == 2)
        {
            GameManager.instance.level = GameManager.activeScene.LevelTwo;
        }
        if (sceneToLoad == 3)
        {
            GameManager.instance.level = GameManager.activeScene.LevelThree;
        }
        
        // The hub's Start reads this build index to place the player at the matching exit.
        GameManager.instance.levelExitingFromBackToHub = SceneManager.GetActiveScene().buildIndex;

        StartCoroutine(LoadLevel());

        // At 5 units per second for 2 seconds the camera anchor moves about 10 units forward.
        // LoadLevel assigns levelLoad at the 1 second mark, before the transition below can call
        // TransitionObscured.
        float moveTimer = 2f;
        while (moveTimer > 0)
        {
            moveTimer -= Time.deltaTime;
            
            cameraLocation.transform.position += cameraLocation.transform.forward * Time.deltaTime * 5; 
            yield return null;
        }

        ImageMaskTransition mask = new ImageMaskTransition();
        mask.maskTexture = GameManager.instance.transitionMask;
        mask.duration = 1;
        mask.backgroundColor = Color.black;
        TransitionKit.instance.transitionWithDelegate(mask);
        TransitionKit.onScreenObscured += TransitionObscured;
    }

    IEnumerator LoadLevel()
    {
        yield return new WaitForSeconds(1.0f);
        levelLoad = SceneManager.LoadSceneAsync(sceneToLoad);
        levelLoad.allowSceneActivation = false;
    }

    void TransitionObscured()
    {
        levelLoad.allowSceneActivation = true;
        // Unsubscribing stops later transitions from calling this handler again.
        TransitionKit.onScreenObscured -= TransitionObscured;
    }
}
