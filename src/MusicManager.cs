using UnityEngine;

public class MusicManager : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Found by tag, or built from its prefab when no object with that tag exists. The component
	/// does nothing else itself.
	/// </summary>
	public static MusicManager Get()
	{
		GameObject go = GameObject.FindGameObjectWithTag ("MusicManager");
		if (go == null)
			go = (GameObject)Instantiate (Resources.Load ("Prefabs/Utils/Managers/musicManager"));
		
		return go.GetComponent<MusicManager> ();
	}
}
