/*
 * Grows this object uniformly by scaleSpeed units per second until it is destroyed lifeTime
 * seconds after Start.
 */
using UnityEngine;

public class Impact : MonoBehaviour {

	public float lifeTime = 2f;
	public float scaleSpeed = 3f;

	void Start () {
		Destroy( gameObject, lifeTime );
	}

	void FixedUpdate() {
		float scale = scaleSpeed * Time.deltaTime;
		transform.localScale += new Vector3( scale, scale, scale );
	}
}
