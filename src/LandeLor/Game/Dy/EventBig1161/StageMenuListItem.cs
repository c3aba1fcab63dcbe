/*
 * Fills one row of the event stage list. Initialization loads a background UV for each eAreaType
 * from btn_stage_01 onward and uses an empty rect when one is missing. areaType clamps the area's
 * type into the range of that table. UpdateDisplay adds the lock message text after the base
 * update.
 */
using UnityEngine;
using System.Text;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1161
{
	/// <summary>
	/// StageMenuListItem
	/// </summary>
	public class StageMenuListItem : LandeLor.Game.Dy.EventPic.Base.BaseAreaListItem
	{
		#region Enums.
		/// <summary>
		/// The number of members sets the size of the background UV table, and areaType clamps into
		/// 0 to count minus 1.
		/// </summary>
		public enum eAreaType
		{
			Normal,
			Hard,
			VeryHard,
			Bonus,
		}
		#endregion // Enums.

		[SerializeField]
		private Text m_txtLock = null;

		#region Public Methods.
		/// <summary>
		/// インスタンスの初期化
		/// </summary>
		/// <param name="layout">画像のレイアウト情報</param>
		/// <param name="uvMan">UV情報</param>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_viewClearMark = layout.FindViewByExId("sw_event_pic_btn_stage_clear");

			// 背景の設定
			StringBuilder sb = new StringBuilder("btn_stage_{0:D2}".Length + 8);
			// Index i uses the name formatted with i + 1, so Normal maps to btn_stage_01 and Bonus
			// to btn_stage_04.
			m_bgUVs = new Rect[Utility.EnumCount<eAreaType>()];
			for (int i = 0; i < m_bgUVs.Length; i++)
			{
				sb.Clear();
				sb.AppendFormat("btn_stage_{0:D2}", i + 1);
				TexUVData uvd = uvMan.GetUVData(sb.ToString());
				if (uvd != null)
				{
					m_bgUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvd);
				}
				else
				{
					m_bgUVs[i] = new Rect(0f, 0f, 0f, 0f);
				}
			}

			return true;
		}

		public int stageIndex { get; set; }

		public string LockMsg { get; set; }

		/// <summary>
		/// エリア名
		/// </summary>
		protected override string areaName
		{
			get
			{
				if (areaData != null)
				{
					// With no area data, the name is empty.
					return DyUtility.GetBigEventStageName(eventID, areaData.index, stageIndex);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// エリアタイプ
		/// </summary>
		protected override int areaType
		{
			get
			{
				if (areaData != null)
				{
					// Out-of-range types are clamped; for example, 7 becomes 3 (Bonus) and -1
					// becomes 0 (Normal).
					return Mathf.Clamp(areaData.areaType, 0, Utility.EnumCount<eAreaType>() - 1);
				}
				return 0;
			}
		}

		/// <summary>
		/// 画面の更新
		/// </summary>
		public override void UpdateDisplay()
		{
			// リストアイテムの継承元の表示更新
			base.UpdateDisplay();

			if (null != m_txtLock)
			{
				// LockMsg has to be set before this call; StageMenuView assigns it just before
				// calling UpdateDisplay.
				m_txtLock.text = LockMsg;
			}
		}
		#endregion // Public Methods.
	}
}
