/*
 * Sets up the game's managers and a few global services, then runs per-frame checks for volume,
 * played time, debug keys and the Escape menu toggle. Awake creates every manager in a fixed order
 * through its Get method, loads one shared Localization that the menu and notification code read
 * through Get().globalLocalization, makes sure a main camera exists, and then runs the scene-start
 * setup itself. Each Get method finds its manager by tag and instantiates the prefab when none is
 * found. OnGUI draws the under-development notice and a software cursor.
 */
using UnityEngine;
using System.Collections;

public class MasterManager : MonoBehaviour
{
	public GUISkin skin;
	public Texture2D cursor;
	[HideInInspector] public bool showMap;
	[HideInInspector] public float masterVolume;
	public Localization globalLocalization;
	public bool debug = true;
	public bool editorTest = true;
	public bool showDevNotif = true;
	public float volume = 0.1f;

	/// <summary>
	/// Opens the main menu after a 0.05 s wait instead of in the frame the scene setup runs.
	/// </summary>
	IEnumerator DelayedMainMenu()
	{
		yield return new WaitForSeconds (0.05f);
		MenuManager.Get ().RunMainMenu ();
	}

	void Awake()
	{
		Debug.Log ("MasterManager Starts");

		//Création de tous les singleton
		//C'est sans risque de faire du slow sur tous, car si le singleton existe déjà, le slow n'a pas d'impact

		DayManager.Get ();
		WeatherManager.Get ();
		HUDManager.Get ();
		ControlManager.Get ();
		StoryManager.Get();
		GameManager.Get ();
		MenuManager.Get ();
		LevelManager.Get ();
		NotificationManager.Get ();
		MusicManager.Get ();

		//il existe qu'un seul localization
		globalLocalization = new Localization ();
		globalLocalization.LoadFromString (((TextAsset)Resources.Load ("Texts/globalLocalization")).text);

		masterVolume = 1.0f;


		if (!Camera.main)
			Instantiate (Resources.Load ("Prefabs/Utils/mainCamera"));

		// Unity does not call OnLevelWasLoaded for the scene that is open at startup, so it is
		// called here by hand to run the title or credits setup.
		OnLevelWasLoaded (0);
		
	}

	public static MasterManager Get()
	{
		GameObject go = GameObject.FindGameObjectWithTag ("MasterManager");
		if (go == null)
			go = (GameObject) Instantiate (Resources.Load ("Prefabs/Utils/Managers/masterManager"));

		return go.GetComponent<MasterManager> ();
	}

	public static DialogPlayer GetDialogPlayer()
	{
		return MasterManager.Get().GetComponent<DialogPlayer>();
	}

