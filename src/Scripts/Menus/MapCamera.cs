using UnityEngine;
using System.Collections.Generic;

// The map of the link device: an orthographic camera (child "mapCamera" of the HUD) looking down on the level
// around the player, one floor at a time, or on the whole world when zoomed out.
// Floors are the objects tagged MapFloor in the current level: each one's height is where its floor starts,
// its name is the localization key of the floor's name. A level without them has a single floor.
public class MapCamera : MonoBehaviour
{
	[HideInInspector]
	public bool localView = true;

	public float minSize = 25f;			// closest zoom (orthographic half height, in meters)
	public float localMaxSize = 500f;	// zooming out further shows the world map
	public float ceiling = 1000f;		// height of the camera above the top floor

	private Camera mapCamera;
	private List<float> floorHeights = new List<float>();
	private List<string> floorNames = new List<string>();
	private int floor = 0;
	private bool mapShown = false;

	void Awake()
	{
		foreach(Camera c in GetComponentsInChildren<Camera>())
		{
			if(c.name == "mapCamera")
			{
				mapCamera = c;
			}
		}
		if(mapCamera.targetTexture == null)
		{
			mapCamera.targetTexture = new RenderTexture(1024, 1024, 16);
		}
		floorHeights.Add(0f);
		floorNames.Add(string.Empty);
	}

	void Update()
	{
		bool show = GameManager.GetGameState() == GameManager.GameState.Game
			&& GameManager.GetInGameState() == GameManager.InGameState.LinkMenu
			&& SaveData.menu.linkCurrentMenu == MenuSaveData.Menu.Map;
		if(show && !mapShown)
		{
			OpenMap();
		}
		mapShown = show;
		if(!show)
		{
			return;
		}

		// zoom: Jump comes closer, Block sees further
		float size = mapCamera.orthographicSize;
		if(MasterManager.input.GetButton("Jump"))
		{
			size *= 1f - Time.deltaTime;
		}
		if(MasterManager.input.GetButton("Block"))
		{
			size *= 1f + Time.deltaTime;
		}

		if(localView && size > localMaxSize)
		{
			localView = false;
			PlaceCamera(Vector3.zero);
		}
		else if(!localView && size < TeleportUtils.size)
		{
			localView = true;
			mapCamera.orthographicSize = localMaxSize;
			PlaceCamera(MasterManager.player.transform.position);
		}
		else if(localView)
		{
			mapCamera.orthographicSize = Mathf.Clamp(size, minSize, localMaxSize);
		}
	}

	// the map opens on the player's floor, centered on the player
	private void OpenMap()
	{
		ReadFloors();
		floor = 0;
		for(int i = 0; i < floorHeights.Count; i++)
		{
			if(IsInFloor(MasterManager.player.transform.position, i))
			{
				floor = i;
			}
		}
		PlaceCamera(localView ? MasterManager.player.transform.position : Vector3.zero);
	}

	private void ReadFloors()
	{
		string level = Utils.GetCurrentLevel();
		List<GameObject> markers = new List<GameObject>();
		foreach(GameObject g in GameObject.FindGameObjectsWithTag("MapFloor"))
		{
			if(Utils.IsInLevel(g, level))
			{
				markers.Add(g);
			}
		}
		markers.Sort((a, b) => a.transform.position.y.CompareTo(b.transform.position.y));

		floorHeights.Clear();
		floorNames.Clear();
		foreach(GameObject g in markers)
		{
			floorHeights.Add(g.transform.position.y);
			floorNames.Add(g.name);
		}
		if(floorHeights.Count == 0)
		{
			floorHeights.Add(0f);
			floorNames.Add(string.Empty);
		}
	}

	// above the current floor (under the next one) in the level, above the world for the world map
	private void PlaceCamera(Vector3 center)
	{
		float y = floorHeights[floorHeights.Count - 1] + ceiling;
		if(!localView)
		{
			mapCamera.orthographicSize = TeleportUtils.size;
		}
		else if(floor + 1 < floorHeights.Count)
		{
			y = floorHeights[floor + 1];
		}
		mapCamera.transform.position = new Vector3(center.x, y, center.z);
	}

	public Camera GetCamera()
	{
		return mapCamera;
	}

	// next floor, back to the first after the last
	public void ChangeMapFloor()
	{
		floor = (floor + 1) % floorHeights.Count;
		PlaceCamera(mapCamera.transform.position);
	}

	public int GetFloor()
	{
		return floor;
	}

	public int GetFloorsTotal()
	{
		return floorHeights.Count;
	}

	public string GetMapFloorName(int i)
	{
		return floorNames[i];
	}

	// the world map shows every floor
	public bool IsInCurrentFloor(Vector3 position)
	{
		return !localView || IsInFloor(position, floor);
	}

	// the first floor goes down without end, the last one up
	public bool IsInFloor(Vector3 position, int i)
	{
		return (i == 0 || position.y >= floorHeights[i]) && (i + 1 >= floorHeights.Count || position.y < floorHeights[i + 1]);
	}
}
