using UnityEngine;

public class PlaneFollow : MonoBehaviour {
	GameObject mainCamera;

	#region start/update procedures
	void Start () {
		// Find main camera.
		mainCamera = Utils.GetActiveCamera();
	}

	void Update () {
		// Update main camera.
		if ( !mainCamera || !mainCamera.camera.enabled ) {
			mainCamera = Utils.GetActiveCamera();
		}

		// Ok.
		if ( mainCamera ) {
			//Update the position of the object towards the camera position
			transform.position = new Vector3(mainCamera.transform.position.x, transform.position.y, mainCamera.transform.position.z);
		}
	}
	#endregion
}
