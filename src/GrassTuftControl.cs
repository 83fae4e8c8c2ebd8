using UnityEngine;

public class GrassTuftControl : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Slow animation.
		Animation anim = GetComponentInChildren<Animation>();
		// The child Animation must hold this exact clip name, or the indexer returns null and this
		// line throws.
		anim[ "grassTuft_001_wind_1_250" ].speed = .5f;

		// Change scale.
		float scaleFactor = Random.Range(0.5f, 1.5f);
		// Uniform random size between half and one and a half.
		transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
