/*
 * Draws the full-screen splash, the title and three buttons on every GUI pass. Each language
 * button stores the Language preference (1 for English, 0 for French), saves it and loads the next
 * scene in build order; the third button quits.
 */
using UnityEngine;

public class TitleMenuManager : MonoBehaviour {
	public Texture2D splash;
	public GUISkin skin;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnGUI(){
		GUI.skin = skin;

		GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), splash, ScaleMode.StretchToFill);

		GUI.Label (new Rect (Screen.width/8, Screen.height/8, Screen.width/2, Screen.height/3), "World of Thieves", skin.customStyles [1]);

		// Buttons are 200×50, centered horizontally and stacked 100 pixels apart, starting at the
		// middle of the screen.
		if (GUI.Button (new Rect (Screen.width/2-100, Screen.height/2, 200, 50), "Play (EN)")) {
			PlayerPrefs.SetInt("Language", 1);
			PlayerPrefs.Save();
			Application.LoadLevel(Application.loadedLevel+1);
		}
		if (GUI.Button (new Rect (Screen.width/2-100, Screen.height/2+100, 200, 50), "Jouer (FR)")) {
			PlayerPrefs.SetInt("Language", 0);
			PlayerPrefs.Save();
			Application.LoadLevel(Application.loadedLevel+1);
		}
		if (GUI.Button (new Rect (Screen.width/2-100, Screen.height/2+200, 200, 50), "Quit")) {
			Application.Quit();
		}
	}
}
