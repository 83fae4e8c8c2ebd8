/*
 * Randomizes the attached AudioSource's pitch and volume once, then keeps the volume scaled by the
 * master volume every frame.
 */
using UnityEngine;

public class SoundVariation : MonoBehaviour {
	public bool playOnStart;
	public bool enableVariation = true;
	public float pitchVariation = 0.1f;
	public float volumeVariation = 0.1f;

	float initialVolume;

	// Use this for initialization
	void Awake () {
		ReInitVolumeAndPitch ();
	}

	public void ReInitVolumeAndPitch (){
		if (enableVariation) {
			audio.pitch = Random.Range (audio.pitch - pitchVariation, audio.pitch + pitchVariation);
			// With a volume of 1.0 and a variation of 0.1, the result lies in 0.9..1.1;
			// initialVolume stores it so Update can rescale it.
			audio.volume = Random.Range (audio.volume - volumeVariation, audio.volume + volumeVariation);
		}
		initialVolume = audio.volume;
		audio.volume = MasterManager.Get ().masterVolume * initialVolume;
	}

	void Start () {
		if (playOnStart)
			audio.Play ();
	}
	
	// Update is called once per frame
	void Update () {
		audio.volume = MasterManager.Get ().masterVolume * initialVolume;
	}
}
