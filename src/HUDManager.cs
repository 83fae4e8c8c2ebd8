/*
 * Draws the in-game HUD, the radial weapon-selection menu and the tabbed link menu (missions,
 * inventory, map) each frame with Unity's immediate-mode GUI. OnGUI reads the player's
 * MainCharacterControl, SaveData and GameManager's in-game state. It draws the HUD unless a
 * cutscene is playing, then adds the weapon or link overlay for the matching state. Update eases a
 * displayed money value toward the saved amount, and OnGUI prints it. Most positions are fractions
 * of screen width passed through the DrawTexture helpers, while DisplayMap projects world objects
 * through the map camera onto its render texture.
 */
using UnityEngine;

public class HUDManager : MonoBehaviour
{
	public GUISkin	skin;
	/// <summary>
	/// Set by Start and left null when no object tagged "Player" exists; OnGUI draws nothing until
	/// a player has been found.
	/// </summary>
	private MainCharacterControl	playerScript;

	public Texture2D	linkBackground;

	public Texture2D	lifeTex;
	public Texture2D	forceTex;

	public Texture2D	backgroundTex;

	public Texture2D	barBackgroundTex;
	public Texture2D	selectedBackgroundTex;

	public Texture2D	avatarCircle;
	public Texture2D	moneyCircle;
	public Texture2D	primaryCircle;
	public Texture2D	secondaryCircle;

	public Texture2D	avatarIcon;
	public Texture2D	moneyIcon;
	public Texture2D	swordIcon;
	public Texture2D	stoneIcon;
	public Texture2D	arrowIcon;
	public Texture2D	boIcon;
	public Texture2D	actionIcon;
	public Texture2D	grapleIcon;
	public Texture2D	validIcon;

	public Texture2D	mapAvatarIcon;
	public Texture2D	mapGuardIcon;
	public Texture2D	mapNPCIcon;
	public Texture2D	mapAnimalIcon;
	public Texture2D	mapPointIcon;
	public Texture2D	mapActionIcon;

	public GameObject	clickSound;

	public Texture2D	lmbIcon;
	public Texture2D	rmbIcon;

	private GameObject	player;

	/// <summary>
	/// Screen size in pixels, refreshed at the top of each OnGUI; the drawing helpers multiply by
	/// w.
	/// </summary>
	private float		w;
	private float		h;

	/// <summary>
	/// Kept as a float so Update can step it by 0.5 per frame; only its integer part is shown.
	/// </summary>
	private float		currentMoneyDisplay;

	/// <summary>
	/// Also resets the link menu to tab 0, the missions tab, so the chosen mission is what the menu
	/// shows.
	/// </summary>
	public void SetCurrentMission(int m)
	{
		SaveData.menu.linkCurrentMission = m;
		SaveData.menu.linkCurrentMenu = 0;
	}

	/// <summary>
	/// Runs from Unity and again from OnGUI while no player is known, clearing playerScript each
	/// time. The money display starts at the saved amount, so there is no count-up on load.
	/// </summary>
	void	Start ()
	{ 
		playerScript = null;
		player = GameObject.FindGameObjectWithTag("Player");
		if (player)
		{
			playerScript = player.GetComponent<MainCharacterControl>();
		}
		currentMoneyDisplay = SaveData.hero.money;
	}

	/// <summary>
	/// Returns the HUDManager on the object tagged "HUDManager", creating one from the Resources
	/// prefab when none is found.
	/// </summary>
	public static HUDManager Get()
	{
		GameObject	obj = GameObject.FindGameObjectWithTag("HUDManager");
		if (obj == null)
		{
			obj = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/Managers/hudManager"));
		}
		return obj.GetComponent<HUDManager>();
	}

	/// <summary>
	/// Every value, including y and height, is multiplied by screen width, so shapes keep their
	/// proportions on any aspect ratio. For example, on a 1920-wide screen y = 0.01 becomes 19.2
	/// px.
	/// </summary>
	void	DrawTexture(float x, float y, float w_, float h_, Texture2D tex)
	{
		GUI.DrawTexture(new Rect((x * w), y * w, (w_ * w), (h_ * w)), tex);
	}

