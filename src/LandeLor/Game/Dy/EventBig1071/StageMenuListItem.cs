/*
 * List item for one stage row of the stage-select menu. On layout init it finds the clear mark and
 * builds a table of background UV rects, one per area type. It reports the area name and a clamped
 * area type from the area data that the view assigns, and both properties fall back to defaults
 * while areaData is null.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1071
{
	/// <summary>
	/// 「ステージ選択」のリストアイテムの基底クラス.
	/// エリアの情報を取り扱う。
	/// </summary>
	public class StageMenuListItem : LandeLor.Game.Dy.EventPic.Base.BaseAreaListItem
	{
		/// <summary>エリアの種類.</summary>
		public enum eAreaType
		{
			Normal,
			Hard,
			VeryHard,
			Bonus,
		}

		/// <summary>コンストラクタ.</summary>
		public StageMenuListItem()
		{

		}

		/// <summary>ステージIndex.</summary>
		public int stageIndex { get; set; }

		/// <summary>レイアウトを初期化.</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// 親クラス
			base.InitializeFromLayout(layout, uvMan);
			// クリア済みのチェックマーク
			this.m_viewClearMark = layout.FindViewByExId("sw_event_pic_btn_stage_clear");
			//^ クエスト選択のフチテクスチャ
			System.Text.StringBuilder sb = new System.Text.StringBuilder("btn_stage_{0:D2}".Length + 8);
			// One slot per eAreaType value; slot i is looked up under the number i + 1, so slot 0
			// (Normal) reads btn_stage_01.
			this.m_bgUVs = new Rect[Utility.EnumCount<eAreaType>()];
			for (int i = 0; i < m_bgUVs.Length; ++i)
			{
				sb.Clear();
				sb.AppendFormat("btn_stage_{0:D2}", i + 1);
				var uvData = uvMan.GetUVData(sb.ToString());

				// UV上書き
				if (null != uvData)
				{
					this.m_bgUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
				else
				{
					// A missing UV entry still fills the slot, with an all-zero rect rather than
					// leaving it unset.
					this.m_bgUVs[i] = new Rect(0f, 0f, 0f, 0f);
				}
			}

			return true;
		}

		/// <summary>
		/// エリアの名称を取得。
		/// </summary>
		protected override string areaName
		{
			get
			{
				if (null != this.areaData)
				{
					return DyUtility.GetBigEventStageName(eventID, this.areaData.index, this.stageIndex);
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// エリアのタイプを取得。
		/// </summary>
		protected override int areaType
		{
			get
			{
				if (null != this.areaData)
				{
					// Clamped to the enum range so out-of-range values still pick a defined type:
					// with the four types shown, 7 becomes 3 (Bonus) and -1 becomes 0 (Normal).
					return Mathf.Clamp(this.areaData.areaType, 0, Utility.EnumCount<eAreaType>() - 1);
				}

				return (int)eAreaType.Normal;
			}
		}
	}

}
