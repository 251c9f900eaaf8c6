/*
 * Runs a one-time platinum coin trade with an NPC, following the same trigger, prompt, camera and
 * typed-line flow as the plain coin trade. Here, though, ShowDialogChoices reads the yes/no answer
 * straight from input, with Jump meaning yes and Attack meaning no, and stores it in the local
 * choseYes field. A yes with enough GameManager.instance.platinumCoins deducts
 * platinumCoinsNeeded, plays the exchange effects, spawns the crystal and sets alreadyExchanged,
 * after which talks only show alreadyExchangedDialogText. StartDialog clears choseYes when it
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dialog_Coin_Platinum : MonoBehaviour
{
    [SerializeField][TextArea(2, 10)] private string[] preDialogText;
    [SerializeField] private string dialogYesText;
    [SerializeField] private string dialogNoText;

    [SerializeField][TextArea(2, 10)] private string yesDialogText;
    [SerializeField][TextArea(2, 10)] private string spawnCrystalDialogText;
    [SerializeField][TextArea(2, 10)] private string noDialogText;

    [SerializeField][TextArea(2, 10)] private string notEnoughDialogText;
    [SerializeField][TextArea(2, 10)] private string alreadyExchangedDialogText;
    bool alreadyExchanged = false;

    /// <summary>
    /// Written only by ShowDialogChoices and read once by StartDialog after the choices close.
    /// </summary>
    bool choseYes = false;

    [Header("Object Assignments")]
    [SerializeField] private GameObject uiIcon;
    [SerializeField] private Transform cameraTransform;
    [SerializeField] private GameObject coinExchangeParticles;
    [SerializeField] private AudioClip coinExchangeSound;
    private Quaternion startingRotation;

    [Header("Coin Crystal")]
    [SerializeField] private GameObject coinCrystal;
    [SerializeField] private GameObject crystalSpawnParticles;
    [SerializeField] private AudioClip crystalSpawnSound;

    private CameraFollow camFollow;
    private UIManager ui;
    private PlayerMove player;
    [SerializeField] private Animator anim;

    [Header("Coin Configuration")]
    [SerializeField] private int platinumCoinsNeeded = 5;

    [Header("Dialog Variables")]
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
        lookAtPos.y = 0;
        uiIcon.transform.rotation = Quaternion.Slerp(uiIcon.transform.rotation, Quaternion.LookRotation(lookAtPos), Time.deltaTime * 10);


        // Attack is also the no answer in ShowDialogChoices. Because StartDialog sets
        // disableControl before its first yield, that press cannot restart the conversation.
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
        // Each LookAt uses the other's position moved to its own height, so the NPC and the player
        // turn only around the vertical axis.
        transform.LookAt(playerPosition);
        Vector3 NPCPosition = transform.position;
        NPCPosition.y = player.transform.position.y;
        player.transform.LookAt(NPCPosition);

        anim.SetBool("Talking", true);

        camFollow.SetOverridePosition(cameraTransform, 8f);
        ui.ShowDialogWindow();

        yield return new WaitForSeconds(0.5f);

        // A finished trade skips the lines, the choice and the coin check.
        if (alreadyExchanged)
        {
            yield return StartCoroutine(ShowDialog(alreadyExchangedDialogText));
        }
        else
        {
            if (preDialogText.Length > 0)
            {
                foreach (string t in preDialogText)
                {
                    yield return StartCoroutine(ShowDialog(t));
                }
            }

            yield return StartCoroutine(ShowDialogChoices());

            ui.HideDialogChoices();

            if (choseYes)
            {
                if (GameManager.instance.platinumCoins >= platinumCoinsNeeded)
                {
                    yield return StartCoroutine(ShowDialog(yesDialogText));

                    // Deducted only after the yes line has been read through. alreadyExchanged is
                    // set in the same step, so the trade cannot repeat on this component.
                    GameManager.instance.platinumCoins -= platinumCoinsNeeded;
                    alreadyExchanged = true;

                    if (coinExchangeSound) SoundManager.PlaySFX(coinExchangeSound, false, 0f, SoundManager.GetVolumeSFX() * 1f, 1f, player.transform.position, null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
                    if (coinExchangeParticles)
                    {
                        Transform coinParticleEffectInstance = PathologicalGames.PoolManager.Pools["PoolManager"].Spawn(coinExchangeParticles.transform, player.transform.position, Quaternion.Euler(new Vector3(-90, 0, 0)));
                        // Returned to the pool one second after its particle system's duration.
                        PathologicalGames.PoolManager.Pools["PoolManager"].Despawn(coinParticleEffectInstance, coinParticleEffectInstance.GetComponent<ParticleSystem>().duration + 1);
                    }

                    yield return new WaitForSeconds(1.5f);

                    Vector3 crystalSpawnPos = player.transform.position;
                    // The crystal appears four units above the player, with the NPC's rotation,
                    // which still faces the player.
                    crystalSpawnPos.y += 4;
                    GameObject crystal = Instantiate(coinCrystal, crystalSpawnPos, transform.rotation);
                    crystal.name = "Crystal (Coin)";

                    if (crystalSpawnSound) SoundManager.PlaySFX(crystalSpawnSound, false, 0f, SoundManager.GetVolumeSFX() * 1f, 1f, crystalSpawnPos, null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
                    if (crystalSpawnParticles)
                    {
                        Transform crystalParticleEffectInstance = PathologicalGames.PoolManager.Pools["PoolManager"].Spawn(crystalSpawnParticles.transform, crystalSpawnPos, Quaternion.identity);
                        PathologicalGames.PoolManager.Pools["PoolManager"].Despawn(crystalParticleEffectInstance, 4);
                    }

                    yield return new WaitForSeconds(2);

                    yield return StartCoroutine(ShowDialog(spawnCrystalDialogText));
                }
                else
                {
                    yield return StartCoroutine(ShowDialog(notEnoughDialogText));
                }
            }
            else
            {
                yield return StartCoroutine(ShowDialog(noDialogText));
            }
        }

        yield return new WaitForSeconds(0.5f);

        ui.HideDialogWindow();
        camFollow.camPositionOverride = false;
        // Restores the facing captured in Awake, undoing the LookAt toward the player.
        transform.rotation = startingRotation;

        anim.SetBool("Talking", false);

        yield return new WaitForSeconds(0.5f);

        // Control comes back half a second after the window closes, so Update cannot restart the
        // conversation before then.
        player.disableControl = false;
        GameManager.instance.canPause = true;
        uiIcon.SetActive(true);
        ui.ShowActivationPrompt("Press 'Attack' to speak");

        // Reset so a later conversation never reuses this answer.
        choseYes = false;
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
                    yield return new WaitForSeconds(0.02f);
                    break;
                }
                else
                {
                    // A press during typing reveals the whole line; a later press, after typing
                    // finishes, ends it.
                    ui.ShowFullDialogMessage(text);
                    yield return new WaitForSeconds(0.02f);
                }
            }
            yield return null;
        }
    }

    IEnumerator ShowDialogChoices()
    {
        ui.ShowDialogChoices(dialogYesText, dialogNoText);

        // Input is not read for the first half second, so a press made as the choices appear is
        // not taken as an answer.
        yield return new WaitForSeconds(0.5f);

        while (true)
        {
            // Jump is checked first, so if both buttons go down in the same frame, the answer is
            // yes.
            if (Rewired.ReInput.players.GetPlayer(0).GetButtonDown("Jump"))
            {
                choseYes = true;
                // Each branch waits past the answering frame, so the press is not read again by
                // the ShowDialog that follows.
                yield return new WaitForSeconds(0.02f);
                break;
            }
            if (Rewired.ReInput.players.GetPlayer(0).GetButtonDown("Attack"))
            {
                choseYes = false;
                yield return new WaitForSeconds(0.02f);
                break;
            }
            yield return null;
        }
    }
}
