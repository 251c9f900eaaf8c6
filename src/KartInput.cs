/*
 * Maps player 0's Rewired input to the kart every frame. The Jump button drives forward and Attack
 * reverses, and if both are held Jump takes priority. Steering comes straight from the Horizontal
 * axis.
 */
using UnityEngine;
using Rewired;

[RequireComponent(typeof(KartController))]
public class KartInput : MonoBehaviour {

	[SerializeField]
	private bool allowDebugInputs;
	
    private KartController kart;
    private Rewired.Player input;

    // Use this for initialization
    void Start () {
        kart = GetComponent<KartController>();
        input = Rewired.ReInput.players.GetPlayer(0);
    }
	
	// Update is called once per frame
	void Update () {
        
        // DRIVING
        if (input.GetButton("Jump")) {
            kart.Thrust = 1f;
        } else if (input.GetButton("Attack")) {
            kart.Thrust = -1f;
        } else {
            kart.Thrust = 0f;
        }

        kart.Steering = input.GetAxis("Horizontal");

        // DEBUG INPUTS
        if (allowDebugInputs)
        {
            if (Input.GetKeyDown(KeyCode.Q))
            {
                kart.Spin(2f);
            }
            if (Input.GetKeyDown(KeyCode.E))
            {
                kart.Wiggle(2f);
            }
            if (Input.GetKeyDown(KeyCode.Space))
            {
                kart.Jump(1f);
            }
            if (Input.GetKeyDown(KeyCode.LeftShift))
            {
                kart.SpeedBoost();
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                kart.SpeedPenalty();
            }
        }
        
    }
}
