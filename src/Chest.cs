/*
 * Runs a chest that, once opened with non-empty loot, locks player input for a one-second
 * animation, spawns the matching item prefab at the player and records the chest as opened in save
 * data. The first segment of the loot string picks which of four prefabs is spawned. On level
 * load, a save entry under the chest's full name replays the opening animation if needed and marks
 * the chest opened, so Open then does nothing.
 */
using UnityEngine;
using System.Collections;

public class Chest : MonoBehaviour {

	public string loot = string.Empty;
	public string key = string.Empty;

	private GameObject player;
	private bool isOpened = false;

	public bool IsOpened(){
		return isOpened;
	}

	// Use this for initialization
	void Start () {
		player = GameObject.FindGameObjectWithTag ("Player");
	}
	
	// Update is called once per frame
	void Update () {
		if (player == null) {
			player = GameObject.FindGameObjectWithTag ("Player");
		}
	}

	public void Open(){

		if (loot == null || loot == string.Empty || isOpened) {
						return;
				}

		StartCoroutine (OpenChest ());

	}

	IEnumerator OpenChest(){

		player.GetComponent<MainCharacterControl> ().enableInput = false;

		GetComponentInChildren<Animation> ().Play ();

		yield return new WaitForSeconds (1);

		player.GetComponent<MainCharacterControl> ().enableInput = true;


		// For example "blueMagnetite_2" splits into "blueMagnetite" and "2", and only the first
		// word is compared; any other first word spawns nothing.
		string[] words = loot.Split ('_', '.');


		Debug.Log ("Open " + words);

		GameObject go = null;
		if (words [0] == "magnetite") {
			go = (GameObject)Instantiate (Resources.Load ("Prefabs/Items/magnetiteRoot"), player.transform.position, Quaternion.identity);
				} 
		if (words [0] == "blueMagnetite") {
			go = (GameObject)Instantiate (Resources.Load ("Prefabs/Items/blueMagnetite"), player.transform.position, Quaternion.identity);
				}
		if (words [0] == "redMagnetite") {
			go = (GameObject)Instantiate (Resources.Load ("Prefabs/Items/redMagnetite"), player.transform.position, Quaternion.identity);
				}

		if (words [0] == "captainKey") {
			go = (GameObject)Instantiate (Resources.Load ("Prefabs/Items/captainKey"), player.transform.position, Quaternion.identity);
				}

		// The spawned item appears on the player with its renderer hidden, and its own save entry
		// is turned off because the chest's "opened" entry covers it.
		if (go) {
						go.GetComponent<PickableItem> ().registerDestruction = false;
						go.GetComponentInChildren<MeshRenderer> ().enabled = false;
				}

		SaveData.items.Add (Utils.GetFullName (gameObject), "opened");

		Debug.Log ("ITEEEEEEEEEEEEEEEMMMM  Add " + Utils.GetFullName (gameObject));

				isOpened = true;

	}

	void OnLevelWasLoaded(int level){

				if (SaveData.items.ContainsKey (Utils.GetFullName(gameObject)))
						{
			
			Debug.Log ("ITEEEEEEEEEEEEEEEMMMM  HAAAAAAAAAAS " + Utils.GetFullName (gameObject));
			if(!isOpened)
			{
				GetComponentInChildren<Animation> ().Play ();
			}
						isOpened = true;
				}
	}

}
