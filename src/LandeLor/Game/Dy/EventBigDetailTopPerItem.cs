/*
 * Co_Rebuild requests sub-ranking data for the current event, formats the percentile, score,
 * points and ranking name into cached strings, and starts a per-frame countdown to the ranking end
 * time. UpdateDisplay only copies those cached strings into the Text fields, so it shows empty
 * text until a rebuild has succeeded. The countdown runs on EventBigDetail.DetailRoot rather than
 * on this panel, and its handle is kept in m_remTimeWorker so Co_Clear can stop it on the same
 * host.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Menu;
using LandeLor.Net;

using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class EventBigDetailTopPerItem : EventBigDetailItemBase
	{
		[SerializeField] Text m_txtTopPer = null;
		[SerializeField] Text m_txtUpScore = null;
		[SerializeField] Text m_txtGetPoint = null;
		[SerializeField] Text m_txtRemTerm = null;
		[SerializeField] Text m_txtTitle = null;
		
		private ViewBase m_vbImgPer = null;		//!< ViewBase Image tp
		private string m_strTopPer = string.Empty;	//!< TEXT 上位パーセント
		private string m_strUpScore = string.Empty;	//!< TEXT 昇級に必要なスコア
		private string m_strGetPoint = string.Empty;	//!< TEXT 獲得予定ポイント
		private string m_strTitle = string.Empty;		//!< TEXT ランキング名

		/// <summary>
		/// Null when no countdown is running; set on a successful rebuild and cleared both by the
		/// worker when it ends and by Co_Clear.
		/// </summary>
		IEnumerator m_remTimeWorker = null;
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			return true;
		}
		
		protected override IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;

			// netData must be set before Rebuild, since the event ID for the request comes from
			// it.
			int curEventId = this.netData.reqEventID;

			// 残り時間の文字を応答を返す前に空にしておく
			if(null != m_txtRemTerm)
			{
				// Clearing first keeps the previous countdown text off screen while the request is
				// in flight.
				m_txtRemTerm.text = "";
			}

			LandeLor.Net.NetEventGetSubRanking netSubRnk = new LandeLor.Net.NetEventGetSubRanking(curEventId);
			netSubRnk.exceptionFailCallback = EventBigDetail.DetailRoot.OnCallbackNetExceptionError;
			yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(netSubRnk));
			// Any non-zero return code ends the rebuild here, leaving the cached strings unchanged
			// and no new countdown started.
			if((int)NetState.returnCode != 0)
			{
				yield break;
			}

			m_remTimeWorker = co_remtime_worker(netSubRnk.retData.retEndTime);
			// Started on DetailRoot, so the countdown runs independently of this component's own
			// coroutines.
			EventBigDetail.DetailRoot.StartCoroutine(m_remTimeWorker);

			LanbeTix.MessageBank msgCommonBank = null;
			if (LanbeTix.Singleton<LanbeTix.MessageManager>.Instance != null)
			{
				msgCommonBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank("common");
			}

			string strTopPer ="-";
			// retTopPercent is in hundredths: 1234 formats as "12.34" and 5 as "0.05" with the
			// default format, while 0 or below stays "-"; a "format_top_per" entry in the "common"
			// bank replaces the format and receives the same two arguments.
			if(netSubRnk.retData.retTopPercent > 0)
			{
				string topPerFmt ="{0}.{1:D2}";
				if (msgCommonBank != null)
				{
					string tmp = msgCommonBank.GetMessageByLabel("format_top_per" , 0);
					if( tmp != null )
					{
						topPerFmt = tmp;
					}
				}

				strTopPer = string.Format(topPerFmt, netSubRnk.retData.retTopPercent/100 , netSubRnk.retData.retTopPercent%100);
			}

			m_strTitle = netSubRnk.retData.retRankingName;
			m_strTopPer = strTopPer;
			m_strUpScore = netSubRnk.retData.retScore.ToString();
			m_strGetPoint = netSubRnk.retData.retUndecidedEP.ToString();
			
			isRefreshing_ = false;
		}
		
		/// <summary>
		/// 残り時間の表示を更新するコルーチン
		/// </summary>
		private IEnumerator co_remtime_worker(long _enddate)
		{
			long nowDate = Utility.GetCurrentUnixTime();
			string remainDateText = string.Empty;
			// Re-reads the clock each frame and rewrites the text until the end time is reached;
			// if the end time has already passed, the loop never runs and the end label appears at
			// once.
			while( nowDate < _enddate )
			{
				// 残り時間に変換
				long remainDate = (_enddate - nowDate);
				// 残り時間の文字列取得
				string remTime = DyUtility.GetRemainingTimeText(remainDate);
				// 残り時間を更新
				if( null != m_txtRemTerm )
				{
					m_txtRemTerm.text = remTime;
				}
				yield return null;

				nowDate = Utility.GetCurrentUnixTime();
			}

			// 終了表示を行う
			if( null != m_txtRemTerm )
			{
				m_txtRemTerm.text = "終了";
			}

			// ループが終わったので null を設定しておく。
			m_remTimeWorker = null;
		}

		/// <summary>
		/// 復旧処理
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			// 残り時間の更新するコルーチンが動いてたら止める
			if(null != m_remTimeWorker)
			{
				// Must be stopped on DetailRoot, because that is where the worker was started.
				EventBigDetail.DetailRoot.StopCoroutine(m_remTimeWorker);
				m_remTimeWorker = null;
			}

			yield break;
		}

		/// <summary>
		/// 表示更新
		/// </summary>
		public override void UpdateDisplay()
		{
			// Writes the values cached by the last successful Co_Rebuild; the countdown text is
			// updated only by the worker.
			if( null != m_txtTitle )
			{
				m_txtTitle.text = m_strTitle;
			}
			if( null != m_txtGetPoint )
			{
				m_txtGetPoint.text = m_strGetPoint;
			}
			if( null != m_txtTopPer )
			{
				m_txtTopPer.text = m_strTopPer;
			}
			if( null != m_txtUpScore)
			{
				m_txtUpScore.text = m_strUpScore;
			}
		}
		public override void OnClick_History()
		{
			if (onClickHistory != null)
			{
				onClickHistory();
			}
		}
	}
}
