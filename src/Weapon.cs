/*
 * Handles a weapon held by a character, covering melee hits through its trigger collider and arrow
 * shots through Shoot. Start climbs from the weapon to the nearest ancestor with a
 * CharacterController. On the way it learns from hand_r or hand_l which animator float gates hits,
 * makes the weapon ignore the owner's own colliders, and caches the animator. Both paths act only
 * while the weapon is selected and that float is above zero.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {
	public float damage = 1.0f;
	public float impactPower = 3.0f;
	public float range = 30.0f;
	public float speed = 30.0f;
	[HideInInspector]
	public int hitNumber = 1;
	[HideInInspector]
	public bool selected;

	GameObject topParent;
	string attackHitName;
	Collider[] selfColliders;
	Animator animator;
	float lastAttackHit;
	float attackHit;

	// Use this for initialization
	void Start () {
		topParent = gameObject;
		// The loop stops at the owner's CharacterController or at the scene root, where topParent
		// ends up null; attackHitName stays null if no hand_r or hand_l lies on the way.
		while (topParent != null && topParent.GetComponent<CharacterController>() == null) {
			if (topParent.name == "hand_r")
				attackHitName = "AttackHitR";
			if (topParent.name == "hand_l")
				attackHitName = "AttackHitL";
			topParent = topParent.transform.parent != null ? topParent.transform.parent.gameObject : null;
		}
		if (topParent != null) {
			selfColliders = topParent.GetComponentsInChildren<Collider>();
			foreach (Collider col in selfColliders){
				if (col != collider)
					Physics.IgnoreCollision(collider, col);
			}
			animator = topParent.GetComponentInChildren<Animator>();
		}
	}

	public void Effects(Vector3 position){
		Instantiate ( Resources.Load("Prefabs/Effects/Particles/hitSmoke"),
		             position, Quaternion.identity);
		Instantiate ( Resources.Load("Prefabs/Utils/megaHitSound"),
		             position, Quaternion.identity);
	}

	void OnTriggerEnter(Collider other){
		if (!topParent)
			return;

		// Objects whose top-level tag matches the owner's are never hit.
		if (Utils.UpperTag(other.gameObject) == Utils.UpperTag(gameObject))
			return;

		if (selected && attackHitName != null && animator.GetFloat (attackHitName) > 0.0f) {
			// For example, an instance ID of -1234 with hitNumber 1 gives -1233, which the next
			// line turns into 1233.
			int hitNumber = GetInstanceID () + this.hitNumber;
			hitNumber = hitNumber > 0 ? hitNumber : -hitNumber;
			Vector3 impact = Utils.GetUpperTaggedObject(other.gameObject).transform.position - topParent.transform.position;
			// A unit vector from the owner toward the target, later scaled by impactPower (3 by
			// default) to push the target back.
			impact.Normalize();
			if (Utils.UpperTag(other.gameObject) == "Guard")
				Utils.GetGuard(other.gameObject).GetComponent<ia>().SetDamage(damage, impact*impactPower, hitNumber, name);
			if(  Utils.UpperTag(other.gameObject) == "Player")
				Utils.GetPlayer(other.gameObject).GetComponent<MainCharacterControl>().Damage(damage, impact*impactPower, hitNumber, name);
		}
	}

	public bool Shoot (Vector3 origin, Vector3 target){
		if (!selected || attackHitName == null)
			return false;
		attackHit = animator.GetFloat (attackHitName);
		// Fires only on the frame the float rises from zero or below to above zero, so one swing
		// shoots one arrow and Shoot returns true only on that frame.
		if (lastAttackHit <= 0.0f && attackHit > 0.0f) {
			GameObject arrow = (GameObject) Instantiate(Resources.Load("Prefabs/Items/arrowRoot"));
			arrow.transform.position = origin;
			Vector3 direction = (target - arrow.transform.position).normalized;
			arrow.transform.LookAt(arrow.transform.position + direction);
			arrow.GetComponent<Arrow>().v0 = direction*speed;

			arrow.GetComponent<Arrow>().origin = topParent;
			arrow.GetComponent<Arrow>().range = range;

			lastAttackHit = attackHit;
			return true;
		}
		lastAttackHit = attackHit;
		return false;
	}
}
