/*
 * Plays its dialog on start unless SaveData.story already holds renoInitSpeech, then adds that
 * key; during play it plays "WellDone" each frame the player is under 3 units away once griffonEgg
 * exists.
 */
using UnityEngine;

public class Reno : MonoBehaviour {
	GameObject player;

	public Reno()
	{
	}

	private void Init()
	{
		player = GameObject.FindGameObjectWithTag ("Player");
	}

	// Use this for initialization
	void Start () {
		Init ();
		if (!SaveData.story.ContainsKey ("renoInitSpeech")) {
			Debug.Log ("No renoInitSpeech key");
			SaveData.story.Add ("renoInitSpeech", string.Empty);
			GetComponent<DialogPlayer>().Play ();
		}
			
	}
	
	// Update is called once per frame
	void Update () {
		if (GameManager.GetInGameState() != GameManager.InGameState.Play)
			return;
		
		// The player may be found only after Start.
		if (!player)
			Init ();

		if (!player)
			return;

		if (Vector3.Distance(player.transform.position, transform.position) < 3.0f && SaveData.story.ContainsKey("griffonEgg") && !SaveLoadManager.isLoading)
		{
			GetComponent<DialogPlayer>().Play ("WellDone");
		}
	}
}
