/*
 * Runs the thief guild tutorial steps. Start finds the player, instructor and guard, restores the
 * hero's life, picks the step from the tutorial flags in SaveData.story and registers Callback
 * with the dialog player. Update then runs the current step each frame. Each step restricts the
 * player's controls, checks a goal, and plays a success or failure dialog. Dialog actions come
 * back through Callback, which either teleports the instructor or lets the guard react.
 */
using UnityEngine;
using System;

public class TutorialManager : MonoBehaviour {
	enum TutorialState{
		SimpleTalk,
		See,
		RunStraight,
		RunAndSee,
		Jump,
		Climb,
		Bo,
		Slingshot,
	};

	Transform target = null;
	GameObject mainCamera;
	GameObject player;
	GameObject master;
	GameObject bob;
	MainCharacterControl playerControl;
	/// <summary>
	/// Start leaves this unchanged when none of its flag checks match.
	/// </summary>
	TutorialState tutorialState = TutorialState.See;
	/// <summary>
	/// Seconds the target has stayed in view without a break; used by the See step.
	/// </summary>
	float seenTime;
	/// <summary>
	/// Seconds the guard has stayed in the Sleep state without a break; used by the Bo step.
	/// </summary>
	float timer;

	void Awake(){
	}

	// Use this for initialization
	void Start () {
		mainCamera = GameObject.FindGameObjectWithTag ("MainCamera");
		player = GameObject.FindGameObjectWithTag ("Player");
		SaveData.hero.life = SaveData.hero.lifeMax;
		master = GameObject.FindGameObjectWithTag ("Instructor");
		bob = GameObject.FindGameObjectWithTag ("Guard");
		// The guard stays calm until a dialog action containing "EnableBob" reaches Callback.
		if( bob )
			bob.GetComponent<ia> ().keepCalm = true;
		target = master.transform;
		if (player) {
			playerControl = player.GetComponent<MainCharacterControl> ();
		}

		if (!SaveData.story.ContainsKey ("tutorial1")) {
			tutorialState = TutorialState.See;
		} else if (!SaveData.story.ContainsKey ("tutorial2")) {
			tutorialState = TutorialState.RunStraight;
		} else if (!SaveData.story.ContainsKey ("tutorial3")) {
			tutorialState = TutorialState.RunAndSee;
		} else if (!SaveData.story.ContainsKey ("tutorial4")) {
			tutorialState = TutorialState.Climb;
		} else if (SaveData.story.ContainsKey ("tutorialBoToDo")
		           && !SaveData.story.ContainsKey ("tutorialBoDone")) {
			tutorialState = TutorialState.Bo;
		} else if (SaveData.story.ContainsKey ("tutorialSlingshotToDo")
		           && !SaveData.story.ContainsKey ("tutorialSlingshotDone")) {
			tutorialState = TutorialState.Slingshot;
		}

		MasterManager.GetDialogPlayer ().SetCallback (Callback);
	}

	void Callback(Dialog dialog){
		Debug.Log ("Callback "+dialog.GetAction());
		if (dialog.GetAction().Contains("Move")){
			Debug.Log ("perform move "+Utils.GetFullName(master));
			// Fetched again by tag, so the object that gets moved is the one currently tagged
			// Instructor.
			master = GameObject.FindGameObjectWithTag ("Instructor");
			Debug.Log ("perform move "+Utils.GetFullName(master));
			// Spawns five smoke puffs stacked 0.36 units apart, covering 0 to 1.44 units above the
			// instructor's position.
			for (int i=0; i<5; i++){
				Instantiate(Resources.Load("Prefabs/Effects/Particles/zenSmoke"), master.transform.position+i*0.36f*Vector3.up, Quaternion.identity);
			}
			Utils.Move(master, "thiefGuildTutorial001/frame_instructorTeleport");
			master.GetComponent<NPC>().ReInitOrientation();
		} else if (dialog.GetAction().Contains("EnableBob")){
			bob.GetComponent<ia>().keepCalm = false;
		}
	}

