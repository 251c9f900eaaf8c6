/*
 * One pad of the memory game. When the player steps on it, it plays its press animation, reports
 * its number to the controller and lights up. The controller replays sequences through CallLight
 * with isPlayback set, so those flashes are not counted as presses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using PathologicalGames;

public class FireSaysButton : MonoBehaviour
{
    [SerializeField] private int buttonNumber;

	[SerializeField] private AudioClip litSound;

	[SerializeField] private Material litMaterial;

    private Material originalMaterial;

	[SerializeField] private FireSaysController controller;
	
	bool pressed;

	Renderer render;
	Animator anim;

	void Awake()
	{
		render = GetComponent<Renderer>();
		anim = GetComponent<Animator>();
		originalMaterial = render.material;
	}

    void OnTriggerEnter(Collider other)
    {	
		// Presses are ignored while the controller is showing the sequence. The pressed flag stops
		// one stay on the pad from counting twice until the player leaves.
		if (other.CompareTag("Player") && !controller.showingSequence && !pressed)
		{
			anim.SetBool("Pressed", true);

			pressed = true;

			CallLight(0.5f, false);
		}
	}

	void OnTriggerExit(Collider other)
    {	
		if (other.CompareTag("Player"))
		{
			anim.SetBool("Pressed", false);

			pressed = false;
		}
	}

	public void CallLight(float litTime, bool isPlayback)
	{
		StartCoroutine(LightSequence(litTime, isPlayback));
	}

	IEnumerator LightSequence(float litTime, bool isPlayback)
	{
		if (!isPlayback)
		{
			controller.ButtonPressed(buttonNumber);
		}
		
        render.material = litMaterial;

		if (litSound)
		{
			SoundManager.PlaySFX(litSound, false, 0.0f, 1.0f, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0.0f, 1.0f);
		}

        yield return new WaitForSeconds(litTime);

        render.material = originalMaterial;
	}
}
