/*
 * Central hub that keeps the game's shared managers, settings and links together. Awake keeps only
 * the first object tagged "MasterManager" and creates the Rewired input player. It then gathers
 * the other singleton managers under its transform, loads the global localization and default
 * preferences, and starts the current scene either as a menu or through the StoryManager. Static
 * fields hand the player, camera, dialog and cutscene components to other code, and
 * UpdatePlayerLinks refreshes the player and camera ones. Each frame, Update measures real frame
 * time, applies the volumes through the fade factor, counts play time and handles hotkeys. OnGUI
 * draws the frame-time readout and a software cursor.
 */
using UnityEngine;
using System.Collections;
using Rewired;
using System.IO;
using System;

public class MasterManager : MonoBehaviour
{
	public GUISkin skin;
	public Texture2D cursor;
	public bool showDevNotif = true;
	public bool backgroundZoneLoad = true;
	[HideInInspector]
	public bool usingGamepad;
	[HideInInspector]
	public bool showMap;
	/// <summary>
	/// Rewired player 0, assigned in Awake and polled in Update for Fire1 and Start.
	/// </summary>
	[HideInInspector]
	public static Player input;
	/// <summary>
	/// Sizes fonts from screen height: 25 * fontFactor * 1080 is about 27.4, truncated to 27 pixels
	/// at 1080 lines.
	/// </summary>
	public static float fontFactor = 0.001015625f;
	public static bool demoRelease = true;
	
	public float masterSoundVolume;
	public float masterMusicVolume;
	[HideInInspector]
	public float currentMusicVolume;
	[HideInInspector]
	public bool hideGameHUD;

	private static MasterManager masterManager;
	public static bool allowCheats = false;
	/// <summary>
	/// Frame times use realtimeSinceStartup; highestDeltaTime holds the worst frame until F7 resets
	/// it.
	/// </summary>
	private float lastDeltaTime;
	private float lastUpdateTime;

	private float highestDeltaTime;

	/// <summary>
	/// Awake overwrites this with 1, and Update clamps it and the other two volumes to the range 0
	/// to 1.
	/// </summary>
	public float masterVolume = 0.1f;

	public Localization globalLocalization;

	/// <summary>
	/// UpdatePlayerLinks caches these and looks them up again only once they read as null.
	/// </summary>
	public static GameObject player;
	public static MainCharacterControl playerControl;
	public static CharacterController playerCharacterController;
	public static GameObject mainCamera;
	public static MouseCameraControl mainCameraControl;
	public static DialogPlayer dialogPlayer;
	public static CutSceneManager cutSceneManager;

	private AsyncOperation async;

	/// <summary>
	/// Waits 0.05 seconds before opening the main menu.
	/// </summary>
	private IEnumerator DelayedMainMenu()
	{
		yield return new WaitForSeconds(0.05f);
		MenuManager.Get().RunMainMenu();
	}

