using UnityEngine;

public class debug : MonoBehaviour {

	CharacterController controller;
	Vector3 moveDirection = Vector3.zero;

	// Use this for initialization
	void Start () {
		// Logs the collider material's bounce settings at start.
		Debug.Log ("Box Bounce "+collider.material.bounciness+" "+collider.material.bounceCombine);
		controller = GetComponent<CharacterController> ();
	}
	
	// Update is called once per frame
	void Update () {
		// Vertical speed is zeroed on the ground and kept while airborne, and gravity is added
		// each frame.
		if (controller.isGrounded) {
			moveDirection = new Vector3(0, 0, 0);
		}
		else {
			moveDirection = new Vector3(0, moveDirection.y, 0);
		}

		moveDirection += Physics.gravity * Time.deltaTime;

		// Move the controller
		controller.Move(moveDirection * Time.deltaTime);
	}
}
