using UnityEngine;

/**
 * This script simply starts a random sound each few seconds
 */

public class RandomSoundPlay : MonoBehaviour {
	void Start () {
	
	}

	void Update () {
		if(!audio.isPlaying) {
			// Integer Range excludes 1000, so each frame has a 1-in-1000 chance, tied to frame
			// rate.
			if(Random.Range(0,1000) == 0) {
				audio.pan = Random.Range(-1.0f, 1.0f);
				audio.volume = Random.Range(0f, 0.2f);
				audio.Play();
			}			
		}
	}
}
