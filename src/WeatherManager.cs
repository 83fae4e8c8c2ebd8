using UnityEngine;

/// <summary>
/// Holds no behaviour of its own. Get finds it by tag or creates it from a prefab.
/// </summary>
public class WeatherManager : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static WeatherManager Get (){
		GameObject weatherManager = GameObject.FindGameObjectWithTag ("WeatherManager");
		if (weatherManager == null) {
			weatherManager = (GameObject)Instantiate (Resources.Load("Prefabs/Utils/Managers/weatherManager"));
		}
		return weatherManager.GetComponent<WeatherManager> ();
	}
}
