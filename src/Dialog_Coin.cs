/*
 * Runs a one-time coin trade with an NPC, using the same trigger, prompt and typed-line flow as a
 * plain conversation, with a yes/no choice in between. StartDialog plays preDialogText, shows the
 * choice through ShowDialogChoices, then reads GameManager.instance.dialogChoseYes to pick the
 * refusal, not-enough or trade branch. A successful trade deducts coinsNeeded from
 * GameManager.instance.currentCoins, plays sound and pooled particles, spawns a crystal above the
 * player, and sets alreadyExchanged so later talks only show alreadyExchangedDialogText. The
 * choice result lives on GameManager and is cleared at the end of StartDialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dialog_Coin : MonoBehaviour
{
    [SerializeField][TextArea(2, 10)] private string[] preDialogText;
    [SerializeField] private string dialogYesText;
    [SerializeField] private string dialogNoText;

    [SerializeField][TextArea(2, 10)] private string yesDialogText;
    [SerializeField][TextArea(2, 10)] private string spawnCrystalDialogText;
    [SerializeField][TextArea(2, 10)] private string noDialogText;

    [SerializeField][TextArea(2, 10)] private string notEnoughDialogText;
    [SerializeField][TextArea(2, 10)] private string alreadyExchangedDialogText;
    /// <summary>
    /// Kept only on this component; once true, StartDialog skips the lines, the choice and the
    /// trade entirely.
    /// </summary>
    bool alreadyExchanged = false;

    [Header("Coin Configuration")]
    [SerializeField] private int coinsNeeded = 50;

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


        // StartDialog sets disableControl before its first yield, so this Attack check cannot
        // start a second conversation while one runs.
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

        // The branches are checked in this order: a finished trade first, then the answer, then
        // the coin count.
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

            // Waits here until the choice flag on GameManager has been cleared.
            yield return StartCoroutine(ShowDialogChoices());

            ui.HideDialogChoices();

            // A short pause after hiding the choices, so the press that answered is not read by
            // the next ShowDialog.
            yield return new WaitForSeconds(0.02f);

            if (GameManager.instance.dialogChoseYes)
            {
                // For example, with coinsNeeded at 50, holding 50 coins makes the trade and leaves
                // 0, while holding 49 shows notEnoughDialogText and keeps the coins.
                if (GameManager.instance.currentCoins >= coinsNeeded)
                {
                    yield return StartCoroutine(ShowDialog(yesDialogText));

                    // Coins are taken only after the yes line has been read through.
                    // alreadyExchanged is set in the same step, so the trade cannot repeat on this
                    // component.
                    GameManager.instance.currentCoins -= coinsNeeded;
                    alreadyExchanged = true;

                    if (coinExchangeSound) SoundManager.PlaySFX(coinExchangeSound, false, 0f, SoundManager.GetVolumeSFX() * 1f, 1f, player.transform.position, null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
                    if (coinExchangeParticles)
                    {
                        Transform coinParticleEffectInstance = PathologicalGames.PoolManager.Pools["PoolManager"].Spawn(coinExchangeParticles.transform, player.transform.position, Quaternion.Euler(new Vector3(-90, 0, 0)));
                        // The pooled instance is returned one second after its particle system's
                        // duration, giving the effect time to finish before it is reused.
                        PathologicalGames.PoolManager.Pools["PoolManager"].Despawn(coinParticleEffectInstance, coinParticleEffectInstance.GetComponent<ParticleSystem>().duration + 1);
                    }

                    // Gives the exchange effect time to play before the crystal appears.
                    yield return new WaitForSeconds(1.5f);
                    
                    Vector3 crystalSpawnPos = player.transform.position;
                    // The crystal appears four units above the player, using the NPC's current
                    // rotation, which still faces the player.
                    crystalSpawnPos.y += 4;
                    GameObject crystal = Instantiate(coinCrystal, crystalSpawnPos, transform.rotation);
                    crystal.name = "Crystal (Coin)";

                    if (crystalSpawnSound) SoundManager.PlaySFX(crystalSpawnSound, false, 0f, SoundManager.GetVolumeSFX() * 1f, 1f, crystalSpawnPos, null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
                    if (crystalSpawnParticles)
                    {
                        Transform crystalParticleEffectInstance = PathologicalGames.PoolManager.Pools["PoolManager"].Spawn(crystalSpawnParticles.transform, crystalSpawnPos, Quaternion.identity);
                        // Returned to the pool after a fixed four seconds, not after the particle
                        // duration as with the exchange effect.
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
        // Releases the camera override set when the conversation began.
        camFollow.camPositionOverride = false;
        transform.rotation = startingRotation;

        anim.SetBool("Talking", false);

        yield return new WaitForSeconds(0.5f);

        // Control comes back half a second after the window closes, so Update cannot restart the
        // conversation before then.
        player.disableControl = false;
        GameManager.instance.canPause = true;
        uiIcon.SetActive(true);
        ui.ShowActivationPrompt("Press 'Attack' to speak");

        // Cleared last, so the next conversation starts from a no answer unless the choice UI sets
        // it again.
        GameManager.instance.dialogChoseYes = false;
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
                    // A press during typing reveals the whole line; the line ends only on a press
                    // after typing has finished.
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
        // This flag is the handshake with the choice UI: it is raised here, and the loop below
        // keeps the coroutine waiting until other code clears it.
        GameManager.instance.awaitingDialogChoice = true;

        // The flag is first checked only after the choices have been visible for half a second.
        yield return new WaitForSeconds(0.5f);

        while (GameManager.instance.awaitingDialogChoice)
        {
            yield return null;
        }
    }
}
