using UnityEngine;

// Lets the player bounce off an enemy it lands on; PlayerMove deals the stomp damage unless the
// enemy is immune.
public class EnemyAI : MonoBehaviour
{
    public bool immuneToBounceAttack;
    [SerializeField]
    private float bounceForce = 14f;
    [SerializeField]
    private AudioClip bounceSound;

    public void BouncedOn()
    {
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMove>().Jump(bounceForce, bounceSound);
    }
}
