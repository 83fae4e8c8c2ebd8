using UnityEngine;

public class StoryModifier : MonoBehaviour {
	public string key = string.Empty;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// The key is added once, with an empty value. Later entries change nothing.
	/// </summary>
	void OnTriggerEnter(Collider c){
		if (Utils.GetPlayer (c.gameObject)
		    && !SaveData.story.ContainsKey (key)) {
			Debug.Log ("AAAAAAAAAAAAAAAAAAAAAAAAAAAADDDDDDDDDDD "+key);
			SaveData.story.Add (key, string.Empty);
		}
	}
}
