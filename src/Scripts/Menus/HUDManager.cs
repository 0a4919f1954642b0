/*
	HUD
*/

using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Manages the in-game HUD and the pause menus.
/// </summary>
public class HUDManager : MonoBehaviour {

	
	//Panel textures
	public GUISkin skin = null;
	/// <summary>
	/// Assigned in the Inspector. Every texture field below is passed straight to GUI drawing
	/// calls, so one left null simply draws nothing in its slot.
	/// </summary>
	public Texture2D	linkBackground	=	null;
	/// <summary>
	/// Drawn once per life point, at most five times, both in the in-game HUD and on the Link Main
	/// page; points above the current life are tinted half-transparent black.
	/// </summary>
	public Texture2D	lifeTex			=	null;
	/// <summary>
	/// Fills the climb-force bar from the left, with width in proportion to
	/// climbForce/climbForceMax; swimTex does the same for the swim bar.
	/// </summary>
	public Texture2D	forceTex		=	null;
	public Texture2D	backgroundTex	=	null;
	public Texture2D	barBackgroundTex=	null;
	public Texture2D 	swimTex			=	null;

	public Texture2D	selectedBackgroundTex = null;

	/// <summary>
	/// Circles drawn under the matching icons. They are drawn first so the icon on top stays
	/// visible.
	/// </summary>
	public Texture2D	avatarCircle	=	null;
	public Texture2D	moneyCircle		=	null;
	public Texture2D	primaryCircle	=	null;
	public Texture2D	secondaryCircle	=	null;

	/// <summary>
	/// DrawItem, the weapon wheel and the Link item grid all use these item icons. The wheel and
	/// grid arrays match them to ItemName values by array position.
	/// </summary>
	public Texture2D	avatarIcon		=	null;
	public Texture2D	moneyIcon		=	null;
	public Texture2D	swordIcon		=	null;
	public Texture2D	stoneIcon		=	null;
	public Texture2D	arrowIcon		=	null;
	public Texture2D	boIcon			=	null;
	public Texture2D	actionIcon		=	null;
	public Texture2D	grapleIcon		=	null;
	public Texture2D	bombIcon		=	null;
	public Texture2D	regenFruitIcon	=	null;
	public Texture2D	appleIcon		=	null;
	public Texture2D	fluteIcon		=	null;
	public Texture2D	magneticIcon	=	null;
	public Texture2D	validIcon		=	null;
	public Texture2D	newMailIcon		=	null;

	/// <summary>
	/// The flute wheel uses these in the same order as its songs array: Lia, Sleep, Hidden,
	/// Resonnance, Grow, DayNight.
	/// </summary>
	public Texture2D	musicLiaIcon		=	null;
	public Texture2D	musicSleepIcon			=	null;
	public Texture2D	musicHiddenIcon		=	null;
	public Texture2D	musicResonnanceIcon			=	null;
	public Texture2D	musicGrowIcon		=	null;
	public Texture2D	musicDayNightIcon		=	null;
	
	/// <summary>
	/// DisplayMap uses these as map markers for the player, NPCs, map points and save points.
	/// </summary>
	public Texture2D	mapAvatarIcon	=	null;
	public Texture2D	mapGuardIcon	=	null;
	public Texture2D	mapNPCIcon		=	null;
	public Texture2D	mapAnimalIcon	=	null;
	public Texture2D	mapPointIcon	=	null;
	public Texture2D	mapActionIcon	=	null;

	/// <summary>
	/// Instantiated as a fresh object for each navigation step, click or wheel-selection change, to
	/// give audible feedback.
	/// </summary>
	public GameObject clickSound = null;

	/// <summary>
	/// Input hint icons. lmbIcon sits next to the primary slot and the floating action prompt,
	/// rmbIcon next to the secondary slot.
	/// </summary>
	public Texture2D lmbIcon = null;
	public Texture2D rmbIcon = null;
	public Texture2D keysIcon = null;
	public Texture2D shiftIcon = null;
	public Texture2D spaceIcon = null;

	public Texture2D wheelBackground = null;

	/// <summary>
	/// Drawn at the left end of the climb bar (gauntlet) and the swim bar (fins).
	/// </summary>
	public Texture2D gauntletIcon = null;
	public Texture2D finsIcon = null;


	/// <summary>
	/// Shape of the pad-navigation grid, which the active Link page rewrites on each OnGUI pass and
	/// Update then reads. Entries form columns of padIdHIncr consecutive ids, and there are
	/// padIdMax ids in all.
	/// </summary>
	private int padIdMax = 5;
	private int padIdHIncr = 1;
	/// <summary>
	/// Index of the highlighted entry. Vertical input moves it inside its column, horizontal input
	/// moves it by a whole column; Link pages store it as their current animal, flower, painting,
	/// inventory slot or mission.
	/// </summary>
	private int padId = 0;
	
	/// <summary>
	/// Raw axis values from the previous frame. Comparing against them makes a held stick move the
	/// selection once per push past ±0.5, not once per frame.
	/// </summary>
	private float vertical;
	private float horizontal;
	/// <summary>
	/// Button-down flags read once in Update and consumed in OnGUI. OnGUI clears them after acting,
	/// so a second OnGUI pass in the same frame does not react to the same press again.
	/// </summary>
	private bool click;
	private bool backClick;
	private bool weaponMenu;
	
	/// <summary>
	/// Horizontal scroll in pixels for the thumbnail strips and mission columns. It is nudged by 1%
	/// of screen width per pass until the highlighted entry is on screen.
	/// </summary>
	private float offset=0;

	/// <summary>
	/// Screen size, refreshed at the top of each OnGUI pass. The Draw helpers multiply all their
	/// coordinates by w.
	/// </summary>
	private float w;
	private float h;

	/// <summary>
	/// Slot indices in the weapon and flute wheels, where -1 means nothing chosen yet. The values
	/// persist between openings of the wheels.
	/// </summary>
	private int weaponSelection = -1;
	private int musicSelection = -1;

	/// <summary>
	/// Texture lookup by asset name, filled in Start by InitAvatarList and read by GetAvatar and
	/// the mission list.
	/// </summary>
	private Dictionary<string, Texture2D> avatars = new Dictionary<string, Texture2D>();
	/// <summary>
	/// Coin value of each flower, keyed by CollectibleItem.nameItem. If two prefabs share a name,
	/// the one loaded later overwrites the earlier.
	/// </summary>
	public Dictionary<string, int> flowerPrices = new Dictionary<string, int>();

	/// <summary>
	/// Shown money, moved by 0.5 per frame toward SaveData.hero.money so the counter rolls instead
	/// of jumping.
	/// </summary>
	private float currentMoneyDisplay;

	private Localization globalLocalization;
	
	/// <summary>
	/// The index is written to linkCurrentMission as given. Note that the Messages page overwrites
	/// that value with padId each time it is drawn.
	/// </summary>
	public void SetCurrentMission(int missionIndex)
	{
		SaveData.menu.linkCurrentMission = missionIndex;
		SaveData.menu.linkCurrentMenu = MenuSaveData.Menu.Main;
	}

	/// <summary>
	/// Keys every texture under Resources/Textures/Avatars by its asset name. Each loaded object is
	/// cast to Texture2D, so any other asset type there throws. Dictionary.Add throws on a key that
	/// already exists, so asset names must be unique and must not clash with the aliases added
	/// below.
	/// </summary>
	private void InitAvatarList()
	{
		Object[] texAvatars = Resources.LoadAll("Textures/Avatars");
		foreach( Texture2D tex in texAvatars )
		{
			avatars.Add(tex.name, tex);
		}
		// Alias names share an existing texture. These lines need assets named "terry" and
		// "codeKey", otherwise the indexer throws KeyNotFoundException.
		avatars.Add("eddy", avatars["terry"]);


		avatars.Add("garry", avatars["terry"]);
		avatars.Add("barry", avatars["terry"]);
		avatars.Add("jerry", avatars["terry"]);
		
		avatars.Add("collectionRoomKey", avatars["codeKey"]);
		avatars.Add("anaysRoomKey", avatars["codeKey"]);
		avatars.Add("pirateIslandKey", avatars["codeKey"]);
	}

	/// <summary>
	/// Looks up in order: exact name; then any name containing "book" regardless of case, e.g.
	/// "RedBook" lowers to "redbook" and returns avatars["book"]; otherwise "missingAvatar". Those
	/// two fallback keys must exist. A null name throws inside ContainsKey.
	/// </summary>
	public Texture2D GetAvatar(string avatarName)
	{
		if(avatars == null) return null;
		if(avatars.ContainsKey(avatarName)) return avatars[avatarName];
		if(avatarName.ToLower().Contains("book")) return avatars["book"];
		return avatars["missingAvatar"];
	}

