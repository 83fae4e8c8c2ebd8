/*
 * Marks a map location. It spawns a particle effect that emits only once the story holds this
 * map's "<mapName>Map" flag, and it shows a localized notification when the player enters its
 * trigger.
 */
using UnityEngine;

public class MapPoint : MonoBehaviour {

	GUISkin skin;
	string pointName = string.Empty;
	public string nameKey = string.Empty;
	ParticleSystem particles;
	[HideInInspector]
	public string mapName = string.Empty;

	// Use this for initialization
	void Start () {
		skin = (GUISkin) Resources.Load ("GUISkins/basicTheme");
		// A top parent named "heroHomeGenerated" gives a mapName of "heroHome".
		mapName = Utils.GetTopParent (this.gameObject).name.Replace("Generated", string.Empty);
		GameObject mapPointParticles = (GameObject)Instantiate (
			Resources.Load ("Prefabs/Effects/Particles/mapPointParticles"),
			transform.position,
			transform.rotation);
		particles = mapPointParticles.GetComponent<ParticleSystem> ();
	}

	// Update is called once per frame
	void Update () {
		float emissionRate = 0.0f;
		if (SaveData.story.ContainsKey (mapName + "Map")) {
			emissionRate = 10.0f;
		}
		particles.emissionRate = emissionRate;
	}

	void OnTriggerEnter(Collider other){
		if( Utils.GetPlayer(other.gameObject) )
			NotificationManager.Get ().SetMapPoint(MasterManager.Get().globalLocalization.GetLine(nameKey));
	}


	void OnGUI(){
	}
}
