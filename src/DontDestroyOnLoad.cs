using UnityEngine;

/// <summary>
/// Keeps its object, children included, when a new level is loaded.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour {
	void Awake () {
		Object.DontDestroyOnLoad (gameObject);
	}
}
