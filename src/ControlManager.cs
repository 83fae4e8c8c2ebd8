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
	/// True while the button is held, not only on the frame it goes down: the hero reads it in
	/// FixedUpdate, which may run zero or several times in a frame and would miss a one-frame
	/// press, and its jump code already waits timeBeforeJump after landing so a held button
	/// doesn't jump again at once.
	/// </summary>
	public bool GetJumpButton () {
		return Input.GetButton ("Jump");
	}
}
