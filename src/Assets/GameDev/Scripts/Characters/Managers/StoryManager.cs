using UnityEngine;
using System.Collections;

// Starts a game and takes the player from level to level: fade out, load, put the player at the entry, fade in.
public class StoryManager : MonoBehaviour
{
	// called once a level is loaded and the game runs again
	public delegate void CallbackFinish();

	public static StoryManager Get()
	{
		GameObject manager = GameObject.FindGameObjectWithTag("StoryManager");

		if (manager == null)
		{
			manager = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Utils/Managers/storyManager"));
		}
		return manager.GetComponent<StoryManager>();
	}

	// A new player: new hero (life, items, missions), new item buttons, link device back to its main page
	public void InitPlayerData()
	{
		SaveData.hero = new HeroSaveData();
		SaveData.controls = new ControlSaveData();
		SaveData.menu = new MenuSaveData();
	}

	public void LoadLevel(string level)
	{
		// An empty id skips entry placement, so the player stays where the level puts him.
		LoadLevel(level, string.Empty, null);
	}

	// Arrives at the LevelLoader of that id in the new level
	public void LoadLevel(string level, string id)
	{
		LoadLevel(level, id, null);
	}

	public void LoadLevel(string level, CallbackFinish callback)
	{
		LoadLevel(level, string.Empty, callback);
	}

	private void LoadLevel(string level, string id, CallbackFinish callback)
	{
		Debug.Log("Load level " + level + " " + id);
		StartCoroutine(LoadLevelCoroutine(level, id, callback));
	}

	private IEnumerator LoadLevelCoroutine(string level, string id, CallbackFinish callback)
	{
		GameManager.SetLoadingGameState();

		FadeScreenManager fade = FadeScreenManager.Get();
		fade.FadeOut();
		// WaitForSeconds runs on scaled time, so the load waits for the fade-out; with
		// Time.timeScale at 0 this wait does not end.
		yield return new WaitForSeconds(fade.fadeLength);

		// the level is loaded at the end of the frame
		Application.LoadLevel(level);
		// Waits one frame so the new scene's objects exist before the player and the entries are
		// searched.
		yield return null;

		SaveData.level = level;

		// the player of the previous level is gone
		MasterManager.player = null;
		MasterManager.Get().UpdatePlayerLinks();

		// Levels without a player, such as the title menu, are never placed, whatever the id.
		if (MasterManager.player != null && id != string.Empty)
		{
			PlacePlayerAtEntry(id);
		}

		PathFindingManager.Get().LoadLevelGraph(level);

		GameManager.SetGameGameState();
		FadeScreenManager.Get().FadeIn();

		if (callback != null)
		{
			callback();
		}
	}

	// Puts the player in front of the LevelLoader of that id, out of its trigger, facing as it does
	private void PlacePlayerAtEntry(string id)
	{
		foreach (GameObject entry in GameObject.FindGameObjectsWithTag("LevelLoader"))
		{
			if (entry.GetComponent<LevelLoader>().id == id)
			{
				Vector3 position = entry.transform.position;
				Collider trigger = entry.GetComponent<Collider>();
				if (trigger != null)
				{
					// Moves out by the trigger's half-diagonal plus the controller's radius, so
					// the hero starts outside the trigger. For Levels' 2 by 2 by 2 box and a
					// radius of 0.5, that is 1.73 + 0.5, about 2.23 in front.
					position += entry.transform.forward * (trigger.bounds.extents.magnitude + MasterManager.playerCharacterController.radius);
				}
				MasterManager.playerControl.SetPosition(position, entry.transform.rotation);
				return;
			}
		}
		// With no matching entry, the player keeps the level's own start position.
		Debug.LogWarning("No LevelLoader " + id + " in " + Application.loadedLevelName);
	}
}