	void Awake()
	{
		Debug.Log("MasterManager Starts");
		Application.targetFrameRate = 60;
		// The count includes this object, so a second manager destroys itself and returns before
		// any setup, leaving the first one's state untouched.
		if (GameObject.FindGameObjectsWithTag("MasterManager").Length > 1)
		{
			DestroyImmediate(this.gameObject);
			return;
		}

		// init RewiredInput
		GameObject rewiredManager = Utils.Instantiate ("Prefabs/Utils/Managers/Rewired Input Manager");
		rewiredManager.transform.parent = this.transform;
		input = ReInput.players.GetPlayer(0);

		// Each Get() finds or creates its manager, and parenting puts all of them under this
		// object's transform.
		DayManager.Get().transform.parent = this.transform;
		HUDManager.Get().transform.parent = this.transform;
		ControlManager.Get().transform.parent = this.transform;
		StoryManager.Get().transform.parent = this.transform;
		GameManager.Get().transform.parent = this.transform;
		
		MenuManager.Get().transform.parent = this.transform;
		LevelManager.Get().transform.parent = this.transform;
		NotificationManager.Get().transform.parent = this.transform;
		PathFindingManager.Get().transform.parent = this.transform;
		FadeScreenManager.Get().transform.parent = this.transform;
		MusicManager.Get().transform.parent = this.transform;
		// These must be components on this same object; playerPause dereferences both.
		dialogPlayer = (DialogPlayer)GetComponent (typeof(DialogPlayer));
		cutSceneManager = (CutSceneManager)GetComponent (typeof(CutSceneManager));

		// GlobalLocalization
		globalLocalization = new Localization();
		globalLocalization.LoadFromString(((TextAsset)Resources.Load("Texts/globalLocalization")).text);
		
		masterVolume = 1f;
		masterSoundVolume = 1f;
		masterMusicVolume = 1f;
		lastUpdateTime = Time.realtimeSinceStartup;

		// Defaults are written only when the key is missing, so saved choices are kept.
		if (!PlayerPrefs.HasKey("Language"))
		{
			PlayerPrefs.SetInt("Language", 1);
			PlayerPrefs.Save();
		}

		if (!PlayerPrefs.HasKey("CameraYFactor"))
		{
			PlayerPrefs.SetFloat("CameraYFactor", 1.0f);
			PlayerPrefs.Save();
		}

		// Low priority limits how much frame time background loading takes.
		Application.backgroundLoadingPriority = ThreadPriority.Low;

		// Pas de main camera ? Instanciation du fichier "mainCamera" dans prefabs
		if (!Camera.main)
		{
			Instantiate(Resources.Load("Prefabs/Utils/mainCamera"));
		}

		// Menus don't need to be loaded by the StoryManager
		if (Application.loadedLevelName == "titleMenu" || Application.loadedLevelName == "credits")
		{
			// Calling OnLevelWasLoaded directly gives the starting menu scene the same camera and
			// menu setup as a later load.
			OnLevelWasLoaded(0);
		}
		else
		{
			StoryManager.Get().LoadLevel(Application.loadedLevelName);
		}
		// Runs after the camera may have been instantiated above, so mainCamera can be found.
		UpdatePlayerLinks();
		Debug.Log("Blend One " + (int)UnityEngine.Rendering.BlendMode.One + " " + (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
	}

	/// <summary>
	/// Caches the component in a static; on a miss it finds the tagged object or instantiates the
	/// prefab from Resources.
	/// </summary>
	public static MasterManager Get()
	{
		if (masterManager == null)
		{
			GameObject managerObject = GameObject.FindGameObjectWithTag("MasterManager");
			
			if (managerObject == null)
			{
				managerObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Utils/Managers/masterManager"));
			}
			masterManager = managerObject.GetComponent<MasterManager>();
		}
		return masterManager;
	}
	
	/// <summary>
	/// True while a dialog or cutscene plays or the cutscene camera is active; needs Awake to have
	/// set both statics first.
	/// </summary>
	public static bool playerPause()
	{
		return dialogPlayer.IsPlaying() || cutSceneManager.IsPlaying() || cutSceneManager.IsUsingCutsceneCamera();
	}

	public void UpdatePlayerLinks()
	{
		// A destroyed Unity object compares equal to null, so after a scene change the player and
		// camera are searched for again.
		if (player == null)
		{
			player = GameObject.FindGameObjectWithTag("Player");
			
			if (player != null)
			{
				playerControl = player.GetComponent<MainCharacterControl>();
			}
			if (player != null)
			{
				playerCharacterController = player.GetComponent<CharacterController>();
			}
		}

		if (mainCamera == null)
		{
			mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
			
			if (mainCamera != null)
			{
				mainCameraControl = (MouseCameraControl)mainCamera.GetComponent(typeof(MouseCameraControl));
			}
		}
	}

	void Update()
	{
		// Real time keeps the readout independent of timeScale, for example during the F3 freeze;
		// 0.020 s between frames reads as 50 fps.
		lastDeltaTime = Time.realtimeSinceStartup - lastUpdateTime;
		lastUpdateTime = Time.realtimeSinceStartup;

		if (lastDeltaTime > highestDeltaTime)
		{
			highestDeltaTime = lastDeltaTime;
		}

		masterVolume = Mathf.Clamp(masterVolume, 0f, 1f);
		masterSoundVolume = Mathf.Clamp(masterSoundVolume, 0f, 1f);
		masterMusicVolume = Mathf.Clamp(masterMusicVolume, 0f, 1f);

		// Debugs hotkeys added
		if (Input.GetKeyDown(KeyCode.P) && Debug.isDebugBuild)
		{
			Debug.Break();
		}

		// The fade factor scales both volumes: a factor of 0.5, sound 1 and master 0.8 give a
		// listener volume of 0.4.
		AudioListener.volume = FadeScreenManager.Get().GetFactor() * masterSoundVolume * masterVolume;
		currentMusicVolume = FadeScreenManager.Get().GetFactor() * masterMusicVolume * masterVolume;

		if (GameManager.GetGameState() == GameManager.GameState.Game)
		{
			// Scaled deltaTime is used, so time spent at a timeScale of 0 does not count.
			SaveData.playedTime += Time.deltaTime;
		}
		
		// Everything below (screenshots, cheats, skipping and the Start button) is ignored while
		// loading or while the fade factor is below 1.
		if (GameManager.GetGameState() == GameManager.GameState.Loading || FadeScreenManager.Get().GetFactor() < 1.0f)
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.F1))
		{
			DateTime now = DateTime.Now;
			// Builds a name of the form yyyyMMdd_HHmmss.png, with two-digit fields after the year.
			string filename = now.Year + now.Month.ToString("D2") + now.Day.ToString("D2") + "_" + now.Hour.ToString("D2") + now.Minute.ToString("D2") + now.Second.ToString("D2") + ".png";
			
			if (!Application.isEditor)
			{
				// Outside the editor, the relative path puts the file one folder above the current
				// root.
				Application.CaptureScreenshot("..\\" + filename);
			}
			else
			{
				Application.CaptureScreenshot("E:\\tmp\\screenshots\\" + filename);
			}
		}

		if (Input.GetKeyDown(KeyCode.F2) && Debug.isDebugBuild)
		{
			DateTime now = DateTime.Now;
			string filename = now.Year + now.Month.ToString("D2") + now.Day.ToString("D2") + "_" + now.Hour.ToString("D2") + now.Minute.ToString("D2") + now.Second.ToString("D2") + ".png";

			// The second argument is the supersize factor, so the image is twice the screen
			// resolution.
			Application.CaptureScreenshot("E:\\tmp\\screenshots\\" + filename, 2);
		}

		if (Input.GetKeyDown(KeyCode.F3) && Debug.isDebugBuild)
		{
			Utils.TimeScale(0.0f);

			DateTime now = DateTime.Now;
			string filename = @"E:\tmp\screenshots\" + now.Year + now.Month.ToString("D2") + now.Day.ToString("D2") + "_" + now.Hour.ToString("D2") + now.Minute.ToString("D2") + now.Second.ToString("D2") + ".png";

			// At 1920x1080 a factor of 6 renders 11520x6480; timeScale is 0 during the render and
			// set back to 1 afterwards.
			int factor = 6;

			mainCameraControl.TakeScreenshot(Screen.width * factor, Screen.height * factor);
			Utils.TimeScale(1.0f);
			
			byte[] image = mainCameraControl.screenShot.EncodeToPNG();
			System.IO.File.WriteAllBytes(filename, image);
			
			print(string.Format("Took screenshot to: {0}", filename));
		}

		if (Input.GetKeyDown(KeyCode.F4))
		{
            if (Debug.isDebugBuild || allowCheats || Application.isEditor)
            {
                SaveData.hero.money += 1000;
            }
		}

		if (Input.GetKeyDown(KeyCode.F5))
		{
			if (Debug.isDebugBuild || allowCheats || Application.isEditor)
			{
				// Raises hero stats, enables a fixed set of missions, completes two of them, and
				// marks story and dialog keys.
				SaveData.hero.lifeMax = 100.0f;
				SaveData.hero.life = 100.0f;
				SaveData.hero.climbForceMax = 10000.0f;
				SaveData.hero.climbForce = 10000.0f;
				NotificationManager.Get().AddNotif(globalLocalization.GetLine("godMode"));
                SaveData.hero.EnableMission("thePirateWarehouse");
                SaveData.hero.EnableMission("theEgg");
                SaveData.hero.EnableMission("catsEyes");
                SaveData.hero.EnableMission("theBoDojo");
                SaveData.hero.EnableMission("thePlan2");
                SaveData.hero.EnableMission("thePlan3");
                SaveData.hero.EnableMission("thePlan4");
                SaveData.hero.EnableMission("plan10");
                SaveData.hero.EnableMission("plan11");
                SaveData.hero.EnableMission("plan12");
                SaveData.hero.EnableMission("plan13");
                SaveData.hero.EnableMission("plan14");
                SaveData.hero.EnableMission("plan15");
                SaveData.hero.EnableMission("plan16");
                SaveData.hero.EnableMission("plan17");
                SaveData.hero.EnableMission("plan18");
                SaveData.hero.EnableMission("plan19");
                SaveData.hero.EnableMission("plan20");
                SaveData.hero.EnableMission("plan21");
                SaveData.hero.EnableMission("plan22");
                SaveData.hero.EnableMission("plan23");
                SaveData.hero.EnableMission("plan24");
                SaveData.hero.EnableMission("plan25");
                SaveData.hero.EnableMission("plan26");
                SaveData.hero.EnableMission("plan27");
                SaveData.hero.EnableMission("plan28");
                SaveData.hero.EnableMission("plan29");
                SaveData.story["redMagnetiteFound"] = string.Empty;

                SaveData.hero.MissionComplete("thePirateWarehouse");

                SaveData.story["aqualumsMap"] = "Found";

				SaveData.dialogs["lemonade"] = "Said";
				SaveData.dialogs["wedding"] = "Said";
				SaveData.dialogs["woofy"] = "Said";
			}
		}

		if (Input.GetKeyDown(KeyCode.F6))
		{
			if (Debug.isDebugBuild || allowCheats || Application.isEditor)
			{
				// These two keys are added only after a ContainsKey check, while the indexer
				// assignments below set values directly.
				if (!SaveData.story.ContainsKey("linkFound"))
				{
					SaveData.story.Add("linkFound", string.Empty);
				}
				if (!SaveData.inventory.ContainsKey("link"))
				{
					SaveData.inventory.Add("link", 1);
				}
                    SaveData.hero.EnableItem(ItemName.Bo);
                    SaveData.hero.EnableItem(ItemName.Arrow);
                    SaveData.hero.EnableItem(ItemName.Stones);
                    SaveData.hero.EnableItem(ItemName.Grapple);
                    SaveData.hero.EnableItem(ItemName.Bomb);
                    SaveData.hero.EnableItem(ItemName.RegenFruit);
                    SaveData.hero.EnableItem(ItemName.Flute);
                    SaveData.hero.EnableItem(ItemName.MagneticArrow);
                    SaveData.hero.EnableItem(ItemName.Apple);
                    SaveData.hero.EnableItem(ItemName.ConchShell);
                    SaveData.hero.EnableItem(ItemName.MagneticGauntlet);
                    SaveData.hero.EnableItem(ItemName.Fins);
                SaveData.hero.items[(int)ItemName.Stones].ammo += 100;
                SaveData.hero.items[(int)ItemName.Bomb].ammo += 100;
                SaveData.hero.items[(int)ItemName.Apple].ammo += 50;
                SaveData.hero.items[(int)ItemName.Grapple].range = 5000.0f;
                SaveData.hero.items[(int)ItemName.MagneticArrow].ammo += 30;
                SaveData.hero.items[(int)ItemName.ConchShell].ammo += 10;
                SaveData.controls.primary = ItemName.Bo;

				SaveData.story["animals"] = string.Empty;
				SaveData.story["flowers"] = string.Empty;
				SaveData.story["paintings"] = string.Empty;

		
				NotificationManager.Get().AddNotif(globalLocalization.GetLine("godMode"));
                SaveData.animals["turtle"] = 4;
                SaveData.story["scene020_globalAqualumsContestSeen"] = "Seen";
                SaveData.story["greenIslandMap"] = "Found";
                
				SaveData.story["pirateIslandMap"] = "Found";
                SaveData.story["captainKeyFound"] = "Found";
                SaveData.story["robotKeyFound"] = "Found";
                SaveData.story["collectionRoomKeyFound"] = "Found";
                SaveData.inventory["magnetiteCapsule"] = 1;
                SaveData.inventory["collectionRoomKey"] = 1;
				SaveData.inventory["leverArm"] = 2;
                SaveData.inventory["robotKey"] = 1;
                SaveData.hero.MissionComplete("theEgg");
                SaveData.inventory["musicLia"] = 1;
                SaveData.inventory["musicGrow"] = 1;
                SaveData.inventory["musicDayNight"] = 1;
                SaveData.inventory["musicSleep"] = 1;
                // Adds the statue if missing and otherwise increments it, so each press adds one.
                if (!SaveData.inventory.ContainsKey("flippyStatue"))
                {
                    SaveData.inventory.Add("flippyStatue", 1);
                }
                else
                {
                    SaveData.inventory["flippyStatue"]++;
                }

                SaveData.story["pirateArenaMap"] = "found";
				SaveData.story["slingshotDungeonMap"] = "found";

                SaveData.dialogs["talDontGoInWater"] = "Said";
				SaveData.dialogs["talTurtle1"] = "Said";
                SaveData.dialogs["apple"] = "Said";
                SaveData.dialogs["regenFruit"] = "Said";
                SaveData.dialogs["arrows"] = "Said";
                SaveData.dialogs["bomb"] = "Said";
                SaveData.dialogs["talTurtle1"] = "Said";
			}
		}

		if (Input.GetKeyDown(KeyCode.F7))
		{
			// Resets the worst-frame record shown in OnGUI.
			highestDeltaTime = 0.0f;
		}

		if (Input.GetKeyDown(KeyCode.F9))
		{
			masterMusicVolume = 0.0f;
		}

		if (Input.GetKeyDown(KeyCode.F10))
		{
			masterSoundVolume = 0.0f;
		}

		// Works in every build; while set, OnGUI returns after assigning the skin.
		if (Input.GetKeyDown(KeyCode.H))
		{
			hideGameHUD = !hideGameHUD;
		}

		if (Input.GetKeyDown(KeyCode.I))
		{
			// Skipped until UpdatePlayerLinks has found a player.
			if ((Debug.isDebugBuild || allowCheats || Application.isEditor) && playerControl != null)
			{
				playerControl.invisible = !playerControl.invisible;
			}
		}

        // Fire1 skips a cutscene only while its help prompt is visible and the current scene
        // allows escaping.
        if (input.GetButtonDown("Fire1") && NotificationManager.Get().IsCutSceneHelpVisible() && CutSceneManager.Get().IsCurrentSceneEscapable())
        {
            CutSceneManager.Get().EscapeCurrentCutscene();
        }

        if (input.GetButtonDown("Start"))
        {
            // During play, Start opens the in-game menu unless the link menu is active; in a menu
            // it closes the menu, except on the title screen.
            if (GameManager.GetGameState() == GameManager.GameState.Game && GameManager.GetInGameState() != GameManager.InGameState.LinkMenu)
            {
                MenuManager.Get().RunInGameMenu();
            }
            else if (GameManager.GetGameState() == GameManager.GameState.Menu && Application.loadedLevelName != "titleMenu")
            {
                MenuManager.Get().QuitMenu();
            }
        }
	}

