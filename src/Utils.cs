using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Helpers shared by the game's scripts: outlined GUI text, time format, hierarchy lookups,
/// layer masks, the player back-up sequence and frame placement.
/// </summary>
public static class Utils {
	// The hero's layer (8) and the water's layer (4), as masks.
	public static int playerMask = 1 << 8;
	public static int waterMask = 1 << 4;

	// Layer 2 ignores raycasts, as in the engine's default layers.
	const int ignoreRaycastMask = 1 << 2;

	const string untagged = "Untagged";

	/// <summary>
	/// Draws the text four times in black, one pixel off in each direction, then once in the
	/// style's own colour on top.
	/// </summary>
	public static void OutlinedLabel (Rect rect, string text, GUIStyle style) {
		Color textColor = style.normal.textColor;
		style.normal.textColor = Color.black;
		GUI.Label (new Rect (rect.x - 1f, rect.y, rect.width, rect.height), text, style);
		GUI.Label (new Rect (rect.x + 1f, rect.y, rect.width, rect.height), text, style);
		GUI.Label (new Rect (rect.x, rect.y - 1f, rect.width, rect.height), text, style);
		GUI.Label (new Rect (rect.x, rect.y + 1f, rect.width, rect.height), text, style);
		style.normal.textColor = textColor;
		GUI.Label (rect, text, style);
	}

	public static void OutlinedLabel (Rect rect, string text) {
		OutlinedLabel (rect, text, GUI.skin.label);
	}

	/// <summary>
	/// A button whose text gets the same outline. The outline is drawn with a label style sized and
	/// aligned like the button, so no second button background covers the first.
	/// </summary>
	public static bool OutlinedButton (Rect rect, string text) {
		GUIStyle buttonStyle = GUI.skin.button;
		bool clicked = GUI.Button (rect, text);

		GUIStyle textStyle = new GUIStyle (GUI.skin.label);
		textStyle.fontSize = buttonStyle.fontSize;
		textStyle.alignment = buttonStyle.alignment;
		textStyle.normal.textColor = buttonStyle.normal.textColor;
		OutlinedLabel (rect, text, textStyle);
		return clicked;
	}

	/// <summary>
	/// Whole seconds as h:mm:ss; hours are not capped, e.g. 3725.4 gives "1:02:05".
	/// </summary>
	public static string FormatSeconds (float seconds) {
		int total = seconds > 0f ? (int)seconds : 0;
		int hours = total / 3600;
		int minutes = (total / 60) % 60;
		int secs = total % 60;
		return string.Format ("{0}:{1:00}:{2:00}", hours, minutes, secs);
	}

	/// <summary>
	/// The main camera's object, or null when there is no enabled main camera.
	/// </summary>
	public static GameObject GetActiveCamera () {
		Camera cam = Camera.main;
		if (cam != null && cam.enabled)
			return cam.gameObject;
		return null;
	}

	/// <summary>
	/// The hierarchy path from the top parent down to the object, e.g. "level/room/chest".
	/// </summary>
	public static string GetFullName (GameObject go) {
		string fullName = go.name;
		Transform t = go.transform.parent;
		while (t != null) {
			fullName = t.name + "/" + fullName;
			t = t.parent;
		}
		return fullName;
	}

	public static GameObject GetTopParent (GameObject go) {
		Transform t = go.transform;
		while (t.parent != null)
			t = t.parent;
		return t.gameObject;
	}

	/// <summary>
	/// The object itself or its nearest ancestor that has the tag, else null.
	/// </summary>
	static GameObject GetTagged (GameObject go, string tag) {
		Transform t = go.transform;
		while (t != null) {
			if (t.gameObject.tag == tag)
				return t.gameObject;
			t = t.parent;
		}
		return null;
	}

	public static GameObject GetPlayer (GameObject go) {
		return GetTagged (go, "Player");
	}

	public static GameObject GetGuard (GameObject go) {
		return GetTagged (go, "Guard");
	}

	static bool IsTagged (GameObject go) {
		return !string.IsNullOrEmpty (go.tag) && go.tag != untagged;
	}

	/// <summary>
	/// The highest object, from this one up to the top parent, that has a tag. When none has one,
	/// the object itself is returned, so callers always get a position to work with.
	/// </summary>
	public static GameObject GetUpperTaggedObject (GameObject go) {
		GameObject upper = null;
		Transform t = go.transform;
		while (t != null) {
			if (IsTagged (t.gameObject))
				upper = t.gameObject;
			t = t.parent;
		}
		return upper != null ? upper : go;
	}

