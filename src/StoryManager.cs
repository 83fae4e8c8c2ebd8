/*
 * After each level load, chooses one additive sub-level from the flags in SaveData.story, loads it
 * asynchronously, and once loading finishes starts that sub-level's dialog or cutscene. Dialogs
 * and cutscenes record a "Said" or "Seen" flag so that most of them play only once. Outside the
 * title menu, Update recreates the main camera and the hero on any frame where they are missing,
 * placing the hero at a spawn point picked for the current level. Get finds the tagged manager or
 * instantiates its prefab.
 */
using UnityEngine;
using System.Collections;

public class StoryManager : MonoBehaviour {
	void Start () {
		Debug.Log ("story starts");
		if (MasterManager.Get ().editorTest) {
			SaveLoadManager.Get ().LoadLevel (Application.loadedLevelName);
		}
	}

	/// <summary>
	/// Returns the first tagged spawn whose parent's name contains the loaded level name, or null
	/// if none matches. In heroHome it instead picks between two fixed spawns based on the
	/// crossedPontoon flag.
	/// </summary>
	Transform GetLastLoadedSpawn (string tag){
		GameObject[] gos = GameObject.FindGameObjectsWithTag (tag);

		if (Application.loadedLevelName == "heroHome") {
			if (SaveData.story.ContainsKey("crossedPontoon")){
				Debug.Log("Contaaaaaaaaaaaaaaaaaaaaaaaains crossedPontoon");}
			if (SaveData.story.ContainsKey("crossedPontoon")){
				return GameObject.Find("heroHomeGenerated/playerSpawn_earthIslandPost").transform;}
			return GameObject.Find("heroHomeGenerated/playerSpawn_pontoon").transform;
		} else {
			foreach( GameObject go in gos ){
				if (go.transform.parent && go.transform.parent.name.Contains(Application.loadedLevelName))
					return go.transform;
			}
		}

		return null;
	}

	void InstantiateMandatoryObjects (){
		// Runs every frame, so the hero and camera are recreated whenever they are missing.
		// The camera comes first: Camera.main must exist before InitPosition is called.
		if (!GameObject.FindGameObjectWithTag ("MainCamera"))
			Instantiate (Resources.Load("Prefabs/Utils/mainCamera"));

		if (!GameObject.FindGameObjectWithTag ("Player") ){
			Transform spawn = GetLastLoadedSpawn("PlayerSpawn");
			// If no spawn is found, no hero is created, and the search repeats on the next frame.
			if (spawn){
				Instantiate(Resources.Load("Prefabs/Characters/Hero/heroRoot"), spawn.position, spawn.rotation);
				Camera.main.GetComponent<MouseCameraControl>().InitPosition();
			}
		}
	}

	/// <summary>
	/// Looks the manager up by tag on every call; if none exists, a new one is instantiated from
	/// its prefab.
	/// </summary>
	public static StoryManager Get (){
		GameObject storyManager = GameObject.FindGameObjectWithTag ("StoryManager");
		if (storyManager == null) {
			storyManager = (GameObject)Instantiate (Resources.Load("Prefabs/Utils/Managers/storyManager"));
		}
		return storyManager.GetComponent<StoryManager> ();
	}

	void LaunchDialog (string key){
		// Plays only when key+"Said" is absent and then adds that key, so each such dialog plays
		// once for the current save data.
		if( !SaveData.story.ContainsKey(key+"Said")){
			MasterManager.GetDialogPlayer().Play(key);
			SaveData.story.Add(key+"Said", "Said");
		}
	}

	/// <summary>
	/// Unlike LaunchDialog, this plays on every call, but it still records the Said flag only once,
	/// so the Add never meets an existing key.
	/// </summary>
	void LaunchDialogNoCheck (string key){
		MasterManager.GetDialogPlayer().Play(key);
		if( !SaveData.story.ContainsKey(key+"Said")){
			SaveData.story.Add(key+"Said", "Said");
		}
	}

	void LaunchCutscene (string key){
		if( !SaveData.story.ContainsKey(key+"Seen")){
			Debug.Log("Lauching "+key);
			CutSceneManager.Get().Play(key);
			SaveData.story.Add(key+"Seen", "Seen");
		}
	}

