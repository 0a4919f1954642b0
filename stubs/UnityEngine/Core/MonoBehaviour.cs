// Stand-in for Unity's MonoBehaviour: the script base class, its coroutines and print (plain C#, not Unity's code).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// Life state, kept by Scene: Awake sent, Start sent, OnEnable sent (and no OnDisable since).
		internal bool awoken;
		internal bool started;
		internal bool live;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new System.NullReferenceException("StartCoroutine: routine is null");
			}
			if (destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