	/// <summary>
	/// The tag of GetUpperTaggedObject, "Untagged" when nothing in the line is tagged. Weapons use
	/// it to tell sides apart: everything under a Guard-tagged object answers "Guard".
	/// </summary>
	public static string UpperTag (GameObject go) {
		GameObject upper = GetUpperTaggedObject (go);
		return IsTagged (upper) ? upper.tag : untagged;
	}

	/// <summary>
	/// The level an object belongs to: its top parent's name without "Generated".
	/// </summary>
	public static string GetLevelOf (GameObject go) {
		return GetTopParent (go).name.Replace ("Generated", string.Empty);
	}

	/// <summary>
	/// The loaded level's name, followed by the additive levels present, comma separated, e.g.
	/// "thiefGuild,thiefGuildTutorial001". Additive levels are found by their root objects: a
	/// top-level object whose name, without "Generated", starts with the loaded level's name and is
	/// longer than it (the story levels are named that way: thiefGuildTutorial001, heroHome0...).
	/// </summary>
	public static string GetCurrentLevel () {
		string level = Application.loadedLevelName;
		List<string> additive = new List<string> ();
		GameObject[] objs = (GameObject[])Resources.FindObjectsOfTypeAll (typeof(GameObject));
		foreach (GameObject go in objs) {
			if (go.transform.parent != null || !go.activeInHierarchy)
				continue;
			string rootName = go.name.Replace ("Generated", string.Empty);
			if (rootName.Length > level.Length && rootName.StartsWith (level) && !additive.Contains (rootName))
				additive.Add (rootName);
		}
		additive.Sort ();

		foreach (string name in additive)
			level += "," + name;
		return level;
	}

	/// <summary>
	/// Fades to black, puts the player back where it last stood on the ground, and fades in.
	/// Started by a safe zone or by a hero that can't swim.
	/// </summary>
	public static IEnumerator BackUp () {
		FadeScreenManager fade = FadeScreenManager.Get ();
		fade.FadeOut ();
		yield return new WaitForSeconds (fade.fadeLength);

		MainCharacterControl control = GameObject.FindGameObjectWithTag ("Player").GetComponent<MainCharacterControl> ();
		control.SetPosition (control.GetLastGroundPosition (), control.GetLastGroundRotation ());

		FadeScreenManager.Get ().FadeIn ();
	}

	/// <summary>
	/// Creates the prefab at the frame object's position and rotation, under the parent object.
	/// </summary>
	public static GameObject Instantiate (string prefabPath, string framePath, string parentName) {
		Transform frame = GameObject.Find (framePath).transform;
		GameObject obj = (GameObject)Object.Instantiate (Resources.Load (prefabPath), frame.position, frame.rotation);
		obj.transform.parent = GameObject.Find (parentName).transform;
		return obj;
	}

	/// <summary>
	/// Puts the object at the frame object's position and rotation.
	/// </summary>
	public static void Move (GameObject go, string framePath) {
		GameObject frame = GameObject.Find (framePath);
		go.transform.position = frame.transform.position;
		go.transform.rotation = frame.transform.rotation;
	}

	/// <summary>
	/// True when t is the ancestor or one of its descendants.
	/// </summary>
	public static bool IsUnder (Transform t, Transform ancestor) {
		while (t != null) {
			if (t == ancestor)
				return true;
			t = t.parent;
		}
		return false;
	}

	/// <summary>
	/// True when the target's position is on the camera's screen, in front of it, and the first
	/// collider on the line from the camera to the target, if any, is the target's own. The hero,
	/// water and ignore-raycast layers don't hide anything.
	/// </summary>
	public static bool CameraSees (GameObject camera, Transform target) {
		Camera cam = camera.GetComponent<Camera> ();

		Vector3 p = cam.WorldToScreenPoint (target.position);
		if (p.z < cam.nearClipPlane || p.z > cam.farClipPlane)
			return false;
		if (p.x < 0f || p.x > cam.pixelWidth || p.y < 0f || p.y > cam.pixelHeight)
			return false;

		Vector3 from = camera.transform.position;
		Vector3 toTarget = target.position - from;
		float distance = toTarget.magnitude;
		// The ray stops 10 cm short, so the ground the target stands on doesn't count as in the way.
		float rayLength = distance - 0.1f;
		if (rayLength <= 0f)
			return true;

		RaycastHit hit;
		int mask = ~(playerMask | waterMask | ignoreRaycastMask);
		if (Physics.Raycast (from, toTarget / distance, out hit, rayLength, mask))
			return IsUnder (hit.collider.transform, target);
		return true;
	}
}
