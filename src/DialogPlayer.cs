using UnityEngine;

/// <summary>
/// Plays one dialog at a time, across players (one asked while another shows waits its turn):
/// puts the game in the dialog state, shows the line, moves on with Fire1 or a click on the text
/// box, waits for a choice on lines with answers, and at the end records the dialog in
/// SaveData.dialogs, adds its story key, returns to play once none waits and hands the dialog to
/// the callback. Speakers and texts are keys of Resources "Texts/dialogsLocalization".
/// </summary>
public class DialogPlayer : MonoBehaviour
{
	// Played by Play() with no key (set by a prefab, e.g. reno's first speech).
	public string dialogKey = string.Empty;

	// Answered by GetDialog() when nothing plays, so callers can always ask for answers.
	static readonly Dialog noDialog = new Dialog();

	static Localization texts;

	// A dialog asked while another shows, with the player and pause it was asked with.
	class Asked
	{
		public DialogPlayer player;
		public Dialog dialog;
		public bool pause;
	}

	// The player whose dialog shows, and the dialogs waiting for it to end, first asked first.
	static DialogPlayer showing;
	static readonly System.Collections.Generic.List<Asked> waiting = new System.Collections.Generic.List<Asked>();

	Dialog dialog;
	System.Action<Dialog> callback;

	// Frame the dialog started on: the Fire1 press that started it (e.g. the hero's action
	// button) must not also skip its first line.
	int startFrame = -1;
	// True from a Fire1 press until the frame after its release: a click on the text box then
	// belongs to that press (a mouse click is seen both as Fire1 and as a click on the box)
	// and does not move on a second time.
	bool fireHeld;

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
	/// Plays the dialog with this key; pause stops time (timeScale 0) while it shows. While a
	/// dialog shows, it waits until the ones before it end, unless it already shows or waits;
	/// an empty or unknown key plays nothing.
	/// </summary>
	public void Play(string key, bool pause)
	{
		// Players destroyed with their level take their waiting dialogs with them. A dialog asked
		// again on every frame while it shows or waits is turned away before its data is read.
		waiting.RemoveAll(a => a.player == null);
		bool busy = showing != null && showing.dialog != null;
		if (busy && (showing.dialog.key == key || waiting.Exists(a => a.dialog.key == key)))
			return;

		Dialog asked = Dialog.Get(key);
		if (asked == null)
		{
			Debug.Log("DialogPlayer on " + name + ": no dialog \"" + key + "\", nothing played");
			return;
		}

		if (busy)
			waiting.Add(new Asked { player = this, dialog = asked, pause = pause });
		else
			Show(asked, pause);
	}

	void Show(Dialog asked, bool pause)
	{
		showing = this;
		dialog = asked;
		Debug.Log("DialogPlayer plays " + dialog.key);
		startFrame = Time.frameCount;
		fireHeld = Input.GetButton("Fire1");
		GameManager.SetDialogInGameState(pause);
	}

	/// <summary>
	/// The dialog being played, or an empty dialog (no line, no answer) when none plays.
	/// </summary>
	public Dialog GetDialog()
	{
		return dialog ?? noDialog;
	}

	/// <summary>
	/// The function called with each dialog this player finishes; replaces the previous one.
	/// </summary>
	public void SetCallback(System.Action<Dialog> f)
	{
		callback = f;
	}

	// Moves to the next line; after the last one, ends the dialog.
	void Next()
	{
		dialog.current++;
		if (dialog.current < dialog.lines.Count)
			return;

		// Cleared first, so the callback may start another dialog.
		Dialog done = dialog;
		dialog = null;

		SaveData.dialogs[done.key] = "played";
		AddStory(done.story);
		// The game returns to play once no dialog waits.
		waiting.RemoveAll(a => a.player == null);
		if (waiting.Count > 0)
		{
			Asked next = waiting[0];
			waiting.RemoveAt(0);
			next.player.Show(next.dialog, next.pause);
		}
		else
			GameManager.SetPlayInGameState();
		if (callback != null)
			callback(done);
	}

	static string Localize(string key)
	{
		if (texts == null)
		{
			texts = new Localization();
			texts.LoadFromString(((TextAsset)Resources.Load("Texts/dialogsLocalization")).text);
		}
		return texts.GetLine(key);
	}

	static void AddStory(string key)
	{
		if (key != string.Empty && !SaveData.story.ContainsKey(key))
			SaveData.story.Add(key, string.Empty);
	}

	// Menus and loading screens cover the dialog: it is neither shown nor advanced then.
	bool Shown()
	{
		return GameManager.GetGameState() == GameManager.GameState.Game;
	}

	// Fire1 moves on here, after every Update: a script reading the same press later in the
	// frame (the hero's action button) still sees the dialog state and does not start it again.
	void LateUpdate()
	{
		if (dialog == null)
			return;

		bool pressed = Input.GetButtonDown("Fire1");
		if (pressed)
			fireHeld = true;
		else if (!Input.GetButton("Fire1") && !Input.GetButtonUp("Fire1"))
			fireHeld = false;

		if (pressed && Time.frameCount != startFrame && Shown() && dialog.GetAnswersCount() == 0)
			Next();
	}

	void OnGUI()
	{
		if (dialog == null || !Shown())
			return;

		MasterManager masterManager = MasterManager.Get();
		if (masterManager.skin)
			GUI.skin = masterManager.skin;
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

		Dialog.DialogLine line = dialog.lines[dialog.current];
		Utils.OutlinedLabel(new Rect(box.x + margin, box.y + margin, box.width - 2f * margin, 0.05f * h),
			Localize(line.speaker));
		Utils.OutlinedLabel(new Rect(box.x + margin, box.y + margin + 0.055f * h, box.width - 2f * margin, box.height - 2f * margin - 0.055f * h),
			Localize(line.text));

		// Answers stand in a column above the box, the first one highest.
		float answerHeight = 0.06f * h;
		float answerGap = 0.01f * h;
		for (int i = 0; i < answers; i++)
		{
			Rect r = new Rect(0.25f * w, box.y - (answers - i) * (answerHeight + answerGap), 0.5f * w, answerHeight);
			if (GUI.Button(r, Localize(line.answers[i].text)))
			{
				// The chosen answer adds its story key and moves on.
				AddStory(line.answers[i].story);
				Next();
				return;
			}
		}
	}
}
