// Stand-in for Rewired's ReInput and Player: a player's actions read the stand-in Input's virtual buttons and axes of the same name (plain C#, written for this project).
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		static readonly PlayerHelper s_Players = new PlayerHelper();

		public static PlayerHelper players
		{
			get { return s_Players; }
		}

		public sealed class PlayerHelper
		{
			readonly System.Collections.Generic.Dictionary<int, Player> m_Players = new System.Collections.Generic.Dictionary<int, Player>();

			internal PlayerHelper()
			{
			}

			// The same Player object for an id each time
			public Player GetPlayer(int playerId)
			{
				Player p;
				if (!m_Players.TryGetValue(playerId, out p))
				{
					p = new Player(playerId);
					m_Players[playerId] = p;
				}
				return p;
			}
		}
	}

	public class Player
	{
		internal Player(int id)
		{
			this.id = id;
		}

		public int id { get; private set; }

		public bool GetButton(string actionName)
		{
			return Input.GetButton(actionName);
		}

		public bool GetButtonDown(string actionName)
		{
			return Input.GetButtonDown(actionName);
		}

		public bool GetButtonUp(string actionName)
		{
			return Input.GetButtonUp(actionName);
		}

		public float GetAxis(string actionName)
		{
			return Input.GetAxis(actionName);
		}

		public float GetAxisRaw(string actionName)
		{
			return Input.GetAxisRaw(actionName);
		}
	}
}