	void OnGUI()
	{
		int Width = Screen.width;
		int Height = Screen.height;

		// The skin is assigned before the hide check, so it is set even when nothing is drawn.
		GUI.skin = skin;

		if (hideGameHUD)
		{
			return;
		}

		GUI.depth = 2;
		GUI.skin.label.alignment = TextAnchor.LowerRight;
		GUI.skin.label.fontSize = (int)(25.0f * fontFactor * Height);
		string line = "";
		// Shows the last and worst frame times with their rates, for example 0.016 (62.5 fps).
		line += lastDeltaTime.ToString("F3") + " (" + (1f / lastDeltaTime).ToString("F1") + " fps)" + " - " + highestDeltaTime.ToString("F3") + " (" + (1f / highestDeltaTime).ToString("F1") + " fps)";
		if(showDevNotif)
		{
			line += "\n" + globalLocalization.GetLine ("gameUnderDev");
		}



		// The rect covers the screen except a right and bottom margin of 1% of the width, so the
		// lower-right text sits in that corner.
		Utils.OutlinedLabel(new Rect(0,  0 * Height, .99f * Width, Height - 0.01f * Width), line);
		
		GUI.skin.label.alignment = TextAnchor.UpperLeft;

		if (Cursor.lockState == CursorLockMode.None)
		{
			GUI.depth = 6;
			// Input.mousePosition counts y from the bottom and GUI from the top, hence Height
			// minus y; the cursor is drawn only while it is unlocked.
			GUI.DrawTexture(new Rect(Input.mousePosition.x, Height - Input.mousePosition.y, 50, 50), cursor);
		}

	}

	void OnLevelWasLoaded(int level)
	{
		// Both menu scenes put the camera at the same fixed pose; only the title screen also opens
		// the main menu, after a delay.
		if (Application.loadedLevelName == "titleMenu")
		{
			StartCoroutine( DelayedMainMenu() );
			Camera.main.transform.position = new Vector3(14.59f, 29.6f, -13.83f);
			Camera.main.transform.rotation = Quaternion.identity;
		}
		
		if (Application.loadedLevelName == "credits")
		{
			Camera.main.transform.position = new Vector3(14.59f, 29.6f, -13.83f);
			Camera.main.transform.rotation = Quaternion.identity;
		}
	}
}