	void TutorialSee(){
		if (GameManager.GetInGameState () == GameManager.InGameState.Play) {
			playerControl.enableMove = false;
			playerControl.enableJump = false;
			playerControl.enableAct = false;
			// Time counts only while the camera sees the instructor and no save is loading. Losing
			// sight resets the count, so the goal needs more than 2 unbroken seconds.
			if (Utils.CameraSees (mainCamera, target) && !SaveLoadManager.isLoading) {
				seenTime += Time.deltaTime;
	
				if (seenTime > 2.0f) {
					MasterManager.GetDialogPlayer ().Play ("tuto01WellDone");
				}
			} else {
				seenTime = 0.0f;
			}
		}
	}

	void TutorialRunStraight(){
		if (GameManager.GetInGameState () == GameManager.InGameState.Play) {
			playerControl.enableHorizontalMove = true;
			playerControl.enableJump = false;
			playerControl.enableAct = false;
			if (Vector3.Distance (player.transform.position, target.position) < 1.5f 
			    && !SaveLoadManager.isLoading) {
				MasterManager.GetDialogPlayer ().Play ("tuto02WellDone");
			}
		}
	}

	void TutorialRunAndSee(){
		if (GameManager.GetInGameState () == GameManager.InGameState.Play) {
			playerControl.enableJump = false;
			playerControl.enableAct = false;
			// Losing sight of the instructor at any moment fails the step, except while a level or
			// a save is loading.
			if (!Utils.CameraSees (mainCamera, target) && !Application.isLoadingLevel && !SaveLoadManager.isLoading) {
				MasterManager.GetDialogPlayer ().Play ("tuto03Failed");
			}
			if (Vector3.Distance (player.transform.position, target.position) < 1.5f 
			    && !SaveLoadManager.isLoading) {
				MasterManager.GetDialogPlayer ().Play ("tuto03WellDone");
			}
		}
	}

	void TutorialClimb(){
		if (GameManager.GetInGameState () == GameManager.InGameState.Play) {
			playerControl.enableAct = false;
			if (Vector3.Distance (player.transform.position, target.position) < 1.5f 
			    && !SaveLoadManager.isLoading) {
				MasterManager.GetDialogPlayer ().Play ("tuto04WellDone");
			}
		}
	}

	void TutorialSlingshot(){
		if (GameManager.GetGameState () == GameManager.GameState.Game && GameManager.GetInGameState () == GameManager.InGameState.Play) {
			// The guard switching to Track fails the step; the guard is then calmed again.
			if ( bob.GetComponent<ia>().GetState () == ia.State.Track){
				MasterManager.GetDialogPlayer ().Play ("tutoSlingshotFailed");
				bob.GetComponent<ia>().keepCalm = true;
			}
			if (Vector3.Distance (player.transform.position, target.position) < 1.5f) {
				MasterManager.GetDialogPlayer ().Play ("tutoSlingshotWellDone");
				bob.GetComponent<ia>().keepCalm = true;
			}
		}
	}

	void TutorialBo(){
		if (GameManager.GetGameState () == GameManager.GameState.Game && GameManager.GetInGameState () == GameManager.InGameState.Play) {
			// The guard must stay asleep for more than 2 seconds in a row; any other state resets
			// the timer.
			if (bob.GetComponent<ia> ().GetState () == ia.State.Sleep) {
				timer += Time.deltaTime;
			} else {
				timer = 0.0f;
			}

			if( timer > 2.0f){
				MasterManager.GetDialogPlayer().Play("tutoBoWellDone");
			}

			// Player life at zero or below fails the step and calms the guard.
			if (player.GetComponent<MainCharacterControl> ().GetLife () <= 0) {
				MasterManager.GetDialogPlayer().Play("tutoBoFailed");
				bob.GetComponent<ia>().keepCalm = true;
			}
		}
	}

	// Update is called once per frame
	void Update () {
		// If the player is missing, Start runs again to re-fetch every reference and re-register
		// the callback; Update does nothing until a player exists.
		if (!player)
			Start ();
		if (!player)
			return;

		if (tutorialState == TutorialState.See) {
			TutorialSee();
		} else if (tutorialState == TutorialState.RunStraight) {
			TutorialRunStraight();
		} else if (tutorialState == TutorialState.RunAndSee) {
			TutorialRunAndSee ();
		} else if (tutorialState == TutorialState.Climb) {
			TutorialClimb ();
		} else if (tutorialState == TutorialState.Bo) {
			TutorialBo ();
		} else if (tutorialState == TutorialState.Slingshot) {
			TutorialSlingshot();
		}
	}
}