	/// <summary>
	/// Reads every prefab under Resources/Prefabs/Nature/Flowers. Each asset is expected to be a
	/// GameObject, because the result of the as-cast is used without a null check. Only components
	/// of type Flower are recorded; the others are skipped.
	/// </summary>
	private void InitFlowerList()
	{
		Object[] flowersIcons = Resources.LoadAll("Prefabs/Nature/Flowers");
		foreach(Object item in flowersIcons)
		{
			GameObject flower = item as GameObject;
			CollectibleItem collectible = flower.GetComponent<CollectibleItem>();

			if(collectible != null && collectible.type == CollectibleItem.CollectibleType.Flower)
			{
				flowerPrices[collectible.nameItem] = collectible.money;
				Debug.Log(collectible.nameItem + " : " + collectible.money);
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		// Starting at the saved amount stops the counter from rolling up from zero on the first
		// frame.
		currentMoneyDisplay = SaveData.hero.money;
		globalLocalization = MasterManager.Get().globalLocalization;
		
		// Both lists are filled once per component. Calling either again would throw on
		// Dictionary.Add with keys that already exist.
		InitAvatarList();
		InitFlowerList();
	}
	
	/// <summary>
	/// Finds the manager by tag and instantiates the prefab if none is found. The prefab's object
	/// must carry the "HUDManager" tag, or each call would create another copy. Every call does a
	/// full tag search.
	/// </summary>
	public static HUDManager Get()
	{
		GameObject manager = GameObject.FindGameObjectWithTag("HUDManager");
		if( manager == null)
		{
			manager = (GameObject) Instantiate(Resources.Load("Prefabs/Utils/Managers/hudManager"));
		}
		return manager.GetComponent<HUDManager>();
	}
	
	/// <summary>
	/// Every argument is scaled by screen width, height included, so shapes keep their proportions.
	/// At 1920 wide, (0.01, 0.01, 0.2, 0.06) becomes Rect(19.2, 19.2, 384, 115.2).
	/// </summary>
	private void DrawTexture(float x, float y, float w_, float h_, Texture2D tex)
	{
		GUI.DrawTexture(new Rect(x*w, y*w, w_*w, h_*w), tex);
	}
	
	/// <summary>
	/// Draws a square of half-size r centred on (x, y) in screen-width units. At 1920 wide, centre
	/// (0.04, 0.04) with r 0.025 gives Rect(28.8, 28.8, 96, 96).
	/// </summary>
	private void DrawTextureCenter(float x, float y, float r, Texture2D tex)
	{
		GUI.DrawTexture(new Rect((x-r)*w, (y-r)*w, r*2*w, r*2*w), tex);
	}
	
	/// <summary>
	/// Same square as DrawTextureCenter, but the arguments are already in pixels, used where the
	/// position is anchored to the bottom edge through h.
	/// </summary>
	private void DrawTextureCenterAbsolute(float x, float y, float r, Texture2D tex)
	{
		GUI.DrawTexture(new Rect((x-r), (y-r), r*2, r*2), tex);
	}
	
	/// <summary>
	/// icon packs the centre x, centre y and radius in screen-width units. Only Arrow, Bomb,
	/// RegenFruit and MagneticArrow also print their ammo in text. Any item without a branch here,
	/// such as Apple or None, draws nothing.
	/// </summary>
	private void DrawItem(ItemName item, Vector3 icon, Rect text)
	{
		if(item == ItemName.Bo) DrawTextureCenter(icon.x, icon.y, icon.z, boIcon);
		
		if(item == ItemName.Arrow)
		{
			DrawTextureCenter(icon.x, icon.y, icon.z, arrowIcon);
			GUI.Label(text, "" + SaveData.hero.items[(int)ItemName.Arrow].ammo);
		}
		
		if(item == ItemName.Stones) DrawTextureCenter(icon.x, icon.y, icon.z, stoneIcon);
		
		if(item == ItemName.Grapple) DrawTextureCenter(icon.x, icon.y, icon.z, grapleIcon);
		
		if(item == ItemName.Bomb)
		{
			DrawTextureCenter(icon.x, icon.y, icon.z, bombIcon);
			GUI.Label(text, "" + SaveData.hero.items[(int)ItemName.Bomb].ammo);
		}
		
		if(item == ItemName.RegenFruit)
		{
			DrawTextureCenter(icon.x, icon.y, icon.z, regenFruitIcon);
			GUI.Label(text, "" + SaveData.hero.items[(int)ItemName.RegenFruit].ammo);
		}
		
		if(item == ItemName.Flute) DrawTextureCenter(icon.x, icon.y, icon.z, fluteIcon);
		
		if(item == ItemName.MagneticArrow)
		{
			DrawTextureCenter(icon.x, icon.y, icon.z, magneticIcon);
			GUI.Label(text, "" + SaveData.hero.items[(int)ItemName.MagneticArrow].ammo);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Comparison uses the truncated value. Money rising from 10 to 12 displays 10, 10.5, 11,
		// 11.5, 12 over four frames; dropping leaves e.g. 10.5 with money 10, which truncates
		// equal and stops. The rate depends on frame rate.
		if((int)currentMoneyDisplay < SaveData.hero.money)
		{
			currentMoneyDisplay += 0.5f;
		}
		else if((int)currentMoneyDisplay > SaveData.hero.money)
		{
			currentMoneyDisplay -= 0.5f;
		}

		// Pad navigation only runs while the game is in the Game state and either the Link menu or
		// the weapon wheel is open. The flute wheel reads its input directly in OnGUI.
		if(GameManager.GetGameState() != GameManager.GameState.Game || (GameManager.GetInGameState() != GameManager.InGameState.LinkMenu && GameManager.GetInGameState() != GameManager.InGameState.WeaponMenu))
		{
			return;
		}
		
		// Read once per frame here so that every OnGUI pass in this frame sees the same values.
		click = MasterManager.input.GetButtonDown("Fire1");
		backClick = MasterManager.input.GetButtonDown("Fire2");
		
		weaponMenu = MasterManager.input.GetButtonDown("Weapon Menu");

		{
			// Back on the Main page closes the Link menu. On the other pages OnGUI handles back by
			// returning to Main.
			if(backClick && SaveData.menu.linkCurrentMenu == MenuSaveData.Menu.Main)
			{
				GameManager.SetPlayInGameState();
				padId = 0;
			}
			else
			{
				bool playSound = false;
				
				if(MasterManager.input.GetAxisRaw("Horizontal") > 0.5f && horizontal <= 0.5f)
				{
					playSound = true;
					// Moves one column to the right and wraps past the end to the same row of the
					// first column. With padIdMax 12 and padIdHIncr 5, padId 7 becomes 12, then 12
					// % 5 = 2.
					padId += padIdHIncr;
					if(padId >= padIdMax && padIdMax > 0)
					{
						padId = padId%padIdHIncr;
					}
				}
				if(MasterManager.input.GetAxisRaw("Horizontal") < -0.5f && horizontal >= -0.5f)
				{
					playSound = true;
					// posX is the row of the current entry within its column, kept so that
					// wrapping left lands on the same row.
					int posX = padId%padIdHIncr;
					padId -= padIdHIncr;
					if(padId < 0)
					{
						// Checks whether the last, partial column has this row. With padIdMax 12
						// and padIdHIncr 5, row 1 wraps to 2*5+1 = 11, while row 2 has no entry
						// there and goes to (2-1)*5+2 = 7.
						if(padIdMax%padIdHIncr > posX)
						{
							padId = (padIdMax/padIdHIncr)*padIdHIncr + posX;
						}
						else
						{
							padId = (padIdMax/padIdHIncr-1)*padIdHIncr + posX;
						}
					}
				}
				
				// Positive Vertical moves up, i.e. to the previous id, wrapping to the last entry
				// of the same column. With padIdMax 12 and padIdHIncr 5, padId 10 gives range [10,
				// 12) and wraps to 11.
				if(MasterManager.input.GetAxisRaw("Vertical") > 0.5f && vertical <= 0.5f)
				{
					playSound = true;
					int currentRange = padId/padIdHIncr;
					currentRange *= padIdHIncr;
					int nextRange = System.Math.Min((padId/padIdHIncr + 1)*padIdHIncr, padIdMax);
					padId--;
					if(padId < currentRange)
					{
						padId = nextRange - 1;
					}
				}
				
				if(MasterManager.input.GetAxisRaw("Vertical") < -0.5f && vertical >= -0.5f)
				{
					playSound = true;
					int currentRange = padId/padIdHIncr;
					currentRange *= padIdHIncr;
					int nextRange = System.Math.Min((padId/padIdHIncr + 1)*padIdHIncr, padIdMax);
					// Down moves to the next id, and reaching the end of the column wraps to its
					// first entry, e.g. 11 to 10 in the partial column above.
					padId++;
					if(padId == nextRange)
					{
						padId = currentRange;
					}
				}
				
				// On the Map page the axes pan the camera, so axis movement plays no sound there.
				if(GameManager.GetInGameState() == GameManager.InGameState.LinkMenu && SaveData.menu.linkCurrentMenu == MenuSaveData.Menu.Map)
				{
					playSound = false;
				}
				
				if(click || backClick || playSound)
				{
					Utils.Instantiate(clickSound);
				}
				
				// Stored after the checks so that next frame's edge tests compare against this
				// frame's values.
				vertical = MasterManager.input.GetAxisRaw("Vertical");
				horizontal = MasterManager.input.GetAxisRaw("Horizontal");
				
			}
		}
	}
	
	/// <summary>
	/// Starts with the "use" line and replaces it when the action matches a later branch; since
	/// playerAction holds one value, at most one branch applies. Look, LoadLevel and
	/// ActivateEnergySource read components from playerActionObject: Look reads from its parent,
	/// LoadLevel reads LevelLoader and ActivateEnergySource reads EnergySource, so those objects
	/// must carry them.
	/// </summary>
	private string GetPlayerActionName(Action playerAction, GameObject playerActionObject)
	{
		string actionName = globalLocalization.GetLine("use");
		if(playerAction == Action.OpenChest || playerAction == Action.OpenDoor)
		{
			actionName = globalLocalization.GetLine("open");
		}
		if(playerAction == Action.OpenSwitch)
		{
			actionName = globalLocalization.GetLine("activate");
		}
		if(playerAction == Action.Save)
		{
			actionName = globalLocalization.GetLine("save");
		}
		if(playerAction == Action.Speak)
		{
			actionName = globalLocalization.GetLine("speak");
		}
		if(playerAction == Action.Look)
		{
			actionName = globalLocalization.GetLine("look");
			
			// The Text component is looked up on the parent of the action object, so a Look target
			// needs a parent transform.
			Text texte = playerActionObject.transform.parent.gameObject.GetComponent<Text>();
			if(texte == null)
			{
				Debug.Log("No Text Component in " + Utils.GetFullName(playerActionObject));
			}
			// The label becomes "lookClosely" only when the Text names a prerequisite dialog and
			// that dialog key is already present in SaveData.dialogs.
			if(texte!=null && texte.prerequisiteDialogKey != string.Empty && SaveData.dialogs.ContainsKey(texte.prerequisiteDialogKey))
			{
				actionName = globalLocalization.GetLine("lookClosely");
			}
		}
		if(playerAction == Action.Turtle)
		{
			actionName = globalLocalization.GetLine("callTurtle");
		}
		if(playerAction == Action.Swim)
		{
			actionName = globalLocalization.GetLine("leaveTurtle");
		}
		if(playerAction == Action.LoadLevel)
		{
			actionName = globalLocalization.GetLine("loadLevelTo") + " " + globalLocalization.GetLine(playerActionObject.GetComponent<LevelLoader>().levelName);
		}
		if(playerAction == Action.ActivateEnergySource)
		{
			actionName = globalLocalization.GetLine(playerActionObject.GetComponent<EnergySource>().GetActionNameKey());
		}
		
		return actionName;
	}
	
	/// <summary>
	/// Each GUI event calls this again. It can draw four sections: the play HUD, the weapon wheel,
	/// the flute wheel and the Link menu. The weapon wheel state does not exclude the HUD section,
	/// so the HUD is drawn under the wheel.
	/// </summary>
	void OnGUI() 
	{
		if(MasterManager.player == null || MasterManager.playerControl == null)
		{
			return;
		}
		
		if ( GameManager.GetGameState() == GameManager.GameState.Menu)
		{
			return ;
		}
		
		if ( GameManager.GetGameState() == GameManager.GameState.Loading)
		{
			return ;
		}
		
		// The helpers and every layout below read these fields, so they must be set before
		// anything is drawn.
		w = Screen.width;	
		h = Screen.height;
		GUI.skin = skin;
		GUI.depth = 12;
		
		float fontFactor = MasterManager.fontFactor*Screen.height;
	    // The skin's label style is a shared asset. Sections below change its size and alignment
	    // and set them back, and later sections depend on those restored values.
	    skin.label.fontSize = (int)(32*fontFactor);
		
		GUI.skin.label.normal.textColor = Color.white;

		// Play HUD: skipped while the Link menu is open or when the master manager hides the game
		// HUD.
		if(GameManager.GetInGameState() != GameManager.InGameState.LinkMenu && !MasterManager.Get().hideGameHUD)
		{
			// Zero defaults keep the comparisons below valid if playerControl yields nothing.
			float life=0f;
			float lifeMax=0f;
			Action playerAction = Action.None;
			GameObject playerActionObject = null;
			float climbForce=0f;
			float climbForceMax=0f;
			float swimForce=0f;
			float swimForceMax=0f;

			if(MasterManager.playerControl)
			{
				life = MasterManager.playerControl.GetLife();
				lifeMax = MasterManager.playerControl.GetLifeMax();
				playerAction = MasterManager.playerControl.action;
				playerActionObject = MasterManager.playerControl.actionObject;
				climbForce = MasterManager.playerControl.GetClimbForce();
				climbForceMax = MasterManager.playerControl.GetClimbForceMax();
				swimForce = MasterManager.playerControl.GetSwimForce();
				swimForceMax = MasterManager.playerControl.GetSwimForceMax();
			}

			// Hidden only while a cutscene is playing with its own camera and no dialog is
			// showing.
			if(!MasterManager.cutSceneManager.IsPlaying() || MasterManager.dialogPlayer.IsPlaying() || !MasterManager.cutSceneManager.IsUsingCutsceneCamera())
			{

				DrawTexture(0.01f, 0.01f, 0.2f, 0.06f, backgroundTex);
				DrawTextureCenter(0.04f, 0.04f, 0.025f, avatarCircle);
				DrawTextureCenter(0.04f, 0.04f, 0.025f, avatarIcon);
				
				// life and lifeMax are truncated. With life 2.5 and lifeMax 4, points 0 and 1 are
				// drawn white and points 2 and 3 dimmed; anything beyond five is not drawn.
				for(int i = 0; i < (int)lifeMax && i < 5; i++)
				{
					if(i >= (int)life) 
					{
						GUI.color = new Color(0,0,0,0.5f);
					}
					else
					{
						GUI.color = Color.white;
					}
					DrawTexture(0.07f+i*0.025f, 0.02f, 0.02f, 0.02f, lifeTex);
				}

				GUI.color = Color.white;

				if(SaveData.hero.items[(int)ItemName.Gauntlet].enabled)
				{
					// Shown while climbing or while climb force is still refilling below its
					// maximum. The bar width divides by climbForceMax, so that value is expected
					// to be positive.
					if(MasterManager.playerControl.GetState() == MainCharacterControl.State.Climb || climbForce < climbForceMax)
					{
						// Vertical position is a fraction of screen height, while sizes and
						// offsets are fractions of width.
						GUI.DrawTexture(new Rect(0.4f*w, 0.7f*h,0.2f*w,0.03f*w),backgroundTex);
						GUI.DrawTexture(new Rect(0.44f*w, 0.7f*h+0.01f*w,0.15f*w,0.01f*w),barBackgroundTex);
						GUI.DrawTexture(new Rect(0.44f*w, 0.7f*h+0.01f*w,0.15f*w*climbForce/climbForceMax,0.01f*w),forceTex);
						GUI.DrawTexture(new Rect(0.4f*w, 0.7f*h,0.03f*w,0.03f*w),gauntletIcon);
					}
				}

				if(SaveData.hero.items[(int)ItemName.Fins].enabled)
				{
					// Swim bar, 0.04 of screen width below the climb bar. It shows while swimming
					// or drowning, or while swim force is below its maximum.
					if(MasterManager.playerControl.GetState() == MainCharacterControl.State.Swim || MasterManager.playerControl.GetState() == MainCharacterControl.State.Drown || swimForce < swimForceMax)
					{
						GUI.DrawTexture(new Rect(0.4f*w, 0.7f*h+0.04f*w,0.2f*w,0.03f*w),backgroundTex);
						GUI.DrawTexture(new Rect(0.44f*w, 0.7f*h+0.05f*w,0.15f*w,0.01f*w),barBackgroundTex);
						GUI.DrawTexture(new Rect(0.44f*w, 0.7f*h+0.05f*w,0.15f*w*swimForce/swimForceMax,0.01f*w),swimTex);
						GUI.DrawTexture(new Rect(0.4f*w, 0.7f*h+0.04f*w,0.03f*w,0.03f*w),finsIcon);
					}
				}
				
				// The action and item slots appear only once the Bo item is enabled.
				if(SaveData.hero.items[(int)ItemName.Bo].enabled)
				{
					DrawTexture(0.85f, 0.01f, 0.14f, 0.06f, backgroundTex);
					DrawTextureCenter(0.9f, 0.039f, 0.025f, primaryCircle);
					DrawTextureCenter(0.865f, 0.05f, 0.015f, lmbIcon);
					
					skin.label.alignment = TextAnchor.MiddleRight;
					skin.label.fontSize = (int)(28*fontFactor);
					// The action name is right-aligned in a rect ending at 0.875 of screen width,
					// just left of the mouse icon, and the action icon replaces the primary item's
					// icon.
					if(playerAction != Action.None) Utils.OutlinedLabel(new Rect(0f, 0.002f*w, 0.875f*w, 0.05f*w), GetPlayerActionName(playerAction, playerActionObject));
					if(playerAction != Action.None) DrawTextureCenter(0.9f, 0.039f, 0.025f, actionIcon);
					else if(MasterManager.playerControl.GetState() == MainCharacterControl.State.Run || MasterManager.playerControl.GetState() == MainCharacterControl.State.Slash)
					{
						DrawItem(SaveData.controls.primary, new Vector3(0.9f, 0.039f, 0.025f), new Rect(0.85f*w, 0.015f*w, 0.037f*w, 0.03f*w));
					}
					
					if(SaveData.controls.secondary != ItemName.None)
					{
						DrawTextureCenter(0.937f, 0.046f, 0.025f, secondaryCircle);
						DrawTextureCenter(0.967f, 0.036f, 0.012f, rmbIcon);
						
						skin.label.alignment = TextAnchor.UpperLeft;
						skin.label.fontSize = (int)(24*fontFactor);
						
						// Radius 0.0218775 keeps the item icon just inside its 0.025 circle.
						DrawItem(SaveData.controls.secondary, new Vector3(0.937f, 0.046f, 0.0218775f), new Rect(0.953f*w, 0.047f*w, 0.1f*w, 0.03f*w));
					}
				}
				
				//Money.
				if(SaveData.story.ContainsKey("magnetiteFound") || SaveData.hero.money > 0)
				{
					GUI.DrawTexture(new Rect(0.01f*w, h - 0.07f*w, 0.12f*w,0.06f*w),backgroundTex);
					DrawTextureCenterAbsolute(0.04f*w, h - 0.04f*w, 0.025f*w, moneyCircle);
					DrawTextureCenterAbsolute(0.04f*w, h - 0.04f*w, 0.025f*w, moneyIcon);
					skin.label.alignment = TextAnchor.MiddleLeft;
					skin.label.fontSize = (int)(32*fontFactor);
					GUI.Label(new Rect(0.06f*w, h - 0.07f*w, 0.1f*w,0.06f*w), "" + (int)currentMoneyDisplay);
					skin.label.alignment = TextAnchor.UpperLeft;
				}

				//Print Game Time.
				if(Debug.isDebugBuild || MasterManager.allowCheats)
				{
					GUI.DrawTexture(new Rect(0.01f*w, h - 0.14f*w, 0.12f*w,0.06f*w),backgroundTex);
					skin.label.fontSize = (int)(32*fontFactor);
					GUI.Label(new Rect(0.02f*w, h - 0.12f*w, 0.1f*w,0.02f*w), Utils.FormatSeconds(SaveData.playedTime));
				}
			}
			
			//Action indication
			if(playerAction != Action.None && GameManager.GetGameState() == GameManager.GameState.Game && GameManager.GetInGameState() == GameManager.InGameState.Play && !MasterManager.playerPause() && GameManager.timeSincePlay > 0.1f)
			{
				skin.label.fontSize = (int)(24*fontFactor);
				
				string actionName = GetPlayerActionName(playerAction, playerActionObject);

				// Width is estimated at 0.04 of screen height per character, e.g. "open" at 1080
				// high gives 4 * 43.2 = 172.8 pixels.
				float splashW = (actionName.Length * 0.04f)*h;
				float splashH = 0.05f*h;
				
				// Without an object the prompt sits at the top centre. This position, like
				// WorldToScreenPoint, measures y from the bottom.
				Vector3 pos = new Vector3(w/2, 0.01f*w+splashH);
				if(playerActionObject != null)
				{
					// Objects tagged Lookable are marked at their own position; the others one
					// world unit above it.
					if(playerAction == Action.Look && playerActionObject.CompareTag("Lookable"))
					{
						pos = Utils.GetMainCamera().GetComponent<Camera>().WorldToScreenPoint(playerActionObject.transform.position);
					}
					else
					{
						pos = Utils.GetMainCamera().GetComponent<Camera>().WorldToScreenPoint(playerActionObject.transform.position+Vector3.up);
					}
				}
				
				// WorldToScreenPoint measures y from the bottom, and GUI rects from the top, hence
				// h - pos.y. The mouse icon overlaps the left end of the button.
				Utils.OutlinedButton(new Rect(pos.x -splashW*0.5f,h-pos.y-splashH*0.5f, splashW, splashH), actionName);
				GUI.DrawTexture(new Rect(pos.x -splashW*0.5f,h-pos.y-splashH*0.5f, splashH, splashH), lmbIcon);
				
			}
		}
		
		
		// Weapon wheel. Eight fixed slots, with textures[i] and items[i] describing slot i.
		if(GameManager.GetInGameState() == GameManager.InGameState.WeaponMenu)
		{
			Texture2D[] textures = {stoneIcon, arrowIcon, grapleIcon, bombIcon, regenFruitIcon, fluteIcon, magneticIcon, appleIcon};
			ItemName[] items = {ItemName.Stones, ItemName.Arrow, ItemName.Grapple, ItemName.Bomb, ItemName.RegenFruit, ItemName.Flute, ItemName.MagneticArrow, ItemName.Apple};
			
			float[] cos = new float[8];
			float[] sin = new float[8];

			float displacement = w*0.15f;
			float iconSize = w*0.2f;
			float bgSize = w*0.1f;
			
			float mX = w/2;
			float mY = h/2;
			
			skin.label.fontSize = (int)(32*fontFactor);
			
			GUI.color = new Color(0.5f, 0.3529412f, 0f, 0.5f);
			GUI.color = Color.white;
			
			NotificationManager.Get().DisplayWeaponSelectionHelp();

			// Mouse offset from screen centre, with y pointing up as Input.mousePosition reports
			// it. A mouse more than 25 pixels out takes priority over the stick.
			Vector2 mouse = new Vector2(Input.mousePosition.x - w/2, Input.mousePosition.y - h/2);
			Vector2 joy = MasterManager.input.GetAxis("Horizontal") * Vector2.right + MasterManager.input.GetAxis("Vertical") * Vector2.up;
			
			if(mouse.magnitude > 25)
			{
				float angle = Mathf.Atan2(mouse.y, mouse.x);
				// Atan2 measures counter-clockwise from +x. Negating and adding π/2 gives a
				// clockwise angle from straight up, wrapped into [0, 2π).
				angle = -angle + Mathf.PI/2;
				if(angle < 0) angle += 2 * Mathf.PI;
				
				// Each slot covers 45°, and %8 folds a full turn back to slot 0. A mouse straight
				// to the right gives π/2 / π * 4 = 2, so Grapple, which is drawn at the right.
				int sel = Mathf.RoundToInt(angle/Mathf.PI*4)%8;
				// The selection only moves onto enabled items. Pointing at a disabled slot keeps
				// the previous choice.
				if(sel != weaponSelection && SaveData.hero.items[(int)items[sel]].enabled == true)
				{
					Utils.Instantiate(clickSound);
					weaponSelection = sel;		
				}
			}			
			else if(joy.sqrMagnitude > 0.5f)
			{
				float angle = Mathf.Atan2(MasterManager.input.GetAxis("Vertical"), MasterManager.input.GetAxis("Horizontal"));
				angle = -angle + Mathf.PI/2;
				if(angle < 0) angle += 2 * Mathf.PI;
				
				int sel = Mathf.RoundToInt(angle/Mathf.PI*4)%8;
				if(sel != weaponSelection && SaveData.hero.items[(int)items[sel]].enabled == true)
				{
					Utils.Instantiate(clickSound);
					weaponSelection = sel;
				}
			}
			
			skin.label.fontSize = (int)(48*fontFactor);
			skin.label.alignment = TextAnchor.MiddleCenter;
			
			for(int i = 0; i < 8; i++)
			{
				// cos[i] holds the horizontal and sin[i] the vertical offset of slot i, going
				// clockwise from the top: slot 0 is (0, -1), i.e. above centre, since GUI y grows
				// downward.
				cos[i] = Mathf.Sin(i*2*Mathf.PI/8);
				sin[i] = -Mathf.Cos(i*2*Mathf.PI/8);
				
				GUIStyle buttonStyle = GUI.skin.GetStyle("PadFunkyButton");
				float iconActualSize = 0.8f * bgSize;
				// Background disc. The return values of these buttons are ignored; selection comes
				// from pointing, confirmation from the buttons checked below.
				GUI.Button(new Rect(mX -bgSize*1/2 + displacement*cos[i], mY - bgSize*1/2 + displacement*sin[i], bgSize*1, bgSize*1), "", buttonStyle);
				
				// The selected slot gets the hover style at full size. The others are greyed at
				// 80% size.
				if(weaponSelection == i)
				{
					buttonStyle = GUI.skin.GetStyle("PadFunkyHoverButton");
					iconActualSize = 1f * bgSize;
					skin.label.fontSize = (int)(60*fontFactor);
					GUI.color = Color.white;
				}
				else GUI.color = Color.grey;
				
				if(textures[i] != null && SaveData.hero.items[(int)items[i]].enabled == true)
				{
					GUI.Button(new Rect(mX -iconActualSize/2 + displacement*cos[i], mY -iconActualSize/2 + displacement*sin[i], iconActualSize, iconActualSize), textures[i], buttonStyle);
					
					if(SaveData.hero.items[(int)items[i]].ammo >= 0) 
					{
						// Offset by iconSize (0.2w) instead of displacement (0.15w), so the ammo
						// count sits outside the icon along the same direction.
						Utils.OutlinedLabel(new Rect(mX -iconActualSize/2 + iconSize*cos[i], mY -iconActualSize/2 + iconSize*sin[i], iconActualSize, iconActualSize), "" + SaveData.hero.items[(int)items[i]].ammo);
					}
				}
				else 
				{
					GUI.Button(new Rect(mX -iconActualSize/2 + displacement*cos[i], mY -iconActualSize/2 + displacement*sin[i], iconActualSize, iconActualSize), "", buttonStyle);
				}
				
				GUI.color = Color.white;
				skin.label.fontSize = (int)(48*fontFactor);
			}
			
			skin.label.alignment = TextAnchor.UpperLeft;
			
			// Confirmation needs a valid selection that is still enabled.
			if(weaponSelection >= 0 && weaponSelection < 8 && SaveData.hero.items[(int)items[weaponSelection]].enabled == true)
			{
				// GetButton reads the held state, so holding Fire2 closes the wheel.
				if(MasterManager.input.GetButton("Fire2"))
				{
					GameManager.SetPlayInGameState();
				}
				
				if(MasterManager.input.GetButton("Fire1"))
				{
					// Calls ActionNo with the item previously in the slot before it is replaced.
					// Apple is never stored in a slot and leaves the wheel open.
					MasterManager.playerControl.ActionNo(SaveData.controls.secondary);
					if(items[weaponSelection] != ItemName.Apple) //Apple resets state, changing other HUD values.
					{
						SaveData.controls.secondary = items[weaponSelection];
						GameManager.SetPlayInGameState();
					}
				}
				else if(MasterManager.input.GetButton("Fire3"))
				{
					MasterManager.playerControl.ActionNo(SaveData.controls.tertiary);
					if(items[weaponSelection] != ItemName.Apple)
					{
						SaveData.controls.tertiary = items[weaponSelection];
						GameManager.SetPlayInGameState();
					}
				}
				
				//Apple instant-use hack
				if(click && items[weaponSelection] == ItemName.Apple)
				{
					if(SaveData.hero.items[(int)items[weaponSelection]].ammo > 0 && SaveData.hero.life < SaveData.hero.lifeMax)
					{
						Utils.Instantiate("Prefabs/Sounds/appleSound");
						SaveData.hero.life = Mathf.Clamp(SaveData.hero.life + 1, 0, SaveData.hero.lifeMax);
						SaveData.hero.items[(int)items[weaponSelection]].ammo--;
					}
					click = false;
				}
			}
		}
		
		// Flute wheel. Only the first six entries of the arrays are drawn or selected, since
		// nbIcons is 6.
		if(GameManager.GetInGameState() == GameManager.InGameState.FluteMenu)
		{
			Texture2D[] textures = {musicLiaIcon, musicSleepIcon, musicHiddenIcon, musicResonnanceIcon, musicGrowIcon, musicDayNightIcon, null, null};
			MusicName[] songs = {MusicName.Lia, MusicName.Sleep, MusicName.Hidden, MusicName.Resonnance, MusicName.Grow, MusicName.DayNight, MusicName.Lia, MusicName.Lia};
			
			int nbIcons = 6;
			float[] cos = new float[nbIcons];
			float[] sin = new float[nbIcons];

			float displacement = w*0.15f;
			float bgSize = w*0.1f;
			
			float mX = w/2;
			float mY = h/2;
			
			skin.label.fontSize = (int)(32*fontFactor);
			
			GUI.color = new Color(0.5f, 0.3529412f, 0f, 0.5f);
			GUI.color = Color.white;
			
			NotificationManager.Get().DisplayMusicSelectionHelp();
			
			Vector2 mouse = new Vector2(Input.mousePosition.x - w/2, Input.mousePosition.y - h/2);
			Vector2 joy = MasterManager.input.GetAxis("Horizontal") * Vector2.right + MasterManager.input.GetAxis("Vertical") * Vector2.up;
			
			if(mouse.magnitude > 25)
			{
				float angle = Mathf.Atan2(mouse.y, mouse.x);
				angle = -angle + Mathf.PI/2;
				if(angle < 0) angle += 2 * Mathf.PI;
				
				// Slots are 60° apart. A mouse pointing 30° above the rightward horizontal gives
				// angle π/3, and π/3 / 2π * 6 = 1, so slot 1 (Sleep), drawn up and to the right.
				int sel = Mathf.RoundToInt(angle/(2*Mathf.PI)*nbIcons)%nbIcons;
				// A song is available when the inventory holds "music" followed by the enum name,
				// e.g. "musicSleep".
				if(sel != musicSelection && SaveData.inventory.ContainsKey("music" + songs[sel]))
				{
					Utils.Instantiate(clickSound);
					musicSelection = sel;
					Debug.Log("Mouse on music " + musicSelection);		
				}
			}			
			else if(joy.sqrMagnitude > 0.5f)
			{
				float angle = Mathf.Atan2(MasterManager.input.GetAxis("Vertical"), MasterManager.input.GetAxis("Horizontal"));
				angle = -angle + Mathf.PI/2;
				if(angle < 0) angle += 2 * Mathf.PI;
				
				int sel = Mathf.RoundToInt(angle/(2*Mathf.PI)*nbIcons)%nbIcons;
				if(sel != musicSelection && SaveData.inventory.ContainsKey("music" + songs[sel]))
				{
					Utils.Instantiate(clickSound);
					musicSelection = sel;
				}
			}
			
			skin.label.fontSize = (int)(48*fontFactor);
			skin.label.alignment = TextAnchor.MiddleCenter;
			
			for(int i = 0; i < nbIcons; i++)
			{
				cos[i] = Mathf.Sin(i*2*Mathf.PI/nbIcons);
				sin[i] = -Mathf.Cos(i*2*Mathf.PI/nbIcons);
				
				GUIStyle buttonStyle = GUI.skin.GetStyle("PadFunkyButton");
				float iconActualSize = 0.8f * bgSize;
				GUI.Button(new Rect(mX -bgSize*1/2 + displacement*cos[i], mY - bgSize*1/2 + displacement*sin[i], bgSize*1, bgSize*1), "", buttonStyle);
				
				if(musicSelection == i)
				{
					buttonStyle = GUI.skin.GetStyle("PadFunkyHoverButton");
					iconActualSize = 1f * bgSize;
					skin.label.fontSize = (int)(60*fontFactor);
					GUI.color = Color.white;
				}
				else GUI.color = Color.grey;
				
				if(textures[i] != null && SaveData.inventory.ContainsKey("music" + songs[i]))
				{
					GUI.Button(new Rect(mX -iconActualSize/2 + displacement*cos[i], mY -iconActualSize/2 + displacement*sin[i], iconActualSize, iconActualSize), textures[i], buttonStyle);
				}
				else 
				{
					GUI.Button(new Rect(mX -iconActualSize/2 + displacement*cos[i], mY -iconActualSize/2 + displacement*sin[i], iconActualSize, iconActualSize), "", buttonStyle);
				}
				
				GUI.color = Color.white;
				skin.label.fontSize = (int)(48*fontFactor);
			}
			
			skin.label.alignment = TextAnchor.UpperLeft;
			
			if(musicSelection >= 0 && musicSelection < nbIcons && SaveData.inventory.ContainsKey("music" + songs[musicSelection]))
			{
				// Fire2 or Fire3 closes the wheel without changing the song.
				if(MasterManager.input.GetButton("Fire2") || MasterManager.input.GetButton("Fire3"))
				{
					GameManager.SetPlayInGameState();
				}
				
				if(MasterManager.input.GetButton("Fire1"))
				{
					// Fire1 stores the chosen song as the current flute music and returns to play.
					SaveData.controls.music = songs[musicSelection];
					Debug.Log("Changing music to " + SaveData.controls.music);
					GameManager.SetPlayInGameState();
				}
			}
		}
		
		// Link menu. Each page below sets the pad grid and handles back for itself.
		if(GameManager.GetInGameState() == GameManager.InGameState.LinkMenu)
		{
			skin.GetStyle("linkText").fontSize = (int)(32*fontFactor);
			skin.GetStyle("linkUnselected").fontSize = (int)(32*fontFactor);
			skin.GetStyle("linkSelected").fontSize = (int)(32*fontFactor);
			
			skin.GetStyle("PadButton").fontSize = (int)(32*fontFactor);
			skin.GetStyle("PadHoverButton").fontSize = (int)(36*fontFactor);
			skin.button.fontSize = (int)(32*fontFactor);
			// Assigns the button style as the toggle style on the skin in use.
			GUI.skin.toggle = GUI.skin.button;
			
			MenuSaveData.Menu menuBefore = SaveData.menu.linkCurrentMenu;
			
			// Defaults only. Every page branch below replaces both values in the same pass.
			padIdMax = 3;
			padIdHIncr = 1;
			
			Utils.PadButton(new Rect(0.01f*w, 0.01f*w, 0.2f*w, 0.05f*h), "Link", 0, 0, false);
			
			// offset is zeroed when the current page differs from the one read at the start of
			// this section.
			if(SaveData.menu.linkCurrentMenu != menuBefore)
			{
				offset = 0;
			}
			
			float widthButton = 0.2f;
			float heightButton = 0.05f;
			float top = 0.07f;
			
			// Main page: status panel at top left, item grid at top right, and the list of page
			// buttons.
			if(SaveData.menu.linkCurrentMenu == MenuSaveData.Menu.Main)
			{
				float life = MasterManager.playerControl.GetLife();
				float lifeMax = MasterManager.playerControl.GetLifeMax();
				float climbForce = MasterManager.playerControl.GetClimbForce();
				float climbForceMax = MasterManager.playerControl.GetClimbForceMax();

				GUI.DrawTexture(new Rect(0.01f*w, StripesManager.stripeLengthFactor*h + 0.01f*w, 0.15f*w,0.06f*w),backgroundTex);
				
				for(int i = 0; i < (int)lifeMax && i < 5; i++)
				{
					if(i >= (int)life) 
					{
						GUI.color = new Color(0,0,0,0.5f);
					}
					else
					{
						GUI.color = Color.white;
					}
					GUI.DrawTexture(new Rect(0.02f*w+i*0.025f*w, StripesManager.stripeLengthFactor*h + 0.02f*w, 0.02f*w, 0.02f*w), lifeTex);
				}
				
				GUI.color = Color.white;
				
				GUI.DrawTexture(new Rect(0.02f*w, StripesManager.stripeLengthFactor*h + 0.05f*w,0.08f*w,0.01f*w),barBackgroundTex);
				// Climb force bar, shown here at all times. Its width divides by climbForceMax.
				GUI.DrawTexture(new Rect(0.02f*w, StripesManager.stripeLengthFactor*h + 0.05f*w,0.08f*w*climbForce/climbForceMax,0.01f*w),forceTex);
				
				GUI.DrawTexture(new Rect(0.01f*w, StripesManager.stripeLengthFactor*h + 0.08f*w, 0.12f*w,0.05f*w),backgroundTex);
				GUI.color = Color.white;
				GUI.DrawTexture(new Rect(0.01f*w, StripesManager.stripeLengthFactor*h + 0.08f*w,0.05f*w,0.05f*w),moneyIcon);
				skin.label.alignment = TextAnchor.MiddleLeft;
				GUI.Label(new Rect(0.06f*w, StripesManager.stripeLengthFactor*h + 0.08f*w, 0.1f*w,0.05f*w), "" + (int)currentMoneyDisplay);
				skin.label.alignment = TextAnchor.UpperLeft;
				GUI.color = Color.white;
				

				Texture2D[] textures = {stoneIcon, arrowIcon, grapleIcon, bombIcon, regenFruitIcon, fluteIcon, magneticIcon, appleIcon};
				ItemName[] items = {ItemName.Stones, ItemName.Arrow, ItemName.Grapple, ItemName.Bomb, ItemName.RegenFruit, ItemName.Flute, ItemName.MagneticArrow, ItemName.Apple};

				float[] columnX = new float[8];
				float[] rowY = new float[8];
				float dim = 0.08f*w;
				// Four columns aligned to the right edge. At 1920 wide, dim is 153.6 and the step
				// is 172.8, so left is 1228.8 and slot 5 (column 1, row 1) starts at x 1401.6.
				float left = w - 4*(dim + 0.01f*w);
				float up = StripesManager.stripeLengthFactor*h + 0.01f*w;
				
				skin.label.alignment = TextAnchor.MiddleCenter;
				
				for(int i = 0; i < 8; i++)
				{
					columnX[i] = (i%4)*(dim + 0.01f*w);
					rowY[i] = (i/4)*(dim + 0.01f*w);

					GUI.color = Color.white;
					
					if(textures[i] != null && SaveData.hero.items[(int)items[i]].enabled)
					{
						GUI.Button(new Rect(left +columnX[i], up +rowY[i] , dim, dim), textures[i]);
						// The grid only prints counts above zero. The weapon wheel prints any
						// count of zero or more.
						if(SaveData.hero.items[(int)items[i]].ammo > 0)
						{
							Utils.OutlinedLabel(new Rect(left +columnX[i] +dim/3, up +rowY[i] + dim/3, dim, dim), "" + SaveData.hero.items[(int)items[i]].ammo);
						}
						
					}
					else 
					{
						GUI.Button(new Rect(left +columnX[i], up +rowY[i], dim, dim), "");
					}
					
					GUI.color = Color.white;
				}
				
				skin.label.alignment = TextAnchor.UpperLeft;

				
				float wLink = w;
				
				
				float displacement = 0.1f*w;
				float height = 0.5f*h;
				
				List<LinkMenuItem> menuItems = new List<LinkMenuItem>();
				
				// Three pages are always listed. Animals, Flowers and Paintings appear, in that
				// order, once their story key exists.
				menuItems.Add(new LinkMenuItem("linkMissions", MenuSaveData.Menu.Messages));
				menuItems.Add(new LinkMenuItem("linkInventory", MenuSaveData.Menu.Inventory));
				menuItems.Add(new LinkMenuItem("linkMaps", MenuSaveData.Menu.Map));
				if(SaveData.story.ContainsKey("animals")) menuItems.Add(new LinkMenuItem("linkAnimals", MenuSaveData.Menu.Animals));
				if(SaveData.story.ContainsKey("flowers")) menuItems.Add(new LinkMenuItem("linkFlowers", MenuSaveData.Menu.Flowers));
				if(SaveData.story.ContainsKey("paintings")) menuItems.Add(new LinkMenuItem("linkPaintings", MenuSaveData.Menu.Paintings));
				
				// One column holding all entries: vertical input cycles through them, and
				// horizontal input wraps back to the same id.
				padIdMax = menuItems.Count;
				padIdHIncr = padIdMax;
				
				string helpText = "";
				
				for(int i = 0; i < padIdMax; i++)
				{
					// When PadButton reports activation the page opens. click is cleared so the
					// new page, drawn in a later pass, does not take the same press, and the
					// highlight restarts at 0.
					if(Utils.PadButton(new Rect(displacement, height + top*i*h , widthButton*wLink, heightButton*h), globalLocalization.GetLine(menuItems[i].localisationLine), i, padId, click))
					{
						SaveData.menu.linkCurrentMenu = menuItems[i].menu;
						click = false;
						padId = 0;
					}
					
					// The help line for the highlighted entry uses the entry's localisation key
					// plus "Help".
					if(padId == i) helpText = globalLocalization.GetLine(menuItems[i].localisationLine + "Help");
				}
				
				GUI.Label(new Rect(0.5f*w, 0.7f*h, 0.49f*w, 0.2f*h), helpText);
			}
			else if(SaveData.menu.linkCurrentMenu == MenuSaveData.Menu.Animals)
			{
				// Animals page: a scrolling strip of thumbnails along the bottom, with a large
				// picture and name for the highlighted one.
				Utils.PadButton(new Rect(0.4f*w, 0.01f*w, 0.2f*w, 0.05f*h), globalLocalization.GetLine("linkAnimals"), 0, 0, false);
				
				// Keys and Values of one dictionary enumerate in the same order, so index j pairs
				// an animal with its count.
				List<string> listKeys = new List<string>(SaveData.animals.Keys);
				List<int> listValues = new List<int>(SaveData.animals.Values);
				
				padIdMax = listKeys.Count;
				padIdHIncr = 1;

				// padId, which Update moves, picks the shown animal.
				SaveData.menu.linkCurrentAnimal = padId;

				// Thumbnail j sits at 0.01w + j*0.12w + offset. If the highlighted one's right
				// edge is past the screen, the strip moves left by 0.01w per pass. At 1920 wide
				// with padId 8 it stops at offset -403.2, after 21 steps.
				if(0.01f*w + padId*0.12f*w + 0.12f*w + offset > w)
				{
					offset -= 0.01f*w;
				}
				if(0.01f*w + padId*0.12f*w + offset < 0)
				{
					offset += 0.01f*w;
				}
				for(int j = 0; j<listKeys.Count; j++)
				{
					
					Rect selectable = new Rect(0.01f*w + j*0.12f*w + offset, 0.85f*h - StripesManager.stripeLengthFactor*h - 0.01f*w, 0.11f*w, 0.15f*h);
					
					// Loaded by name each pass. A missing texture draws an empty button.
					Texture2D avatar = (Texture2D) Resources.Load("Textures/Avatars/"+listKeys[j]);
					if(j == padId)
					{
						GUI.Button(selectable, avatar, GUI.skin.GetStyle("PadHoverButton"));
					}
					else
					{
						GUI.Button(selectable, avatar, GUI.skin.GetStyle("PadButton"));
					}
				}
				if(listKeys.Count == 0) Utils.PadButton(new Rect(0.3f*w, 0.8f*h - 0.02f*w, 0.4f*w, 0.05f*h), globalLocalization.GetLine("noAnimals"), 0, 0, false);
				
				if(SaveData.menu.linkCurrentAnimal >= 0 && SaveData.menu.linkCurrentAnimal < listKeys.Count)
				{
					Texture2D avatar = (Texture2D) Resources.Load("Textures/Avatars/"+listKeys[SaveData.menu.linkCurrentAnimal]);
					if(avatar)
					{
						GUI.DrawTexture(new Rect(0.2f*w, 0.01f*w, 0.6f*w,h*0.7f), avatar, ScaleMode.ScaleToFit);
					}
					string text = globalLocalization.GetLine(listKeys[SaveData.menu.linkCurrentAnimal]);
					// Adds a count suffix only when more than one has been recorded.
					if(listValues[SaveData.menu.linkCurrentAnimal] > 1) text += "   ( x " + listValues[SaveData.menu.linkCurrentAnimal] + " )";
					Utils.PadButton(new Rect(0.3f*w, 0.8f*h - StripesManager.stripeLengthFactor*h - 0.02f*w, 0.4f*w, 0.05f*h), text, 0, 0, false);
				}

				if(backClick)
				{
					// On return to Main, padId 3 is the slot of linkAnimals, the first story-gated
					// entry.
					SaveData.menu.linkCurrentMenu = MenuSaveData.Menu.Main;
					padId = 3;
				}
			}
			else if(SaveData.menu.linkCurrentMenu == MenuSaveData.Menu.Flowers)
			{
				// Flowers page, laid out like Animals but without counts.
				Utils.PadButton(new Rect(0.4f*w, 0.01f*w, 0.2f*w, 0.05f*h), globalLocalization.GetLine("linkFlowers"), 0, 0, false);
				
				List<string> listKeys = new List<string>(SaveData.flowers.Keys);
				
				padIdMax = listKeys.Count;
				padIdHIncr = 1;
				
				SaveData.menu.linkCurrentFlower = padId;
				
				if(0.01f*w + padId*0.12f*w + 0.12f*w + offset > w)
				{
					offset -= 0.01f*w;
				}
				if(0.01f*w + padId*0.12f*w + offset < 0)
				{
					offset += 0.01f*w;
				}
				for(int j = 0; j<listKeys.Count; j++)
				{
					
					Rect selectable = new Rect(0.01f*w + j*0.12f*w + offset, 0.85f*h - StripesManager.stripeLengthFactor*h - 0.01f*w, 0.11f*w, 0.15f*h);
					
					Texture2D avatar = (Texture2D) Resources.Load("Textures/Avatars/"+listKeys[j]);
					if(j == padId)
					{
						GUI.Button(selectable, avatar, GUI.skin.GetStyle("PadHoverButton"));
					}
					else
					{
						GUI.Button(selectable, avatar, GUI.skin.GetStyle("PadButton"));
					}
				}
				if(listKeys.Count == 0) Utils.PadButton(new Rect(0.3f*w, 0.8f*h - 0.02f*w, 0.4f*w, 0.05f*h), globalLocalization.GetLine("noFlowers"), 0, 0, false);

				if(SaveData.menu.linkCurrentFlower >= 0 && SaveData.menu.linkCurrentFlower < listKeys.Count)
				{
					Texture2D avatar = (Texture2D) Resources.Load("Textures/Avatars/"+listKeys[SaveData.menu.linkCurrentFlower]);
					if(avatar)
					{
						GUI.DrawTexture(new Rect(0.2f*w, 0.01f*w, 0.6f*w,h*0.7f), avatar, ScaleMode.ScaleToFit);
					}
					Utils.PadButton(new Rect(0.3f*w, 0.8f*h - StripesManager.stripeLengthFactor*h - 0.02f*w, 0.4f*w, 0.05f*h), globalLocalization.GetLine(listKeys[SaveData.menu.linkCurrentFlower]), 0, 0, false);
				}
				
				if(backClick)
				{
					SaveData.menu.linkCurrentMenu = MenuSaveData.Menu.Main;
					// Highlight to restore when Main is shown again.
					padId = 4;
				}
			}
			else if(SaveData.menu.linkCurrentMenu == MenuSaveData.Menu.Paintings)
			{
				// Paintings page, laid out like Flowers.
				Utils.PadButton(new Rect(0.4f*w, 0.01f*w, 0.2f*w, 0.05f*h), globalLocalization.GetLine("linkPaintings"), 0, 0, false);
				
				List<string> listKeys = new List<string>(SaveData.paintings.Keys);
				
				padIdMax = listKeys.Count;
				padIdHIncr = 1;
				
				SaveData.menu.linkCurrentPainting = padId;
				
				if(0.01f*w + padId*0.12f*w + 0.12f*w + offset > w)
				{
					offset -= 0.01f*w;
				}
				if(0.01f*w + padId*0.12f*w + offset < 0)
				{
					offset += 0.01f*w;
				}
				for(int j = 0; j<listKeys.Count; j++)
				{
					
					Rect selectable = new Rect(0.01f*w + j*0.12f*w + offset, 0.85f*h - StripesManager.stripeLengthFactor*h - 0.01f*w, 0.11f*w, 0.15f*h);
					
					Texture2D avatar = (Texture2D) Resources.Load("Textures/Avatars/"+listKeys[j]);
					if(j == padId)
					{
						GUI.Button(selectable, avatar, GUI.skin.GetStyle("PadHoverButton"));
					}
					else
					{
						GUI.Button(selectable, avatar, GUI.skin.GetStyle("PadButton"));
					}
				}
				if(listKeys.Count == 0) Utils.PadButton(new Rect(0.3f*w, 0.8f*h - 0.02f*w, 0.4f*w, 0.05f*h), globalLocalization.GetLine("noPaintings"), 0, 0, false);

				if(SaveData.menu.linkCurrentPainting >= 0 && SaveData.menu.linkCurrentPainting < listKeys.Count)
				{
					Texture2D avatar = (Texture2D) Resources.Load("Textures/Avatars/"+listKeys[SaveData.menu.linkCurrentPainting]);
					if(avatar)
					{
						GUI.DrawTexture(new Rect(0.2f*w, 0.01f*w, 0.6f*w,h*0.7f), avatar, ScaleMode.ScaleToFit);
					}
					Utils.PadButton(new Rect(0.3f*w, 0.8f*h - StripesManager.stripeLengthFactor*h - 0.02f*w, 0.4f*w, 0.05f*h), globalLocalization.GetLine(listKeys[SaveData.menu.linkCurrentPainting]), 0, 0, false);
				}
				if(backClick) 
				{
					SaveData.menu.linkCurrentMenu = MenuSaveData.Menu.Main;
					padId = 5;
				}
			}
			else if(SaveData.menu.linkCurrentMenu == MenuSaveData.Menu.Messages)
			{
				// Messages page: enabled missions laid out in columns of five.
				Utils.PadButton(new Rect(0.4f*w, 0.01f*w, 0.2f*w, 0.05f*h), globalLocalization.GetLine("linkMissions"), 0, 0, false);
				
				Mission[] missions = SaveData.hero.missions;
				
				// Provisional value. It is replaced by the enabled count once the entries are
				// drawn.
				padIdMax = missions.Length;
				// Five per column, matching the j/5 column and j%5 row layout below, so vertical
				// input moves within a column.
				padIdHIncr = 5;
				
				// An index into the enabled missions only. SingleMessage maps it back to the full
				// array.
				SaveData.menu.linkCurrentMission = padId;
				
				List<Mission> enabledMissions = new List<Mission>();
				foreach(Mission m in missions)
				{
					if(m.enabled) enabledMissions.Add(m);
				}
				
				// Columns are 0.26w wide. The view slides by 0.01w per pass until the highlighted
				// column lies between 0 and 0.99w.
				if(0.01f*w + (padId/padIdHIncr)*0.26f*w + 0.26f*w + offset > 0.99f*w)
				{
					offset -= 0.01f*w;
				}
				if((padId/padIdHIncr)*0.26f*w + offset < 0)
				{
					offset += 0.01f*w;
				}
				
				// The shared styles are switched to top-right alignment for these entries and set
				// back to centre after the loop.
				GUI.skin.button.alignment = TextAnchor.UpperRight;
				GUI.skin.GetStyle("PadButton").alignment = TextAnchor.UpperRight;
				GUI.skin.GetStyle("PadHoverButton").alignment = TextAnchor.UpperRight;
				
				int j = 0;
				foreach(Mission m in enabledMissions)
				{
					Rect selectable = new Rect(0.01f*w + (j/5)*0.26f*w + offset, 0.015f*h + StripesManager.stripeLengthFactor*h + (j%5)*(0.15f*h + 0.015f*h), 0.25f*w, 0.15f*h);
					if(Utils.PadButton(selectable, globalLocalization.GetLine(enabledMissions[j].name), j, padId, click))
					{
						SaveData.menu.linkCurrentMenu = MenuSaveData.Menu.SingleMessage;
						SaveData.menu.linkCurrentMission = j;
						click = false;
					}
					
					// Finished missions show the valid icon; unfinished unread ones show the
					// new-mail icon.
					if(enabledMissions[j].done)
					{
						GUI.DrawTexture(new Rect(selectable.x + selectable.width - 0.07f*h, selectable.y + selectable.height - 0.07f*h, 0.05f*h, 0.05f*h), validIcon);
					}
					else if(!enabledMissions[j].read)
					{
						GUI.DrawTexture(new Rect(selectable.x + selectable.width - 0.07f*h, selectable.y + selectable.height - 0.07f*h, 0.05f*h, 0.05f*h), newMailIcon);
					}
					
					if(enabledMissions[j].avatar != string.Empty)
					{
						// Only exact avatar names are drawn here, without the fallbacks of
						// GetAvatar.
						if(avatars.ContainsKey(enabledMissions[j].avatar) == true)
						{
							GUI.DrawTexture(new Rect(selectable.x, selectable.y, selectable.height, selectable.height), avatars[enabledMissions[j].avatar], ScaleMode.ScaleToFit);
						}
					}
					
					j++;
				}
				
				// Update uses this count when it wraps navigation on the next frame.
				padIdMax = enabledMissions.Count;
				
				GUI.skin.GetStyle("PadButton").alignment = TextAnchor.MiddleCenter;
				GUI.skin.GetStyle("PadHoverButton").alignment = TextAnchor.MiddleCenter;
				GUI.skin.button.alignment = TextAnchor.MiddleCenter;
				
				if(backClick) SaveData.menu.linkCurrentMenu = MenuSaveData.Menu.Main;
			}
			else if(SaveData.menu.linkCurrentMenu == MenuSaveData.Menu.SingleMessage)
			{
				// SingleMessage page: the letter for the mission opened from Messages.
				Utils.PadButton(new Rect(0.4f*w, 0.01f*w, 0.2f*w, 0.05f*h), globalLocalization.GetLine("linkMissions"), 0, 0, false);
				
				Mission[] missions = SaveData.hero.missions;
				
				// The same enabled filter as Messages, so the position there maps to the same
				// mission. With enabled flags [true, false, true], list position 1 maps to
				// missions[2].
				List<int> missionsIndexes = new List<int>();
				for(int i = 0; i < missions.Length; i++)
				{
					if(missions[i].enabled)
					{
						missionsIndexes.Add(i);
					}
				}
				
				float x = 0.38f*w;
				float y = 0.03f*w+0.05f*h;
				float widthLetter = 0.61f*w;
				
				// Marking it read here removes the new-mail icon from the list.
				missions[missionsIndexes[SaveData.menu.linkCurrentMission]].read = true;
				
				if(SaveData.menu.linkCurrentMission >= 0)
				{
					Texture2D mAvatar = GetAvatar(missions[missionsIndexes[SaveData.menu.linkCurrentMission]].avatar);
					
					if(mAvatar != null)
					{
						Rect avatarRect = new Rect(0.05f*w, 0.25f*h, 0.28f*w, 0.5f*h);
						GUI.DrawTexture(avatarRect, mAvatar, ScaleMode.ScaleToFit);
					}
					
					// The text keys are the mission name plus the suffixes "Who", "Where" and
					// "What".
					string tN = globalLocalization.GetLine(missions[missionsIndexes[SaveData.menu.linkCurrentMission]].name);
					string tW = globalLocalization.GetLine(missions[missionsIndexes[SaveData.menu.linkCurrentMission]].name + "Who");
					string tWh = globalLocalization.GetLine(missions[missionsIndexes[SaveData.menu.linkCurrentMission]].name + "Where");
					string tWt = globalLocalization.GetLine(missions[missionsIndexes[SaveData.menu.linkCurrentMission]].name + "What");

					tN = globalLocalization.GetLine("title") + ": " + tN;
					tW = globalLocalization.GetLine("from") + ": " + tW;
					tWh = globalLocalization.GetLine("where") + ": " + tWh;
					tWt = globalLocalization.GetLine("desc") + ":\n\n" + tWt;
					
					string tP = globalLocalization.GetLine("reward") + ": " + missions[missionsIndexes[SaveData.menu.linkCurrentMission]].money;
					
					GUI.Label(new Rect(x, y, widthLetter, 0.05f*h),tN, skin.GetStyle("linkText"));
					GUI.Label(new Rect(x,y+0.1f*h , widthLetter, 0.05f*h),tW , skin.GetStyle("linkText"));
					GUI.Label(new Rect(x,y+0.2f*h , widthLetter, 0.05f*h),tWh, skin.GetStyle("linkText"));
					GUI.Label(new Rect(x,y+0.3f*h , widthLetter, 0.4f*h),tWt, skin.GetStyle("linkText"));
					
					GUI.Label(new Rect(x,y+0.75f*h , widthLetter, 0.05f*h),tP, skin.GetStyle("linkText"));
				}
				
				if(backClick)
				{
					SaveData.menu.linkCurrentMenu = MenuSaveData.Menu.Messages;
					// Cleared so that a later pass this frame, now drawing Messages, does not also
					// send the player back to Main.
					backClick = false;
				}
				
			}
			else if(SaveData.menu.linkCurrentMenu == MenuSaveData.Menu.Inventory)
			{
				// Inventory page: a thumbnail strip like Animals, with the name, count, large
				// image and description of the highlighted item.
				Utils.PadButton(new Rect(0.4f*w, 0.01f*w, 0.2f*w, 0.05f*h), globalLocalization.GetLine("linkInventory"), 0, 0, false);
				
				List<string> inventoryKeys = new List<string>(SaveData.inventory.Keys);
				List<int> inventoryValues = new List<int>(SaveData.inventory.Values);
				
				padIdMax = inventoryKeys.Count;
				padIdHIncr = 1;
				
				SaveData.menu.linkCurrentInventory = padId;
				
				if(0.01f*w + padId*0.12f*w + 0.12f*w + offset > w)
				{
					offset -= 0.01f*w;
				}
				if(0.01f*w + padId*0.12f*w + offset < 0)
				{
					offset += 0.01f*w;
				}
				for(int j = 0; j<inventoryKeys.Count; j++)
				{
					
					Rect selectable = new Rect(0.01f*w + j*0.12f*w + offset, 0.85f*h - StripesManager.stripeLengthFactor*h - 0.01f*w, 0.11f*w, 0.15f*h);
					
					// GetAvatar supplies the "book" and "missingAvatar" fallbacks for keys without
					// their own texture.
					Texture2D avatar = GetAvatar(inventoryKeys[j]);
					if(j == padId)
					{
						GUI.Button(selectable, avatar, GUI.skin.GetStyle("PadHoverButton"));
					}
					else
					{
						GUI.Button(selectable, avatar, GUI.skin.GetStyle("PadButton"));
					}
				}
				
				if(SaveData.menu.linkCurrentInventory >= 0 && SaveData.menu.linkCurrentInventory < inventoryKeys.Count)
				{
					// The name and description keys are the inventory key plus "InventoryName" and
					// "InventoryDesc".
					string t = globalLocalization.GetLine(inventoryKeys[SaveData.menu.linkCurrentInventory] + "InventoryName");
					if(inventoryValues[SaveData.menu.linkCurrentInventory] > 1) t += "   ( x " + inventoryValues[SaveData.menu.linkCurrentInventory] + " )";
					Utils.PadButton(new Rect(0.3f*w, 0.8f*h - StripesManager.stripeLengthFactor*h - 0.02f*w, 0.4f*w, 0.05f*h), t, 0, 0, false);
					GUI.DrawTexture(new Rect(0.3f*w, 0.03f*w+0.15f*h,0.4f*w,h*0.4f),GetAvatar(inventoryKeys[SaveData.menu.linkCurrentInventory]), ScaleMode.ScaleToFit);
				
					string texteDesc = string.Empty;
					texteDesc += MasterManager.Get().globalLocalization.GetLine(inventoryKeys[SaveData.menu.linkCurrentInventory] + "InventoryDesc");

					// Top-left alignment is only for this label. The style is then set to
					// MiddleLeft.
					GUI.skin.GetStyle("linkText").alignment = TextAnchor.UpperLeft;
					GUI.Label(new Rect(0.71f*w, 0.03f*w+0.15f*h, 0.28f*w, 0.3f*h), texteDesc, GUI.skin.GetStyle("linkText"));
					GUI.skin.GetStyle("linkText").alignment = TextAnchor.MiddleLeft;
				}
				
				if(backClick)
				{
					SaveData.menu.linkCurrentMenu = MenuSaveData.Menu.Main;
					padId = 1;
				}
			}
			else if(SaveData.menu.linkCurrentMenu == MenuSaveData.Menu.Map)
			{
				// The map camera comes from a MapCamera component on this same object.
				Camera cam = GetComponent<MapCamera>().GetCamera();
				
				// Height of the area between the top and bottom stripes, less a margin. Setting
				// the camera aspect to it keeps the map undistorted.
				float hLink = h - StripesManager.stripeLengthFactor*h*2 - 0.02f*w;
				Rect r = new Rect(0.01f*w, StripesManager.stripeLengthFactor*h + 0.01f*w, 0.98f*w, hLink);
				cam.aspect = r.width/r.height;
				
				// In local view, dragging with Fire1 pans the map. The mouse delta is scaled by
				// orthographicSize / rect height * 20 so the drag speed follows the zoom, and it
				// is subtracted so the map moves with the cursor.
				if(MasterManager.input.GetButton("Fire1") && GetComponent<MapCamera>().localView)
				{
					Vector3 translation = new Vector3(MasterManager.input.GetAxis("Mouse X"), 0, MasterManager.input.GetAxis("Mouse Y"));
					translation = translation/r.height*cam.orthographicSize*2*10;
					cam.transform.position -= translation;
				}

				if(weaponMenu)
				{
					// The Weapon Menu button changes floors here. The flag is cleared so it acts
					// once.
					GetComponent<MapCamera>().ChangeMapFloor();
					weaponMenu = false;
				}
				
				//Make sure it's not too far.
				
				if(GetComponent<MapCamera>().localView)
				{
					Utils.PadButton(new Rect(0.4f*w, 0.01f*w, 0.2f*w, 0.05f*h), globalLocalization.GetLine(Utils.GetCurrentLevel()), 0, 0, false);
					
					// The stick pans in the opposite sense to the drag, with the same zoom
					// scaling.
					Vector3 translation = new Vector3(MasterManager.input.GetAxis("Horizontal"), 0, MasterManager.input.GetAxis("Vertical"));
					translation = translation/r.height*cam.orthographicSize*2*10;
					cam.transform.position += translation;
					
					// The camera stays within 500 world units of the player on x and z.
					float newX = Mathf.Clamp(cam.transform.position.x, MasterManager.player.transform.position.x - 500, MasterManager.player.transform.position.x + 500);
					float newZ = Mathf.Clamp(cam.transform.position.z, MasterManager.player.transform.position.z - 500, MasterManager.player.transform.position.z + 500);
					
					cam.transform.position = new Vector3(newX,cam.transform.position.y,newZ);
					
				}
				else
				{
					Utils.PadButton(new Rect(0.4f*w, 0.01f*w, 0.2f*w, 0.05f*h), globalLocalization.GetLine("worldMap"), 0, 0, false);
				}
				
				// Map image and markers, drawn inside r.
				DisplayMap(r.x, r.y, r.width, r.height);
				
				if(backClick) 
				{
					SaveData.menu.linkCurrentMenu = MenuSaveData.Menu.Main;
					padId = 2;
				}
			}
			
			NotificationManager.Get().DisplayLinkHelp();
			
		}
		
		
	}
	
	/// <summary>
	/// w and h here are the map rect's size and hide the screen-size fields; markers are placed in
	/// that rect, while a few sizes use Screen.height directly.
	/// </summary>
	private void DisplayMap(float x, float y, float w, float h)
	{
		// Marker size is 8% of the rect height.
		float size = h*0.08f;
		GUI.depth = 18;
		
		Camera mainCam = GetComponent<MapCamera>().GetCamera();
		// The map camera renders into a render texture, which is drawn to fill the rect.
		GUI.DrawTexture(new Rect(x, y, w, h), mainCam.targetTexture);
		Vector2 screenPos;
		
		//**************************************
		//		LVL NAME STUFF
		//**************************************
		
		//Get level name by checking file loaded.
		string lvlPlayerName = Utils.GetCurrentLevel();
		
		//Level visited.
		bool lvlVisited = SaveData.story.ContainsKey(lvlPlayerName+"Map");
		
		//Level type with or without map. World map doesn't need an actual map.
		bool needsMap = Utils.CurrentLevelNeedsMap();
		
		MapCamera mCam = GetComponent<MapCamera>();

		GUI.skin.button.alignment = TextAnchor.MiddleCenter;
		
		if(mCam.localView)
		{
			// Markers need the level's map story key, unless the level needs no map.
			if(lvlVisited || !needsMap)
			{
				foreach(GameObject iO in GameObject.FindGameObjectsWithTag("NPC"))
				{
					
					// Skips objects outside the player's level or off the floor being shown.
					if(!Utils.IsInLevel(iO, lvlPlayerName) || !mCam.IsInCurrentFloor(iO.transform.position))
					{
						continue;
					}
					
					Vector3 pos = mainCam.WorldToScreenPoint(iO.transform.position);
					// WorldToScreenPoint gives pixels inside the camera with y up. They are scaled
					// to the rect and flipped, so a point at (pixelWidth/2, pixelHeight/4) lands
					// at (w/2, 0.75h).
					screenPos = new Vector2(pos.x*w/mainCam.pixelWidth,h*(1.0f-(pos.y/mainCam.pixelHeight)));
					// Only markers strictly inside the rect are drawn, so nothing spills past its
					// edges.
					if(screenPos.x > 0 && screenPos.x < w && screenPos.y > 0 && screenPos.y < h) GUI.DrawTexture(new Rect(x+screenPos.x-(size/2), y+screenPos.y-(size/2), size, size), mapNPCIcon);
					
				}
			
				foreach(GameObject iO in GameObject.FindGameObjectsWithTag("MapPoint"))
				{
					
					if(!Utils.IsInLevel(iO, lvlPlayerName) || !mCam.IsInCurrentFloor(iO.transform.position))
					{
						continue;
					}
					
					string mapName = iO.GetComponent<MapPoint>().mapName;
					// A map point shows only after the map it names has been obtained.
					if(!SaveData.story.ContainsKey(mapName+"Map"))
					{
						continue;
					}
					
					Vector3 pos = mainCam.WorldToScreenPoint(iO.transform.position);
					screenPos = new Vector2(pos.x*w/mainCam.pixelWidth,h*(1.0f-(pos.y/mainCam.pixelHeight)));
					if(screenPos.x > 0 && screenPos.x < w && screenPos.y > 0 && screenPos.y < h)
					{
						GUI.DrawTexture(new Rect(x+screenPos.x-(size/2), y+screenPos.y-(size/2), size, size), mapPointIcon);
						
						string pointName = MasterManager.Get().globalLocalization.GetLine(iO.GetComponent<MapPoint>().nameKey);
						
						skin.button.fontSize = (int)(24*MasterManager.fontFactor*Screen.height);
						// Label width is estimated at 0.017 of the rect height per character.
						float width = pointName.Length*0.017f*h;
						float height = 0.03f*h;
						
						Utils.OutlinedButton(new Rect(x+screenPos.x-(width*0.5f), y+screenPos.y-(size/2) - height, width, height), pointName);
						
					}
					
				}
				
				// Restores the button font size changed for the point labels.
				skin.button.fontSize = (int)(32*MasterManager.fontFactor*Screen.height);
				
				foreach(GameObject iO in GameObject.FindGameObjectsWithTag("SavePoint"))
				{
					
					if(!Utils.IsInLevel(iO, lvlPlayerName) || !mCam.IsInCurrentFloor(iO.transform.position))
					{
						continue;
					}
					
					Vector3 pos = mainCam.WorldToScreenPoint(iO.transform.position);
					screenPos = new Vector2(pos.x*w/mainCam.pixelWidth,h*(1.0f-(pos.y/mainCam.pixelHeight)));
					if(screenPos.x > 0 && screenPos.x < w && screenPos.y > 0 && screenPos.y < h) GUI.DrawTexture(new Rect(x+screenPos.x-(size/2), y+screenPos.y-(size/2), size, size), mapActionIcon);
					
				}

				int floorCount = mCam.GetFloorsTotal();
				// The floor list appears only with more than one floor. The shown floor uses the
				// hover text colour, others are grey, and the player icon marks the floor the
				// player is on.
				if(floorCount > 1)
				{
					for(int i = 0; i < floorCount; i++)
					{
						if(i == mCam.GetFloor())
						{
							GUI.skin.label.normal.textColor = GUI.skin.GetStyle("PadHoverButton").normal.textColor;
						}
						else
						{
							GUI.skin.label.normal.textColor = Color.gray;
						}
						Utils.OutlinedButton(new Rect(x + 0.01f*w, (0.02f + 0.01f*i)*w + y + 0.05f*Screen.height*(i+1), 0.2f*w, 0.05f*Screen.height), globalLocalization.GetLine("mapFloorLevel") + " " + globalLocalization.GetLine(GetComponent<MapCamera>().GetMapFloorName(i)));
						if(mCam.IsInFloor(MasterManager.player.transform.position, i))
						{
							GUI.DrawTexture(new Rect(x + 0.01f*w, (0.02f + 0.01f*i)*w + y + 0.05f*Screen.height*(i+1), 0.05f*Screen.height, 0.05f*Screen.height), mapAvatarIcon);
							GUI.color = Color.white;
						}
					}
					// Restores the shared label colour changed in the loop.
					GUI.skin.label.normal.textColor = Color.white;
				}
			}
			else
			{
				float bgSize = 0.05f*Screen.height;
				Utils.OutlinedButton(new Rect(x + 0.35f*w, 0.3f*h + y, 0.3f*w, bgSize), globalLocalization.GetLine("missingMap"));
			}
		}
		else
		{
			//World Map with level unlocked.
			Rect lvlRect;
			lvlRect = new Rect();
			
			// Projects the world square from (-size, size) to (size, -size) to outline the
			// playable area, clamped to the rect, then shifted by the rect origin.
			Vector3 pos = mainCam.WorldToScreenPoint(new Vector3(-TeleportUtils.size,0,TeleportUtils.size));
			Vector3 posSize = mainCam.WorldToScreenPoint(new Vector3(TeleportUtils.size,0,-TeleportUtils.size));
			
			lvlRect.x = pos.x*w/mainCam.pixelWidth;
			lvlRect.y = h*(1.0f-(pos.y/mainCam.pixelHeight));
			
			float lvlW = posSize.x*w/mainCam.pixelWidth;
			float lvlH = h*(1.0f-(posSize.y/mainCam.pixelHeight));
			
			if(lvlRect.x < 0) lvlRect.x = 0;
			if(lvlRect.y < 0) lvlRect.y = 0;
			if(lvlW > w) lvlW = w;
			if(lvlH > h) lvlH = h;
			
			// Width and height are taken from the clamped corners: right minus left, bottom minus
			// top.
			lvlRect.width = lvlW - lvlRect.x;
			lvlRect.height = lvlH - lvlRect.y;
			
			lvlRect.x += x;
			lvlRect.y += y;
			
			GUI.DrawTexture(lvlRect,backgroundTex);
			foreach(GameObject obj in GameObject.FindGameObjectsWithTag("LoadingZone"))
			{
				
				string levelName = obj.GetComponent<LoadingZone>().levelName;
				// A level shows once it is visited or its map is obtained.
				if(!SaveData.story.ContainsKey(levelName+"Visited") && !SaveData.story.ContainsKey(levelName+"Map")) continue;
				
				pos = mainCam.WorldToScreenPoint(obj.transform.position);
				screenPos = new Vector2(pos.x*w/mainCam.pixelWidth,h*(1.0f-(pos.y/mainCam.pixelHeight)));
				if(screenPos.x > 0 && screenPos.x < w && screenPos.y > 0 && screenPos.y < h)
				{
					GUI.DrawTexture(new Rect(x+screenPos.x-(size/2), y+screenPos.y-(size/2), size, size), mapPointIcon);
					
					string levelTitle = MasterManager.Get().globalLocalization.GetLine(levelName);
					
					skin.button.fontSize = (int)(24*MasterManager.fontFactor*Screen.height);
					
					float width = levelTitle.Length*0.015f*h;
					float height = 0.03f*h;
					Utils.OutlinedButton(new Rect(x+screenPos.x-(width*0.5f), y+screenPos.y-(size/2) - height, width, height), levelTitle);
				}
			}
			
			skin.button.fontSize = (int)(32*MasterManager.fontFactor*Screen.height);
		}
		
		
		Vector3 myPos = MasterManager.player.transform.position;
		// Wraps the player into [-size, size] on each axis with a single step: x = size + 10
		// becomes -size + 10.
		if(myPos.x < -TeleportUtils.size) myPos.x += 2*TeleportUtils.size;
		if(myPos.x > TeleportUtils.size) myPos.x -= 2*TeleportUtils.size;
		if(myPos.z < -TeleportUtils.size) myPos.z += 2*TeleportUtils.size;
		if(myPos.z > TeleportUtils.size) myPos.z -= 2*TeleportUtils.size;
		
		//Player.
		Vector3 pPos = mainCam.WorldToScreenPoint(myPos);
		screenPos = new Vector2(pPos.x*w/mainCam.pixelWidth,h*(1.0f-(pPos.y/mainCam.pixelHeight)));
		if(screenPos.x > 0 && screenPos.x < w && screenPos.y > 0 && screenPos.y < h && mCam.IsInCurrentFloor(MasterManager.player.transform.position))
		{
			// Rotates the GUI matrix by the player's yaw around the icon's centre. It is reset to
			// identity afterwards so later GUI is not rotated.
			GUIUtility.RotateAroundPivot(MasterManager.player.transform.rotation.eulerAngles.y, new Vector2(x+screenPos.x, y+screenPos.y));
			GUI.DrawTexture(new Rect(x+screenPos.x-(size/2), y+screenPos.y-(size/2), size, size), mapAvatarIcon);
			GUI.matrix = Matrix4x4.identity ;
			GUI.color = Color.white;
		}
		
		// A zoom of 1000 / orthographicSize, so a size of 500 reads "2.0 X".
		float zoomL = 1000/mainCam.GetComponent<Camera>().orthographicSize;
		Utils.OutlinedButton(new Rect(x+0.01f*w, 0.01f*w + y, 0.2f*w, 0.05f*Screen.height), globalLocalization.GetLine("zoom") + " " + zoomL.ToString("f1") + " X");
		
		NotificationManager.Get().DisplayMapHelp();
	}
	
	/// <summary>
	/// Pairs a localisation key with the Link page it opens; the key plus "Help" gives its help
	/// line.
	/// </summary>
	private struct LinkMenuItem
	{
		public string localisationLine;
		public MenuSaveData.Menu menu;
		
		public LinkMenuItem(string line, MenuSaveData.Menu m)
		{
			localisationLine = line;
			menu = m;
		}
	}
	
}
