/*
 * Despawns this object back to the pool named PoolManager despawnTime seconds after each enable,
 * so every reuse restarts the timer.
 */
using UnityEngine;
using System.Collections;

public class Despawn_PoolManager : MonoBehaviour
{
	[SerializeField] private float despawnTime = 5;

	private void OnEnable () 
	{
		StartCoroutine(Despawn());
	}

	private IEnumerator Despawn()
	{
		yield return new WaitForSeconds(despawnTime);
		PathologicalGames.PoolManager.Pools["PoolManager"].Despawn(transform);
	}
}
