/*
 * Shows a dialog when the player enters its trigger and sets GameManager.showingSign, which blocks
 * pausing. A reusable sign hides when the player leaves. A one-time sign hides itself after half a
 * second and never shows again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class SignAreaNoInput : MonoBehaviour
{
	public bool oneTimeUse;
	
	PlayerMove player;
	DialogManager dialogManager;

	bool canShow = true;

	void Awake()
	{
		player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMove>();
		dialogManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<DialogManager>();
	}
  
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && canShow)
        {
			GameManager.instance.showingSign = true;
			
			dialogManager.ShowDialog();
			
			if (oneTimeUse)
			{
				StartCoroutine(StopSignShow());
				
				canShow = false;
			}
        }
    }
	
	void OnTriggerExit(Collider other)
    {
        // One-time signs skip this, because StopSignShow already hides them.
        if (other.CompareTag("Player") && !oneTimeUse)
        {	
			dialogManager.HideDialog();
			GameManager.instance.showingSign = false;
		}
    }
	
	IEnumerator StopSignShow()
    {
		yield return new WaitForSeconds(0.5f);
		
		dialogManager.HideDialog();
		GameManager.instance.showingSign = false;
	}
}
