using UnityEngine;

/// <summary>
/// Plays one dialog at a time: puts the game in the dialog state, shows the line, moves on with
/// Fire1 or a click on the text box, waits for a choice on lines with answers, and at the end
/// records the dialog in SaveData.dialogs, adds its story keys, returns to play and hands the
/// dialog to the callback. Speakers and texts are keys of Resources "Texts/dialogsLocalization".
/// </summary>
public class DialogPlayer : MonoBehaviour
{
	// Played by Play() with no key (set by a prefab, e.g. reno's first speech).
	public string dialogKey = string.Empty;

	// Answered by GetDialog() when nothing plays, so callers can always ask for answers.
	static readonly Dialog noDialog = new Dialog();

	static Localization texts;

	Dialog dialog;
	System.Action<Dialog> callback;

	// Frame the dialog started on: the Fire1 press that started it (e.g. the hero's action
	// button) must not also skip its first line.
	int startFrame = -1;
	// True from a Fire1 press until the frame after its release: a click on the text box then
	// belongs to that press (a mouse click is seen both as Fire1 and as a click on the box)
	// and does not move on a second time.
	bool fireHeld;
	// Set when Fire1 passed the last line during Update; the end is applied in LateUpdate so
	// that a script reading the same Fire1 press later in this frame still sees the dialog
	// state and does not start the dialog again.
	bool finishing;

	/// <summary>
	/// Plays the dialog named by dialogKey.
	/// </summary>
	public void Play()
	{
		Play(dialogKey, false);
	}

	public void Play(string key)
	{
		Play(key, false);
	}

	/// <summary>
	/// Plays the dialog with this key; pause stops time (timeScale 0) while it shows. Ignored
	/// while a dialog plays; an empty or unknown key plays nothing.
	/// </summary>
	public void Play(string key, bool pause)
	{
		if (dialog != null)
			return;

		if (string.IsNullOrEmpty(key))
		{
			Debug.Log("DialogPlayer on " + name + ": no dialog key, nothing played");
			return;
		}

		Dialog found = Dialog.Get(key);
		if (found == null)
		{
			Debug.Log("DialogPlayer on " + name + ": unknown dialog " + key + ", nothing played");
			return;
		}

		Debug.Log("DialogPlayer plays " + key);
		dialog = found;
		startFrame = Time.frameCount;
		fireHeld = Input.GetButtonDown("Fire1") || Input.GetButton("Fire1");
		finishing = false;
		GameManager.SetDialogInGameState(pause);

		if (dialog.IsOver())
			Finish();
	}

	/// <summary>
	/// The dialog being played, or an empty dialog (no line, no answer) when none plays.
	/// </summary>
	public Dialog GetDialog()
	{
		return dialog ?? noDialog;
	}

	public bool IsPlaying()
	{
		return dialog != null;
	}

	/// <summary>
	/// The function called with each dialog this player finishes; replaces the previous one.
	/// </summary>
	public void SetCallback(System.Action<Dialog> f)
	{
		callback = f;
	}

	/// <summary>
	/// Moves to the next line, as Fire1 does. Does nothing while the line waits for an answer.
	/// </summary>
	public void Next()
	{
		if (dialog == null || finishing || dialog.GetAnswersCount() > 0)
			return;
		if (!dialog.Next())
			Finish();
	}

	/// <summary>
	/// Chooses an answer of the line shown: adds its story key and moves on.
	/// </summary>
	public void Answer(int index)
	{
		if (dialog == null || finishing)
			return;
		Dialog.DialogAnswer answer = dialog.GetAnswer(index);
		if (answer == null)
			return;

		AddStory(answer.story);
		if (!dialog.Next())
			Finish();
	}

	/// <summary>
	/// The text of a localization key of the dialog data, in the language chosen now.
	/// </summary>
	public static string Localize(string key)
	{
		if (texts == null)
		{
			texts = new Localization();
			TextAsset asset = Resources.Load("Texts/dialogsLocalization") as TextAsset;
			if (asset != null)
				texts.LoadFromString(asset.text);
			else
				Debug.Log("DialogPlayer: no Texts/dialogsLocalization, keys are shown");
		}
		return texts.GetLine(key);
	}

