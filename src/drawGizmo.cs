using UnityEngine;

public class drawGizmo : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Editor marker: a yellow wire sphere of radius 0.25 at the object.
	/// </summary>
	void OnDrawGizmos(){
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere (transform.position, 0.25f);
	}
}
