using UnityEngine;

public class MagnetiteEngine : MonoBehaviour {

	Transform halo;
	public float speed = 1f;

	// Use this for initialization
	void Start () {
		halo = transform.Find( "magnetiteEngineHalo" );
	}
	
	// Update is called once per frame
	void Update () {
		// Spins the halo speed turns per second about its local Y; requires the named child or
		// this throws.
		halo.rotation = halo.rotation * Quaternion.Euler( 0f, -360f * speed * Time.deltaTime, 0f );
	}
}
