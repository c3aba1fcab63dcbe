/*
 * Stage-select list item for the event root menu. It loads one background UV rect per area type
 * from the texture atlas and gives its base class the area name and a clamped area type.
 */
using System.Text;
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventPic.Base;

namespace LandeLor.Game.Dy.EventBig1151
{
	//==============================================================
	/** @brief	イベントルートメニューステージ選択肢コントローラー */
	//==============================================================
	public class RootMenuListItem : BaseAreaListItem
	{
		/// @brief	エリア種別		
		public enum eAreaType
		{
			Normal,		// 通常
			Hard,	    // ハード
			VeryHard,	// ベリーハード
			Bonus,	    // ボーナス
		}

		/** 初期化 */
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout( layout, uvMan );
			m_viewClearMark	= layout.FindViewByExId( "sw_event_pic_btn_stage_clear" );

			// 背景UV
			StringBuilder sb = new StringBuilder( "btn_stage_{0:D2}".Length + 8 );
			// One rect per eAreaType entry, looked up as btn_stage_01, btn_stage_02 and so on
			// through the D2 format (i = 0 gives 01, i = 9 gives 10). A missing UV leaves a
			// zero-sized rect.
			m_bgUVs = new Rect[ Utility.EnumCount<eAreaType>() ];
			for (int i = 0; i < m_bgUVs.Length; ++i)
			{
				sb.Clear();
				sb.AppendFormat( "btn_stage_{0:D2}", i + 1 );
				TexUVData uvd = uvMan.GetUVData( sb.ToString() );
				if( uvd != null )
				{
					m_bgUVs[ i ] = LayoutUGUIUtility.MakeUnityUVRect( uvd );
				}
				else
				{
					m_bgUVs[ i ] = new Rect( 0.0f, 0.0f, 0.0f, 0.0f );
				}
			}
			return true;
		}
		/** エリア名 */
		protected override string areaName
		{
			get
			{
				if( areaData != null )
				{
					return DyUtility.GetBigEventStageName( (int)this.eventID, areaData.index, areaData.stageIndex );
				}
				return string.Empty;
			}
		}

		/** エリアの種別 */
		protected override int areaType
		{
			get
			{
				if( areaData != null )
				{
					// Clamped into the enum's index range, so a value above the top index maps to
					// the last entry and a negative one maps to 0.
					return Mathf.Clamp( areaData.areaType, 0, Utility.EnumCount<eAreaType>() - 1 );
				}
				return 0;
			}
		}
	}
}
