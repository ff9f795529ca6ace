/*
 * Component for a hole that holds references to confetti and coin particle systems.
 */
using UnityEngine;

public class HoleScript : MonoBehaviour {

    public ParticleSystem psConfetti;
    public ParticleSystem psCoins;
    string Balls = "Balls";


	void Start () {
		
	}

    private void OnTriggerEnter(Collider col) {

    }

}
