/*
 * Runs the menu screens as a small state machine drawn with immediate-mode GUI. The value of state
 * picks which buttons OnGUI draws, and entryPoint remembers which screen Back returns to. Nothing
 * is drawn unless GameManager is in its Menu state. The Run methods and QuitMenu switch both this
 * state and the game state. To label the save slots, ReadSaves writes the current data to a backup
 * file, loads each slot file in turn through SaveLoadManager to read its place and time, and then
 * reloads the backup. Loading a slot or starting a level goes through SaveLoadManager's fading
 * coroutines.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuManager : MonoBehaviour
{
	/// <summary>
	/// One row of the slot list; the default constructor marks the slot as empty and fills every
	/// text with "-".
	/// </summary>
	private class SaveDisplayData
	{
		//Nom donné par le joueur du sauvegarde
		public bool empty;
		public string name;
		
		public float playedTime;

		//Nom de la zone / donjon
		public string place;
		
		public Vector3 position;

		public SaveDisplayData ()
		{
			empty = true;
			name = "-";
			playedTime = 0.0f;
			place = "-";
			position = Vector3.zero;
		}
		
		public override string ToString()
		{
			return name + "\n" + playedTime + "\n" + position;
		}
	}

	public enum MenuState{Disable, Main, InGame, Options, Load, Save};
	public MenuState state;

	private float w, h;
	public Texture2D splash;
	public Texture2D black;
	public GUISkin skin;
	public Texture2D france, us, uk;

	/// <summary>
	/// The screen that Back returns to from Options or Load; Start first sets it from the state
	/// given in the inspector.
	/// </summary>
	private MenuState entryPoint;
	private Localization localization;

	// Save slots
	private int nbSlots = 5;
	private List<SaveDisplayData> saves = new List<SaveDisplayData>();
	private string saveExtension = ".sav";

	public static MenuManager Get()
	{
		GameObject go = GameObject.FindGameObjectWithTag ("MenuManager");
		if (go == null)
			go = (GameObject)Instantiate (Resources.Load ("Prefabs/Utils/Managers/menuManager"));
		
		return go.GetComponent<MenuManager> ();
	}
	
	public MenuState GetState()
	{
		return state;
	}

	private string GetSaveName(SaveDisplayData d)
	{
		if (d.empty)
			return localization.GetLine ("emptySlot");

		// The place is a localization key, shown translated and followed by the formatted played
		// time.
		return localization.GetLine (d.place) + " " + Utils.FormatSeconds(d.playedTime);
	}

	/// <summary>
	/// Reads the static SaveData fields, so it describes a slot only when called right after
	/// LoadSaveDataOnly has read that slot.
	/// </summary>
	private SaveDisplayData GetSaveDisplayData()
	{
		SaveDisplayData s = new SaveDisplayData();
		s.empty = false;
		s.name = "Rock";
		s.playedTime = SaveData.playedTime;
		s.place = SaveData.level;
		s.position = SaveData.playerPosition;

		return s;
	}

	private void ReadSaves()
	{
		saves.Clear ();

		Debug.Log ("Read saves start");

		SaveLoadManager slm = SaveLoadManager.Get ();
		// Reading each slot replaces SaveLoadManager.data, so the current data goes to a backup
		// file first and is read back after the loop.
		slm.Save ("backup" + saveExtension);
		
		for(int i=0 ; i<nbSlots ; i++)
		{
			// A missing or unreadable file gives an empty entry, so each pass adds exactly one row
			// and the list stays aligned with the slot indices.
			if(slm.LoadSaveDataOnly("slot" + i + saveExtension))
			{
				Debug.Log("slot" + i + " is OK");
				saves.Add(GetSaveDisplayData());
			}
			else
			{
				Debug.Log("slot" + i + " is empty");
				saves.Add (new SaveDisplayData());
			}
		}

		slm.LoadSaveDataOnly("backup" + saveExtension);

		Debug.Log ("Read saves end");
	}

	void Start ()
	{
		entryPoint = state;

		localization = MasterManager.Get ().globalLocalization;


		//explique les conditions de depart
		if (entryPoint != MenuState.Disable)
			GameManager.SetMenuGameState ();
	}

	void Update()
	{
		//Si on est dans le main menu, on repositionne la caméra au cas ou l'intro nous a fait déplacé la camera
		//On fait se calvaire, car la caméra n'a pas de rigidbody , et si elle comprend un script, il pop tout seul.
		if (Camera.main && state == MenuState.Main) 
		{
			Camera.main.transform.position = new Vector3 (14.6f, 29.6f, -13.8f);
			Camera.main.transform.rotation = Quaternion.identity;
		}
	}

	public void RunMainMenu()
	{
		state = MenuState.Main;
		GameManager.SetMenuGameState ();
	}

	public void RunInGameMenu()
	{
		state = MenuState.InGame;
		GameManager.SetMenuGameState ();
	}

	public void RunSaveMenu()
	{
		state = MenuState.Save;
		ReadSaves ();
		GameManager.SetMenuGameState ();
	}
	
	public void QuitMenu()
	{
		Debug.Log ("Quit Menu");
		GameManager.SetGameGameState ();
		state = MenuState.Disable;
	}

	private bool Button(float x, float y, float w_, float h_, string label)
	{
		// Every value is a fraction of the screen width, including y and the height.
		return GUI.Button (new Rect (x * w, y * w, w_ * w, h_ * w), label);
	}

	void OnGUI()
	{
		// Values such as w and h are refreshed only below this check, so they hold the last size
		// drawn while in Menu state.
		if (GameManager.GetGameState () != GameManager.GameState.Menu)
			return;

		w = Screen.width;
		h = Screen.height;

		GUI.skin = skin;
		GUI.depth = 7;
		
		float factor = (float)Screen.height / 1280.0f;
		// Sizes scale from 1280 px of screen height: at 720 px the factor is 0.5625, which gives
		// 18 for 32 and 67 for the 120 used by the title.
		skin.button.fontSize = (int)(32.0f * factor);
		skin.toggle.fontSize = (int)(32.0f * factor);
		skin.label.fontSize = (int)(32.0f * factor);
		skin.label.fontSize = (int)(120.0f * factor);

		skin.label.alignment = TextAnchor.UpperCenter;
		Utils.OutlinedLabel (new Rect (0.0f, 0.15f * h, w, h / 3.0f), "World of Thieves");
		skin.label.alignment = TextAnchor.UpperLeft;
		
		skin.label.fontSize = (int)(32.0f * factor);



		// OnGUI can run before Start has fetched the localization, so it is fetched here too;
		// without it, nothing but the title is drawn.
		if (localization == null)
			localization = MasterManager.Get ().globalLocalization;
		if (localization == null)
			return;

		// Buttons are 0.4 of the width, centered at x = 0.3w; rows start at 0.5h and step 0.07h,
		// so the sixth main-menu button sits at 0.85h.
		float buttonWidth = 0.4f;
		float buttonHeight = 0.05f;
		float marge = 0.07f;

		if (state == MenuState.Main) {
			if (GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, 0.5f * h, buttonWidth * w, buttonHeight * h), localization.GetLine ("play"))) {
					// The menu is closed and the data cleared before the fading level load starts.
					QuitMenu ();
					SaveData.Clear ();
					SaveLoadManager.Get().LoadLevel("thiefGuild");
			}
			if (GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge) * h, buttonWidth * w, buttonHeight * h), localization.GetLine ("load"))) {
					// The slot list must be filled before the Load screen draws, because it
					// indexes saves directly.
					ReadSaves ();
					state = MenuState.Load;
					entryPoint = MenuState.Main;
			}
			if (GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge*2) * h,buttonWidth * w, buttonHeight * h), localization.GetLine ("options"))) {
					state = MenuState.Options;
					entryPoint = MenuState.Main;
			}
			if (GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge*3) * h, buttonWidth * w, buttonHeight * h), localization.GetLine ("credits"))) {
					QuitMenu ();
					SaveLoadManager.Get().LoadLevel("credits");
			}
			if (GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge*4) * h, buttonWidth * w, buttonHeight * h), localization.GetLine ("giveFeedback"))) {
			
				// Opens an external web page in the system browser.
				Application.OpenURL("http://home.studio.example/p/loading.html");

			}
			if (GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge*5) * h, buttonWidth * w, buttonHeight * h), localization.GetLine ("quit"))) {
					Application.Quit ();
			}
		} else if (state == MenuState.InGame) {
			if (GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, 0.5f * h, buttonWidth * w,buttonHeight * h), localization.GetLine ("backToGame"))) {
					QuitMenu ();
			}
			if (GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge) * h, buttonWidth * w, buttonHeight * h), localization.GetLine ("load"))) {
					ReadSaves ();
					state = MenuState.Load;
					entryPoint = MenuState.InGame;
			}
			if (GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge*2) * h, buttonWidth * w, buttonHeight * h), localization.GetLine ("options"))) {
					state = MenuState.Options;
					entryPoint = MenuState.InGame;
			}
			if (GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge*3) * h, buttonWidth * w, buttonHeight * h), localization.GetLine ("quit"))) {
					Application.Quit ();
			}
		} else if (state == MenuState.Options) {

			


			// GUI.Toggle returns true while its option is selected, so the selected language is
			// written and saved again on every GUI pass; clicking the other toggle switches the
			// stored value.
			if (GUI.Toggle (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge) * h, buttonWidth * w, buttonHeight * h), PlayerPrefs.GetInt ("Language") == 0, localization.GetLine ("french"), GUI.skin.GetStyle ("Button"))) {
				PlayerPrefs.SetInt ("Language", 0);
				PlayerPrefs.Save ();

			}

			if (GUI.Toggle (new Rect ((0.5f - buttonWidth/2) * w, (0.5f) * h, buttonWidth * w, buttonHeight * h), PlayerPrefs.GetInt ("Language") == 1, localization.GetLine ("english"), GUI.skin.GetStyle ("Button"))) {
				PlayerPrefs.SetInt ("Language", 1);
				PlayerPrefs.Save ();

			}
			// Flags are 1.5 button heights wide: the two for English sit at the left and right
			// ends of the English row at 0.5h, and the French flag sits at the left of the row
			// below.
			GUI.DrawTexture (new Rect ((0.5f - buttonWidth/2) * w, (0.5f) * h, buttonHeight * h * 1.5f,buttonHeight * h), us);
			GUI.DrawTexture (new Rect ((0.5f + buttonWidth/2) * w - buttonHeight * h * 1.5f, (0.5f) * h, buttonHeight * h * 1.5f,buttonHeight * h), uk);

			GUI.DrawTexture (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge) * h, buttonHeight * h * 1.5f,buttonHeight * h), france);
			
			
			
			if (GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge*2) * h, buttonWidth * w, buttonHeight * h), localization.GetLine ("back"))) {
				state = entryPoint;
			}
		} else if (state == MenuState.Load) {

			for (int i=0 ; i<nbSlots ; i++)
			{

				// With five slots, the rows fall at 0.50h through 0.78h; Back uses row nbSlots+1,
				// at 0.92h, leaving one row empty.
				if (GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge*i) * h, buttonWidth * w, buttonHeight * h), GetSaveName(saves[i])))
				{
					// Clicks on empty slots do nothing.
					if(!saves[i].empty)
					{
						Debug.Log("Load " + i);
						// The menu closes before the coroutine starts; LoadFade then sets Loading
						// and returns to Game when it ends.
						QuitMenu();
						
						SaveLoadManager slm = SaveLoadManager.Get();
						slm.Load("slot" + i + saveExtension);
					}
				}
			}

			if (GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge*(nbSlots+1)) * h, buttonWidth * w, buttonHeight * h), localization.GetLine ("back")))
			{
				state = entryPoint;
			}
		}
		else if (state == MenuState.Save)
		{
			for(int i=0 ; i<nbSlots ; i++)
			{
				if(GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge*i) * h, buttonWidth * w, buttonHeight * h), GetSaveName(saves[i])))
				{
					Debug.Log("Save " + i);
					
					SaveLoadManager slm = SaveLoadManager.Get();
					// Any slot is written at once, replacing whatever it held.
					slm.Save("slot" + i + saveExtension);

					// Reading the slots again refreshes the labels; this also writes the backup
					// file again.
					ReadSaves();
				}
			}
			
			if (GUI.Button (new Rect ((0.5f - buttonWidth/2) * w, (0.5f+marge*(nbSlots+1)) * h,buttonWidth * w, buttonHeight * h), localization.GetLine ("back")))
			{
				QuitMenu();
			}
		}

	}
}
