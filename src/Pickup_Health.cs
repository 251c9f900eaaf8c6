using UnityEngine;
using UnityEngine.SceneManagement;


[RequireComponent(typeof(BoxCollider))]
public class Pickup_Health : Pickup_Base {


    private Health playerHealth;
    [SerializeField]
    private int healAmount = 2;

    private void Start()
    {
        // Find player and get health script
        playerHealth = GameObject.FindGameObjectWithTag("Player").GetComponent<Health>();
    }

    public override void CollectObject()
    {
        // If player is already full, don't count the collection
        if (playerHealth.currentHealth >= playerHealth.originalHealth)
        {
            return;
        }
        // Handle Heal 
        if (playerHealth.currentHealth <= playerHealth.originalHealth - healAmount)
        {
            playerHealth.currentHealth += healAmount;
        }
        else
        {
            playerHealth.currentHealth = playerHealth.originalHealth;
        }

        // Call base function to finish instance
        base.CollectObject();
    }
}
