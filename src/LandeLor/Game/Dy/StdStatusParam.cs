/*
 * Displays one stat row as an icon picked by the serialized mode, next to a number that is set
 * from outside. InitializeFromLayout builds one icon UV rect for each Param value before Num and
 * then applies the rect for m_mode. SetNumber only forwards the value to the digit display.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using System.Text;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class StdStatusParam : LayoutUGUIScriptBase
	{
		public enum Param : int
		{
			Attack,
			Defense,
			Evasion,
			HP,
			/// <summary>
			/// Num is a count, not a stat, and sizes the icon UV table.
			/// </summary>
			Num,
		}

		[SerializeField]
		private Param m_mode;
		public Param mode { get { return m_mode; } }

		[SerializeField]
		private ManualNumberDigit m_number;

		[SerializeField]
		private RawImageEx m_icon;

		[SerializeField]
		private string m_iconTexFormat = string.Empty;
		private Rect[] m_iconUVRect;

		/// <summary> 初期化. </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			var sb = new StringBuilder(m_iconTexFormat.Length + 8);

			m_iconUVRect = new Rect[(int)Param.Num];
			for (int i = 0; i < m_iconUVRect.Length; i++)
			{
				sb.Clear();
				// Indices are 1-based in the texture name, so with a format such as "stat_{0:00}"
				// Attack (index 0) looks up "stat_01".
				sb.AppendFormat(m_iconTexFormat, i + 1);

				var uvData = uvMan.GetUVData(sb.ToString());
				if (uvData != null)
				{
					m_iconUVRect[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
				else
				{
					// A missing UV entry becomes a zero-size rect, so the icon shows nothing
					// instead of raising an error.
					m_iconUVRect[i] = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
				}
			}

			// 初期状態をセットアップ.
			SetParamType(m_mode);

			return true;
		}

		/// <summary>
		/// セットアップ.
		/// </summary>
		public void SetNumber(int number)
		{
			if (m_number != null)
			{
				m_number.SetNumber(number);
			}
		}

		private void SetParamType(Param param)
		{
			// Returns quietly if it is called before InitializeFromLayout has built the table.
			if (m_iconUVRect == null) { return; }

			int i = (int)param;
			if (0 <= i && i < m_iconUVRect.Length)
			{
				m_icon.uvRect = m_iconUVRect[i];
			}
		}
	}
}
