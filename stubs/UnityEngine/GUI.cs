// Stand-in of the Unity engine's immediate-mode GUI, screen and input: widgets are recorded as text, clicks and keys come from the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleAndCrop = 1,
		ScaleToFit = 2
	}

	// Values follow the engine's documented key codes.
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Clear = 12,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		F1 = 282,
		F2 = 283,
		F3 = 284,
		F4 = 285,
		F5 = 286,
		F6 = 287,
		F7 = 288,
		F8 = 289,
		F9 = 290,
		F10 = 291,
		F11 = 292,
		F12 = 293,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle(GUIStyle other)
		{
			if (other == null)
				return;
			name = other.name;
			fontSize = other.fontSize;
			alignment = other.alignment;
			normal = new GUIStyleState();
			if (other.normal != null)
				normal.textColor = other.normal.textColor;
		}

		internal GUIStyle(string styleName)
		{
			name = styleName;
		}
	}

	// A skin asset; a blank one answers any style name with a style of its own.
	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle("label");
		public GUIStyle button = new GUIStyle("button");
		public GUIStyle toggle = new GUIStyle("toggle");
		public GUIStyle box = new GUIStyle("box");
		public GUIStyle[] customStyles;

		Dictionary<string, GUIStyle> named = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

		public GUISkin()
		{
			customStyles = new GUIStyle[8];
			for (int i = 0; i < customStyles.Length; i++)
				customStyles[i] = new GUIStyle("");
		}

		public GUIStyle GetStyle(string styleName)
		{
			if (styleName == null)
				styleName = "";
			switch (styleName.ToLowerInvariant())
			{
				case "label": return label;
				case "button": return button;
				case "toggle": return toggle;
				case "box": return box;
			}
			GUIStyle style;
			if (named.TryGetValue(styleName, out style))
				return style;
			// A custom style carrying that name answers before a new blank one is made.
			if (customStyles != null)
			{
				foreach (GUIStyle s in customStyles)
				{
					if (s != null && s.name != null && s.name.Length > 0 && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
						return s;
				}
			}
			style = new GUIStyle(styleName);
			named[styleName] = style;
			return style;
		}
	}

	public class Event
	{
		static readonly Event currentEvent = new Event();

		/// <summary>
		/// One shared instance that is never null in this stub, whereas Unity's Event.current is
		/// null outside OnGUI and stands for the event being processed.
		/// </summary>
		public static Event current
		{
			get { return currentEvent; }
		}

		int mouseButton;

		public int button
		{
			get { return mouseButton; }
			set { mouseButton = value; }
		}
	}

	public class GUI
	{
		enum Kind
		{
			Label,
			Button,
			Toggle,
			Texture
		}

		struct Entry
		{
			public Kind kind;
			public float x, y, width, height;
			public string text;
			public bool isTexture;
			public bool on;
		}

		static GUISkin defaultSkin = new GUISkin();
		static GUISkin currentSkin;
		static List<Entry> frame = new List<Entry>();
		static List<Entry> lastScreen = new List<Entry>();

		static bool clickQueued;
		static float queuedX, queuedY;
		static int queuedButton;
		static bool clickArmed;
		static float clickX, clickY;

		public static int depth;
		public static Color color = new Color(1f, 1f, 1f, 1f);
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static GUISkin skin
		{
			get
			{
				if (currentSkin == null)
					currentSkin = defaultSkin;
				return currentSkin;
			}
			set
			{
				currentSkin = value == null ? defaultSkin : value;
			}
		}

		// --- widgets ---

		public static void Label(Rect position, string text)
		{
			Record(Kind.Label, position, text, false, false);
		}

		/// <summary>
		/// The style argument is ignored in this stub; Unity draws the label with that style.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style)
		{
			Record(Kind.Label, position, text, false, false);
		}

		public static bool Button(Rect position, string text)
		{
			Record(Kind.Button, position, text, false, false);
			return TakeClick(position);
		}

		public static bool Button(Rect position, Texture image)
		{
			Record(Kind.Button, position, TextureName(image), true, false);
			return TakeClick(position);
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			Record(Kind.Toggle, position, text, false, value);
			return TakeClick(position) ? !value : value;
		}

		/// <summary>
		/// The style argument is ignored here; Unity draws the toggle with it.
		/// </summary>
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
		{
			Record(Kind.Toggle, position, text, false, value);
			return TakeClick(position) ? !value : value;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			Record(Kind.Texture, position, TextureName(image), true, false);
		}

		/// <summary>
		/// scaleMode is ignored in this stub; Unity uses it to fit the image into the rectangle.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			Record(Kind.Texture, position, TextureName(image), true, false);
		}

		// --- host side ---

		// Arms a click at a GUI point (y down) for the next frame; the mouse moves there too.
		internal static void QueueClick(float x, float y, int button)
		{
			clickQueued = true;
			queuedX = x;
			queuedY = y;
			queuedButton = button;
			Input.SetMousePosition(new Vector3(x, Screen.height - y, 0f));
		}

		internal static void BeginFrame()
		{
			color = new Color(1f, 1f, 1f, 1f);
			matrix = Matrix4x4.identity;
			depth = 0;
			frame.Clear();
			clickArmed = false;
			Event.current.button = 0;
			if (clickQueued)
			{
				clickArmed = true;
				clickX = queuedX;
				clickY = queuedY;
				Event.current.button = queuedButton;
				clickQueued = false;
			}
		}

		internal static void EndFrame()
		{
			lastScreen = new List<Entry>(frame);
			frame.Clear();
			clickArmed = false;
		}

		internal static void ResetState()
		{
			defaultSkin = new GUISkin();
			currentSkin = null;
			depth = 0;
			color = new Color(1f, 1f, 1f, 1f);
			matrix = Matrix4x4.identity;
			frame.Clear();
			lastScreen = new List<Entry>();
			clickQueued = false;
			clickArmed = false;
			Event.current.button = 0;
			Screen.ResetState();
		}

		// The last finished frame, one line a widget; repeats of the same widget in a row once.
		internal static string ScreenText()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < lastScreen.Count; i++)
			{
				Entry e = lastScreen[i];
				// An outlined label is drawn several times at small offsets, then in place: keep the last.
				if (i + 1 < lastScreen.Count && SameWidget(e, lastScreen[i + 1]))
					continue;
				if (e.kind == Kind.Label && string.IsNullOrEmpty(e.text))
					continue;
				if (sb.Length > 0)
					sb.Append('\n');
				sb.Append(e.kind.ToString());
				if (e.kind == Kind.Toggle)
					sb.Append(e.on ? " on" : " off");
				sb.Append(" (").Append(Num(e.x)).Append(", ").Append(Num(e.y)).Append(", ")
					.Append(Num(e.width)).Append(", ").Append(Num(e.height)).Append(") ");
				if (e.isTexture)
					sb.Append(e.text);
				else
					sb.Append('"').Append(Escape(e.text)).Append('"');
			}
			return sb.ToString();
		}

		// --- inside ---

		static void Record(Kind kind, Rect r, string text, bool isTexture, bool on)
		{
			// The rectangle is stored as passed, without GUI.matrix, GUI.color or GUI.depth, which
			// Unity applies when drawing.
			Entry e = new Entry();
			e.kind = kind;
			e.x = r.x;
			e.y = r.y;
			e.width = r.width;
			e.height = r.height;
			e.text = text == null ? "" : text;
			e.isTexture = isTexture;
			e.on = on;
			frame.Add(e);
		}

		static bool TakeClick(Rect r)
		{
			if (!clickArmed)
				return false;
			if (clickX >= r.x && clickX < r.x + r.width && clickY >= r.y && clickY < r.y + r.height)
			{
				clickArmed = false;
				return true;
			}
			return false;
		}

		static string TextureName(Texture image)
		{
			if (image == null)
				return "null";
			string n = image.name;
			return string.IsNullOrEmpty(n) ? "unnamed" : n;
		}

		static bool SameWidget(Entry a, Entry b)
		{
			// Only copies within a couple of pixels of each other are one widget.
			return a.kind == b.kind && a.isTexture == b.isTexture && a.on == b.on && a.text == b.text
				&& Math.Abs(a.x - b.x) <= 2f && Math.Abs(a.y - b.y) <= 2f;
		}

		static string Num(float v)
		{
			return Math.Round((double)v, 1).ToString(CultureInfo.InvariantCulture);
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n");
		}
	}

	public class GUIUtility
	{
		// Turns everything drawn afterwards by angle degrees around a GUI point.
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Matrix4x4 rotation = Matrix4x4.TRS(new Vector3(pivotPoint.x, pivotPoint.y, 0f), Quaternion.Euler(0f, 0f, angle), new Vector3(1f, 1f, 1f))
				* Matrix4x4.TRS(new Vector3(-pivotPoint.x, -pivotPoint.y, 0f), Quaternion.Euler(0f, 0f, 0f), new Vector3(1f, 1f, 1f));
			GUI.matrix = rotation * GUI.matrix;
		}
	}

	public class Screen
	{
		/// <summary>
		/// The screen size is fixed at 1280 by 720 here, while Unity reports the actual window or
		/// display size.
		/// </summary>
		const int screenWidth = 1280;
		const int screenHeight = 720;

		public static bool lockCursor;
		public static bool showCursor = true;

		public static int width
		{
			get { return screenWidth; }
		}

		public static int height
		{
			get { return screenHeight; }
		}

		internal static void ResetState()
		{
			lockCursor = false;
			showCursor = true;
		}
	}

	public class Input
	{
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static HashSet<string> buttonsHeld = new HashSet<string>();
		static HashSet<string> buttonsDown = new HashSet<string>();
		static HashSet<string> buttonsUp = new HashSet<string>();
		static HashSet<int> mouseHeld = new HashSet<int>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static Vector3 mouse;

		// --- what the game reads ---

		public static Vector3 mousePosition
		{
			get { return mouse; }
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool GetButton(string buttonName)
		{
			return buttonName != null && buttonsHeld.Contains(buttonName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return buttonName != null && buttonsDown.Contains(buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return buttonName != null && buttonsUp.Contains(buttonName);
		}

		public static float GetAxis(string axisName)
		{
			float v;
			if (axisName != null && axes.TryGetValue(axisName, out v))
				return v;
			return 0f;
		}

		public static float GetAxisRaw(string axisName)
		{
			// This gives the same value as GetAxis, whereas Unity's GetAxisRaw returns the input
			// without the smoothing that GetAxis applies.
			return GetAxis(axisName);
		}

		public static bool GetMouseButton(int button)
		{
			return mouseHeld.Contains(button);
		}

		// --- host side ---

		// The key is down (and held) during the next frame only.
		internal static void PressKey(KeyCode key)
		{
			keysDown.Add(key);
		}

		internal static void SetButton(string buttonName, bool held)
		{
			if (buttonName == null)
				return;
			if (held)
			{
				if (buttonsHeld.Add(buttonName))
					buttonsDown.Add(buttonName);
			}
			else if (buttonsHeld.Remove(buttonName))
				buttonsUp.Add(buttonName);
		}

		internal static void SetAxis(string axisName, float value)
		{
			if (axisName != null)
				axes[axisName] = value;
		}

		internal static void SetMouseButton(int button, bool held)
		{
			if (held)
				mouseHeld.Add(button);
			else
				mouseHeld.Remove(button);
		}

		internal static void SetMousePosition(Vector3 position)
		{
			mouse = position;
		}

		// End of every frame: the one-frame downs and ups are spent.
		internal static void EndFrame()
		{
			keysDown.Clear();
			buttonsDown.Clear();
			buttonsUp.Clear();
		}

		internal static void ResetState()
		{
			keysDown.Clear();
			buttonsHeld.Clear();
			buttonsDown.Clear();
			buttonsUp.Clear();
			mouseHeld.Clear();
			axes.Clear();
			mouse = new Vector3(0f, 0f, 0f);
		}
	}
}
