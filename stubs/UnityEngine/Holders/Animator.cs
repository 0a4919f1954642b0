// Stand-in for Unity's Animator, Avatar and AvatarIKGoal: parameters, state names and IK goals kept and read back; no animation is evaluated (plain C#, written for this project).
// Each frame's IK pass starts the goals again from the pose (here the Animator's position) and sends OnAnimatorIK(0);
// as in Unity, goals are set only inside that pass.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AvatarIKGoal
	{
		LeftFoot = 0,
		RightFoot = 1,
		LeftHand = 2,
		RightHand = 3
	}

	public class Avatar : Object
	{
	}

	public class Animator : Behaviour
	{
		[SerializeField] Avatar m_Avatar;
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
		readonly Dictionary<AvatarIKGoal, Vector3> m_IKPositions = new Dictionary<AvatarIKGoal, Vector3>();
		readonly Dictionary<AvatarIKGoal, float> m_IKWeights = new Dictionary<AvatarIKGoal, float>();
		// The state last asked for by Play or CrossFade, per layer
		readonly Dictionary<int, string> m_States = new Dictionary<int, string>();
		static bool inIKPass;

		public Avatar avatar
		{
			get { return m_Avatar; }
			set { m_Avatar = value; }
		}

		public float speed { get; set; } = 1f;
		public bool feetPivotActive { get; set; }
		public bool stabilizeFeet { get; set; }

		// No animation runs, so gravity is fully applied and the feet share the pivot at the object's position
		public float gravityWeight
		{
			get { return 1f; }
		}

		public Vector3 pivotPosition
		{
			get { return transform.position; }
		}

		public float pivotWeight
		{
			get { return 0.5f; }
		}

		public float leftFeetBottomHeight
		{
			get { return 0f; }
		}

		public void SetBool(string name, bool value)
		{
			m_Bools[name] = value;
		}

		public bool GetBool(string name)
		{
			bool b;
			return m_Bools.TryGetValue(name, out b) && b;
		}

		public void SetFloat(string name, float value)
		{
			m_Floats[name] = value;
		}

		public float GetFloat(string name)
		{
			float f;
			return m_Floats.TryGetValue(name, out f) ? f : 0f;
		}

		public void SetInteger(string name, int value)
		{
			m_Ints[name] = value;
		}

		public int GetInteger(string name)
		{
			int i;
			return m_Ints.TryGetValue(name, out i) ? i : 0;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			m_LayerWeights[layerIndex] = weight;
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_States[layer < 0 ? 0 : layer] = stateName;
		}

		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
		{
			m_States[layer < 0 ? 0 : layer] = stateName;
		}

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
		{
			if (inIKPass)
			{
				m_IKPositions[goal] = goalPosition;
			}
		}

		// Called by the host once a frame, after Update.
		internal static void RunIKPass()
		{
			inIKPass = true;
			try
			{
				foreach (GameObject go in Scene.LiveObjects())
				{
					Animator animator = go.GetComponent<Animator>();
					if (animator != null && animator.isActiveAndEnabled)
					{
						animator.m_IKPositions.Clear();
						go.Message("OnAnimatorIK", 0);
					}
				}
			}
			finally
			{
				inIKPass = false;
			}
		}

		public void SetIKPositionWeight(AvatarIKGoal goal, float value)
		{
			m_IKWeights[goal] = value;
		}

		// The position set for the goal, else the object's position
		public Vector3 GetIKPosition(AvatarIKGoal goal)
		{
			Vector3 p;
			return m_IKPositions.TryGetValue(goal, out p) ? p : transform.position;
		}
	}
}
