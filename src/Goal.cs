using UnityEngine;

/// <summary>
/// An object the hero has to touch; the hero's controller calls SetReached on contact.
/// </summary>
public class Goal : MonoBehaviour {
	bool reached = false;

	/// <summary>
	/// Called on every contact; only the first one is logged.
	/// </summary>
	public void SetReached () {
		if (reached)
			return;
		reached = true;
		Debug.Log ("Goal reached: " + Utils.GetFullName (gameObject));
	}

	public bool IsReached () {
		return reached;
	}
}
