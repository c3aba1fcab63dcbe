/*
 * Shows a rank by picking one of eight UV rects cached from m_texFormat keys numbered 1 to 8.
 * SetRank uses the rank's integer value directly as the index, so value 0 shows the key numbered
 * 1. Values outside 0 to 7 leave the current rect, and SetEnable turns the image on or off.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using System.Text;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ランクアイコン.
	/// </summary>
	public class RankIcon : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		[SerializeField]
		private RawImageEx		m_image;
		private UnityEngine.Rect[]	m_rankUVRects;

		[SerializeField]
		string					m_texFormat	= string.Empty;

		public RankIcon()
		{
		}

		#region メンバ関数
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			StringBuilder key = new StringBuilder( m_texFormat.Length + 8 );

			m_rankUVRects = new UnityEngine.Rect[8];

			for (int i = 0; i < m_rankUVRects.Length; i++)
			{
				key.Clear();
				// The keys are one-based while the array is zero-based, so index i holds the key
				// numbered i+1.
				key.AppendFormat( m_texFormat, i + 1 );

				TexUVData uvData = uvMan.GetUVData( key.ToString() );
				m_rankUVRects[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvData );
			}

			return true;
		}

		/// <summary>
		/// コマを掲載するか.
		/// </summary>
		public void SetEnable( bool isEnable )
		{
			if( m_image == null )		return;

			m_image.enabled = isEnable;
		}
		/// <summary>
		/// ランクを設定する.
		/// </summary>
		public void SetRank( DyConst.Rank rank )
		{
			if( m_image == null )		return;
			if( m_rankUVRects == null )	return;

			int idx = (int)rank;
			// For example, a rank value of 3 selects index 3, which holds the key formatted with
			// 4.
			if( 0 <= idx && idx < m_rankUVRects.Length )
			{
				m_image.uvRect = m_rankUVRects[idx];
			}
		}
		#endregion
	}
}
