using UnityEngine;

public class CloudControl : MonoBehaviour {
	public Transform target;
	private float speedInit = 0.2f, scaleInit = 1f, radius = 4300f;
	private float ry, rz;
	public float scaleFactor = 1f; 
	public float speedFactor = 1f; 
	
	void Start () {
		//Init the speed, scale and radius
		speedInit = Random.Range(0.02f, 1.0f);
		// Every cloud orbits on its own radius between 4300 and 4400 around the target, so clouds
		// at the same angle do not overlap exactly.
		radius = Random.Range(4300f, 4400f);
		ry = Random.Range (0f,360f);
		rz = Random.Range (0f,360f);
		scaleInit = Random.Range (300f,600f);

		//If no target is defined, target the main camera
		if(target == null && Camera.main)
			target = Camera.main.transform;

		// Choose a material at random.
		string name = "Materials/clouds" + Random.Range(2,5).ToString();
		GetComponentInChildren<MeshRenderer>().sharedMaterial = (Material)Resources.Load( name );
	}
	
	void Update () {
		// (re) init.
		if ( !target ) {
			// Calling Start again re-randomizes speed, angles, scale and material whenever the
			// target is lost.
			Start();
		}
		// Alive ?
		if ( !target ) {
			return;
		}

		//Update the cloud position according to the target position
		transform.localScale = new Vector3(scaleInit * scaleFactor, scaleInit * scaleFactor, scaleInit * scaleFactor);

		//Rotation around y (going up and down)
		ry += speedInit * speedFactor * Time.deltaTime;
		transform.rotation = Quaternion.Euler (0, ry, 0);
		// Keeps the parent's height and places the cloud radius units behind its yaw, so it
		// circles the camera and follows it horizontally.
		transform.position = new Vector3(target.position.x,transform.parent.position.y,target.position.z) + radius * -transform.forward;
		// The roll applied after LookAt has to come last, or LookAt would overwrite it.
		transform.LookAt(target);

		//Rotation around z (pointing to the target)
		transform.rotation *= Quaternion.Euler(0, 0, rz);
	}
}
