using UnityEngine;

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

	public float life = 3.0f;
	// How far the guard sees the player.
	public float range = 10.0f;
	public float speed = 2.5f;
	// Seconds spent waiting after losing the player, and asleep after losing all life.
	public float waitTime = 2.0f;
	public float sleepTime = 5.0f;
	// While true the guard ignores the player (tutorial steps set it).
	public bool keepCalm = false;

	State state = State.Idle;
	float stateStartTime;
	float lifeMax;
	int lastHitNumber = int.MinValue;
	Vector3 push = Vector3.zero;
	float verticalSpeed = 0.0f;
	// How many water triggers the guard is in.
	int waters = 0;
	CharacterController controller;
	GameObject player;

	void Start () {
		controller = GetComponent<CharacterController> ();
		lifeMax = life;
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
		if (hitNumber == lastHitNumber || state == State.Sleep)
			return;
		lastHitNumber = hitNumber;
		life -= damage;
		push += impact;
		if (life <= 0.0f) {
			life = 0.0f;
			SetState (State.Sleep);
		}
	}

	void OnTriggerEnter (Collider other) {
		if (other.tag == "Water")
			waters++;
	}

	void OnTriggerExit (Collider other) {
		if (other.tag == "Water")
			waters--;
	}

	/// <summary>
	/// The player is within range and the first collider on the line from the eyes to the player's
	/// chest is the player's, or there is none (a ray starting inside the guard misses it).
	/// </summary>
	bool SeesPlayer () {
		if (player == null)
			player = GameObject.FindGameObjectWithTag ("Player");
		if (player == null || Vector3.Distance (transform.position, player.transform.position) > range)
			return false;
		Vector3 eye = transform.position + Vector3.up * 1.5f;
		Vector3 toPlayer = player.transform.position + Vector3.up - eye;
		RaycastHit hit;
		return !Physics.Raycast (eye, toPlayer, out hit, toPlayer.magnitude) || Utils.GetPlayer (hit.collider.gameObject) != null;
	}

	void Update () {
		if (state == State.Sleep) {
			if (Time.time - stateStartTime > sleepTime) {
				life = lifeMax;
				SetState (State.Idle);
			}
		} else if (waters > 0) {
			SetState (State.Float);
		} else if (!keepCalm && SeesPlayer ()) {
			SetState (State.Track);
		} else if (state == State.Track) {
			SetState (State.Wait);
		} else if (state == State.Float || (state == State.Wait && Time.time - stateStartTime > waitTime)) {
			SetState (State.Idle);
		}

		// Walk to the player, stopping short of it; the push of the hits dies out.
		Vector3 motion = push;
		push = Vector3.Lerp (push, Vector3.zero, 5.0f * Time.deltaTime);
		if (state == State.Track) {
			Vector3 toPlayer = player.transform.position - transform.position;
			toPlayer.y = 0.0f;
			if (toPlayer.magnitude > 1.2f) {
				transform.rotation = Quaternion.LookRotation (toPlayer);
				motion += toPlayer.normalized * speed;
			}
		}
		// Gravity, except in water where the guard floats.
		if (waters > 0)
			verticalSpeed = 0.0f;
		else
			verticalSpeed = controller.isGrounded ? -1.0f : verticalSpeed + Physics.gravity.y * Time.deltaTime;
		motion.y += verticalSpeed;
		controller.Move (motion * Time.deltaTime);
	}
}
