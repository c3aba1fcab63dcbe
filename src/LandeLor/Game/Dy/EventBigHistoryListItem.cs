/*
 * One row of the history list. The owner sets index and subData, then calls UpdateDisplay, which
 * writes the title, top percentage, added score and pending points and picks the alternating
 * background. InitializeFromLayout must run first, because it finds the tally view and builds the
 * two background UV rectangles.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	// イベント大型 履歴一覧用リストアイテム
	public class EventBigHistoryListItem : UIObject
	{
		//--------------------------------------------------------------------------------
		// メンバ変数定義
		//--------------------------------------------------------------------------------
		// UI要素
		[SerializeField]
		private Text m_txtTitle;			// ランキング名など
		[SerializeField]
		private Text m_txtUpScore;			// 加算ポイント
		[SerializeField]
		private Text m_txtTopPer;			// トップ〇％
		[SerializeField]
		private Text m_txtGetPonit;			// 取得(予定)ポイント

		[SerializeField]
		private RawImageEx m_imgBG;			// 背景

		// 集計表示
		private ViewBase m_vbCalc;

		// BGID
		private Rect[] m_bgTexUVs = null;

		//--------------------------------------------------------------------------------
		// メンバ関数
		//--------------------------------------------------------------------------------
		// レイアウト初期化
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// 集計表示を取得.
			m_vbCalc = layout.FindViewByExId("root_list_history_count");

			// 背景セット
			m_bgTexUVs = new Rect[2];
			for (int i = 0; i < m_bgTexUVs.Length; i++)
			{
				// Slot numbers are 1-based and zero-padded, which gives list_history_base_01 and
				// list_history_base_02.
				var uv = uvMan.GetUVData(string.Format("list_history_base_{0:D2}", i + 1));
				m_bgTexUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uv);
			}

			return true;
		}

		//--------------------------------------------------------------------------------
		// 外部から設定
		//--------------------------------------------------------------------------------
		public int index { set; get; }
		public LandeLor.Net.NetEventGetSubRanking.subRankData subData { set; get; }

		// UIの更新
		public void UpdateDisplay()
		{
			// 取得済みUI
			LanbeTix.MessageBank msgBankUI = null;
			if (LanbeTix.Singleton<LanbeTix.MessageManager>.Instance != null)
			{
				msgBankUI = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank("common");
			}
			
			// タイトル
			if (m_txtTitle)
			{
				string title = subData.retRankingName;
				// A negative retOpenFlag adds the ended suffix to the title.
				if (subData.retOpenFlag < 0)
				{
					title += "（終了）";
				}
				m_txtTitle.text = title;
			}

			// 上位％
			if (m_txtTopPer)
			{
				// A dash is shown when retTopPercent is zero or negative.
				string txt = "-";
				if (subData.retTopPercent > 0)
				{
					string str = "{0}.{1:D2}";
					if (msgBankUI != null)
					{
						string tempStr = msgBankUI.GetMessageByLabel("format_top_per", 0);
						if (tempStr != null)
						{
							str = tempStr;
						}
					}
					// retTopPercent is split into whole and hundredths parts: 1234 gives 12 and
					// 34, shown as 12.34 with the default format, and 5 gives 0.05 because of the
					// D2 padding. A format_top_per label in the common bank replaces the default
					// format.
					txt = string.Format(str, subData.retTopPercent / 100, subData.retTopPercent % 100);
				}
				m_txtTopPer.text = txt;
			}

			// アップしたポイント
			if (m_txtUpScore)
			{
				m_txtUpScore.text = subData.retScore.ToString();
			}

			// 取得したポイント
			if (m_txtGetPonit)
			{
				m_txtGetPonit.text = (subData.retUndecidedEP).ToString();
			}

			// 背景
			if (m_imgBG)
			{
				// index % 2 alternates the background between the two rectangles on even and odd
				// rows.
				m_imgBG.uvRect = m_bgTexUVs[index % 2];
			}

			// 集計表示の切り替え
			m_vbCalc.enabled = (subData.retOpenFlag == -1 && subData.retApply == 0);
		}
	}
}
