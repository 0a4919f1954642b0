/*
 * Announces which map zone the active camera has entered. In the Game state, and after a
 * one-second delay that restarts on each level load, it tests the camera against every object
 * tagged "Zone". On entering a new zone it marks that zone as visited in the story data. It also
 * shows the zone's localized name as the location notification.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    private string lastInZone = string.Empty;
    private string inZone = string.Empty;
    private float delay = 1.0f;

    /// <summary>
    /// Returns the component on the object tagged "LevelManager", instantiating the prefab from
    /// Resources if none exists.
    /// </summary>
    public static LevelManager Get()
    {
        GameObject managerObj = GameObject.FindGameObjectWithTag("LevelManager");

        if (managerObj == null)
        {
            managerObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Utils/Managers/levelManager"));
        }
        return managerObj.GetComponent<LevelManager>();
    }

    void Update()
    {
        if (GameManager.GetGameState() != GameManager.GameState.Game)
        {
            return;
        }

        if (delay > 0.0f)
        {
            delay -= Time.deltaTime;
            return;
        }
        GameObject camera = Utils.GetActiveCamera();

        if (!camera)
        {
            return;
        }
        if (GameManager.GetGameState() != GameManager.GameState.Game)
        {
            return;
        }

        GameObject[] zones = GameObject.FindGameObjectsWithTag("Zone");

        inZone = string.Empty;
        foreach (GameObject zone in zones)
        {
            float distance = (camera.transform.position - zone.transform.position).magnitude;

            // Each zone is a sphere whose radius is half its X scale, so a zone scaled 40 covers
            // 20 units; when zones overlap, the last one found wins.
            if (distance < zone.transform.localScale.x / 2)
            {
                inZone = Utils.GetLevelOf(zone);
            }
        }
        if (inZone != lastInZone && inZone != string.Empty)
        {
            string line = MasterManager.Get().globalLocalization.GetLine(inZone);
            Debug.Log("ZOOOOOOOOOOOONE " + inZone + " " + line);
            SaveData.story[inZone + "Visited"] = "Visited";
            NotificationManager.Get().SetLocation(line);
        }
        // Leaving every zone stores an empty string, so re-entering the same zone announces it
        // again.
        lastInZone = inZone;
    }

    void OnLevelWasLoaded(int level)
    {
        Debug.Log("On level loaded !");
        delay = 1.0f;
    }
}
