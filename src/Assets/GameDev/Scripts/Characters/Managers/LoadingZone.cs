using UnityEngine;

// Where another level begins (trigger tagged LoadingZone): the hero entering it goes to levelName; the world map
// shows levelName there once visited or mapped.
public class LoadingZone : MonoBehaviour
{
    public string levelName;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && GameManager.GetGameState() == GameManager.GameState.Game)
        {
            StoryManager.Get().LoadLevel(levelName);
        }
    }
}
