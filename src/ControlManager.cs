using UnityEngine;

/// <summary>
/// The hero's movement input: the Vertical and Horizontal axes, smoothed or raw, and the Jump
/// button.
/// </summary>
public class ControlManager : MonoBehaviour {

	public static ControlManager Get()
	{
		GameObject go = GameObject.FindGameObjectWithTag ("ControlManager");
		if (go == null)
			go = (GameObject)Instantiate (Resources.Load ("Prefabs/Utils/Managers/controlManager"));

		return go.GetComponent<ControlManager> ();
	}

	public float GetVertical () {
		return Input.GetAxis ("Vertical");
	}

	public float GetHorizontal () {
		return Input.GetAxis ("Horizontal");
	}

	public float GetVerticalRaw () {
		return Input.GetAxisRaw ("Vertical");
	}

	public float GetHorizontalRaw () {
		return Input.GetAxisRaw ("Horizontal");
	}

	/// <summary>
	/// Held, not only pressed: the hero reads it in FixedUpdate, which a one-frame press could
	/// miss, and waits a moment after landing before it jumps again.
	/// </summary>
	public bool GetJumpButton () {
		return Input.GetButton ("Jump");
	}
}
