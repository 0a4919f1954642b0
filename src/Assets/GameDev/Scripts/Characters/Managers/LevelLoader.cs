using UnityEngine;

// A level exit (trigger tagged LevelLoader): the hero touching it goes to levelName, and arrives there at the
// LevelLoader with the same id. A direct loader loads at once, the others wait for the action button.
public class LevelLoader : MonoBehaviour
{
    public string levelName;
    public string id;
    public bool directLoad;
}
