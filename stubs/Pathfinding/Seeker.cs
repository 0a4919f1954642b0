// Stand-in for the A* Pathfinding Project's Seeker, Path and AstarPath: a path runs straight from start to end (no graph or obstacles are modelled); graphs given are only kept (plain C#, written for this project).
using System.Collections.Generic;
using UnityEngine;

public class Seeker : MonoBehaviour
{
	// Paths are answered at once, so the seeker is never busy
	public bool IsDone()
	{
		return true;
	}

	// Answers the callback at once with a path start → end
	public Path StartPath(Vector3 start, Vector3 end, Pathfinding.OnPathDelegate callback)
	{
		Path p = new Path();
		p.vectorPath.Add(start);
		p.vectorPath.Add(end);
		if (callback != null)
		{
			callback(p);
		}
		return p;
	}
}

public class Path
{
	public List<Vector3> vectorPath = new List<Vector3>();

	public bool error
	{
		get { return errorLog.Length > 0; }
	}

	public string errorLog { get; internal set; } = "";

	public float GetTotalLength()
	{
		float total = 0f;
		for (int i = 0; i + 1 < vectorPath.Count; i++)
		{
			total += Vector3.Distance(vectorPath[i], vectorPath[i + 1]);
		}
		return total;
	}
}

public class AstarPath : MonoBehaviour
{
	// The AstarPath of the scene (set when it wakes)
	public static AstarPath active;

	public Pathfinding.AstarData astarData = new Pathfinding.AstarData();

	void Awake()
	{
		active = this;
		if (astarData == null)
		{
			astarData = new Pathfinding.AstarData();
		}
	}

	void OnDestroy()
	{
		if (active == this)
		{
			active = null;
		}
	}
}

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	[System.Serializable]
	public class AstarData
	{
		// The graph data last given (not interpreted)
		internal byte[] data;

		public void DeserializeGraphs(byte[] bytes)
		{
			data = bytes;
		}
	}
}

namespace Pathfinding.Serialization.JsonFx
{
	// The namespace the game imports (A*'s bundled JSON library); nothing in it is called
	internal static class JsonFxNamespace
	{
	}
}
