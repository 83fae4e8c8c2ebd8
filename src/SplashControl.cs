using UnityEngine;

public class SplashControl : MonoBehaviour {

	GameObject mesh;
	float delay, rotationSpeed, angleX;
	float maxHeight, speed, timeStart;
	public float scale = 1f;

	// Use this for initialization
	void Start () {
		//Compute param for the animation
		float g = 9.81f;
		float Vz;
		Vz = 4f;
		// Ballistic rise with launch speed 4 and gravity 9.81: peak height ≈ 0.815, time of flight
		// ≈ 0.815 s.
		maxHeight = Vz*Vz/(2*g);
		delay = 2f*Vz/g;
		// Lives one extra second beyond the flight so the droplets can finish.
		Destroy(gameObject, delay + 1f);	//Destroy after delay time (in seconds) + 1 for the droplets

		//Generate two random values for both angle and rotationSpeed
		speed = Random.Range(0f, 1f); 
		rotationSpeed = Random.Range(0f, 10f);
		// Int overload: tilt is a whole number of degrees from 0 to 19.
		angleX = Random.Range(0, 20);		

		//Initial value set for the different transform
		transform.rotation *= Quaternion.Euler(angleX, 0f, 0f);		//the rotation is done around x axis
		transform.localScale = Vector3.zero;

		//Color initialization
		mesh = transform.Find("waterSplash").gameObject;
		mesh.renderer.material.color = new Vector4(1f,1f,1f,1f);

		//init the time
		timeStart = Time.time;
	}

	void Update () {
		//Normalized time
		float timeNorm = (Time.time - timeStart) / delay;

		//Reduce transparency with time
		Color newColor = mesh.renderer.material.color;
		// Faster than linear: alpha hits 0 at about 83% of delay.
		newColor.a = 1f - 1.2f*timeNorm;
		mesh.renderer.material.color = newColor;

		//Rotate
		transform.rotation *= Quaternion.Euler(rotationSpeed * Time.deltaTime, 0f, 0f);

		//scale and move
		float scaleY = -timeNorm*(timeNorm-1)/(0.25f)*maxHeight;
		// Widens linearly from 0.1 to 0.1 + 0.75*maxHeight over the flight.
		float scaleXZ = timeNorm*maxHeight*3f/4f + 0.1f; //start at 0.1 to avoid being out of the water
		Vector3 newScale = new Vector3(scaleXZ, scaleY, 1f);
		transform.localScale = newScale;
		transform.position += transform.forward * speed * Time.deltaTime;
	}
}
