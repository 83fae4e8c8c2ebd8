using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Everything a save slot holds. The statics read and write the instance in SaveLoadManager.data,
/// so replacing that instance (LoadSaveDataOnly, Clear) changes what the whole game sees.
/// </summary>
[System.Serializable]
public class SaveData
{
	private HeroSaveData heroData = new HeroSaveData();
	// Story flags, e.g. "linkFound" or key + "Said" once a dialog has been played.
	private Dictionary<string, string> storyData = new Dictionary<string, string>();
	// Scene objects taken or opened, by full hierarchy name, so they stay so after a reload.
	private Dictionary<string, string> itemsData = new Dictionary<string, string>();
	// Inventory keys of the link menu; each is also the stem of its localization keys.
	private Dictionary<string, string> inventoryData = new Dictionary<string, string>();
	// Dialogs already played, by key.
	private Dictionary<string, string> dialogsData = new Dictionary<string, string>();
	private MenuSaveData menuData = new MenuSaveData();
	private ControlsSaveData controlsData = new ControlsSaveData();
	private float playedTimeData = 0f;
	// A new game starts in the level the main menu's Play loads.
	private string levelData = "thiefGuild";
	// The engine's Vector3 is not serializable, so the position is kept as numbers.
	private float positionX = 0f;
	private float positionY = 0f;
	private float positionZ = 0f;
	// False when the save was made with no hero in the level: there is then no position to
	// restore and the hero stays at the level's spawn.
	private bool positionSaved = false;

	public static HeroSaveData hero
	{
		get { return SaveLoadManager.data.heroData; }
	}

	public static Dictionary<string, string> story
	{
		get { return SaveLoadManager.data.storyData; }
	}

	public static Dictionary<string, string> items
	{
		get { return SaveLoadManager.data.itemsData; }
	}

	public static Dictionary<string, string> inventory
	{
		get { return SaveLoadManager.data.inventoryData; }
	}

	public static Dictionary<string, string> dialogs
	{
		get { return SaveLoadManager.data.dialogsData; }
	}

	public static MenuSaveData menu
	{
		get { return SaveLoadManager.data.menuData; }
	}

	public static ControlsSaveData controls
	{
		get { return SaveLoadManager.data.controlsData; }
	}

	public static float playedTime
	{
		get { return SaveLoadManager.data.playedTimeData; }
		set { SaveLoadManager.data.playedTimeData = value; }
	}

	public static string level
	{
		get { return SaveLoadManager.data.levelData; }
	}

	public static Vector3 playerPosition
	{
		get
		{
			SaveData d = SaveLoadManager.data;
			return new Vector3(d.positionX, d.positionY, d.positionZ);
		}
	}

	/// <summary>
	/// Starts a new game: fresh hero, empty story, items, inventory and dialogs, no played time.
	/// </summary>
	public static void Clear()
	{
		SaveLoadManager.data = new SaveData();
	}

	/// <summary>
	/// Called just before this instance is written: records the level being played and, when the
	/// hero is in it, where he stands.
	/// </summary>
	public void PreSaveUpdate()
	{
		levelData = Application.loadedLevelName;

		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player != null)
		{
			Vector3 p = player.transform.position;
			positionX = p.x;
			positionY = p.y;
			positionZ = p.z;
			positionSaved = true;
		}
		else
		{
			positionSaved = false;
		}
	}

	/// <summary>
	/// Called once the saved level is in: puts the hero back where the save was made. Only the
	/// transform is set, as the hero's own scripts may not have started yet.
	/// </summary>
	public void PostLoadUpdate()
	{
		if (!positionSaved)
			return;

		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player != null)
			player.transform.position = new Vector3(positionX, positionY, positionZ);
	}
}
