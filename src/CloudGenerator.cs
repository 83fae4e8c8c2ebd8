/*
 * Spawns nbClouds copies of the cloud prefab at startup and passes this generator's scale and
 * speed factors to each copy's CloudControl.
 */
using UnityEngine;

public class CloudGenerator : MonoBehaviour {
	public GameObject cloud;
	public int nbClouds = 500; 
	public float scaleFactor = 1f; 
	public float speedFactor = 1f; 
	
	void Start () { 
		for ( int i = 0; i < nbClouds; i++ ) { 
			GameObject currentCloud = (GameObject)Instantiate(cloud, Vector3.zero, Quaternion.identity);
			// Required: CloudControl reads its parent's height every frame.
			currentCloud.transform.parent = transform;
			CloudControl myCloudControl = currentCloud.GetComponent<CloudControl>();
			myCloudControl.scaleFactor = scaleFactor;
			myCloudControl.speedFactor = speedFactor;
		} 
	}
	void Update () {}
}
