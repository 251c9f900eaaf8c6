/*
 * Kills players and enemies through their Health component, and slowly sinks any other rigidbody
 * that enters before destroying it after six seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuickSand : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<Health>().CallPlayerQuickSandDeath();
        }
        
        else if (other.CompareTag("Enemy"))
        {
            other.GetComponent<Health>().EnemyQuickSandDeath();
        }
        
        else if (other.GetComponent<Rigidbody>())
        {
            // Objects tagged Player or Enemy never reach this branch. Freezing the body and
            // disabling its collider leaves its movement to SinkRigidbody.
            Rigidbody rb = other.GetComponent<Rigidbody>();
            rb.velocity = Vector3.zero;
            rb.isKinematic = true;
            other.GetComponent<Collider>().enabled = false;

            StartCoroutine(SinkRigidbody(other.gameObject));
        }
    }

    IEnumerator SinkRigidbody(GameObject otherGO)
    {
        Vector3 sinkPos = new Vector3(otherGO.transform.position.x, otherGO.transform.position.y - (otherGO.GetComponent<Collider>().bounds.extents.y + 3f), otherGO.transform.position.z);

        float sinkTimer = 6f;
        while (sinkTimer> 0)
        {
            sinkTimer -= Time.deltaTime;
            
            // Lerping by 0.1 times deltaTime closes about 10% of the remaining gap per second, so
            // over 6 seconds it closes roughly 45%. An object whose target is 4 units down sinks
            // only about 1.8 units before it is destroyed.
            otherGO.transform.position = Vector3.Lerp(otherGO.transform.position, sinkPos, Time.deltaTime * 0.1f);
            
            yield return null;
        }
        
        Destroy(otherGO);
    }
}
