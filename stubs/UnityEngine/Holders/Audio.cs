// Stand-in for Unity's AudioSource, AudioClip and AudioListener: plain holders of what scripts play, no sound is made (plain C#, written for this project).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Seconds; 0 when unknown (a placeholder clip)
		public float length { get; internal set; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;

		internal static void Reset()
		{
			volume = 1f;
		}
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_IgnoreListenerVolume;
		bool m_Playing;
		// Real time (audio ignores Time.timeScale) at which the clip started
		float m_StartedAt;

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = value < 0f ? 0f : (value > 1f ? 1f : value); }
		}

		public bool loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		public bool ignoreListenerVolume
		{
			get { return m_IgnoreListenerVolume; }
			set { m_IgnoreListenerVolume = value; }
		}

		// True after Play until Stop or Pause, or until a clip of known length has run out when not looping
		public bool isPlaying
		{
			get
			{
				if (!m_Playing)
				{
					return false;
				}
				if (m_Clip == null)
				{
					m_Playing = false;
					return false;
				}
				if (!m_Loop && m_Clip.length > 0f && Time.realtimeSinceStartup - m_StartedAt >= m_Clip.length)
				{
					m_Playing = false;
				}
				return m_Playing;
			}
		}

		public void Play()
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			m_Playing = m_Clip != null;
			m_StartedAt = Time.realtimeSinceStartup;
		}

		public void Pause()
		{
			m_Playing = false;
		}
	}
}
