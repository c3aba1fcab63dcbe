/*
 * Base for the big-event detail screens: it holds the ranking data pushed in from outside, turns
 * button presses into optional callbacks set by the owner, and runs a rebuild coroutine that
 * subclasses extend. Callers set the data with the Set methods, then call Rebuild, which starts
 * Co_RebuildImp; that keeps isRefreshing_ true while the overridable Co_Rebuild runs. Subclasses
 * read m_userList and the other protected fields when they lay out their lists. Each OnClick_
 * method calls its matching Action only if one has been assigned, so a press with no callback set
 * does nothing.
 */
namespace LandeLor.Game.Dy
{
	// イベント 大型 詳細メニュー ベース
	public class EventBigDetailMenuBase : UIObject
	{
		//--------------------------------------------------------------------------------
		// メンバ変数定義
		//--------------------------------------------------------------------------------

		// 通信情報
		protected LandeLor.Net.NetEventGetRanking m_netRankingData;
		protected System.Collections.Generic.Dictionary<int, LandeLor.Net.NetEventGetRanking> m_netRelationalRankingDatas;
		protected string m_endDataString = string.Empty;

		/// <summary>
		/// SetUserList refills this list in place rather than replacing it, so code holding a
		/// reference to it sees the new contents.
		/// </summary>
		protected System.Collections.Generic.List<LandeLor.Net.NetEventRankingUserData> m_userList = new System.Collections.Generic.List<LandeLor.Net.NetEventRankingUserData>(); // ユーザランキング情報リスト

		//--------------------------------------------------------------------------------
		// 外部プロパティ
		//--------------------------------------------------------------------------------
		// 戻る押下
		public System.Action onClickBack { set; get; }
		// 遊びに行く押下
		public System.Action onClickGoEvent { set; get; }
		// ランキング押下
		public System.Action onClickRanking { set; get; }
		// フレンドランキング押下
		public System.Action onClickFriendRanking { set; get; }
		// 履歴押下
		public System.Action onClickHistory { set; get; }
		// ショップポイント画面へ遷移
		public System.Action onClickGoShopPt { set; get; }

		// マニュアルへ遷移
		public System.Action onClickWebManual { set; get; }

		// 報酬一覧へ遷移
		public System.Action onClickWebRewardPoint { set; get; }

		// 報酬一覧ランキングへ遷移
		public System.Action onClickWebRewardRank { set; get; }

		// 交換画面へ遷移
		public System.Action onClickWebExchange { set; get; }

		//--------------------------------------------------------------------------------
		// メンバ関数定義
		//--------------------------------------------------------------------------------
		public void SetDates(string endDataString)
		{
			m_endDataString = endDataString;
		}

		//--------------------------------------------------------------------------------
		// メンバ関数定義
		//--------------------------------------------------------------------------------
		// 通信情報設定
		public void SetNetRankingData(LandeLor.Net.NetEventGetRanking _data)
		{
			m_netRankingData = _data;
		}

		// 複合集計したランキング通信情報設定
		public void SetNetRelationalRankingData(System.Collections.Generic.Dictionary<int, LandeLor.Net.NetEventGetRanking> _data)
		{
			m_netRelationalRankingDatas = _data;
		}

		// ユーザランキング通信情報設定
		public void SetUserList(System.Collections.Generic.List<LandeLor.Net.NetEventRankingUserData> _dataList)
		{
			// Copies the entries instead of keeping the caller's list, so later changes to that
			// list do not reach this screen. A null argument leaves the list empty, which
			// EventBigRanking.Co_Rebuild shows with the empty message.
			m_userList.Clear();
			if (_dataList != null)
			{
				m_userList.AddRange(_dataList);
			}
		}

		// 再構築
		public void Rebuild()
		{
			// Starts the rebuild as a coroutine on this component, so it may still be running
			// after Rebuild returns; isRefreshing_ tells when it has finished.
			StartCoroutine(Co_RebuildImp());
		}

		// 再構築コルーチン(本体)
		private System.Collections.IEnumerator Co_RebuildImp()
		{
			// isRefreshing_ is set before Co_Rebuild starts and cleared only after it has
			// finished, including any frames a subclass yields across.
			isRefreshing_ = true;
			yield return StartCoroutine(Co_Rebuild());
			isRefreshing_ = false;
		}

		// 再構築で処理を拡張したいときはこっちだけやればおｋ
		protected virtual System.Collections.IEnumerator Co_Rebuild()
		{
			// Does nothing here. Subclasses override only this method and leave Rebuild and
			// Co_RebuildImp alone, so the isRefreshing_ bracketing always wraps their work.
			yield break;
		}

		//--------------------------------------------------------------------------------
		// ボタンのなんかした時用の関数
		//--------------------------------------------------------------------------------
		// 戻るが押された
		public void OnClick_Back()
		{
			// Each handler below follows this pattern: the press goes to the owner's Action when
			// one is set and is ignored otherwise.
			if (onClickBack != null) { onClickBack(); }
		}
		// 遊びに行くが押された
		public void OnClick_GoEvent()
		{
			if (onClickGoEvent != null) { onClickGoEvent(); }
		}
		// ランキングが押された
		public void OnClick_Ranking()
		{
			if (onClickRanking != null) { onClickRanking(); }
		}
		// フレンドランキングが押された
		public void OnClick_FriendRanking()
		{
			if (onClickFriendRanking != null) { onClickFriendRanking(); }
		}
		// 履歴が押された
		public void OnClick_History()
		{
			if (onClickHistory != null) { onClickHistory(); }
		}

		// ショップ画面へのボタンを押した
		public void OnClick_GoShopPt()
		{
			if (onClickGoShopPt != null) { onClickGoShopPt(); }
		}

		// マニュアルが押された
		public void OnClick_WebManual()
		{
			if (onClickWebManual != null) { onClickWebManual(); }
		}
		// 報酬一覧が押された
		public void OnClick_WebRewardPoint()
		{
			if (onClickWebRewardPoint != null) { onClickWebRewardPoint(); }
		}
		// 報酬一覧ランキングが押された
		public void OnClick_WebRewardRank()
		{
			if (onClickWebRewardRank != null) { onClickWebRewardRank(); }
		}

		// 特別ポイント交換画面が押された
		public void OnClick_WebExchange()
		{
			if (onClickWebExchange != null) { onClickWebExchange(); }
		}
	}

}
