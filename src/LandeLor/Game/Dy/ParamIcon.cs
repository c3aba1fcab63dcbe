/*
 * Shows one parameter label by switching an image's UV rect among nine regions of one texture.
 * InitializeFromLayout formats m_texFormat with the indexes 0 to 8, looks up each key in the
 * layout's UV manager and caches the rects. SetParam then picks a rect by the enum's integer
 * value.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using System.Text;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// パラメータアイコン.
	/// </summary>
	public class ParamIcon : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		[SerializeField]
		private RawImageEx		m_image;
		private UnityEngine.Rect[]	m_paramUVRects;

		[SerializeField]
		string					m_texFormat	= string.Empty;

		public ParamIcon()
		{
		}

		#region メンバ関数
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			StringBuilder key = new StringBuilder( m_texFormat.Length + 8 );

			m_paramUVRects = new UnityEngine.Rect[9];

			for (int i = 0; i < m_paramUVRects.Length; i++)
			{
				key.Clear();
				// The loop index is the only format argument, so the format's placeholder receives
				// 0 to 8.
				key.AppendFormat( m_texFormat, i );

				TexUVData uvData = uvMan.GetUVData( key.ToString() );
				if (uvData != null)
				{
					m_paramUVRects[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvData );
				}
				else
				{
					// A missing key gives a zero-size rect, and selecting that parameter draws
					// nothing.
					m_paramUVRects[i] = new UnityEngine.Rect( 0f, 0f, 0f, 0f );
				}
			}

			return true;
		}

		public void SetEnable( bool _isEnable )
		{
			if( m_image != null )
			{
				m_image.enabled = _isEnable;
			}
		}

		/// <summary>
		/// パラメータを設定する.
		/// </summary>
		public void SetParam( DyConst.ParamDispMode param )
		{
			if( m_image == null )		return;
			if( m_paramUVRects == null )	return;

			int idx = (int)param;
			// Values outside 0 to 8 are ignored, and the previous rect stays.
			if( 0 <= idx && idx < m_paramUVRects.Length )
			{
				m_image.uvRect = m_paramUVRects[idx];
			}
		}
		#endregion
	}
}
