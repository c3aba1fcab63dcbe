// @file RootMenuListItem.cs
// @brief 1131 ルートメニューシーン
//

using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Dy.EventPic.Base;

// 1131 ルートメニューシーン
namespace LandeLor.Game.Dy.EventBig1131
{
	///////////////////////////////////////////////////////////////////
	// リストの各項目クラス.
	/// @note
	///		- RootMenu.
	///		.
	public class RootMenuListItem : BaseAreaListItem
	{
		public RootMenuListItem()
		{
		}

		// 基準レイアウトから必要なデータを作る.
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_viewClearMark = layout.FindViewByExId("sw_event_pic_btn_stage_clear");		// クリアマーク.
			// Capacity is the format length plus 8, enough for the two-digit names built below.
			System.Text.StringBuilder strBuff = new System.Text.StringBuilder("btn_stage_{0:D2}".Length + 8);
			// One UV rect is built per eAreaType value, named btn_stage_01 upward. With four
			// values, the loop reads btn_stage_01 to btn_stage_04.
			m_bgUVs = new UnityEngine.Rect [ Utility.EnumCount<eAreaType>() ];
			for( int i = 0; i < m_bgUVs.Length; i ++ )
			{
				strBuff.Clear();
				strBuff.AppendFormat("btn_stage_{0:D2}", i+1);
				TexUVData data = uvMan.GetUVData(strBuff.ToString());
				// A name missing from uvMan gives a zero-size rect instead of leaving the slot
				// out, so every index stays filled.
				if( data != null ) {
					m_bgUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(data);
				}
				else {
					// データが無ければゼロサイズ.
					m_bgUVs[i] = new UnityEngine.Rect(0.0f, 0.0f, 0.0f, 0.0f);
				}
			}
			return true;
		}

		///////////////////////////////////////////////////////////
		// 外部 I/O.

		// エリア名を返す.
		override protected string areaName
		{
			get
			{
				if( areaData != null ) {
					// The name comes from eventID plus the area's index and stageIndex; with no
					// areaData, the name is empty.
					return DyUtility.GetBigEventStageName( eventID, areaData.index, areaData.stageIndex);
				}
				return string.Empty;
			}
		}	// areaName.

		// エリアタイプを返す.
		override protected int areaType
		{
			get
			{
				if( areaData != null ) {
					// Clamped into 0 to count-1, matching the range of m_bgUVs built above. For
					// example, 7 becomes 3 and -1 becomes 0.
					return UnityEngine.Mathf.Clamp(areaData.areaType, 0, Utility.EnumCount<eAreaType>()-1);
				}
				return 0;
			}
		}	// areaType.

		///////////////////////////////////////////////////////////
		// 列挙型.
		public enum eAreaType
		{
			/// <summary>
			/// Declaration order fixes the index: Normal is 0 and uses btn_stage_01.
			/// </summary>
			Normal,		// 初期値.
			Hard,
			VeryHard,
			Bonus,
		};
	}	// class RootMenuListItem.
}	// namespace LandeLor.Game.Dy.EventBig1131
