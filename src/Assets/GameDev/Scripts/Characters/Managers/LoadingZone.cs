using UnityEngine;

// Where another level begins (tagged LoadingZone): the world map shows levelName there once visited or mapped.
public class LoadingZone : MonoBehaviour
{
    public string levelName;
}
