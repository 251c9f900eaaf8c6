/*
 * Moves the scene manager's checkpoint index forward when a kart passes the expected checkpoint,
 * and counts a lap on wrap-around.
 */
using UnityEngine;

public class KartRaceCheckpoint : MonoBehaviour
{
	private SceneManager_One manager;

	private void Awake()
	{
        manager = GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SceneManager_One>();
	}
	
	private void OnTriggerEnter( Collider other )
	{
		if(other.transform.root.CompareTag("Kart"))
		if(transform == manager.raceCheckpoints[manager.nextCheckpoint].transform)
		{
			if(manager.nextCheckpoint + 1 < manager.raceCheckpoints.Length)
			{
				manager.nextCheckpoint += 1;
			}
			else
			{
				manager.nextCheckpoint = 0;
				manager.IncrementLap();
			}
		}
	}
}