	/// <summary>
	/// Draws a square of side 2r centred on (x, y), all as width fractions. For example, with w =
	/// 1000, x = 0.04 and r = 0.025, the rect spans 15 to 65 px.
	/// </summary>
	void	DrawTextureCenter(float x, float y, float r, Texture2D tex)
	{
		GUI.DrawTexture(new Rect((x - r) * w, (y - r) * w, (r * 2f) * w, (r * 2f) * w), tex);
	}

	/// <summary>
	/// Same as DrawTextureCenter but in pixels, used for the bottom-anchored panels whose y depends
	/// on h.
	/// </summary>
	void	DrawTextureCenterAbsolute(float x, float y, float r, Texture2D tex)
	{
		GUI.DrawTexture(new Rect(x - r, y - r, r * 2f, r * 2f), tex);
	}
	
	/// <summary>
	/// icon packs the centre in x,y and the radius in z. Only arrows print an ammo count into text.
	/// Items not listed here, such as None, draw nothing.
	/// </summary>
	void	DrawItem(ItemName item, Vector3 icon, Rect text)
	{
		if (item == ItemName.Bo)
		{
			DrawTextureCenter(icon.x, icon.y, icon.z, boIcon);
		}
		if (item == ItemName.Arrow)
		{
			DrawTextureCenter(icon.x, icon.y, icon.z, arrowIcon);
			GUI.Label(text, "" + SaveData.hero.items[(int)ItemName.Arrow].ammo);
		}
		if (item == ItemName.Stones)
		{
			DrawTextureCenter(icon.x, icon.y, icon.z, stoneIcon);
		}
		if (item == ItemName.Grapple)
		{
			DrawTextureCenter(icon.x, icon.y, icon.z, grapleIcon);
		}
	}

	/// <summary>
	/// The test uses the truncated value, so stepping stops once the integer part matches. From 10
	/// toward 12 it goes 10.5, 11, 11.5, 12 and stops. From 12 down to 10 it stops at 10.5, which
	/// displays as 10.
	/// </summary>
	void	Update()
	{
		if ((int)currentMoneyDisplay < SaveData.hero.money)
		{
			currentMoneyDisplay += 0.5f;
		}
		else if ((int)currentMoneyDisplay > SaveData.hero.money)
		{
			currentMoneyDisplay -= 0.5f;
		}
	}

