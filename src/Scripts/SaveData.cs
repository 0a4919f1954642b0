using UnityEngine;
using System.Collections.Generic;

// Everything a save file holds (SaveLoadManager writes SaveLoadManager.data with BinaryFormatter).
// The game reads and writes the current game through the statics: they stand for the fields of
// SaveLoadManager.data, so loading a file (which replaces data) changes what they answer.
[System.Serializable]
public class SaveData {

	private HeroSaveData heroData = new HeroSaveData();
	private MenuSaveData menuData = new MenuSaveData();
	private ControlSaveData controlsData = new ControlSaveData();

	private Dictionary<string, string> storyData = new Dictionary<string, string>();      // story events ("linkFound", level+"Visited", ...)
	private Dictionary<string, string> dialogsData = new Dictionary<string, string>();    // dialogs said
	private Dictionary<string, string> itemsData = new Dictionary<string, string>();      // objects of the levels taken, opened or destroyed (by full name)
	private Dictionary<string, string> paintingsData = new Dictionary<string, string>();  // paintings collected
	private Dictionary<string, int> inventoryData = new Dictionary<string, int>();        // inventory: count of each thing
	private Dictionary<string, int> mechanicsData = new Dictionary<string, int>();        // mechanisms' states and powers (by full name)
	private Dictionary<string, int> animalsData = new Dictionary<string, int>();          // animals found
	private Dictionary<string, int> flowersData = new Dictionary<string, int>();          // flowers collected

	private string levelName = string.Empty;
	private float playedTimeData;

	// Vector3 can not be serialized: the player's position is kept as three floats
	private float playerX;
	private float playerY;
	private float playerZ;

	public static HeroSaveData hero {
		get { return SaveLoadManager.data.heroData; }
		set { SaveLoadManager.data.heroData = value; }
	}

	public static MenuSaveData menu {
		get { return SaveLoadManager.data.menuData; }
		set { SaveLoadManager.data.menuData = value; }
	}

	public static ControlSaveData controls {
		get { return SaveLoadManager.data.controlsData; }
		set { SaveLoadManager.data.controlsData = value; }
	}

	public static Dictionary<string, string> story {
		get { return SaveLoadManager.data.storyData; }
	}

	public static Dictionary<string, string> dialogs {
		get { return SaveLoadManager.data.dialogsData; }
	}

	public static Dictionary<string, string> items {
		get { return SaveLoadManager.data.itemsData; }
	}

	public static Dictionary<string, string> paintings {
		get { return SaveLoadManager.data.paintingsData; }
	}

	public static Dictionary<string, int> inventory {
		get { return SaveLoadManager.data.inventoryData; }
	}

	public static Dictionary<string, int> mechanics {
		get { return SaveLoadManager.data.mechanicsData; }
	}

	public static Dictionary<string, int> animals {
		get { return SaveLoadManager.data.animalsData; }
	}

	public static Dictionary<string, int> flowers {
		get { return SaveLoadManager.data.flowersData; }
	}

	// the level the game is in (Application's level name)
	public static string level {
		get { return SaveLoadManager.data.levelName; }
		set { SaveLoadManager.data.levelName = value; }
	}

	// seconds played in this game
	public static float playedTime {
		get { return SaveLoadManager.data.playedTimeData; }
		set { SaveLoadManager.data.playedTimeData = value; }
	}

	// where the player was when the game was saved
	public static Vector3 playerPosition {
		get { return new Vector3(SaveLoadManager.data.playerX, SaveLoadManager.data.playerY, SaveLoadManager.data.playerZ); }
	}

	// forgets the progress of the game (the player's own data is made anew by StoryManager.InitPlayerData)
	public static void Clear() {
		SaveData data = SaveLoadManager.data;

		data.storyData.Clear();
		data.dialogsData.Clear();
		data.itemsData.Clear();
		data.paintingsData.Clear();
		data.inventoryData.Clear();
		data.mechanicsData.Clear();
		data.animalsData.Clear();
		data.flowersData.Clear();

		data.levelName = string.Empty;
		data.playedTimeData = 0f;
		data.playerX = 0f;
		data.playerY = 0f;
		data.playerZ = 0f;
	}

	// before saving: where the player is
	public void PreSaveUpdate() {
		if (MasterManager.player != null) {
			Vector3 position = MasterManager.player.transform.position;
			playerX = position.x;
			playerY = position.y;
			playerZ = position.z;

			levelName = Application.loadedLevelName;
		}
	}

	// once the saved level is loaded: the player goes back where he was saved
	public void PostLoadUpdate() {
		if (MasterManager.player != null) {
			MasterManager.playerControl.SetPosition(new Vector3(playerX, playerY, playerZ), MasterManager.player.transform.rotation);
		}
	}
}
