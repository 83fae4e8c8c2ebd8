using UnityEngine;

public class RippleControl : MonoBehaviour {

	public float delay;
	GameObject mesh;
	float rotationSpeed, angle;
	public float scaleSpeed = 1f;

	// Use this for initialization
	void Start () {
		// The same delay drives the fade, so alpha reaches 0 just as the ripple is destroyed; a
		// delay of 0 divides by zero below.
		Destroy(gameObject, delay);			//Destroy after delay time (in seconds)

		//Generate two random values for both angle and rotationSpeed
		rotationSpeed = Random.Range(-60f, 60f);
		// Int overload: the starting angle is a whole number from 0 to 359.
		angle = Random.Range(0, 360);		

		//Initial value set for the different transform
		transform.rotation = Quaternion.Euler(0f, angle, 0f);		//the rotation is done around y axis
		transform.localScale = Vector3.one * 0.5f;

		//Colour initialization
		mesh = transform.Find("waterRipples").gameObject;
		mesh.renderer.material.color = new Vector4(1f,1f,1f,1f);
	}

	void Update () {
		//Reduce transparency with time
		Color newColor = mesh.renderer.material.color;
		// Alpha drops by 1 over delay seconds, starting from the opaque colour set in Start.
		newColor.a -= Time.deltaTime / delay;	//reduce alpha compared to delay time
		mesh.renderer.material.color = newColor;

		//Rotate
		angle += rotationSpeed * Time.deltaTime;
		transform.rotation = Quaternion.Euler(0f, angle, 0f);

		//scale increasing
		transform.localScale += scaleSpeed * Time.deltaTime * Vector3.one;
	}
}