	void Update()
	{
		volume = Mathf.Clamp (volume, 0.0f, 1.0f);

		// Sound follows the screen fade: with volume 0.1 and a fade factor of 0.5 the result is
		// 0.05.
		masterVolume = FadeScreenManager.Get ().GetFactor () * volume;


		// Played time is counted before the early return below, so it keeps growing during fades.
		if (GameManager.GetGameState () == GameManager.GameState.Game)
			SaveData.playedTime += Time.deltaTime;

		// Debug keys and Escape are ignored while loading or while the screen is not fully faded
		// in.
		if (GameManager.GetGameState () == GameManager.GameState.Loading || FadeScreenManager.Get().GetFactor() < 1.0f)
			return;

		if (Input.GetKeyDown (KeyCode.F1) && debug)
		{
			System.DateTime t = System.DateTime.Now;
			// Year, then two-digit month, day, hour, minute and second, so the file names sort by
			// capture time.
			string file = t.Year.ToString() + t.Month.ToString("D2") + t.Day.ToString("D2") + "_" + t.Hour.ToString("D2") + t.Minute.ToString("D2") + t.Second.ToString("D2") + ".png";

			Application.CaptureScreenshot(@"D:\tmp\screenshots\" + file);
		}
		if (Input.GetKeyDown (KeyCode.F2) && debug)
		{
			SaveLoadManager.Get().Save();
		}
		if (Input.GetKeyDown (KeyCode.F3) && debug)
		{
			SaveLoadManager.Get().Load();
		}

		if (Input.GetKeyDown (KeyCode.P) && debug)
			Debug.Break ();

		// Raises life and climb force to fixed high values and shows the same notification as F6.
		if (Input.GetKeyDown (KeyCode.F5) && debug)
		{
			//Vie Vie Max
			SaveData.hero.lifeMax = 100.0f;
			SaveData.hero.life = 100.0f;

			//Force max d'escalade
			SaveData.hero.climbForceMax = 10000.0f;
			SaveData.hero.climbForce = 10000.0f;

			NotificationManager.Get().AddNotif(globalLocalization.GetLine("godMode"));
		}

		if (Input.GetKeyDown (KeyCode.F6) && (debug))
		{

			// Checked first, so pressing the key again does not add the same key a second time.
			if(!SaveData.story.ContainsKey("linkFound"))
				SaveData.story.Add("linkFound", "");
			if(!SaveData.inventory.ContainsKey("link"))
				SaveData.inventory.Add("link", "");

			
			SaveData.hero.swimEnabled = true;

			SaveData.hero.EnableItem(ItemName.Bo);
			SaveData.hero.EnableItem(ItemName.Arrow);
			SaveData.hero.EnableItem(ItemName.Stones);
			SaveData.hero.EnableItem(ItemName.Grapple);

			SaveData.hero.items [(int)ItemName.Arrow].ammo = 200;
			SaveData.hero.items [(int)ItemName.Grapple].range = 1000;
			SaveData.controls.primary = ItemName.Bo;

			NotificationManager.Get().AddNotif(globalLocalization.GetLine("godMode"));
		}

		// From play, Escape opens the in-game menu unless the link menu is showing; from any menu
		// other than the main one, it closes the menu and returns to play.
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			//Menu in game
			if(GameManager.GetGameState() == GameManager.GameState.Game && GameManager.GetInGameState() != GameManager.InGameState.LinkMenu)
				MenuManager.Get().RunInGameMenu();
			//Retour au jeu
			else if(GameManager.GetGameState() == GameManager.GameState.Menu && MenuManager.Get().GetState() != MenuManager.MenuState.Main)
				MenuManager.Get().QuitMenu();
		}

	}

	void OnGUI()
	{
		GUI.skin = skin;
		GUI.depth = 2;

		GUI.skin.label.alignment = TextAnchor.LowerRight;
		// Font size scales with screen height, 25 at 1280 px: at 720 px, 25 × 720 / 1280 = 14.06,
		// which becomes 14.
		GUI.skin.label.fontSize = (int)(25.0f * (float)Screen.height / 1280.0f);

		//Message v1.0
		if (showDevNotif)
			Utils.OutlinedLabel (new Rect (0.0f, 0.0f, 0.99f * Screen.width, Screen.height - 0.01f * Screen.width), globalLocalization.GetLine ("gameUnderDev"));

		GUI.skin.label.alignment = TextAnchor.UpperLeft;


		// The cursor texture is drawn only while the system cursor is unlocked; Y is flipped
		// because mouse coordinates start at the bottom left and GUI coordinates start at the top
		// left.
		if(!Screen.lockCursor)
		{
			GUI.depth = 6;
			GUI.DrawTexture(new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y,50.0f, 50.0f), cursor);
		}
	}

	void OnLevelWasLoaded(int level)
	{

		//Si on commence par le menu principal
		if (Application.loadedLevelName == "titleMenu") {
			StartCoroutine (DelayedMainMenu ());
			Camera.main.transform.position = new Vector3 (14.59f, 29.6f, -13.83f);
		} else if (Application.loadedLevelName == "credits") {
				Camera.main.transform.position = new Vector3 (14.59f, 29.6f, -13.83f);
		}
	}
}
