using UnityEngine;

public class SafeZone : MonoBehaviour {

	GameObject player;

	// Use this for initialization
	void Start () {
		player = GameObject.FindGameObjectWithTag ("Player");
	}
	
	// Update is called once per frame
	void Update () {
		if ( !player ){
			player = GameObject.FindGameObjectWithTag ("Player");
		}
	}

	/// <summary>
	/// Runs Utils.BackUp on every player entry, not only the first.
	/// </summary>
	void OnTriggerEnter(Collider other){
		if (Utils.GetPlayer (other.gameObject) != null) {
			StartCoroutine(Utils.BackUp ());
		}
	}
}
