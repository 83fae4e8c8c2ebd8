using UnityEngine;

/// <summary>
/// Third person camera on the main camera: it orbits the Player-tagged object with the mouse and
/// follows it. The hero calls UpdateCamera from its FixedUpdate, and InitPosition whenever it is
/// placed somewhere new.
/// </summary>
public class MouseCameraControl : MonoBehaviour {
	// Horizontal distance behind the player and camera height above its feet at start.
	public float distance = 4.0f;
	public float height = 2.0f;
	// Height of the point looked at, above the player's feet.
	public float lookHeight = 1.2f;
	// Degrees turned per unit of the Mouse X and Mouse Y axes.
	public float sensitivityX = 3.0f;
	public float sensitivityY = 3.0f;
	// Pitch limits in degrees; positive looks down on the player.
	public float minPitch = -30.0f;
	public float maxPitch = 70.0f;

	Transform player;
	float yaw;
	float pitch;
	float radius;
	bool placed = false;

	Transform FindPlayer () {
		if (player == null) {
			GameObject go = GameObject.FindGameObjectWithTag ("Player");
			player = go != null ? go.transform : null;
		}
		return player;
	}

	/// <summary>
	/// Puts the camera behind the player, at distance and height, looking at it.
	/// </summary>
	public void InitPosition () {
		player = null;
		if (FindPlayer () == null)
			return;

		Vector3 facing = player.forward;
		facing.y = 0f;
		if (facing.magnitude < 0.001f)
			facing = Vector3.forward;
		yaw = Mathf.Atan2 (facing.x, facing.z) * Mathf.Rad2Deg;

		float rise = height - lookHeight;
		pitch = Mathf.Clamp (Mathf.Atan2 (rise, distance) * Mathf.Rad2Deg, minPitch, maxPitch);
		radius = Mathf.Sqrt (distance * distance + rise * rise);
		placed = true;
		Place ();
	}

	/// <summary>
	/// Turns around the player with the mouse and keeps the same distance to it. A new player
	/// (respawned, or the first one found) gets the starting position instead.
	/// </summary>
	public void UpdateCamera () {
		Transform previous = player;
		if (FindPlayer () == null)
			return;
		if (!placed || player != previous) {
			InitPosition ();
			return;
		}

		yaw += Input.GetAxis ("Mouse X") * sensitivityX;
		if (yaw > 360.0f)
			yaw -= 360.0f;
		else if (yaw < 0.0f)
			yaw += 360.0f;
		// Moving the mouse up lowers the camera, so the view looks up.
		pitch = Mathf.Clamp (pitch - Input.GetAxis ("Mouse Y") * sensitivityY, minPitch, maxPitch);
		Place ();
	}

	void Place () {
		Vector3 focus = player.position + Vector3.up * lookHeight;
		Quaternion orbit = Quaternion.Euler (pitch, yaw, 0.0f);
		transform.position = focus - orbit * Vector3.forward * radius;
		transform.LookAt (focus);
	}
}
