/*
 * Saves and loads the game state as one SaveData object, written with BinaryFormatter to files
 * relative to the working directory. Save calls PreSaveUpdate and writes to disk at once. Load and
 * LoadLevel each run a coroutine that sets the Loading state, fades out, switches the scene, waits
 * a frame and fades back in; the Load path also reads the file and calls PostLoadUpdate. The
 * static data and isLoading fields are shared with other code. The parameterless Save and Load use
 * currentFilePath.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class SaveLoadManager : MonoBehaviour
{
	string currentFilePath = "slot0.sav";
	public static SaveData data = new SaveData ();
	public static bool isLoading = false;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	
	public static SaveLoadManager Get()
	{
		GameObject go = GameObject.FindGameObjectWithTag ("SaveLoadManager");
		if (go == null)
			go = (GameObject)Instantiate (Resources.Load ("Prefabs/Utils/Managers/saveLoadManager"));
		
		return go.GetComponent<SaveLoadManager> ();
	}

	public void Save()
	{
		Debug.Log ("Default save");
		Save (currentFilePath);
	}

	public void Save(string filePath)
	{
		data.PreSaveUpdate();

		Debug.Log ("Saving to " + filePath);
		// FileMode.Create replaces any existing file of that name.
		Stream fileStream = File.Open(filePath, FileMode.Create);

		BinaryFormatter serializer = new BinaryFormatter();
		// The same binder is used as when reading, so type names resolve to this assembly.
		serializer.Binder = new VersionDeserializationBinder();
		serializer.Serialize(fileStream, data);
		fileStream.Close();
	}
	
	public void Load()
	{
		Load (currentFilePath);
	}

	public void Load(string filePath)
	{
		StartCoroutine (LoadFade (filePath));
	}

	IEnumerator LoadFade(string filePath)
	{
		isLoading = true;

		GameManager.SetLoadingGameState();

		//Fade out
		FadeScreenManager fadeScript = FadeScreenManager.Get();
		fadeScript.FadeOut ();
		yield return new WaitForSeconds(fadeScript.fadeLength);

		// A missing or unreadable save loads nothing and gives the game back.
		if (LoadSaveDataOnly (filePath)) {
			GameManager.SetPlayInGameState ();

			//Load Level
			Application.LoadLevel (SaveData.level);
			// Waits one frame so the loaded scene is in place before PostLoadUpdate runs.
			yield return null;

			data.PostLoadUpdate ();
		}



		fadeScript.FadeIn ();
		isLoading = false;

		// The game state goes back to Game whether or not the file loaded.
		GameManager.SetGameGameState ();
	}
	
	public void LoadLevel(string level)
	{
		StartCoroutine (LoadLevelFade (level));
	}
	
	IEnumerator LoadLevelFade(string level)
	{
		isLoading = true;

		GameManager.SetLoadingGameState();

		Debug.Log ("Start loadLevelFade " + level);
		//Fade out
		FadeScreenManager fadeScript = FadeScreenManager.Get();
		fadeScript.FadeOut ();
		yield return new WaitForSeconds(fadeScript.fadeLength);

		GameManager.SetPlayInGameState ();
		
		//Load Level
		Debug.Log ("Load loadLevelFade " + level);
		Application.LoadLevel(level);
		yield return null;

		Debug.Log ("FadeOut loadLevelFade " + level);
		fadeScript.FadeIn ();
		isLoading = false;

		// On the title scene the state is left alone, so the main menu that the title setup opens
		// keeps its Menu state.
		if (Application.loadedLevelName != "titleMenu")
			GameManager.SetGameGameState ();
	}

	public bool LoadSaveDataOnly(string filePath)
	{
		// Returns false when the file is missing or deserialization throws; the finally block
		// closes the stream in both the success and error cases.
		if (!File.Exists (filePath))
			return false;

		Stream fileStream = File.Open(filePath, FileMode.Open);
		if(fileStream !=null)
		{
			try
			{
				BinaryFormatter serializer = new BinaryFormatter();
				serializer.Binder = new VersionDeserializationBinder();
				data = serializer.Deserialize(fileStream) as SaveData;
				return true;
			}
			catch(System.Exception)
			{
				return false;
			}
			finally
			{
				fileStream.Close();
			}
		}

		return false;
	}

}
