/*
 * Draws the text layer of the HUD: short-lived notifications, a hint that stays until cleared, and
 * two popups for the current location and map point that fade in and out. Other code pushes
 * strings through AddNotif, SetHint, SetLocation and SetMapPoint. OnGUI rebuilds the displayed
 * text every pass from timestamps compared with Time.time. Start and every level load call
 * ClearAll to empty the list and reset both popups.
 */
using UnityEngine;
using System.Collections.Generic;

//Popups
//HINT
//Localisation = nom de la zone où vous níêtes
//MapPoint = nom du lieu où vous êtes
//Notifications

public class NotificationManager : MonoBehaviour
{
	private class Notif
	{
		public float time;
		public string notif;
		
		public Notif(string n, float t)
		{
			time = t;
			notif = n;
		}
	}
	
	/// <summary>
	/// Static, so it is shared by every instance; entries are removed only by ClearAll, and OnGUI
	/// skips those older than delay.
	/// </summary>
	private static List<Notif> notifications = new List<Notif>();
	private float locationTime;
	private float mapPointTime;
	
	private string currentZone;
	private string lastCurrentZone;
	
	public GUISkin skin;
	public Texture2D backgroundTex;

	private string hint = "";
	private string location = "";
	private string mapPoint = "";

	/// <summary>
	/// Seconds that each notification stays visible after AddNotif.
	/// </summary>
	private float delay = 4.0f;
	
	//Singleton
	public static NotificationManager Get()
	{
		GameObject go = GameObject.FindGameObjectWithTag ("NotificationManager");
		if (go == null)
			go = (GameObject)Instantiate (Resources.Load ("Prefabs/Utils/Managers/notificationManager"));
		
		return go.GetComponent<NotificationManager> ();
	}
	
	void Start()
	{
		notifications = new List<Notif>();
		ClearAll ();
	}

	public void ClearAll()
	{
		notifications.Clear ();
		this.hint = "";
		this.location = "";
		this.mapPoint = "";
		locationTime = 0.0f;
		mapPointTime = 0.0f;
	}
	//Notifications
	//---------------------------------
	//Ajouter une notification à la liste
	public void AddNotif(string notif)
	{
		notifications.Add (new Notif(notif, Time.time));
	}
	
	//Hint
	//---------------------------------
	public void SetHint(string h)
	{
		this.hint = h;
	}
	
	public void ClearHint()
	{
		this.hint="";
	}
	
	//PopUp Location : Ghast, Aquitaine ..
	//---------------------------------
	public void SetLocation(string l)
	{
		// The timer restarts only when the name changes, so calling this every frame with the same
		// place does not replay the popup.
		if (location != l)
		{
			location = l;
			locationTime = Time.time;
		}
	}
	
	//PopUp Map Point : Ghast ,Lierre ..
	//---------------------------------
	public void SetMapPoint(string l)
	{
		if (mapPoint != l)
		{
			mapPoint = l;
			// Uses the same rule as SetLocation: the timer restarts only when the name changes.
			mapPointTime = Time.time;
		}
	}

	void OnGUI()
	{
		int w = Screen.width;
		int h = Screen.height;

		GUI.skin = skin;
		GUI.depth = 15;
		
		float factor = (float)Screen.height / 1280.0f;
		skin.button.fontSize = (int)(32.0f * factor);
		skin.toggle.fontSize = (int)(32.0f * factor);
		skin.label.fontSize = (int)(32.0f * factor);
			
		string notif = "";
		foreach(Notif n in notifications)
		{
			// A notification added at 10 s is shown until 14 s.
			if (Time.time < n.time+delay)
					notif += n.notif + "\n";
		}

		// The unread-mission line is added after the timed notifications for as long as the hero
		// has one.
		if (SaveData.hero.HasUnreadMission())
			notif += MasterManager.Get().globalLocalization.GetLine("newMission");
		
		skin.label.alignment = TextAnchor.LowerLeft;
			Utils.OutlinedLabel (new Rect(0.01f * w, 0.0f, 0.25f * w, h - 0.15f * w), notif);
		skin.label.alignment = TextAnchor.UpperLeft;

		skin.label.fontSize = (int)(24.0f * factor);
		if (hint != "")
			Utils.OutlinedLabel (new Rect (0.01f * w, 0.08f * w, 0.25f * w, 0.1f * w), hint);
		skin.label.fontSize = (int)(32.0f * factor);

		skin.label.alignment = TextAnchor.UpperCenter;
		
		// Alpha follows t = elapsed / 2: it fades in over the first 2 s, stays full until 8 s,
		// then fades out as 5 - t, so at 9 s t is 4.5 and alpha is 0.5. The earlier color is saved
		// and restored so other labels keep it.
		if (Time.time < locationTime+10.0f)
		{
			Color color = GUI.skin.label.normal.textColor;
			float t = (Time.time - locationTime) / 2.0f; // 10 secondes apparition normal
			if(t < 1)
				GUI.skin.label.normal.textColor = new Color(1.0f,1.0f,1.0f,t);
			else if(t > 4.0f)
				GUI.skin.label.normal.textColor = new Color(1.0f,1.0f,1.0f,5.0f-t);
			else
				GUI.skin.label.normal.textColor = new Color(1.0f,1.0f,1.0f,1.0f);
			Utils.OutlinedLabel (new Rect (0.0f, 0.02f*w, w, h), location);
			
			GUI.skin.label.normal.textColor = color;
		}
		
		
		if (Time.time < mapPointTime+10.0f)
		{
			Color color = GUI.skin.label.normal.textColor;
			float t = (Time.time - mapPointTime) / 2.0f;
			if(t < 1)
				GUI.skin.label.normal.textColor = new Color(1.0f,1.0f,1.0f,t);
			else if(t > 4.0f)
				GUI.skin.label.normal.textColor = new Color(1.0f,1.0f,1.0f,5.0f-t);
			else
				GUI.skin.label.normal.textColor = new Color(1.0f,1.0f,1.0f,1.0f);
			// The map point is drawn below the location line on the same fade curve.
			Utils.OutlinedLabel (new Rect (0.0f, 0.03f*w + 0.05f * h, w, h), mapPoint);
			GUI.skin.label.normal.textColor = color;
		}



		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		
	}
	
	//Clear HUD at load level
	//---------------------------------
	void OnLevelWasLoaded(int level)
	{
		ClearAll();
	}

}
