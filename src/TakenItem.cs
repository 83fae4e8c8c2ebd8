/*
 * Shows a picked-up mesh popping above the player and spinning, then destroys it. Height follows a
 * parabola that is 2 units above the player at the start and at jumpDelay, and jumpHeight higher
 * midway.
 */
using UnityEngine;

public class TakenItem : MonoBehaviour {

	public Mesh mesh;
	public string name;

	GameObject player;

	float lastTime;
	float timeSinceFound;
	float startTime;
	float jumpDelay = 0.6f;
	float jumpHeight = 0.8f;
	
	public void SetMesh(GameObject g){
		g.transform.parent = transform;
		g.transform.localPosition = Vector3.zero;
		g.renderer.castShadows = false;
		g.renderer.receiveShadows = false;
		g.renderer.enabled = true;
	}
	
	// Use this for initialization
	void Start () {
		player = GameObject.FindGameObjectWithTag("Player");
		lastTime = Time.realtimeSinceStartup;
		startTime = Time.realtimeSinceStartup;
		timeSinceFound = 0;
	}
	
	// Update is called once per frame
	void Update () {

		float time = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;

		timeSinceFound += Time.deltaTime;

		// Example: top is 0.8 / (0.36 / 4) = 8.89, so at 0.3 seconds the height is 2 + 8.89 * 0.3
		// * 0.3 = 2.8.
		float top = jumpHeight / (jumpDelay * jumpDelay / 4) ;
		transform.position = player.transform.position + Vector3.up * ( 2 - top * timeSinceFound * (timeSinceFound - jumpDelay));

		transform.Rotate (new Vector3 (Input.GetAxis ("Mouse Y"), Input.GetAxis ("Mouse X"), 0) * 5);

		// Real-time delta keeps this spin independent of the game's time scale.
		transform.Rotate (Vector3.up, -1.5f*time);

		if (timeSinceFound > jumpDelay) {
			Destroy(gameObject);
		}
	}
}
