using UnityEngine;

// The player's controls: the hero takes stick input only while this manager exists
public class ControlManager : MonoBehaviour
{
	public static ControlManager Get()
	{
		GameObject gameObject = GameObject.FindGameObjectWithTag("ControlManager");

		if (gameObject == null)
		{
			gameObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Utils/Managers/controlManager"));
		}
		return gameObject.GetComponent<ControlManager>();
	}
}
