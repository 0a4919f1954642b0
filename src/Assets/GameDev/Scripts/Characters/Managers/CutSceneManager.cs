using UnityEngine;
using System.Collections.Generic;

// A cutscene the player can skip: its callback puts the scene in its final state
public class EscapableCutscene
{
	public delegate void SkipCallback(string key);

	private SkipCallback skipCallback;

	public static EscapableCutscene CreateEscapableCutscene(SkipCallback callback)
	{
		EscapableCutscene cutscene = new EscapableCutscene();
		cutscene.skipCallback = callback;
		return cutscene;
	}

	public void Skip(string key)
	{
		skipCallback(key);
	}
}

// Keeps the animations playing as cutscenes (the hero waits while any is registered) and their cameras
public class CutSceneManager : MonoBehaviour
{
	private static CutSceneManager cutSceneManager;

	// registered animations, oldest first (a key is there once per registration)
	private List<string> anims = new List<string>();
	private Dictionary<string, EscapableCutscene> escapables = new Dictionary<string, EscapableCutscene>();
	// cutscene camera of each key, the last one is the active camera
	private List<string> cameraKeys = new List<string>();
	private Dictionary<string, GameObject> cameras = new Dictionary<string, GameObject>();

	public static CutSceneManager Get()
	{
		if (cutSceneManager == null)
		{
			cutSceneManager = MasterManager.Get().GetComponent<CutSceneManager>();
		}
		return cutSceneManager;
	}

	public void RegisterAnim(string key)
	{
		anims.Add(key);
	}

	public void RegisterAnim(string key, EscapableCutscene cutscene)
	{
		anims.Add(key);
		escapables[key] = cutscene;
	}

	public void RemoveAnim(string key)
	{
		anims.Remove(key);
		if (!anims.Contains(key))
		{
			escapables.Remove(key);
		}
	}

	public bool IsPlaying()
	{
		return anims.Count > 0;
	}

	// the camera of this cutscene, created at the first call and made the active camera
	public GameObject GetCutsceneCamera(string key)
	{
		if (cameras.ContainsKey(key) && cameras[key] != null)
		{
			return cameras[key];
		}

		GameObject cutsceneCamera = Utils.Instantiate("Prefabs/Utils/cutsceneCamera");
		cameras[key] = cutsceneCamera;
		cameraKeys.Remove(key);
		cameraKeys.Add(key);
		Utils.SetActiveCamera(cutsceneCamera.GetComponent<Camera>());
		return cutsceneCamera;
	}

	// destroys the camera of this cutscene and goes back to the previous cutscene camera or to the main camera
	public void RemoveCutsceneCamera(string key)
	{
		if (!cameras.ContainsKey(key))
		{
			return;
		}

		if (cameras[key] != null)
		{
			Destroy(cameras[key]);
		}
		cameras.Remove(key);
		cameraKeys.Remove(key);

		if (cameraKeys.Count > 0 && cameras[cameraKeys[cameraKeys.Count - 1]] != null)
		{
			Utils.SetActiveCamera(cameras[cameraKeys[cameraKeys.Count - 1]].GetComponent<Camera>());
		}
		else
		{
			GameObject mainCamera = Utils.GetMainCamera();
			if (mainCamera != null)
			{
				Utils.SetActiveCamera(mainCamera.GetComponent<Camera>());
			}
		}
	}

	public bool IsUsingCutsceneCamera()
	{
		foreach (string key in cameraKeys)
		{
			if (cameras[key] != null)
			{
				return true;
			}
		}
		return false;
	}

	// the current escapable cutscene is the last registered one that can be skipped
	private string GetCurrentEscapableKey()
	{
		for (int i = anims.Count - 1; i >= 0; i--)
		{
			if (escapables.ContainsKey(anims[i]))
			{
				return anims[i];
			}
		}
		return null;
	}

	public bool IsCurrentSceneEscapable()
	{
		return GetCurrentEscapableKey() != null;
	}

	// skips the current cutscene once: its callback runs with its key
	public void EscapeCurrentCutscene()
	{
		string key = GetCurrentEscapableKey();
		if (key == null)
		{
			return;
		}

		EscapableCutscene cutscene = escapables[key];
		escapables.Remove(key);
		cutscene.Skip(key);
	}

	// the animations and cameras of the previous level are gone with it
	void OnLevelWasLoaded(int level)
	{
		anims.Clear();
		escapables.Clear();
		cameras.Clear();
		cameraKeys.Clear();
	}
}
