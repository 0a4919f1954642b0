/*
 * Draws the HUD text layer through Unity's immediate-mode GUI: a fading location title, a fading
 * map-point title, a stack of timed notifications, a hint button, and control-help boxes built
 * from icon textures and localized lines. Other code pushes state in through AddNotif, SetHint,
 * SetHelp, SetLocation and SetMapPoint. OnGUI reads that state on every GUI pass and picks what to
 * draw from the game state, in-game state, cut-scene state and player state. Update runs a short
 * countdown that keeps the cut-scene skip prompt visible, and ClearAll resets the stored text on
 * Start and on every level load.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationManager : MonoBehaviour {

	/// <summary>
	/// Pairs a message with the Time.time at which it was added; OnGUI lists it only while fewer
	/// than delay seconds have passed since then.
	/// </summary>
	private class Notif {
		public float time;
		public string notif;
		public Notif(string n, float t) {
			time = t;
			notif = n;
		}
	}

	/// <summary>
	/// Static, so every instance shares one list; Start replaces it with a fresh list and ClearAll
	/// empties it.
	/// </summary>
	private static List<Notif> notifications = new List<Notif>();
	private string hint = string.Empty;
	private string location = string.Empty;
	private string mapPoint = string.Empty;
	/// <summary>
	/// locationTime and mapPointTime hold the Time.time of the last text change and drive a
	/// 10-second fade each in OnGUI; ClearAll sets them to 0, so the titles only show again once a
	/// new text is set.
	/// </summary>
	private float locationTime = 0f;
	private float mapPointTime = 0f;
	private string help = string.Empty;
	/// <summary>
	/// Lifetime in seconds of each notification line.
	/// </summary>
	private float delay = 10.0f;
	private string currentZone;
	private string lastCurrentZone;
	
	public GUISkin skin;
	public Texture2D backgroundTex;
	public Texture2D lmbIcon;
	public Texture2D rmbIcon;
	public Texture2D mouseIcon;
	public Texture2D rmbHoldIcon;
	public Texture2D lmbHoldIcon;
	public Texture2D rmbHoldlmbIcon;
	public Texture2D keysIcon;
	public Texture2D shiftIcon;
	public Texture2D spaceIcon;
	public Texture2D tabIcon;

	public Texture2D wheelMenuIcon;

	public Texture2D mapHeroIcon;
	public Texture2D mapAnimalIcon;
	public Texture2D mapFlowerIcon;
	public Texture2D mapGuardIcon;
	public Texture2D mapRobotIcon;
	public Texture2D mapChestIcon;
	public Texture2D mapMagnetiteIcon;
	public Texture2D mapPOIIcon;
	public Texture2D mapPaintingIcon;
	public Texture2D mapActionIcon;
	public Texture2D mapNPCIcon;

	private Localization globalLocalization;

	/// <summary>
	/// Seconds left to show the skip-sequence prompt; Update counts it down and clamps it at zero.
	/// </summary>
	private float timeBeforeCutSceneHelpDisappears = 0.0f;

	/// <summary>
	/// Looks the object up by tag on every call; if none is tagged, a copy of the manager prefab is
	/// created from Resources, and its NotificationManager component is returned.
	/// </summary>
	public static NotificationManager Get() {
		GameObject go = GameObject.FindGameObjectWithTag("NotificationManager");
		if (go == null) {
			go = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/Managers/notificationManager"));
		}
			
		return go.GetComponent<NotificationManager>();
	}

	/// <summary>
	/// Every help box reads globalLocalization, so it is cached here before any help is drawn;
	/// ClearAll then empties all stored text.
	/// </summary>
	void Start() {
		notifications = new List<Notif>();
		globalLocalization = MasterManager.Get().globalLocalization;
		ClearAll();
	}


	void Update() {

		// Fire1 only restarts the prompt timer while an escapable cut-scene plays in the Game
		// state, so the skip prompt appears after the player clicks and stays 2 seconds after the
		// last click.
		if (
			MasterManager.input.GetButtonDown("Fire1") 
			&& MasterManager.cutSceneManager.IsPlaying() 
			&& GameManager.GetGameState() == GameManager.GameState.Game 
			&& CutSceneManager.Get().IsCurrentSceneEscapable()
		) {
			this.timeBeforeCutSceneHelpDisappears = 2.0f;
		}

		// Counting down by frame time and clamping at zero keeps the value non-negative, which
		// IsCutSceneHelpVisible and DisplayCutSceneHelp test with > 0 and <= 0.
		this.timeBeforeCutSceneHelpDisappears -= Time.deltaTime;
		if (this.timeBeforeCutSceneHelpDisappears < 0.0f) {
			this.timeBeforeCutSceneHelpDisappears = 0.0f;
		}
	}

	/// <summary>
	/// Resets the notifications, texts and both fade timestamps; the cut-scene prompt timer is left
	/// running.
	/// </summary>
	public void ClearAll() {
		notifications.Clear();
		hint = string.Empty;
		location = string.Empty;
		mapPoint = string.Empty;
		help = string.Empty;
		locationTime = 0f;
		mapPointTime = 0f;
	}

	/// <summary>
	/// Entries are only removed by ClearAll; OnGUI skips expired ones instead of deleting them.
	/// </summary>
	public void AddNotif(string notif) {
		notifications.Add(new Notif(notif, Time.time));
	}

	/// <summary>
	/// OnGUI shows the hint only when it is non-empty and the location title's 10-second window is
	/// over.
	/// </summary>
	public void SetHint(string h) {
		hint = h;
	}

	public void ClearHint() {
		hint = string.Empty;
	}

	/// <summary>
	/// The help string is a key that DisplayHelp matches exactly; an unknown or empty key falls
	/// through to the unread-mission prompt.
	/// </summary>
	public void SetHelp(string h) {
		help = h;
	}

	public void ClearHelp() {
		help = string.Empty;
	}

	/// <summary>
	/// The timestamp only restarts when the text actually changes, so calling this every frame with
	/// the same name does not restart the fade-in.
	/// </summary>
	public void SetLocation(string l) {
		if(location != l) {
			location = l;
			locationTime = Time.time;
		}
	}

	/// <summary>
	/// Same rule as SetLocation: an unchanged text keeps its current fade.
	/// </summary>
	public void SetMapPoint(string l) {
		if(mapPoint != l) {
			mapPoint = l;
			mapPointTime = Time.time;
		}
	}

	/// <summary>
	/// Draws one box with its top-left corner at (x,y) and height bh: the icon is a square of side
	/// bh*scale, the text width is estimated as 1.8% of the screen height per character, and the
	/// padding is 1% of the screen width. Example at 1920x1080 with bh=54, scale 2 and 10
	/// characters: tw=194.4, bw=108, space=19.2, w=108+194.4+57.6=360. The returned width lets
	/// callers chain boxes horizontally.
	/// </summary>
	private float DrawIconHelpBox (float x, float y, float bh, Texture2D img, float scale, string text) {

		int screenHeight = Screen.height;

		float tw = text.Length * 0.018f * screenHeight;
		
		float bw = bh * scale;

		float space = Screen.width * 0.01f;
		float w = bw + tw + 3f * space;

		GUI.DrawTexture(new Rect(x,y,w,bh),backgroundTex);
		// The icon is centred on the box's vertical middle; with scale 2 it is twice the box
		// height, so in the example it spans y-27 to y+81.
		GUI.DrawTexture(new Rect(x + space, y + bh/2f - bw/2f, bw , bw), img);
		
		// The alignment is set on the shared GUI.skin, so it persists for the next labels in this
		// pass until OnGUI sets it again.
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		Utils.OutlinedLabel(new Rect(x + bw + 2f * space,y,tw,bh), text);
		return w;
	}

	/// <summary>
	/// Mirror of DrawIconHelpBox: x is the right edge, the box spans x-w to x, the icon sits one
	/// padding in from the right and the text is right-aligned in a rect that starts one padding in
	/// from the left.
	/// </summary>
	private float DrawRightIconHelpBox(float x, float y, float bh, Texture2D img, float scale, string text) {
		

		int screenHeight = Screen.height;

		float tw = text.Length * 0.018f * screenHeight;
		
		float bw = bh * scale;
		
		float space = Screen.width * 0.01f;
		float w = bw + tw + 3f * space;
		
		GUI.DrawTexture(new Rect(x-w,y,w,bh),backgroundTex);
		GUI.DrawTexture(new Rect(x - space - bw, y + bh/2f - bw/2f, bw , bw), img);
		
		GUI.skin.label.alignment = TextAnchor.MiddleRight;
		Utils.OutlinedLabel(new Rect(x-w+space,y,tw,bh), text);
		return w;
	}

	/// <summary>
	/// Two icons sit side by side with no gap between them, sized bh*scale and bh*scale2; both
	/// widths count in the returned width.
	/// </summary>
	private float DrawDoubleIconHelpBox(float x, float y, float bh, Texture2D img, Texture2D img2, float scale, float scale2, string text) {
		
		
		int screenHeight = Screen.height;
		
		float tw = text.Length * 0.018f * screenHeight;
		
		float bw = bh * scale;
		float bw2 = bh * scale2;
		
		float space = Screen.width * 0.01f;
		float w = bw + bw2 + tw + 3f * space;
		
		GUI.DrawTexture(new Rect(x,y,w,bh),backgroundTex);
		GUI.DrawTexture(new Rect(x + space, y + bh/2f - bw/2f, bw , bw), img);
		GUI.DrawTexture(new Rect(x + space + bw, y + bh/2f - bw2/2f, bw2 , bw2), img2);
		
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		Utils.OutlinedLabel(new Rect(x + bw + bw2 + 2f * space,y,tw,bh), text);
		return w;
	}


	/// <summary>
	/// Three stacked rows: the first top is at 8% of the screen width, and each next row moves down
	/// by one box height (5% of the screen height) plus a further 1% of the width as a gap.
	/// </summary>
	private void DisplayClimbHelp() {
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;

		DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,keysIcon,2f,globalLocalization.GetLine("helpMove"));
		DrawIconHelpBox(0.01f*screenWidth,0.09f*screenWidth + 0.05f*screenHeight,0.05f*screenHeight,spaceIcon,2f,globalLocalization.GetLine("helpJump"));
		DrawIconHelpBox(0.01f*screenWidth,0.1f*screenWidth + 0.1f*screenHeight,0.05f*screenHeight,shiftIcon,2f,globalLocalization.GetLine("helpClimbFall"));
	}

	/// <summary>
	/// Map legend along the right edge, below the top stripe. The three arrays are read by the same
	/// index, so they must keep the same length and order. An entry with an empty inventory key is
	/// always shown; the others need that key in the inventory. compt counts only the rows actually
	/// drawn, so a skipped entry leaves no gap: row k sits at top + 0.01*(k+1)*width +
	/// 0.05*k*height.
	/// </summary>
	public void DisplayMapHelp() {

		int screenWidth = Screen.width;
		int screenHeight = Screen.height;

		// Starts below the stripe band, whose height is stripeLengthFactor times the screen
		// height, plus a 1%-of-width margin.
		float top = StripesManager.stripeLengthFactor * screenHeight + 0.01f * screenWidth;

		string[] podKeys = new string[] {"mapHeroIcon","mapPOIIcon","mapNPCIcon", "mapActionIcon","mapMagnetiteIcon","mapChestIcon","mapGuardIcon","mapRobotIcon","mapAnimalIcon","mapFlowerIcon","mapPaintingIcon" };
		Texture2D[] podTex = new Texture2D[] { mapHeroIcon, mapPOIIcon, mapNPCIcon, mapActionIcon, mapMagnetiteIcon, mapChestIcon, mapGuardIcon, mapRobotIcon, mapAnimalIcon, mapFlowerIcon, mapPaintingIcon };
		string[] podInvKeys = new string[] {string.Empty, string.Empty, string.Empty, string.Empty, "magnetiteDetector", "chestDetector", "guardDetetor","robotDetector", "animalDetector", "flowerDetector", "paintingDetector" };

		int compt = 0;
		for (int i = 0 ; i < podKeys.Length ; i++) {
			if (podInvKeys[i] == string.Empty || SaveData.inventory.ContainsKey(podInvKeys[i])) {
				DrawRightIconHelpBox(0.98f*screenWidth,top + 0.01f * (compt+1) * screenWidth + 0.05f * compt * screenHeight,0.05f*screenHeight,podTex[i],1f,globalLocalization.GetLine(podKeys[i]));
				compt++;
			}
		}
		
	}

	/// <summary>
	/// Turtle state replaces the normal help with a single row.
	/// </summary>
	private void DisplayTurtleHelp() {
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;
		
		DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,shiftIcon,2f,globalLocalization.GetLine("helpTurtleSpeed"));
	}

	/// <summary>
	/// The parameter hides the help field. tuto40 and tuto4 draw the same three rows. The final
	/// branch shows the mission prompt only when no tutorial key matched, the hero has an unread
	/// mission and the game is in the Play in-game state.
	/// </summary>
	private void DisplayHelp (string help) {

		int screenWidth = Screen.width;
		int screenHeight = Screen.height;

		if (help == "tuto1") {
			DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,mouseIcon,1f,globalLocalization.GetLine("helpLook"));
		} else if (help == "tuto2") {
			DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,keysIcon,2f,globalLocalization.GetLine("helpMove"));
		} else if (help == "tuto3") {
			DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,keysIcon,2f,globalLocalization.GetLine("helpMove"));
			DrawIconHelpBox(0.01f*screenWidth,0.09f*screenWidth+0.05f*screenHeight,0.05f*screenHeight,mouseIcon,1f,globalLocalization.GetLine("helpLook"));

		} else if (help == "tuto40") {
			DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,keysIcon,2f,globalLocalization.GetLine("helpMove"));
			DrawIconHelpBox(0.01f*screenWidth,0.09f*screenWidth+0.05f*screenHeight,0.05f*screenHeight,spaceIcon,2f,globalLocalization.GetLine("helpJump"));
			DrawIconHelpBox(0.01f*screenWidth,0.1f*screenWidth + 0.1f*screenHeight,0.05f*screenHeight,shiftIcon,2f,globalLocalization.GetLine("helpCrouch"));
		} else if (help == "tuto4") {
			DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,keysIcon,2f,globalLocalization.GetLine("helpMove"));
			DrawIconHelpBox(0.01f*screenWidth,0.09f*screenWidth+0.05f*screenHeight,0.05f*screenHeight,spaceIcon,2f,globalLocalization.GetLine("helpJump"));
			DrawIconHelpBox(0.01f*screenWidth,0.1f*screenWidth + 0.1f*screenHeight,0.05f*screenHeight,shiftIcon,2f,globalLocalization.GetLine("helpCrouch"));
		}

		else if (help == "tutoBo") {
			DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,lmbIcon,1f,globalLocalization.GetLine("helpAttack"));
			DrawIconHelpBox (0.01f*screenWidth,0.09f*screenWidth + 0.05f*screenHeight,0.05f*screenHeight,lmbHoldIcon,1f,globalLocalization.GetLine("helpMegaAttack"));
			DrawIconHelpBox(0.01f*screenWidth,0.1f*screenWidth + 0.1f*screenHeight,0.05f*screenHeight,shiftIcon,2f,globalLocalization.GetLine("helpBlock"));
		}

		else if (help == "tutoSlingshot") {
			DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,rmbHoldIcon,1f,globalLocalization.GetLine("helpAim"));
			DrawIconHelpBox(0.01f*screenWidth,0.09f*screenWidth + 0.05f*screenHeight,0.05f*screenHeight,rmbHoldlmbIcon,2f,globalLocalization.GetLine("helpShoot"));
		}
		
		else if (SaveData.hero.HasUnreadMission() && GameManager.GetGameState() == GameManager.GameState.Game && GameManager.GetInGameState() == GameManager.InGameState.Play) {
			DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,tabIcon,1f,globalLocalization.GetLine("newMission"));
		}
	}

	/// <summary>
	/// Three rows anchored above the bottom stripe: the last row ends at y + 0.02*width +
	/// 0.15*height, which works out to the screen height minus the stripe minus 1% of the width.
	/// </summary>
	private void DisplayMenuHelp() {
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;
		
		float y = screenHeight - StripesManager.stripeLengthFactor * screenHeight - 0.03f * screenWidth - 0.15f * screenHeight;
		
		DrawIconHelpBox(0.01f*screenWidth,y,0.05f*screenHeight,keysIcon,2f,globalLocalization.GetLine("helpMenuMove"));
		DrawIconHelpBox(0.01f*screenWidth,y + 0.01f*screenWidth + 0.05f*screenHeight,0.05f*screenHeight,lmbIcon,1f,globalLocalization.GetLine("helpMenuSelect"));
		DrawIconHelpBox(0.01f*screenWidth,y + 0.02f*screenWidth + 0.1f*screenHeight,0.05f*screenHeight,rmbIcon,1f,globalLocalization.GetLine("helpMenuBack"));
	}

	/// <summary>
	/// Bottom-row help for the link menu; OnGUI in this class returns early in the LinkMenu state,
	/// so this is drawn only when called from elsewhere. x accumulates the returned box widths, and
	/// each next box's start offset grows by a further 1% of the screen width, so outside the map
	/// the boxes sit one 1% gap apart in a row.
	/// </summary>
	public void DisplayLinkHelp() {
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;
		
		float y = screenHeight -  0.01f*screenWidth - 0.05f*screenHeight;

		float x = 0f;
		if (SaveData.menu.linkCurrentMenu == MenuSaveData.Menu.Map) {
			x = DrawDoubleIconHelpBox(0.01f*screenWidth,y,0.05f*screenHeight,keysIcon,lmbHoldIcon,2f,1f,globalLocalization.GetLine("helpMenuMove"));
		} else {
			x = DrawIconHelpBox(0.01f*screenWidth, y, 0.05f*screenHeight, keysIcon, 2f, globalLocalization.GetLine("helpMenuMove"));
			x += DrawIconHelpBox(0.02f * screenWidth + x,y,0.05f*screenHeight,lmbIcon,1f,globalLocalization.GetLine("helpMenuSelect"));
		}
		x += DrawIconHelpBox(0.03f * screenWidth + x,y,0.05f*screenHeight,rmbIcon,1f,globalLocalization.GetLine("helpMenuBack"));

		if (SaveData.menu.linkCurrentMenu == MenuSaveData.Menu.Map) {
			x += DrawDoubleIconHelpBox(0.04f * screenWidth + x, y, 0.05f * screenHeight, spaceIcon, shiftIcon, 2f, 2f, globalLocalization.GetLine("helpMenuZoom"));
			// The floor-change row is added only when the map camera reports more than one floor.
			if (HUDManager.Get().GetComponent<MapCamera>().GetFloorsTotal() > 1) {
				x += DrawIconHelpBox(0.05f * screenWidth + x,y,0.05f*screenHeight,wheelMenuIcon,1f,globalLocalization.GetLine("helpMenuFloor"));
			}
		}


		if (SaveData.menu.linkCurrentMenu == MenuSaveData.Menu.Inventory) {
			// The inventory keys are copied into a list so linkCurrentInventory can index them in
			// the dictionary's enumeration order; an index outside 0..Count-1 returns before any
			// item help is drawn.
			List<string> keys = new List<string>(SaveData.inventory.Keys);

			if (SaveData.menu.linkCurrentInventory < 0 || SaveData.menu.linkCurrentInventory >= keys.Count) {
				return;
			}

			// The selected item picks the panel: bo gets the attack rows; slingshot, bow and
			// magneticBow get aim/shoot; bomb, regenFruit and grapple get aim/throw; flute gets
			// play/melody; apple only gets the wheel row; any other key draws nothing extra.
			if (keys[SaveData.menu.linkCurrentInventory] == "bo") {
				DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,lmbIcon,1f,globalLocalization.GetLine("helpAttack"));
				DrawIconHelpBox (0.01f*screenWidth,0.09f*screenWidth + 0.05f*screenHeight,0.05f*screenHeight,lmbHoldIcon,1f,globalLocalization.GetLine("helpMegaAttack"));
				DrawIconHelpBox(0.01f*screenWidth,0.1f*screenWidth + 0.1f*screenHeight,0.05f*screenHeight,shiftIcon,2f,globalLocalization.GetLine("helpBlock"));
			} else if (keys[SaveData.menu.linkCurrentInventory] == "slingshot" || keys[SaveData.menu.linkCurrentInventory] == "bow" || keys[SaveData.menu.linkCurrentInventory] == "magneticBow") {
				DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,wheelMenuIcon,1f,globalLocalization.GetLine("helpWeaponSelectionMenu"));
				DrawIconHelpBox(0.01f*screenWidth,0.09f*screenWidth + 0.05f*screenHeight,0.05f*screenHeight,rmbHoldIcon,1f,globalLocalization.GetLine("helpAim"));
				DrawIconHelpBox(0.01f*screenWidth,0.1f*screenWidth + 0.1f*screenHeight,0.05f*screenHeight,rmbHoldlmbIcon,2f,globalLocalization.GetLine("helpShoot"));
			} else if (keys[SaveData.menu.linkCurrentInventory] == "bomb" || keys[SaveData.menu.linkCurrentInventory] == "regenFruit" || keys[SaveData.menu.linkCurrentInventory] == "grapple") {
				DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,wheelMenuIcon,1f,globalLocalization.GetLine("helpWeaponSelectionMenu"));
				DrawIconHelpBox(0.01f*screenWidth,0.09f*screenWidth + 0.05f*screenHeight,0.05f*screenHeight,rmbHoldIcon,1f,globalLocalization.GetLine("helpAim"));
				DrawIconHelpBox(0.01f*screenWidth,0.1f*screenWidth + 0.1f*screenHeight,0.05f*screenHeight,rmbHoldlmbIcon,2f,globalLocalization.GetLine("helpThrow"));
			} else if (keys[SaveData.menu.linkCurrentInventory] == "flute") {
				DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,wheelMenuIcon,1f,globalLocalization.GetLine("helpWeaponSelectionMenu"));
				DrawIconHelpBox(0.01f*screenWidth,0.09f*screenWidth + 0.05f*screenHeight,0.05f*screenHeight,rmbHoldIcon,1f,globalLocalization.GetLine("helpPlay"));
				DrawIconHelpBox(0.01f*screenWidth,0.1f*screenWidth + 0.1f*screenHeight,0.05f*screenHeight,rmbHoldlmbIcon,2f,globalLocalization.GetLine("helpSelectMelody"));
			} else if (keys[SaveData.menu.linkCurrentInventory] == "apple") {
				DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,wheelMenuIcon,1f,globalLocalization.GetLine("helpWeaponSelectionMenu"));
			}
		}
	}

	/// <summary>
	/// Two stacked rows: left button to select, right button to go back.
	/// </summary>
	public void DisplayWeaponSelectionHelp() {
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;
		
		DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,lmbIcon,1f,globalLocalization.GetLine("menuSelectSecondaryWeapon"));
		DrawIconHelpBox(0.01f*screenWidth,0.09f*screenWidth + 0.05f*screenHeight,0.05f*screenHeight,rmbIcon,1f,globalLocalization.GetLine("helpMenuBack"));
	}

	public void DisplayMusicSelectionHelp() {
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;
		
		DrawIconHelpBox(0.01f*screenWidth,0.08f*screenWidth,0.05f*screenHeight,lmbIcon,1f,globalLocalization.GetLine("menuSelectSecondaryWeapon"));
		DrawIconHelpBox(0.01f*screenWidth,0.09f*screenWidth + 0.05f*screenHeight,0.05f*screenHeight,rmbIcon,1f,globalLocalization.GetLine("helpMenuBack"));
	}

	/// <summary>
	/// Bottom-left skip prompt, drawn only during the countdown that Update starts on a click.
	/// </summary>
	private void DisplayCutSceneHelp() {

		if (this.timeBeforeCutSceneHelpDisappears <= 0f) {
			return;
		}

		int screenWidth = Screen.width;
		int screenHeight = Screen.height;

		float y = screenHeight -  0.01f*screenWidth - 0.05f*screenHeight;

		DrawIconHelpBox(0.01f*screenWidth, y, 0.05f*screenHeight, lmbIcon, 1f, globalLocalization.GetLine("helpSkipSequence"));
	}

	public bool IsCutSceneHelpVisible() {
		return this.timeBeforeCutSceneHelpDisappears > 0f;
	}

	/// <summary>
	/// Sets the skin, depth and font sizes (32 times fontFactor times the screen height, truncated)
	/// on every pass. In the Menu state, the menu help is drawn and the pass stops at the next
	/// check. Later checks also stop it in the link menu or when the HUD is hidden.
	/// </summary>
	void OnGUI() {
		
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;
		GUI.skin = skin;
		GUI.depth = 15;
		float fontFactor = MasterManager.fontFactor * screenHeight;
		skin.button.fontSize = (int)(32f*fontFactor);
		skin.toggle.fontSize = (int)(32f*fontFactor);
		skin.label.fontSize = (int)(32f*fontFactor);

		if (GameManager.GetGameState() == GameManager.GameState.Menu) {
			DisplayMenuHelp();
		}

		if (GameManager.GetGameState() != GameManager.GameState.Game) {
			return;
		}

		if (GameManager.GetInGameState() == GameManager.InGameState.LinkMenu) {
			return;
		}

		if (MasterManager.Get().hideGameHUD) {
			return;
		}
		
		GUI.skin.label.alignment = TextAnchor.UpperCenter;

		// Fade over 10 seconds: alpha = elapsed/2, so the title fades in over 0–2 s, stays opaque
		// to 8 s, then fades out as 5-alpha drops to 0; at 9 s alpha is 4.5 and the opacity is
		// 0.5. The old text colour is restored so the white override does not reach later labels.
		if (Time.time < locationTime + 10.0f) {
			Color c = GUI.skin.label.normal.textColor;
			float alpha = (Time.time-locationTime)/2.0f;
			if (alpha < 1.0f) {
				GUI.skin.label.normal.textColor = new Color(1f,1f,1f,alpha);
			} else if (alpha>4.0f) {
				GUI.skin.label.normal.textColor = new Color(1f,1f,1f,5f-alpha);
			} else {
				GUI.skin.label.normal.textColor = new Color(1f,1f,1f,1f);
			}
			Utils.OutlinedLabel(new Rect(0f,0.02f*screenWidth,(float)screenWidth,(float)screenHeight),location);
			GUI.skin.label.normal.textColor = c;
		}
		
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;

		// During an escapable cut-scene, only the location title and the skip prompt are drawn;
		// map point, notifications, hint and help are skipped by this return.
		if (MasterManager.cutSceneManager.IsPlaying() && MasterManager.cutSceneManager.IsCurrentSceneEscapable()) {
			DisplayCutSceneHelp();
			return;
		}



		// Same 10-second fade as the location title, drawn lower at 3% of the width plus 5% of the
		// height.
		if (Time.time < mapPointTime + 10.0f) {
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			Color c = GUI.skin.label.normal.textColor;
			float alpha = (Time.time-mapPointTime)/2.0f;
			if (alpha < 1.0f) {
				GUI.skin.label.normal.textColor = new Color(1f,1f,1f,alpha);
			} else if (alpha>4.0f) {
				GUI.skin.label.normal.textColor = new Color(1f,1f,1f,5f-alpha);
			} else {
				GUI.skin.label.normal.textColor = new Color(1f,1f,1f,1f);
			}
			Utils.OutlinedLabel(new Rect(0f,0.03f*screenWidth + 0.05f * screenHeight,(float)screenWidth,(float)screenHeight),mapPoint);
			GUI.skin.label.normal.textColor = c;
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		}
		
		
		// Live notifications are joined oldest first into one newline-separated string; with
		// LowerLeft alignment in a rect ending 15% of the width above the bottom, the newest line
		// sits at the bottom of the stack.
		string newNotif = string.Empty;
		foreach(Notif n in notifications) {
			if (Time.time < n.time + delay) {
				newNotif+=n.notif+"\n";
			}
		}
		
		GUI.skin.label.alignment = TextAnchor.LowerLeft;
		Utils.OutlinedLabel(new Rect(0.01f*screenWidth,0f,0.4f*screenWidth,screenHeight - 0.15f * screenWidth),newNotif);
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		
		
		skin.label.fontSize = (int)(32f*fontFactor);

		// Width is 3% of the screen height per character, clamped to 62% of the width and centred
		// on 53% of the width; at 1920x1080 a 20-character hint is 648 px wide, starting at 693.6.
		if (hint != string.Empty && Time.time > locationTime + 10.0f) {
			float x = hint.Length * 0.03f * screenHeight;
			x = Mathf.Clamp(x,0,0.62f*screenWidth);
			Utils.OutlinedButton(new Rect(0.53f*screenWidth - 0.5f * x ,0.01f*screenWidth,x,0.05f*screenHeight),hint);
		}
		
		skin.label.fontSize = (int)(32f*fontFactor);

		// Climb and Turtle states replace the help key's panel; nothing is drawn when there is no
		// player control.
		if (MasterManager.playerControl != null) {
			if (MasterManager.playerControl.GetState() == MainCharacterControl.State.Climb) {
				DisplayClimbHelp();
			} else if (MasterManager.playerControl.GetState() == MainCharacterControl.State.Turtle) {
				DisplayTurtleHelp();
			} else {		
				DisplayHelp(help);
			}
		}
		
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		
	}

	/// <summary>
	/// Clears the per-level texts and notifications on every level load.
	/// </summary>
	void OnLevelWasLoaded (int level) {
		ClearAll();
	}

}
