using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A guard. It stands still until it sees the player within its range, then turns to it and walks
/// to it; losing the player it waits a moment and goes back to idle. Hits take its life away and
/// push it; with no life left it sleeps for a while and wakes with its life back. In water it
/// floats.
/// </summary>
public class ia : MonoBehaviour {
	public enum State {
		Idle,
		Wait,
		Track,
		Sleep,
		Float,
	}

	// Life now, and the life the guard wakes up with.
	public float life = 3.0f;
	public float lifeMax = 3.0f;
	// How far the guard sees the player.
	public float range = 10.0f;
	// Walking speed and turning speed (fraction of the remaining turn per second).
	public float speed = 2.5f;
	public float turnSpeed = 5.0f;
	// The guard stops walking this close to the player.
	public float stopDistance = 1.2f;
	// Height of the eyes above the guard's feet.
	public float eyeHeight = 1.5f;
	// Seconds spent waiting after losing the player, and asleep after losing all life.
	public float waitTime = 2.0f;
	public float sleepTime = 5.0f;
	// How fast a push from a hit dies out, per second.
	public float pushDamping = 5.0f;
	// While true the guard ignores the player (tutorial steps set it).
	public bool keepCalm = false;

	State state = State.Idle;
	float stateStartTime;
	int lastHitNumber = int.MinValue;
	Vector3 push = Vector3.zero;
	float verticalSpeed = 0.0f;
	CharacterController controller;
	GameObject player;
	// The water triggers the guard is in.
	List<Collider> waters = new List<Collider> ();

	void Awake () {
		controller = GetComponent<CharacterController> ();
	}

	public State GetState () {
		return state;
	}

	void SetState (State newState) {
		if (state == newState)
			return;
		state = newState;
		stateStartTime = Time.time;
	}

	/// <summary>
	/// A hit with the same number as the last one taken is the same blow seen again and is
	/// ignored. A sleeping guard takes no more damage.
	/// </summary>
	public void SetDamage (float damage, Vector3 impact, int hitNumber, string origin) {
		if (hitNumber == lastHitNumber)
			return;
		lastHitNumber = hitNumber;
		if (state == State.Sleep)
			return;

		Debug.Log (name + " hit by " + origin + " (" + hitNumber + ") for " + damage);
		life -= damage;
		push += impact;
		if (life <= 0.0f) {
			life = 0.0f;
			SetState (State.Sleep);
		}
	}

	bool InWater () {
		waters.RemoveAll (c => c == null || !c.enabled);
		return waters.Count > 0;
	}

	void OnTriggerEnter (Collider other) {
		if (other.tag == "Water" && !waters.Contains (other))
			waters.Add (other);
	}

	void OnTriggerExit (Collider other) {
		waters.Remove (other);
	}

	Vector3 Eye () {
		return transform.position + Vector3.up * eyeHeight;
	}

	Vector3 PlayerCenter () {
		CharacterController c = player.GetComponent<CharacterController> ();
		if (c != null)
			return player.transform.TransformPoint (c.center);
		return player.transform.position + Vector3.up;
	}

	/// <summary>
	/// The player is within range and the first collider on the line from the eyes to the player
	/// is the player's, or there is none.
	/// </summary>
	bool SeesPlayer () {
		if (player == null)
			player = GameObject.FindGameObjectWithTag ("Player");
		if (player == null)
			return false;
		if (Vector3.Distance (transform.position, player.transform.position) > range)
			return false;

		Vector3 toPlayer = PlayerCenter () - Eye ();
		float distance = toPlayer.magnitude;
		if (distance < 0.001f)
			return true;
		Vector3 direction = toPlayer / distance;
		// The ray starts outside the guard's own capsule.
		float skip = controller != null ? controller.radius + 0.05f : 0.0f;
		if (skip >= distance)
			return true;

		RaycastHit hit;
		if (Physics.Raycast (Eye () + direction * skip, direction, out hit, distance - skip, ~(1 << 2)))
			return Utils.GetPlayer (hit.collider.gameObject) != null;
		return true;
	}

	void Update () {
		if (controller == null)
			controller = GetComponent<CharacterController> ();
		float dt = Time.deltaTime;
		bool inWater = InWater ();

		if (state == State.Sleep) {
			if (Time.time - stateStartTime > sleepTime) {
				life = lifeMax;
				SetState (State.Idle);
			}
		} else if (inWater) {
			SetState (State.Float);
		} else if (!keepCalm && SeesPlayer ()) {
			SetState (State.Track);
		} else if (state == State.Track) {
			SetState (State.Wait);
		} else if (state == State.Float) {
			SetState (State.Idle);
		} else if (state == State.Wait && Time.time - stateStartTime > waitTime) {
			SetState (State.Idle);
		}

		Vector3 walk = Vector3.zero;
		if (state == State.Track) {
			Vector3 toPlayer = player.transform.position - transform.position;
			toPlayer.y = 0.0f;
			float distance = toPlayer.magnitude;
			if (distance > 0.001f) {
				Quaternion look = Quaternion.LookRotation (toPlayer);
				transform.rotation = Quaternion.Slerp (transform.rotation, look, Mathf.Clamp01 (turnSpeed * dt));
				if (distance > stopDistance)
					walk = toPlayer / distance * speed;
			}
		}

		Move (walk, dt, inWater);
	}

	/// <summary>
	/// Walk, push and gravity through the character controller. Floating cancels gravity; without
	/// a controller there is no ground to stop a fall, so only walk and push move the transform.
	/// </summary>
	void Move (Vector3 walk, float dt, bool inWater) {
		if (dt <= 0.0f)
			return;
		Vector3 motion = walk + push;
		push = Vector3.Lerp (push, Vector3.zero, Mathf.Clamp01 (pushDamping * dt));

		if (controller != null && controller.enabled) {
			if (inWater) {
				verticalSpeed = 0.0f;
			} else if (controller.isGrounded && verticalSpeed < 0.0f) {
				verticalSpeed = -1.0f;
			} else {
				verticalSpeed += Physics.gravity.y * dt;
			}
			motion.y += verticalSpeed;
			controller.Move (motion * dt);
		} else {
			transform.position += motion * dt;
		}
	}
}
