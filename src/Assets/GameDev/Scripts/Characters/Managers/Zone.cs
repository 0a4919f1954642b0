using UnityEngine;

// A zone of a level (tagged Zone): a sphere of diameter localScale.x named after its level (Utils.GetLevelOf).
// LevelManager shows its name and records it visited when the camera enters it.
public class Zone : MonoBehaviour
{
    // the link device shows the map here only once the level's map is found (story key level + "Map")
    public bool needsMap = true;
}
