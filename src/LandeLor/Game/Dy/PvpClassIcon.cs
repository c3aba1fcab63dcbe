/*
 * Shows a PvP class badge by picking one of eight UV rects. The keys are formatted from
 * m_texFormat with 1 to 8, so the rect at index i comes from the key numbered i+1. SetClass clamps
 * the class to 0 to 7, so an out-of-range class shows the nearest end, and isVisible turns the
 * image component on or off.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using System.Text;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// PVPランクアイコン.
	/// </summary>
	public class PvpClassIcon : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		[SerializeField]
		private RawImageEx		m_image;
		private UnityEngine.Rect[]	m_rankUVRects;

		[SerializeField]
		string					m_texFormat	= string.Empty;

		public PvpClassIcon()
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
				// The numbering is one-based, so the first rect comes from the key formatted with
				// 1.
				key.AppendFormat( m_texFormat, i + 1 );

				TexUVData uvData = uvMan.GetUVData( key.ToString() );
				m_rankUVRects[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvData );
			}

			return true;
		}

		/// <summary>
		/// 可視ON/OFF
		/// </summary>
		public bool isVisible	//子供のUV表示とのズレをなくすためにEnableではなくVisibleで切り替える。
		{
			get
			{
				if( m_image != null )
				{
					return m_image.enabled;
				}
				return false;
			}
			set
			{
				if( m_image != null )
				{
					m_image.enabled = value;
				}
			}
		}
		/// <summary>
		/// ランクを設定する.
		/// </summary>
		public void SetClass( int _class )
		{
			if( m_image == null )		return;
			if( m_rankUVRects == null )	return;

			int idx = _class;
			// For example, a class of 10 is clamped to 7 and -2 to 0, so every value shows some
			// badge.
			idx = Mathf.Clamp( idx, 0, ( m_rankUVRects.Length - 1 ) );
			m_image.uvRect = m_rankUVRects[idx];
		}
		#endregion
	}
}
