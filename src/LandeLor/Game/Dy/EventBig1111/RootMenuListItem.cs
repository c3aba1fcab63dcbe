/*
 * Area row for this event's root list, built like the stage row of event 1101: one background UV
 * per area type, with the area type clamped into the enum's range. The name is read from
 * areaData's own stageIndex, and no lock text is set.
 */
using UnityEngine;
using LanbeTix;
using System.Text;
using LanbeTix.Gfx;
using UnityEngine.UI;
using LandeLor.Game.Dy.EventPic.Base;

namespace LandeLor.Game.Dy.EventBig1111 {
/// <summary>
/// ステージ選択一覧の要素
/// </summary>
public class RootMenuListItem : BaseAreaListItem {
	//============================================================
	public enum eAreaType {
		/// <summary>
		/// The member count sizes m_bgUVs, and index i picks image btn_stage_{i+1}.
		/// </summary>
		Normal,				//	通常エリア
		Hard,				//	激ムズエリア
		VeryHard,			//	超激ムズエリア
		Bonus,				//	特別エリア
	}

	//================================================================
	// レイアウトシステムから初期化
	public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
		//--------------------------------------------------------------
		base.InitializeFromLayout(layout, uvMan);
		//--------------------------------------------------------------

		// クリアマーク取得
		m_viewClearMark = layout.FindViewByExId("sw_event_pic_btn_stage_clear");

		// 各エリアBGのUV取得
		StringBuilder	imgPathSB	= new StringBuilder("btn_stage_{0:D2}".Length + 8);

		// A missing UV entry leaves a zero-size rect for that type.
		m_bgUVs		= new Rect[Utility.EnumCount<eAreaType>()];

		for (int iType = 0; iType < m_bgUVs.Length; iType++) {
			imgPathSB.Clear();
			imgPathSB.AppendFormat("btn_stage_{0:D2}", iType + 1);

			string	imgPath		= imgPathSB.ToString();
			TexUVData	uvData	= uvMan.GetUVData(imgPath);

			if (null != uvData) {
				m_bgUVs[iType] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
			} else {
				m_bgUVs[iType] = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
			}
		}

		return true;
	}

	//================================================================
	// プロパティ
	//
	protected override string areaName {
		get {
			if (null != areaData) {
				// Uses areaData.stageIndex, so no outside stage number is needed.
				return	DyUtility.GetBigEventStageName(eventID, areaData.index, areaData.stageIndex);
			}

			return string.Empty;
		}
	}

	//
	protected override int areaType {
		get {
			if (null != areaData) {
				// An areaType of 5 clamps to 3 (Bonus); a negative value clamps to 0.
				return	Mathf.Clamp(areaData.areaType, 0, Utility.EnumCount<eAreaType>() - 1);
			}

			return 0;
		}
	}
}

}
