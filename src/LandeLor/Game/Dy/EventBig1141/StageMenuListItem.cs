/*
 * A stage entry in the event stage list, built on the shared area list item. It fills background
 * UV rectangles for each area type and names itself from the event, area and stage index. It also
 * writes its lock message after the base display update. StageMenuView sets its fields before
 * calling UpdateDisplay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Dy.EventPic.Base;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1141 {
	public class StageMenuListItem : BaseAreaListItem {
		#region Exported Members

		/// <summary> 難易度ロック表示テキスト </summary>
		[SerializeField] private Text m_txtLock;

		#endregion Exported Members

		#region Public Functions

		/// <summary>
		/// レイアウトからの初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			// ビュー
			m_viewClearMark = layout.FindViewByExId("sw_event_pic_btn_stage_clear");

			// 背景
			string strBgName;
			// Capacity is the format length plus some slack. Each pass builds a name like
			// btn_stage_01 or btn_stage_02, one per eAreaType value.
			StringBuilder builder = new StringBuilder("btn_stage_{0:D2}".Length + 8);
			// One rectangle per eAreaType value, indexed by the clamped areaType.
			m_bgUVs = new Rect[Utility.EnumCount<eAreaType>()];

			for(int i=0; i<m_bgUVs.Length; ++i) {
				builder.Clear();
				builder.AppendFormat("btn_stage_{0:D2}", i + 1);
				strBgName = builder.ToString();

				TexUVData data = uvMan.GetUVData(strBgName);
				if(data != null) {
					m_bgUVs[i] = data.MakeUnityUVRect();
				}
				else {
					// A missing UV entry leaves a zero-sized rectangle for that type.
					m_bgUVs[i] = new Rect(0, 0, 0, 0);
				}
			}

			return true;
		}

		#endregion Public Functions

		#region Properties

		/// <summary>
		/// エリア番号
		/// </summary>
		public int stageIndex {set; get;}

		/// <summary>
		/// ロック表示メッセージ
		/// </summary>
		public string LockMsg { set; get; }

		#endregion Properties

		#region Protected Functions Overrides

		/// <summary>
		/// エリア名
		/// </summary>
		override protected string areaName {
			get {
				if(null != areaData) {
					return DyUtility.GetBigEventStageName(eventID, areaData.index, stageIndex);
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// エリアタイプ
		/// </summary>
		override protected int areaType {
			get {
				if(null != areaData) {
					// Out-of-range types from the server are clamped to a defined type, so 7
					// becomes Bonus and -1 becomes Normal.
					return Mathf.Clamp(areaData.areaType, 0, Utility.EnumCount<eAreaType>() - 1);
				}

				return 0;
			}
		}

		#endregion Protected Functions Overrides

		#region Public Functions Overrides

		/// <summary>
		/// 表示更新
		/// </summary>
		override public void UpdateDisplay() {
			base.UpdateDisplay();

			if(null != m_txtLock) {
				// Written after the base update. StageMenuView sets LockMsg to empty when no lock
				// message applies.
				m_txtLock.text = LockMsg;
			}
		}

		#endregion Public Functions Overrides

		/// <summary>
		/// エリアタイプ
		/// </summary>
		public enum eAreaType : int {
			Normal = 0,
			Hard = 1,
			VeryHard = 2,
			Bonus = 3,
		}
	}
}
