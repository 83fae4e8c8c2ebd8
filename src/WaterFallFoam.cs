/*
 * Sizes a waterfall's sound and particles from its scale in Start. Audio min distance is half the
 * larger of x and z, and particle cap and emission rate are twice the product of all three; scale
 * (2, 3, 4) gives 2 and 48.
 */
using UnityEngine;

public class WaterFallFoam : MonoBehaviour {

	// Use this for initialization
	void Start () {

		float maxScale = transform.localScale.x > transform.localScale.z ? transform.localScale.x : transform.localScale.z;

		audio.minDistance = maxScale / 2;

		float worldVolume = transform.localScale.x *  transform.localScale.y * transform.localScale.z;
		int particlesMax = (int)(2 * worldVolume);

		Debug.Log ("Water Fall volume rate : " + particlesMax + " - " + Utils.GetFullName(gameObject));
		
		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
		
		foreach (ParticleSystem p in particleSystems) {
			p.maxParticles = particlesMax;
			p.emissionRate = particlesMax;
		}
		
		
	}
	
	// Update is called once per frame
	void Update () {

	}
}
