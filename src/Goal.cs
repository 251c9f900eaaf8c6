/*
 * Lifts any rigidbody inside its trigger. Once the player has stayed inside longer than loadDelay
 * seconds, it loads scene nextLevelIndex; leaving resets the wait.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof (CapsuleCollider))]
public class Goal : MonoBehaviour
{
	public float lift;
	public float loadDelay;
	public int nextLevelIndex;
	
	float counter = 0;
	
	void Awake()
	{
		GetComponent<Collider>().isTrigger = true;
	}
	
	void OnTriggerStay(Collider other)
	{
		Rigidbody rb = other.GetComponent<Rigidbody>();

		if (rb)
		{
			rb.AddForce(Vector3.up * lift, ForceMode.Force);
		}
		
		if (other.tag == "Player")
		{
			counter += Time.deltaTime;

			if (counter > loadDelay)
			{
				SceneManager.LoadScene(nextLevelIndex);
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			counter = 0.0f;
		}
	}
}
