using UnityEngine;

public class UvSinusMove : MonoBehaviour {

	public float speed = -0.06f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		float t = Time.time;
		// Offset grows linearly with time, so the texture scrolls at a constant rate; negative
		// speed scrolls the other way.
		renderer.material.mainTextureOffset = new Vector2 (0, t * speed);
		
		renderer.material.SetTextureOffset ("_Foam1Tex", new Vector2 (t * speed,0));

		// Second foam layer scrolls opposite to the first.
		renderer.material.SetTextureOffset ("_Foam2Tex", new Vector2 (-t* speed,0));
		
	}
}
