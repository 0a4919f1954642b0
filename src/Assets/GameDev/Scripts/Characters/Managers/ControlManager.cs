using UnityEngine;

// The player's controls: the hero takes stick input only while this manager exists
public class ControlManager : MonoBehaviour
{
	public static ControlManager Get()
	{
		GameObject manager = GameObject.FindGameObjectWithTag("ControlManager");

		if (manager == null)
		{
			// With no object tagged ControlManager, one comes from the prefab; without that tag,
			// each call adds another.
			manager = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Utils/Managers/controlManager"));
		}
		return manager.GetComponent<ControlManager>();
	}
}
