/*
 * Loads navigation graph data for the A* pathfinding library. Awake reads a newline-separated name
 * list from Resources, loads each named graph TextAsset and stores it in a dictionary by name.
 * LoadLevelGraph later deserializes the graph belonging to a level into AstarPath.active, looking
 * it up by the level name plus the suffix "Graph".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PathFindingManager : MonoBehaviour {

	private Dictionary<string, TextAsset> graphs = new Dictionary<string, TextAsset>();

	public static PathFindingManager Get() {
		GameObject go = GameObject.FindGameObjectWithTag("PathFindingManager");
		if (go == null) {
			go = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/Managers/pathFindingManager"));
		}
		
		return go.GetComponent<PathFindingManager>();
	}

	void Awake() {
		
		TextAsset graphsList = (TextAsset)Resources.Load("NavGraphs/graphList");
		
		// Blank entries, such as the one after a trailing newline, are skipped; a name listed
		// twice makes Dictionary.Add throw.
		List<string> graphnames = new List<string>(graphsList.text.Split(new char[]{'\n'}));
		for(int i =0 ;i<graphnames.Count;i++) {
			if (graphnames[i] == string.Empty) {
				continue;
			}
			TextAsset graph = (TextAsset)Resources.Load("NavGraphs/"+graphnames[i]);
			if (graph != null) {
				graphs.Add(graphnames[i],graph);
			} else {
				Debug.LogError("Impossible to load graph "+graphnames[i]);
			}
		}
	}

	/// <summary>
	/// For "forest", the key looked up is "forestGraph"; a missing key only logs, and the active
	/// graphs are left as they were. The elapsed real time is logged in seconds to three decimals.
	/// </summary>
	public void LoadLevelGraph(string name) {	

		Debug.Log("Loading NavGraph "+name+"Graph");
		float startTime = Time.realtimeSinceStartup;
		
		if (graphs.ContainsKey(name+"Graph")) {
			AstarPath.active.astarData.DeserializeGraphs(graphs[name+"Graph"].bytes);
		} else {
			Debug.Log("No GRAPH!!!");
		}

		Debug.Log("Graphs loaded in "+(Time.realtimeSinceStartup - startTime).ToString("f3")+" s ");
	}


	private void LoadLevelAdditive(string levelToLoad)
	{
		StartCoroutine(LoadLevelCoroutine(levelToLoad));
	}

	/// <summary>
	/// Starts an additive asynchronous scene load and yields until it finishes.
	/// </summary>
	IEnumerator LoadLevelCoroutine(string levelToLoad){
		Debug.Log("LoadLevelCoroutine "+levelToLoad);
		AsyncOperation op = Application.LoadLevelAdditiveAsync(levelToLoad);
		yield return op;
	}

	private void SetActiveAgentOnLevel(string level, bool active) {
		GameObject levelObject = GameObject.Find(level);
		foreach (Transform t in levelObject.transform) {
			if (t.tag == "Guard") {
				t.GetComponent<Ia>().enabled = active; 
			}
		}
	}

	void Update() {

	}
}
