using UnityEngine;

public class NPC : MonoBehaviour {
	// Member NPC game object.
	GameObject player;
	public string npcName = string.Empty;
	bool trackingPlayer;
	Quaternion initOrientation;
	Quaternion goalOrientation;
	Animator animator;

	// Initialize function called by Start().
	void Init () {
		player = GameObject.FindGameObjectWithTag ("Player");

		// Animator.
		animator = GetComponentInChildren<Animator> ();
	}

	// Initialization.
	void Start () {
		Init ();
		ReInitOrientation ();
	}

	// Re-initialize orientation.
	public void ReInitOrientation () {
		initOrientation = transform.rotation;
	}

	// Returns true if there is a dialog available when the player speaks to the NPC.
	public bool IsSpeakable () {
		// An empty key means no dialog, so an NPC whose name or parent matches no branch below is
		// never speakable.
		return GetStartDialogKey () != string.Empty;
	}

	// Get start dialog key.
	string GetStartDialogKey () {
		// The first matching rule wins, so within each NPC the more advanced story condition must
		// be tested before the fallback key.
		if ( npcName == "reno" ) {
			// Reads the parent's name, so this NPC must sit under a parent object; a root-level
			// instance would throw here.
			if ( transform.parent.name.Contains( "heroHome" ) ) {
				return "renoHeroHomeStart";
			}
			else if ( transform.parent.name.Contains( "eagleIsland" ) ) {
				if ( SaveData.story.ContainsKey( "griffonEggFound" ) ) {
					return "WellDone";
				}
				return "renoEagleIslandStart";
			}
		}
		else if ( npcName == "tal" ) {
			if ( !SaveData.hero.IsMissionComplete( "theEgg" ) ) {
				return "talBrokenPontoon";
			}
			return "talDefault";
		}
		else if ( npcName == "terry" ) {
			// This key is returned until the dialog is recorded as played, so the intro comes
			// first even if the warehouse mission is already complete.
			if ( !SaveData.dialogs.ContainsKey( "earthIslandPostIntro" ) ) {
				return "earthIslandPostIntro";
			}
			if ( SaveData.hero.IsMissionComplete( "thePirateWarehouse" ) ) {
				return "endDemo";
			}
			return "earthIslandPost";
		}
		else if ( npcName == "masterJosh" ) {
			// No masterJosh dialog for the beginning of the demo.
			if ( Utils.GetCurrentLevel().Contains( "Tutorial" ) ) {
				return string.Empty;
			}
			else {
				return "masterJoshTutorialSelect";
			}
		}
		else if ( npcName == "constructionPanel" ) {
			return "constructionPanel";
		}
		return string.Empty;
	}

	// Start speaking to the NPC.
	public void Speak () {
		// May pass an empty key when IsSpeakable is false; callers are expected to check it first.
		MasterManager.GetDialogPlayer().Play (GetStartDialogKey());
	}

	public void TrackPlayer () {
		trackingPlayer = true;
		if ( npcName == "tal" ) {
			animator.SetBool ("IsSpeaking", true);
		}
	}

	public void StopTrackPlayer () {
		trackingPlayer = false;
		if ( npcName == "tal" ) {
			animator.SetBool ("IsSpeaking", false);
		}
	}

	// Update is called once per frame.
	void Update () {

		// Stop tracking the player when the dialog is complete.
		if ( GameManager.GetInGameState () != GameManager.InGameState.Dialog ) {
			// Runs every frame outside dialog, so tracking only persists while the game stays in
			// the Dialog state.
			StopTrackPlayer ();
		}
		// Player alive ?
		if ( !player ) {
			// Looks the player up again after it has been destroyed, e.g. on respawn; until one
			// exists the NPC does not rotate.
			Init ();
		}
		// No player ?
		if ( !player ) {
			return;
		}

		// Track the player.
		if ( trackingPlayer ) {
			// Get direction to player, without Y axis component.
			Vector3 direction = player.transform.position - transform.position;
			// Flattening keeps the NPC upright; if the player stands directly above, the direction
			// becomes zero.
			direction = new Vector3( direction.x, 0f, direction.z ).normalized;

			// Rotate towards player.
			goalOrientation.SetLookRotation( direction );
		}
		// Translate back to original.
		else {
			// Set each frame so the NPC slerps back to the rotation captured by ReInitOrientation.
			goalOrientation = initOrientation;
		}
		
		// Do the orientation.
		transform.rotation = Quaternion.Slerp( transform.rotation, goalOrientation, 0.1f );
	}
}
