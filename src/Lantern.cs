/*
 * Sets a lantern's light intensity and firefly emission each frame from the day manager's night
 * factor, or at full strength when cycle is off.
 */
using UnityEngine;

public class Lantern : MonoBehaviour {

	public bool cycle = true;
	
	private ParticleSystem[] fireflies;

	private DayManager dayManager;
	GameObject lightObject;
	Behaviour halo;

	float lightThreshold;
	
	// Use this for initialization
	void Start () {

		fireflies = GetComponentsInChildren<ParticleSystem> ();

		dayManager = DayManager.Get();

		lightObject = transform.Find ("light").gameObject;
		halo = lightObject.GetComponent ("Halo") as Behaviour;
		// A random threshold per lantern makes halos light at different night levels; threshold
		// 0.4 with factor 0.3 keeps the halo off.
		lightThreshold = Random.Range(0.1f,0.9f);

	}
	
	// Update is called once per frame
	void Update () {


		float t = dayManager.GetNightFactor ();

		if (!cycle) {
			t = 1;		
		}

		lightObject.light.intensity = t;

		foreach (ParticleSystem p in fireflies) {
			// A factor of 1 gives 3 particles per second.
			p.emissionRate = 3 * t;
		}

		if (t < lightThreshold) {
						halo.enabled = false;
				} else {
						halo.enabled = true;
				}

	}

}
