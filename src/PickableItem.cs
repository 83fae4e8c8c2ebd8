/*
 * Makes an object collectable by the player. On entering its trigger, it hands its mesh to a
 * spawned takenItem effect, plays any sound, destroys itself after five seconds and applies its
 * effect chosen by nameItem. Save data records the pickup under its full name unless
 * registerDestruction is off, and a level load destroys objects already recorded. The first pickup
 * of each item name also plays its dialog and stores a "Found" story entry.
 */
using UnityEngine;

public class PickableItem : MonoBehaviour {
	
	public string nameItem;

	public bool registerDestruction = true;

	// Use this for initialization
	void Start () {

		if (nameItem.ToLower ().Contains ("magnetite")) {
						// Integer Random.Range(0, 2) returns 0 or 1, so magnetite may also be
						// flipped 180 degrees about Z.
						transform.rotation = Quaternion.Euler (0, Random.Range (0, 360), Random.Range (0, 2) * 180);
				} else {
						transform.rotation = Quaternion.Euler (0, Random.Range (0, 360), 0);
				}

	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnTriggerEnter(Collider other) {
				Debug.Log ("trigger enter " + other.gameObject.name);
		// The collider is disabled below, so a second trigger during the five seconds before
		// destruction cannot count the pickup twice.
		if (Utils.GetPlayer(other.gameObject) && collider.enabled  ){
						Debug.Log ("trigger enter " + other.gameObject.name);

						GameObject gPrefab = (GameObject)Instantiate (Resources.Load ("Prefabs/Utils/takenItem"));

						GameObject gMesh = GetComponentInChildren<MeshRenderer>().gameObject;

						Debug.Log("create takenItem " + gMesh);

						// SetMesh reparents the mesh under the effect, so it leaves this object
						// before the object is destroyed.
						gPrefab.GetComponent<TakenItem>().SetMesh(gMesh);

						collider.enabled = false;

						AudioSource audioSource = GetComponentInChildren<AudioSource>();

						if(audioSource != null){
							audioSource.Play();
						}

						Destroy (gameObject, 5f);

						if (registerDestruction) {
								SaveData.items.Add (Utils.GetFullName (gameObject), "destroy");
								Debug.Log ("Adding destroy key " + Utils.GetFullName (gameObject));
						}

						//Notif
						NotificationManager.Get ().AddNotif( MasterManager.Get().globalLocalization.GetLine(nameItem + "Notif") );

						if (! SaveData.story.ContainsKey (nameItem + "Found")) {
			MasterManager.Get().GetComponent<DialogPlayer>().Play(nameItem,true);
								SaveData.story.Add (nameItem + "Found", "found");
						}

						//Story
						if (nameItem == "magnetite") {
								SaveData.hero.money += 1;
						}
						if (nameItem == "map") {
								// The map entry is named from the top parent, for example
								// "forestGenerated" becomes "forestMap".
								string m = Utils.GetTopParent (gameObject).name;
								m = m.Replace ("Generated", string.Empty);
								Debug.Log ("Story Add " + m);
								SaveData.story.Add (m + "Map", "found");
						}

						if (nameItem == "blueMagnetite") {
								SaveData.hero.money += 10;
						}

						if (nameItem == "redMagnetite") {
								SaveData.hero.money += 20;
						}

						if (nameItem == "apple") {
								// Healing is clamped to lifeMax, so bread at life 4 of 5 gives 5.
								SaveData.hero.life = Mathf.Clamp (SaveData.hero.life + 1, 0, SaveData.hero.lifeMax);
						}

						if (nameItem == "bread") {
								SaveData.hero.life = Mathf.Clamp (SaveData.hero.life + 2, 0, SaveData.hero.lifeMax);
						}

						if (nameItem == "link") {
								Utils.Instantiate ("Prefabs/Characters/reno", "heroHome/frame_reno", "heroHomeGenerated");
								Utils.Instantiate ("Prefabs/Vehicles/aeronef", "heroHome/frame_aeronef", "heroHomeGenerated");
								SaveData.inventory.Add ("link", string.Empty);
						}

						if (nameItem == "griffonEgg") {
								SaveData.inventory.Add ("egg", string.Empty);
						}
				}

	}

	void OnLevelWasLoaded(int level){
		
		if(SaveData.items.ContainsKey(Utils.GetFullName(gameObject))) {
			Destroy(gameObject);
		}
		
	}

}
