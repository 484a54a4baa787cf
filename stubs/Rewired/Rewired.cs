// Stand-in for the Rewired input plugin (a controller is a device): a player's buttons and axes,
// by action id, are set between frames by the host or a test through SetButton and SetAxis.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		public sealed class PlayerHelper
		{
			readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
			public Player GetPlayer(int playerId)
			{
				Player p;
				if (!players.TryGetValue(playerId, out p)) players[playerId] = p = new Player();
				return p;
			}
			internal void EndFrame() { foreach (Player p in players.Values) p.EndFrame(); }
		}

		static PlayerHelper helper = new PlayerHelper();
		static ReInput()
		{
			Engine.EndOfFrame += () => helper.EndFrame();
			Engine.ResetHooks += () => helper = new PlayerHelper();
		}
		public static PlayerHelper players { get { return helper; } }
	}

	public class Player
	{
		readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
		readonly Dictionary<int, float> axes = new Dictionary<int, float>();

		public bool GetButton(int actionId) { return held.Contains(actionId); }
		public bool GetButtonDown(int actionId) { return down.Contains(actionId); }
		public bool GetButtonUp(int actionId) { return up.Contains(actionId); }
		public float GetAxis(int actionId) { float v; return axes.TryGetValue(actionId, out v) ? v : 0f; }

		/// <summary>Presses or releases a button; the next frame sees the change.</summary>
		public void SetButton(int actionId, bool pressed)
		{
			if (pressed && held.Add(actionId)) down.Add(actionId);
			if (!pressed && held.Remove(actionId)) up.Add(actionId);
		}
		/// <summary>Sets an axis (-1 to 1); it keeps its value until set again.</summary>
		public void SetAxis(int actionId, float value) { axes[actionId] = value; }

		internal void EndFrame() { down.Clear(); up.Clear(); }
	}
}
