using UnityEngine;

public class EarthShip : MonoBehaviour {

	// Use this for initialization
	void Start () {
		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem> ();
		// Emission is switched on only when the ship starts below y 1. Otherwise it stays as set
		// up.
		if (transform.position.y < 1.0f) {
			foreach( ParticleSystem particle in particles )
				particle.enableEmission = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
