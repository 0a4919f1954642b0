using UnityEngine;

// A place shown on the map (tag MapPoint) once the map it belongs to is found
public class MapPoint : MonoBehaviour
{
	public string mapName;	// the map: shown when SaveData.story holds mapName + "Map"
	public string nameKey;	// localization key of the place's name
}
