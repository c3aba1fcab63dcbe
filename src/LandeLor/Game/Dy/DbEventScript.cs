/*
 * Loads one event script step as two strings, an action and a parameter, read in that order from a
 * binary buffer through a cursor passed by ref.
 */
using System;
using System.Text;
using UnityEngine;

namespace LandeLor.Game.Dy
{
	[Serializable]
	public class DbEventScript
	{
		[SerializeField]
		private string m_Action;
		public string Action { get { return m_Action; } set { m_Action = value; } }

		[SerializeField]
		private string m_Parameter;
		public string Parameter { get{ return m_Parameter; } set{ m_Parameter = value; } }

		public void Make(byte[] bytes, ref int current)
		{
			// The loader is named by its full namespace because this class lives in
			// LandeLor.Game.Dy rather than LandeLor.Game.Common.
			m_Action = LandeLor.Game.Common.DbLoader.GetString(bytes, ref current);
			m_Parameter = LandeLor.Game.Common.DbLoader.GetString(bytes, ref current);
		}
	}
}
