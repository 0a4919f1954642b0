// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip and WrapMode: named states whose time runs with scaled time while playing; no pose is evaluated (plain C#, written for this project).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationClip : Object
	{
		// Seconds (a placeholder clip lasts 1 s)
		public float length { get; internal set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		readonly Animation m_Owner;
		float m_Time;
		float m_Speed = 1f;
		bool m_Enabled;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			m_Owner = owner;
			this.clip = clip;
			this.name = name;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		public string name { get; set; }
		public AnimationClip clip { get; private set; }
		public WrapMode wrapMode { get; set; }

		public float length
		{
			get { return clip != null ? clip.length : 1f; }
		}

		public float time
		{
			get
			{
				m_Owner.Advance();
				return m_Time;
			}
			set
			{
				m_Owner.Advance();
				m_Time = value;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public float speed
		{
			get { return m_Speed; }
			set
			{
				m_Owner.Advance();
				m_Speed = value;
			}
		}

		// True while the state plays
		public bool enabled
		{
			get
			{
				m_Owner.Advance();
				return m_Enabled;
			}
			set
			{
				m_Owner.Advance();
				m_Enabled = value;
			}
		}

		// Runs the state's time on by dt scaled seconds; Once/Default stops at an end and rewinds, Loop wraps, PingPong bounces, ClampForever holds the end
		internal void Step(float dt)
		{
			if (!m_Enabled || dt == 0f)
			{
				return;
			}
			float len = length;
			m_Time += dt * m_Speed;
			if (len <= 0f)
			{
				return;
			}
			switch (wrapMode)
			{
				case WrapMode.Loop:
					m_Time = ((m_Time % len) + len) % len;
					break;
				case WrapMode.PingPong:
					float t = ((m_Time % (2f * len)) + 2f * len) % (2f * len);
					m_Time = t <= len ? t : 2f * len - t;
					break;
				case WrapMode.ClampForever:
					m_Time = m_Time < 0f ? 0f : (m_Time > len ? len : m_Time);
					break;
				default:
					if (m_Time >= len || m_Time < 0f)
					{
						m_Enabled = false;
						m_Time = 0f;
					}
					break;
			}
		}

		internal void Rewind()
		{
			m_Time = 0f;
		}

		internal void SetEnabledRaw(bool value)
		{
			m_Enabled = value;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		// The default clip and the clips of the component, as prefab data gives them
		[SerializeField] AnimationClip m_Animation;
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
		readonly List<AnimationState> m_States = new List<AnimationState>();
		// The clips the states were last built from, to notice prefab data set after construction (a list: Instantiate copies arrays, not lists)
		List<AnimationClip> m_Built;
		// Time.time up to which the playing states have been advanced
		float m_LastTime = -1f;

		public AnimationClip clip
		{
			get { return m_Animation; }
			set
			{
				m_Animation = value;
				States();
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				List<AnimationState> states = States();
				for (int i = 0; i < states.Count; i++)
				{
					if (states[i].name == name)
					{
						return states[i];
					}
				}
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States())
				{
					if (s.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
			{
				Debug.LogError("AddClip: the clip is null");
				return;
			}
			List<AnimationState> states = States();
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(this, clip, newName));
			// Kept with the component's clips too, so a copy made by Instantiate has it
			List<AnimationClip> clips = new List<AnimationClip>(m_Animations ?? new AnimationClip[0]);
			if (!clips.Contains(clip))
			{
				clips.Add(clip);
				m_Animations = clips.ToArray();
				Rebuild();
			}
		}

		public int GetClipCount()
		{
			return States().Count;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(States()).GetEnumerator();
		}

		// Plays the default clip
		public bool Play()
		{
			if (m_Animation == null)
			{
				return false;
			}
			return Play(m_Animation.name);
		}

		// Starts the state (keeping its time: Unity does not rewind a state on Play) and stops the others
		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			if (target == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			Advance();
			foreach (AnimationState s in m_States)
			{
				if (s != target && s.enabled)
				{
					s.SetEnabledRaw(false);
					s.Rewind();
				}
			}
			target.SetEnabledRaw(true);
			return true;
		}

		// No blending here: the state plays at once
		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		// Stops every state and rewinds it
		public void Stop()
		{
			States();
			Advance();
			foreach (AnimationState s in m_States)
			{
				s.SetEnabledRaw(false);
				s.Rewind();
			}
		}

		// Applies the current pose: only brings the states' times up to now
		public void Sample()
		{
			Advance();
		}

		List<AnimationState> States()
		{
			if (m_Built == null || !SameClips())
			{
				Rebuild();
			}
			return m_States;
		}

		bool SameClips()
		{
			int n = m_Animations != null ? m_Animations.Length : 0;
			if (m_Built.Count != n + 1 || !ReferenceEquals(m_Built[n], m_Animation))
			{
				return false;
			}
			for (int i = 0; i < n; i++)
			{
				if (!ReferenceEquals(m_Built[i], m_Animations[i]))
				{
					return false;
				}
			}
			return true;
		}

		// A state for each clip of the component (the default clip included), keeping states already made and clips added by AddClip
		void Rebuild()
		{
			int n = m_Animations != null ? m_Animations.Length : 0;
			m_Built = new List<AnimationClip>();
			for (int i = 0; i < n; i++)
			{
				m_Built.Add(m_Animations[i]);
				Ensure(m_Animations[i]);
			}
			m_Built.Add(m_Animation);
			Ensure(m_Animation);
		}

		void Ensure(AnimationClip c)
		{
			if (ReferenceEquals(c, null))
			{
				return;
			}
			foreach (AnimationState s in m_States)
			{
				if (ReferenceEquals(s.clip, c))
				{
					return;
				}
			}
			m_States.Add(new AnimationState(this, c, c.name));
		}

		// Brings the playing states up to Time.time
		internal void Advance()
		{
			float now = Time.time;
			if (m_LastTime < 0f || now < m_LastTime)
			{
				m_LastTime = now;
				return;
			}
			float dt = now - m_LastTime;
			m_LastTime = now;
			if (dt <= 0f)
			{
				return;
			}
			for (int i = 0; i < m_States.Count; i++)
			{
				m_States[i].Step(dt);
			}
		}
	}
}
