using UnityEngine;
using System.Collections.Generic;

public static class TeleportUtils
{
	// The world wraps around: past -size or +size on x or z the player comes back on the other side,
	// and the objects of the list (projectiles, water effects, ...) move across with it.
	public static float size = 1000.0f;

	private static List<GameObject> teleportList = new List<GameObject>();

	public static void AddToTeleportList(GameObject g)
	{
		if (!teleportList.Contains(g))
		{
			teleportList.Add(g);
		}
	}

	public static void CheckTeleport()
	{
		GameObject player = MasterManager.player;
		if (player == null)
		{
			player = GameObject.FindGameObjectWithTag("Player");
		}
		if (player == null)
		{
			return;
		}

		Vector3 p = player.transform.position;
		Vector3 offset = Vector3.zero;
		if (p.x > size)
		{
			offset.x = -2.0f * size;
		}
		else if (p.x < -size)
		{
			offset.x = 2.0f * size;
		}
		if (p.z > size)
		{
			offset.z = -2.0f * size;
		}
		else if (p.z < -size)
		{
			offset.z = 2.0f * size;
		}
		if (offset.sqrMagnitude == 0.0f)
		{
			return;
		}

		player.transform.position += offset;
		teleportList.RemoveAll(g => g == null);
		foreach (GameObject g in teleportList)
		{
			g.transform.position += offset;
		}
	}
}
