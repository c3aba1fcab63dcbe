/*
 * Measures seconds since Begin with Time.time, so it follows scaled game time; before Begin the
 * start is 0 and elapsedTime equals Time.time.
 */
using UnityEngine;

namespace LandeLor.Game.Menu
{
	/// <summary>
	/// 経過時間の計測.
	/// </summary>
	public class ElapsedTimer
	{
		private float m_beginTime;

		/// <summary>計測を始める.</summary>
		public void Begin()
		{
			m_beginTime = Time.time;
		}

		/// <summary>経過時間(秒).</summary>
		public float elapsedTime
		{
			get { return Time.time - m_beginTime; }
		}

		/// <summary>指定の秒数が経過したかどうか.</summary>
		public bool IsElapsed(float _seconds)
		{
			return _seconds <= elapsedTime;
		}
	}
}