	void InitSequences (string level){
		if (level == "thiefGuildTutorial000") {
			LaunchCutscene("scene000");
		} else if (level == "thiefGuildTutorial001"){
			LaunchDialog("tuto010");
		} else if (level == "thiefGuildTutorial002"){
			LaunchDialog("tuto020");
		} else if (level == "thiefGuildTutorial003"){
			LaunchDialog("tuto030");
		} else if (level == "thiefGuildTutorial004"){
			LaunchDialog("tuto040");
		} else if (level == "thiefGuildTutorial005"){
			LaunchDialog("tuto050");
		} else if (level == "thiefGuildTutorialBo"){
			LaunchDialogNoCheck("tutoBo");
		} else if (level == "thiefGuildTutorialSlingshot"){
			LaunchDialogNoCheck("tutoSlingshot");
		} else if (level == "heroHome0"){
			LaunchCutscene("scene005_heroSleeps");
		} else if (level == "eagleIsland0"){
			LaunchDialog("renoEagleIslandStart");
		}
	}

	void InitAdditionalLevels (){
		if (Application.loadedLevelName == "thiefGuild") {
			if( !SaveData.story.ContainsKey("tutorial0") ){
				// Flags are checked in order, so the first missing one selects the step: with
				// tutorial0 to tutorial2 set and tutorial3 missing, thiefGuildTutorial003 loads.
				LoadLevelAdditive("thiefGuildTutorial000");
			} else if( !SaveData.story.ContainsKey("tutorial1") ){
				LoadLevelAdditive("thiefGuildTutorial001");
			} else if( !SaveData.story.ContainsKey("tutorial2") ){
				LoadLevelAdditive("thiefGuildTutorial002");
			} else if( !SaveData.story.ContainsKey("tutorial3") ){
				LoadLevelAdditive("thiefGuildTutorial003");
			} else if( !SaveData.story.ContainsKey("tutorial4") ){
				LoadLevelAdditive("thiefGuildTutorial004");
			} else if( !SaveData.story.ContainsKey("tutorial5") ){
				LoadLevelAdditive("thiefGuildTutorial005");
			} else if( SaveData.story.ContainsKey("tutorialBoToDo")
			          && !SaveData.story.ContainsKey("tutorialBoDone")){
				LoadLevelAdditive("thiefGuildTutorialBo");
			} else if( SaveData.story.ContainsKey("tutorialSlingshotToDo")
			          && !SaveData.story.ContainsKey("tutorialSlingshotDone")){
				LoadLevelAdditive("thiefGuildTutorialSlingshot");
			} else {
				LoadLevelAdditive("thiefGuild0");
			}
		}

		if (Application.loadedLevelName == "heroHome") {
			// heroHome1 is loaded directly rather than through LoadLevelAdditive, so InitSequences
			// does not run for it; heroHome0 goes through the coroutine.
			if( SaveData.hero.IsMissionComplete("theEgg") )
				Application.LoadLevelAdditive("heroHome1");
			else
				LoadLevelAdditive("heroHome0");
		}

		if (Application.loadedLevelName == "eagleIsland") {
			if (!SaveData.hero.IsMissionComplete ("theEgg"))
				LoadLevelAdditive ("eagleIsland0");
		}
	}

	void LoadLevelAdditive(string levelToLoad){
		StartCoroutine(LoadLevelCoroutine(levelToLoad));
	}

	IEnumerator LoadLevelCoroutine(string levelToLoad){
		Debug.Log ("LoadLevelCoroutine "+levelToLoad);
		AsyncOperation op = Application.LoadLevelAdditiveAsync(levelToLoad);

		// Waits until the additive level has fully loaded, so its objects exist before its dialog
		// or cutscene starts.
		yield return op;

		InitSequences (levelToLoad);
	}

	void OnLevelWasLoaded(int level){
		Debug.Log ("Level "+level+" loaded "+Application.loadedLevelName+"("+Application.loadedLevel+")");
		// Runs after each level load and picks the sub-level to add on top of it.
		InitAdditionalLevels ();
	}

	// Update is called once per frame
	void Update () {
		// The title menu gets no hero and no camera.
		if (Application.loadedLevelName != "titleMenu")
			InstantiateMandatoryObjects ();
	}
}
