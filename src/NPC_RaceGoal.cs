/*
 * Records the race result on the linked NPC_Race when the player or the racer NPC enters this
 * finish trigger.
 */
using UnityEngine;


public class NPC_RaceGoal : MonoBehaviour
{
    [SerializeField] private GameObject racerNPC;
    private NPC_Race racer;

    [SerializeField] private AudioClip winningSound;
    [SerializeField] private AudioClip losingSound;


    private void Awake()
    {
        racer = racerNPC.GetComponent<NPC_Race>();
    }

    /// <summary>
    /// The first of the two to arrive while the race runs decides the result; once playerWon or
    /// playerLost is set, the outer guard rejects every later entrant, so only one result and one
    /// sound are ever given per race.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        // If player crosses finish line first, track they won
        if (racer.raceStarted && !racer.NPCfinishedRace && !racer.playerWon && !racer.playerLost)
        {
            if (other.CompareTag("Player"))
            {
                racer.playerWon = true;
                racer.playerLost = false;
                if (winningSound)
                {
                    SoundManager.PlaySFX(winningSound, true, 0.0f, 1.0f, 1.0f, transform.position);
                }
            }

            if (other.gameObject == racerNPC)
            {
                racer.playerWon = false;
                racer.playerLost = true;
                if (losingSound)
                {
                    SoundManager.PlaySFX(losingSound, true, 0.0f, 1.0f, 1.0f, transform.position);
                }
            }
        }
    }
}
