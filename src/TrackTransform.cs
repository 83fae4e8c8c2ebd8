using UnityEngine;

public class TrackTransform : MonoBehaviour {
	
	public Transform target;
	float speed;

	void Start () {
		//Init the speed
		speed = Random.Range(0.02f, 0.06f);
	}
	
	void Update () {
		//Always look at the target
		transform.LookAt(target);
		//Always translate a little to the right
		transform.position += Vector3.right*speed;
	}
}
