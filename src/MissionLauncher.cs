using UnityEngine;

public class MissionLauncher : MonoBehaviour {

	public string missionKey = string.Empty;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// One-shot trigger: the object is destroyed after the mission is enabled.
	/// </summary>
	void OnTriggerEnter(Collider other){
		if (Utils.GetPlayer(other.gameObject)){
			SaveData.hero.EnableMission(missionKey);
			Object.Destroy(this.gameObject);
		}
	}
}
