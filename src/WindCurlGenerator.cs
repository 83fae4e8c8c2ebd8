using UnityEngine;

public class WindCurlGenerator : MonoBehaviour {
	
	public GameObject windCurl;	// Wind curl prefab
	public float radiusX;
	public float radiusY;
	public float radiusZ;
	public float period = 10f;		// Number of seconds between two wind curls 
	public int maxCurls = 20;		// Number of wind curls

	// Use this for initialization
	void Start () {
		// The generator's own scale sets the spawn box half-extents, so the object should be
		// scaled to the area wanted.
		radiusX = transform.localScale.x;
		radiusY = transform.localScale.y;
		radiusZ = transform.localScale.z;
	}
	
	// Update is called once per frame
	void Update () {
		float f = Random.Range( 0f, 1f );

		// Spawn while below the maximum.
		if ( ( f < ( Time.deltaTime / period ) ) && ( transform.childCount < maxCurls ) ) {
			// Create wind curl.
			
			// Position.
			Vector3 pos = new Vector3( Random.Range(-radiusX, radiusX), Random.Range(-radiusY, radiusY), Random.Range(-radiusZ, radiusZ) );
			// Rotation.
			Quaternion orient = Quaternion.Euler(0, Random.Range(-20f, 20f), 0);
			
			// Use random version
			string name = "windCurl" + Random.Range(1, 4);

			// Instantiate.
			GameObject parentCurl = (GameObject)Instantiate( windCurl, transform.position + pos, transform.rotation * orient );
			parentCurl.GetComponentInChildren<Animation>().Play( name );

			// Configure curl.
			parentCurl.transform.parent = transform;					//set the object owning the script as the parent, so the curls are counted
		}
	}
}
