using UnityEngine;

public class SunControl : MonoBehaviour {
	
	public float period	= 10f;
	
	void Start () {}
	
	void Update () {
		//Rotate the sun (directional light) and its mesh around the Earth
		transform.Rotate(Vector3.right*Time.deltaTime*360/period);
	}
}
