using UnityEngine;

/// <summary>
/// Third person camera on the main camera: it orbits the Player-tagged object with the mouse and
/// follows it. The hero calls UpdateCamera from its FixedUpdate, and InitPosition whenever it is
/// placed somewhere new.
/// </summary>
public class MouseCameraControl : MonoBehaviour {
	// Starts 4 behind and 2 above the player's feet, looking at a point 1.2 above them.
	const float distance = 4f, height = 2f, lookHeight = 1.2f;
	// Degrees turned per unit of the Mouse X and Mouse Y axes.
	const float sensitivity = 3f;

	Transform player;
	float yaw, pitch;
	bool placed;

	bool FindPlayer () {
		if (player == null) {
			GameObject go = GameObject.FindGameObjectWithTag ("Player");
			player = go != null ? go.transform : null;
		}
		return player != null;
	}

	/// <summary>
	/// Puts the camera behind the player, looking at it.
	/// </summary>
	public void InitPosition () {
		player = null;
		if (!FindPlayer ())
			return;
		yaw = player.eulerAngles.y;
		pitch = Mathf.Atan2 (height - lookHeight, distance) * Mathf.Rad2Deg;
		placed = true;
		Place ();
	}

	/// <summary>
	/// Turns around the player with the mouse and keeps the same distance to it.
	/// </summary>
	public void UpdateCamera () {
		if (!placed) {
			InitPosition ();
			return;
		}
		if (!FindPlayer ())
			return;
		yaw += Input.GetAxis ("Mouse X") * sensitivity;
		// Moving the mouse up lowers the camera, so the view looks up; it never turns over the top.
		pitch = Mathf.Clamp (pitch - Input.GetAxis ("Mouse Y") * sensitivity, -80f, 80f);
		Place ();
	}

	void Place () {
		Vector3 focus = player.position + Vector3.up * lookHeight;
		float radius = new Vector2 (distance, height - lookHeight).magnitude;
		transform.position = focus - Quaternion.Euler (pitch, yaw, 0f) * Vector3.forward * radius;
		transform.LookAt (focus);
	}
}
