/*
 * On player contact, hides the egg, stores "griffonEgg" in story save data, shows a localized
 * notice and destroys the egg five seconds later. A level load with that entry present destroys
 * the egg at once.
 */
using UnityEngine;

public class GriffonEgg : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		transform.rotation = Quaternion.Euler (0, Random.Range (0, 360), 0);
	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnTriggerEnter(Collider other) {
		Debug.Log ("trigger enter " + other.gameObject.name);
		if (other.tag=="Player") {
			
			GetComponentInChildren<MeshRenderer>().enabled = false;
			collider.enabled = false;
			
			Destroy(gameObject, 5f);

			SaveData.story.Add("griffonEgg","found");

			Debug.Log ("Egg found");

			NotificationManager.Get().AddNotif( MasterManager.Get().globalLocalization.GetLine("griffonEggFound"));
		}

	}

	void OnLevelWasLoaded(int level){
		
		if(SaveData.story.ContainsKey("griffonEgg")){
			Destroy(gameObject);
		}

	}

}