	static void AddStory(string key)
	{
		if (!string.IsNullOrEmpty(key) && !SaveData.story.ContainsKey(key))
			SaveData.story.Add(key, string.Empty);
	}

	void Finish()
	{
		// Cleared first, so the callback may start another dialog.
		Dialog done = dialog;
		dialog = null;
		finishing = false;

		SaveData.dialogs[done.GetKey()] = "played";
		foreach (string key in done.GetStoryKeys())
			AddStory(key);
		GameManager.SetPlayInGameState();

		if (callback != null)
		{
			// A callback whose owner has been destroyed (e.g. the tutorial's manager after its
			// level was left) is dropped instead of being called on a dead object.
			UnityEngine.Object owner = callback.Target as UnityEngine.Object;
			if (callback.Target is UnityEngine.Object && owner == null)
				callback = null;
			else
				callback(done);
		}
	}

	// Menus and loading screens cover the dialog: it is neither shown nor advanced then.
	bool Shown()
	{
		return GameManager.GetGameState() == GameManager.GameState.Game;
	}

	void Update()
	{
		if (dialog == null || finishing)
			return;

		bool pressed = Input.GetButtonDown("Fire1");
		if (pressed)
			fireHeld = true;
		else if (!Input.GetButton("Fire1") && !Input.GetButtonUp("Fire1"))
			fireHeld = false;

		if (!pressed || Time.frameCount == startFrame || !Shown() || dialog.GetAnswersCount() > 0)
			return;

		if (!dialog.Next())
			finishing = true;
	}

	void LateUpdate()
	{
		if (finishing)
			Finish();
	}

	void OnGUI()
	{
		if (dialog == null || finishing || !Shown())
			return;

		GameObject master = GameObject.FindGameObjectWithTag("MasterManager");
		if (master)
		{
			MasterManager masterManager = master.GetComponent<MasterManager>();
			if (masterManager && masterManager.skin)
				GUI.skin = masterManager.skin;
		}
		// Over the HUD (10), under the cursor (6) and the fade (5); lower depths draw on top.
		GUI.depth = 7;
		GUI.skin.label.alignment = TextAnchor.UpperLeft;

		float w = Screen.width;
		float h = Screen.height;
		Rect box = new Rect(0.1f * w, 0.72f * h, 0.8f * w, 0.24f * h);
		float margin = 0.015f * w;
		int answers = dialog.GetAnswersCount();

		// The box is a button: a click on it moves on, except on a line waiting for an answer.
		if (GUI.Button(box, string.Empty) && answers == 0 && Time.frameCount != startFrame)
		{
			if (fireHeld)
				fireHeld = false;
			else
				Next();
			if (dialog == null)
				return;
		}

		Utils.OutlinedLabel(new Rect(box.x + margin, box.y + margin, box.width - 2f * margin, 0.05f * h),
			Localize(dialog.GetSpeaker()));
		Utils.OutlinedLabel(new Rect(box.x + margin, box.y + margin + 0.055f * h, box.width - 2f * margin, box.height - 2f * margin - 0.055f * h),
			Localize(dialog.GetText()));

		// Answers stand in a column above the box, the first one highest.
		float answerHeight = 0.06f * h;
		float answerGap = 0.01f * h;
		int chosen = -1;
		for (int i = 0; i < answers; i++)
		{
			Rect r = new Rect(0.25f * w, box.y - (answers - i) * (answerHeight + answerGap), 0.5f * w, answerHeight);
			if (GUI.Button(r, Localize(dialog.GetAnswer(i).text)) && chosen < 0)
				chosen = i;
		}
		// Applied once every answer is drawn, so this frame still shows the whole choice.
		if (chosen >= 0)
			Answer(chosen);
	}
}
