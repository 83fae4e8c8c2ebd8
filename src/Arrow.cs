using UnityEngine;

/// <summary>
/// A shot arrow or sling stone. It flies from where it was placed at speed v0 under gravity,
/// facing its motion, and stops at the first solid collider on its path that is not part of its
/// origin (the shooter): a guard or the player hit there takes damage.
/// </summary>
public class Arrow : MonoBehaviour {
	public Vector3 v0;
	public GameObject origin;
	// Path length after which the arrow is removed; 0 or less means no limit but maxLifetime.
	public float range = 30.0f;
	public float damage = 1.0f;
	// Length of the push given to what it hits.
	public float impactPower = 2.0f;
	// Seconds after which an arrow that hit nothing is removed anyway.
	public float maxLifetime = 10.0f;

	Vector3 velocity;
	float flown = 0.0f;
	float startTime;
	int hitNumber;

	void Start () {
		Launch ();
	}

	/// <summary>
	/// v0 is given by the shooter right after the arrow is created, so it is read in Start, not in
	/// Awake.
	/// </summary>
	void Launch () {
		velocity = v0;
		startTime = Time.time;
		// One number per arrow, so it hurts once; made non-negative like the weapons' numbers.
		hitNumber = GetInstanceID ();
		hitNumber = hitNumber > 0 ? hitNumber : -hitNumber;
		Face ();
	}

	void Face () {
		if (velocity.magnitude > 0.001f)
			transform.rotation = Quaternion.LookRotation (velocity);
	}

	static bool IsUnder (Transform t, Transform ancestor) {
		while (t != null) {
			if (t == ancestor)
				return true;
			t = t.parent;
		}
		return false;
	}

	bool Ignored (Collider c) {
		if (c.isTrigger)
			return true;
		if (IsUnder (c.transform, transform))
			return true;
		return origin != null && IsUnder (c.transform, origin.transform);
	}

	/// <summary>
	/// The first collider between from and to that counts, skipping the shooter's own colliders
	/// (the ray is cast again from just past them).
	/// </summary>
	bool FindHit (Vector3 from, Vector3 to, out RaycastHit found) {
		Vector3 path = to - from;
		float length = path.magnitude;
		found = new RaycastHit ();
		if (length <= 0.0f)
			return false;
		Vector3 direction = path / length;
		Vector3 start = from;
		float left = length;
		for (int i = 0; i < 32 && left > 0.0f; i++) {
			RaycastHit hit;
			if (!Physics.Raycast (start, direction, out hit, left))
				return false;
			if (!Ignored (hit.collider)) {
				found = hit;
				return true;
			}
			float advance = Vector3.Distance (start, hit.point) + 0.05f;
			start += direction * advance;
			left -= advance;
		}
		return false;
	}

	void Update () {
		float dt = Time.deltaTime;
		if (dt <= 0.0f)
			return;

		Vector3 from = transform.position;
		velocity += Physics.gravity * dt;
		Vector3 to = from + velocity * dt;

		RaycastHit hit;
		if (FindHit (from, to, out hit)) {
			transform.position = hit.point;
			Face ();
			Hit (hit.collider.gameObject);
			Destroy (gameObject);
			enabled = false;
			return;
		}

		transform.position = to;
		Face ();
		flown += (to - from).magnitude;
		if ((range > 0.0f && flown > range) || Time.time - startTime > maxLifetime) {
			Destroy (gameObject);
			enabled = false;
		}
	}

	void Hit (GameObject target) {
		Vector3 impact = velocity.normalized * impactPower;
		GameObject guard = Utils.GetGuard (target);
		if (guard != null) {
			ia guardControl = guard.GetComponent<ia> ();
			if (guardControl != null)
				guardControl.SetDamage (damage, impact, hitNumber, name);
			return;
		}
		GameObject player = Utils.GetPlayer (target);
		if (player != null) {
			MainCharacterControl playerControl = player.GetComponent<MainCharacterControl> ();
			if (playerControl != null)
				playerControl.Damage (damage, impact, hitNumber, name);
		}
	}
}