	void	OnGUI()
	{
		// The player may appear after this object, so Start is retried and drawing is skipped
		// until a player exists.
		if (player == null)
		{
			Start();
			if (player == null)
				return ;
		}
		w = Screen.width;
		h = Screen.height;

		GUI.skin = skin;
		GUI.depth = 10;

		// Fonts are scaled against a 1280-pixel screen height; on a 720-high screen a 32 size
		// becomes (int)(32 * 0.5625) = 18.
		float		sizeFactor = Screen.height / 1280f;
		// Sizes and alignments are written into the shared skin's label style, so each section
		// sets them before drawing and the order of these assignments matters.
		skin.label.fontSize = (int)(32 * sizeFactor);

		float	lifeNb = playerScript.GetLife();
		float	lifeMax = playerScript.GetLifeMax();
		float	climbNb = playerScript.GetClimbForce();
		float	climbMax = playerScript.GetClimbForceMax();

		Localization	local = MasterManager.Get().globalLocalization;

		if (GameManager.GetInGameState() != GameManager.InGameState.Cutscene)
		{
			DrawTexture(0.01f, 0.01f, 0.2f, 0.06f, backgroundTex);
			DrawTextureCenter(0.04f, 0.04f, 0.025f, avatarCircle);
			DrawTextureCenter(0.04f, 0.04f, 0.025f, avatarIcon);
			// One segment per whole point of lifeMax; segments at or beyond the whole part of
			// lifeNb use the empty texture. For example, life 2.5 of 5 fills segments 0 and 1 and
			// leaves 2 to 4 empty.
			for (int i = 0; i < (int)lifeMax; i++)
			{
				if (i >= (int)lifeNb)
				{
					DrawTexture(0.07f + i * 0.025f, 0.025f, 0.02f, 0.006f, barBackgroundTex);
				}
				else
				{
					DrawTexture(0.07f + i * 0.025f, 0.025f, 0.02f, 0.006f, lifeTex);
				}
			}
			DrawTexture(0.85f, 0.01f, 0.14f, 0.06f, backgroundTex);
			DrawTextureCenter(0.9f, 0.039f, 0.025f, primaryCircle);
			skin.label.alignment = TextAnchor.MiddleRight;
			skin.label.fontSize = (int)(28 * sizeFactor);

			// When the player has a context action, the primary slot shows the action icon with a
			// localized verb to its left, defaulting to "use" for actions not listed; otherwise it
			// shows the primary item.
			Action a = player.GetComponent<MainCharacterControl>().action;
			if (a != Action.None)
			{
				string lk = local.GetLine("use");
				if (a == Action.OpenChest || a == Action.OpenDoor)
					lk = local.GetLine("open");
				if (a == Action.OpenSwitch)
					lk = local.GetLine("activate");
				if (a == Action.Save)
					lk = local.GetLine("save");
				if (a == Action.Speak)
					lk = local.GetLine("speak");
				if (a == Action.Look)
					lk = local.GetLine("look");
				// The label rect ends at 0.875w and is right-aligned, so the verb sits just left
				// of the primary circle at 0.9w.
				Utils.OutlinedLabel(new Rect(0f, 0.014f * w, 0.875f * w, 0.05f * w), lk);
				DrawTextureCenter(0.9f, 0.039f, 0.025f, actionIcon);
			}
			else
			{
				DrawItem(SaveData.controls.primary, new Vector3(0.9f, 0.039f, 0.025f), new Rect(0.85f * w, 0.015f * w, 0.037f * w, 0.03f * w));
			}

			DrawTextureCenter(0.937f, 0.046f, 0.025f, secondaryCircle);
			skin.label.alignment = TextAnchor.UpperLeft;
			skin.label.fontSize = (int)(24 * sizeFactor);
			DrawItem(SaveData.controls.secondary, new Vector3(0.937f, 0.046f, 0.021877501f), new Rect(0.953f * w, 0.046f * w, 0.1f * w, 0.03f * w));

			// Bottom-left panels are anchored to h: money in the lower panel, played time in the
			// one above it.
			GUI.DrawTexture(new Rect(0.01f * w, h - 0.07f * w, 0.12f * w, 0.06f * w), backgroundTex);
			DrawTextureCenterAbsolute(0.04f * w, h - 0.04f * w, 0.025f * w, moneyCircle);
			DrawTextureCenterAbsolute(0.04f * w, h - 0.04f * w, 0.025f * w, moneyIcon);

			skin.label.alignment = TextAnchor.MiddleLeft;
			skin.label.fontSize = (int)(32 * sizeFactor);
			GUI.Label(new Rect(0.06f * w, h - 0.05f * w, 0.1f * w, 0.02f * w), "" + (int)currentMoneyDisplay);
			skin.label.alignment = TextAnchor.UpperLeft;
			GUI.DrawTexture(new Rect(0.01f * w, h - 0.14f * w, 0.12f * w, 0.06f * w), backgroundTex);

			skin.label.fontSize = (int)(32 * sizeFactor);
			GUI.Label(new Rect(0.02f * w, h - 0.12f * w, 0.1f * w, 0.02f * w), Utils.FormatSeconds(SaveData.playedTime));
		}

		// Eight slots are placed around the screen centre at 45-degree steps. Slot 0 is straight
		// up, (sin 0, -cos 0) = (0, -1) with GUI y pointing down, and the order runs clockwise.
		// Slots without an icon or whose item is not enabled draw as empty buttons.
		if (GameManager.GetInGameState() == GameManager.InGameState.WeaponMenu)
		{
			Texture2D[] icons = {boIcon, stoneIcon, arrowIcon, grapleIcon, null, null, null, null};
			ItemName[]	items = {ItemName.Bo, ItemName.Stones, ItemName.Arrow, ItemName.Grapple, ItemName.None, ItemName.None, ItemName.None, ItemName.None};
			float []	dirx = new float[8];
			float []	diry = new float[8];
			// r is the radius of the button ring, r2 the larger radius for ammo labels, and v the
			// button size, all derived from width.
			float 		r = w * 0.1f;
			float		r2 = w * 0.155f;
			float 		v = w * 0.06f;
			float 		cx = w / 2f;
			float 		cy = h / 2f;
			Texture2D	emptySlotIcon = null;
			
			
			GUI.DrawTexture(new Rect(0f, 0f, w, h), backgroundTex);
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
			// The mouse-button hints sit below the ring, starting at cy + v + r.
			GUI.DrawTexture(new Rect(cx - v / 2f - r, cy + v + r, 0.05f * h, 0.05f * h), lmbIcon);
			GUI.Label(new Rect(cx - v / 2f - r + 0.06f * h, cy + v + r, w, 0.05f * h), MasterManager.Get().globalLocalization.GetLine("menuSelectPrimaryWeapon"));
			GUI.DrawTexture(new Rect(cx - v / 2f - r, cy + v + r + 0.06f * h, 0.05f * h, 0.05f * h), rmbIcon);
			GUI.Label(new Rect(cx - v / 2f - r + 0.06f * h, cy + v + r + 0.06f * h, w, 0.05f * h), MasterManager.Get().globalLocalization.GetLine("menuSelectSecondaryWeapon"));
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			for (int i = 0; i < 8; i++)
			{
				dirx[i] = Mathf.Sin(i * 2 * Mathf.PI / 8f);
				diry[i] = -Mathf.Cos(i * 2 * Mathf.PI / 8f);
				// The icon null check comes first, so the None entries are never used to index
				// SaveData.hero.items.
				if (icons[i] != null && SaveData.hero.items[(int)items[i]].enabled)
				{
					if (GUI.Button(new Rect(cx - v / 2f + r * dirx[i], cy - v / 2f + r * diry[i], v, v), icons[i]))
					{
						Instantiate(clickSound);
						// Left click assigns the primary slot, right click the secondary and
						// middle click the tertiary. ActionNo is called with the item being
						// replaced before it is overwritten, and any click returns to play state.
						if (Event.current.button == 0)
						{
							if (player.GetComponent<MainCharacterControl>())
								player.GetComponent<MainCharacterControl>().ActionNo(SaveData.controls.primary);
							SaveData.controls.primary = items[i];
						}
						else if (Event.current.button == 1)
						{
							if (player.GetComponent<MainCharacterControl>())
								player.GetComponent<MainCharacterControl>().ActionNo(SaveData.controls.secondary);
							SaveData.controls.secondary = items[i];
						}
						else if (Event.current.button == 2)
						{
							if (player.GetComponent<MainCharacterControl>())
								player.GetComponent<MainCharacterControl>().ActionNo(SaveData.controls.tertiary);
							SaveData.controls.tertiary = items[i];
						}
						GameManager.SetPlayInGameState();
					}
					// The ammo count is drawn on the outer ring only when it is positive.
					if (SaveData.hero.items[(int)items[i]].ammo > 0)
					{
						Utils.OutlinedLabel(new Rect(cx - v / 2f + r2 * dirx[i], cy - v / 2f + r2 * diry[i], v, v), "" + SaveData.hero.items[(int)items[i]].ammo);
					}
				}
				else
				{
					GUI.Button(new Rect(cx - v / 2f + r * dirx[i], cy - v / 2f + r * diry[i], v, v), emptySlotIcon);
				}
			}
		}

		// The tab choice and selections are stored in SaveData.menu, so the menu reopens where it
		// was left.
		if (GameManager.GetInGameState() == GameManager.InGameState.LinkMenu)
		{
			skin.GetStyle("linkText").fontSize = (int)(32 * sizeFactor);
			skin.GetStyle("linkUnselected").fontSize = (int)(32 * sizeFactor);
			skin.GetStyle("linkSelected").fontSize = (int)(32 * sizeFactor);
			skin.button.fontSize = (int)(32 * sizeFactor);
			GUI.DrawTexture(new Rect(0f, 0f, w, h), linkBackground);
			GUI.DrawTexture(new Rect(0f, 0f, w, h), linkBackground);
			GUI.DrawTexture(new Rect(0.01f * w, 0.01f * w + 0.05f * h, 0.98f * w, 0.01f * w), selectedBackgroundTex);

			// Toggles are given the button style so the calls below draw as tab buttons; the
			// change is made on the shared skin.
			GUI.skin.toggle = GUI.skin.button;
			// Compared after the three toggles so the click sound plays once, only when the tab
			// actually changes.
			int	previousMenu = SaveData.menu.linkCurrentMenu;
			if (GUI.Toggle(new Rect(0.01f * w, 0.01f * w, 0.2f * w, 0.05f * h), (SaveData.menu.linkCurrentMenu == 0), local.GetLine("linkMissions")))
			{
				SaveData.menu.linkCurrentMenu = 0;
			}
			if (GUI.Toggle(new Rect(0.22f * w, 0.01f * w, 0.2f * w, 0.05f * h), (SaveData.menu.linkCurrentMenu == 1), local.GetLine("linkInventory")))
			{
				SaveData.menu.linkCurrentMenu = 1;
			}
			if (GUI.Toggle(new Rect(0.43f * w, 0.01f * w, 0.2f * w, 0.05f * h), (SaveData.menu.linkCurrentMenu == 2), local.GetLine("linkMaps")))
			{
				SaveData.menu.linkCurrentMenu = 2;
			}
			if (SaveData.menu.linkCurrentMenu != previousMenu)
			{
				Instantiate(clickSound);
			}
			if (SaveData.menu.linkCurrentMenu == 0)
			{
				// c is the index into the full missions array, while k counts only enabled
				// missions for row placement, so hidden missions leave no gaps. The selected
				// mission is marked read when its row is drawn.
				Mission[]		missions = SaveData.hero.missions;
				GUI.DrawTexture(new Rect(0.36f * w, 0.03f * w + 0.05f * h, 0.01f * w, h - 0.04f * w - 0.05f * h), selectedBackgroundTex);
				int c = 0;
				int	k = 0;
				GUI.skin.button.alignment = TextAnchor.MiddleLeft;
				int cur = SaveData.menu.linkCurrentMission;
				foreach (Mission m in missions)
				{
					if (m.enabled)
					{
						Rect rect = new Rect(0.01f * w, 0.03f * w + 0.05f * h + k * (0.05f * h + 0.01f * w), 0.35f * w, 0.05f * h);
						if (c == SaveData.menu.linkCurrentMission)
						{
							missions[c].read = true;
						}
						if (GUI.Toggle(rect, (c == SaveData.menu.linkCurrentMission), local.GetLine(missions[c].name)))
						{
							SaveData.menu.linkCurrentMission = c;
						}
						if (missions[c].done)
						{
							GUI.DrawTexture(new Rect(0.35f * w - 0.07f * h, 0.03f * w + 0.05f * h + k * (0.05f * h + 0.01f * w), 0.05f * h, 0.05f * h), validIcon);
						}
						k++;
					}
					c++;
				}
				// cur holds the selection from before the loop, so a change plays one click.
				if (cur != SaveData.menu.linkCurrentMission)
				{
					Instantiate(clickSound);
				}
				GUI.skin.button.alignment = TextAnchor.MiddleCenter;

				float left = 0.38f * w, top = 0.03f * w + 0.05f * h, width = 0.61f * w;
				// Detail lines are localized keys made by appending "Who", "Where" and "What" to
				// the mission's name key.
				if (SaveData.menu.linkCurrentMission >= 0)
				{
					string name = local.GetLine(missions[SaveData.menu.linkCurrentMission].name);
					string who = local.GetLine(missions[SaveData.menu.linkCurrentMission].name + "Who");
					string where = local.GetLine(missions[SaveData.menu.linkCurrentMission].name + "Where");
					string what = local.GetLine(missions[SaveData.menu.linkCurrentMission].name + "What");
					
					who = local.GetLine("from") + ": " + who;
					where = local.GetLine("where") + ": " + where;
					what = local.GetLine("desc") + ":\n\n" + what;
					
					string monies = local.GetLine("reward") + ": " + missions[SaveData.menu.linkCurrentMission].money;
					
					GUI.Label(new Rect(left, top, width, 0.05f * h), who, skin.GetStyle("linkText"));
					GUI.Label(new Rect(left, top + 0.1f * h, width, 0.05f * h), where, skin.GetStyle("linkText"));
					GUI.Label(new Rect(left, top + 0.2f * h, width, 0.5f * h), what, skin.GetStyle("linkText"));
					GUI.Label(new Rect(left, top + 0.75f * h, width, 0.05f * h), monies, skin.GetStyle("linkText"));
				}
			}
			else if (SaveData.menu.linkCurrentMenu == 1)
			{
				// Inventory is a 5 by 5 grid of 25 cells, and only the first invList.Count cells
				// get buttons. Cell i sits at column i % 5 and row i / 5, so i = 7 is column 2,
				// row 1.
				GUI.DrawTexture(new Rect(0.61f * w, 0.03f * w + 0.05f * h, 0.01f * w, h - 0.04f * w - 0.05f * h), selectedBackgroundTex);
				// The list comes from the inventory keys in enumeration order, and
				// linkCurrentInventory is an index into this list, not a key.
				System.Collections.Generic.List<string>		invList = new System.Collections.Generic.List<string>(SaveData.inventory.Keys);

				for (int i = 0; i < 25; i++)
				{
					int	dx = (i % 5);
					int	dy = (i / 5);
					Rect	rect = new Rect(0.01f * w + dx * 0.12f * w, 0.03f * w + 0.05f * h + dy * (0.15f * h + 0.01f * w), 0.11f * w, 0.15f * h);
					if (i < invList.Count)
					{
						Texture2D tex = (Texture2D)Resources.Load("Textures/Avatars/" + invList[i]);
						if (GUI.Button(rect, tex))
						{
							Instantiate(clickSound);
							SaveData.menu.linkCurrentInventory = i;
						}
					}
				}
				// The range check keeps a stale selection from indexing past a shorter list.
				if (SaveData.menu.linkCurrentInventory >= 0 && SaveData.menu.linkCurrentInventory < invList.Count)
				{
					Texture2D tex = (Texture2D)Resources.Load("Textures/Avatars/" + invList[SaveData.menu.linkCurrentInventory]);
					if (tex)
						GUI.DrawTexture(new Rect(0.63f * w, 0.03f * w + 0.05f * h, 0.36f * w, h * 0.4f), tex, ScaleMode.ScaleToFit);
					string name = MasterManager.Get().globalLocalization.GetLine(invList[SaveData.menu.linkCurrentInventory] + "InventoryName");
					string desc = MasterManager.Get().globalLocalization.GetLine(invList[SaveData.menu.linkCurrentInventory] + "InventoryDesc");
					desc = name + "\n\n" + desc;
					// The multi-line description is drawn top-aligned, and the style is set back
					// to MiddleLeft afterwards.
					GUI.skin.GetStyle("linkText").alignment = TextAnchor.UpperLeft;
					GUI.Label(new Rect(0.63f * w, 0.04f * w + 0.45f * h, 0.36f * w, h - (0.05f * w + 0.45f * h)), desc, GUI.skin.GetStyle("linkText"));
					GUI.skin.GetStyle("linkText").alignment = TextAnchor.MiddleLeft;
				}
			}
			else if (SaveData.menu.linkCurrentMenu == 2)
			{
				// The map camera's aspect is matched to the display rect so the render texture is
				// not stretched; rect.x works out to 0.01w.
				Camera	cam = GetComponent<MapCamera>().GetCamera();
				Rect	rect = new Rect(0.99f * w - (0.98f * w), 0.03f * w + 0.05f * h, 0.98f * w, h - 0.04f * w - 0.05f * h);
				cam.aspect = 0.98f * w / (h - 0.04f * w - 0.05f * h);
				// Mouse position has its origin at the bottom while the rect uses GUI coordinates.
				if (rect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)) && Input.GetMouseButton(0))
				{
					// Dragging with the left button pans the camera on the XZ plane opposite to
					// the mouse. The step is scaled by orthographicSize over rect height, so the
					// pan speed follows the zoom.
					Vector3		vec = new Vector3(Input.GetAxis("Mouse X"), 0f, Input.GetAxis("Mouse Y"));
					vec = vec / rect.height * cam.orthographicSize * 2f * 10f;
					cam.transform.position -= vec;
				}
				DisplayMap(rect.x, rect.y, rect.width, rect.height);
			}
		}
	}

	/// <summary>
	/// The parameters shadow the w and h fields. For each marker, WorldToScreenPoint gives camera
	/// pixels with the origin at the bottom, which are scaled into the area with y flipped. For
	/// example, with a 512x512 camera and a 1000x500 area, point (256, 128) maps to (500, 375).
	/// Markers not strictly inside the area are skipped.
	/// </summary>
	private void	DisplayMap(float x, float y, float w, float h)
	{
		// Icon size is 8% of the map area's height.
		float	iw = h * 0.08f;
		Camera	cam = GetComponent<MapCamera>().GetCamera();
		GUI.DrawTexture(new Rect(x, y, w, h), cam.targetTexture);

		Vector3 p = cam.WorldToScreenPoint(player.transform.position);
		Vector2 pp = new Vector2((p.x * w / cam.pixelWidth), h * (1f - p.y / cam.pixelHeight));
		if (pp.x > 0 && pp.x < w && pp.y > 0 && pp.y < h)
		{
			// The avatar is rotated by the player's yaw around its own centre, then GUI.matrix is
			// reset so later markers are drawn unrotated.
			GUIUtility.RotateAroundPivot(player.transform.rotation.eulerAngles.y, new Vector2(x + pp.x, y + pp.y));
			GUI.DrawTexture(new Rect(x + pp.x - iw / 2f, y + pp.y - iw / 2f, iw, iw), mapAvatarIcon);
			GUI.matrix = Matrix4x4.identity;
		}

		foreach (GameObject obj in GameObject.FindGameObjectsWithTag("NPC"))
		{
			p = cam.WorldToScreenPoint(obj.transform.position);
			pp = new Vector2((p.x * w / cam.pixelWidth), h * (1f - p.y / cam.pixelHeight));
			if (pp.x > 0 && pp.x < w && pp.y > 0 && pp.y < h)
			{
				GUI.DrawTexture(new Rect(x + pp.x - iw / 2f, y + pp.y - iw / 2f, iw, iw), mapNPCIcon);
			}
		}

		foreach (GameObject obj in GameObject.FindGameObjectsWithTag("MapPoint"))
		{
			string	name = obj.GetComponent<MapPoint>().mapName;
			// A map point appears only once the story data holds a key made of its mapName plus
			// "Map".
			if (SaveData.story.ContainsKey(name + "Map"))
			{
				p = cam.WorldToScreenPoint(obj.transform.position);
				pp = new Vector2((p.x * w / cam.pixelWidth), h * (1f - p.y / cam.pixelHeight));
				if (pp.x > 0 && pp.x < w && pp.y > 0 && pp.y < h)
				{
					GUI.DrawTexture(new Rect(x + pp.x - iw / 2f, y + pp.y - iw / 2f, iw, iw), mapPointIcon);

					string		p_name = MasterManager.Get().globalLocalization.GetLine(obj.GetComponent<MapPoint>().nameKey);
					// Label font size is lowered per point and restored after the loop; label
					// width is estimated from the character count.
					skin.button.fontSize = (int)((24 * Screen.height) / 1280f);
					float ww = p_name.Length * 0.015f * h, hh = 0.03f * h;
					Utils.OutlinedButton(new Rect(x + pp.x - ww * 0.5f, y + pp.y - iw / 2f - hh, ww, hh), p_name);
				}
			}
		}

		skin.button.fontSize = (int)((32 * Screen.height) / 1280f);

		foreach (GameObject obj in GameObject.FindGameObjectsWithTag("SavePoint"))
		{
			p = cam.WorldToScreenPoint(obj.transform.position);
			pp = new Vector2((p.x * w / cam.pixelWidth), h * (1f - p.y / cam.pixelHeight));
			if (pp.x > 0 && pp.x < w && pp.y > 0 && pp.y < h)
			{
				GUI.DrawTexture(new Rect(x + pp.x - iw / 2f, y + pp.y - iw / 2f, iw, iw), mapActionIcon);
			}
		}
	}
}
