using UnityEngine;

/// <summary>
/// A shot arrow or sling stone. It flies from where it was placed at speed v0 under gravity,
/// facing its motion, and stops at the first collider on its path that is not part of its origin
/// (the shooter): a guard or the player hit there takes damage. It flies no farther than its range.
/// </summary>
public class Arrow : MonoBehaviour {
	public Vector3 v0;
	public GameObject origin;
	public float range;

	Vector3 velocity;
	float flown = 0.0f;
	int hitNumber;

	// v0 is given by the shooter right after the arrow is made, so it is read here, not in Awake.
	void Start () {
		velocity = v0;
		// One number per arrow, so it hurts once; made non-negative like the weapons' numbers.
		hitNumber = Mathf.Abs (GetInstanceID ());
	}

	void Update () {
		velocity += Physics.gravity * Time.deltaTime;
		Vector3 step = velocity * Time.deltaTime;
		RaycastHit hit;
		if (Physics.Raycast (transform.position, step, out hit, step.magnitude) && !Utils.IsUnder (hit.transform, origin.transform)) {
			Hit (hit.collider.gameObject);
			Destroy (gameObject);
			return;
		}
		transform.position += step;
		transform.rotation = Quaternion.LookRotation (velocity);
		flown += step.magnitude;
		if (flown > range)
			Destroy (gameObject);
	}

	void Hit (GameObject target) {
		// One life point, and a push of 2 along the flight.
		Vector3 impact = velocity.normalized * 2.0f;
		GameObject guard = Utils.GetGuard (target);
		GameObject player = Utils.GetPlayer (target);
		if (guard != null)
			guard.GetComponent<ia> ().SetDamage (1.0f, impact, hitNumber, name);
		else if (player != null)
			player.GetComponent<MainCharacterControl> ().Damage (1.0f, impact, hitNumber, name);
	}
}
