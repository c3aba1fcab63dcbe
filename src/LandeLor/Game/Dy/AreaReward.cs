/*
 * Shows a menu window listing area rewards. During setup it binds the view's back button to the
 * back handler. On entry it takes four reward lists from the transition arguments and gives them
 * to the view. It then waits for the view's list refresh, plays the main items' appear transition
 * and then the sub items', and calls the appeared callback last. The file also defines the reward
 * condition types.
 */
using System.Collections;
using System.Collections.Generic;

namespace LandeLor.Game.Dy {
	/// <summary>
	/// エリア報酬.
	/// </summary>
	public class AreaReward : WindowMenuBase
	{
		//----------------------------------------------------------------
		// メンバ変数
		//----------------------------------------------------------------

		/// <summary>
		/// ビューの参照.
		/// </summary>
		AreaRwrdView	m_myView;

		//----------------------------------------------------------------
		// コンストラクタ
		//----------------------------------------------------------------
		public AreaReward()
		{
		}

		//----------------------------------------------------------------
		// プロパティ
		//----------------------------------------------------------------
		private AreaRwrdView myView
		{
			get
			{
				if( m_myView == null ) {
					// The view is cast from m_menuView once and cached. If the cast fails the
					// field stays null, so the cast is retried on the next access.
					m_myView = m_menuView as AreaRwrdView;
				}
				return m_myView;
			}
		}

		//================================================================
		// ウィンドウ遷移メソッドオーバーライド

		/// <summary>
		/// 初期処理コルーチン.
		/// </summary>
		protected override IEnumerator ExecuteSetup()
		{
			// The base setup is fully awaited before the back button is bound to the view.
			yield return StartCoroutine( base.ExecuteSetup() );

			// 戻るボタン有効.
			myView.onClickBack = OnClick_Back;
		}

		/// <summary>
		/// Entry時のトランジション処理のコルーチン.
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// Argument positions 0 to 3 must hold the clear, rank, perfect and score lists in that
			// order. A position holding another type gives null here, not an exception.
			List<LandeLor.Net.NetBattleGetStage.RewardData>	clearDataList = TransitionArgs[0] as List<LandeLor.Net.NetBattleGetStage.RewardData>;
			List<LandeLor.Net.NetBattleGetStage.RewardData>	rankDataList = TransitionArgs[1] as List<LandeLor.Net.NetBattleGetStage.RewardData>;
			List<LandeLor.Net.NetBattleGetStage.RewardData>	perfectDataList = TransitionArgs[2] as List<LandeLor.Net.NetBattleGetStage.RewardData>;
			List<LandeLor.Net.NetBattleGetStage.RewardData>	scoreDataList = TransitionArgs[3] as List<LandeLor.Net.NetBattleGetStage.RewardData>;

			// リストの準備.
			myView.RefreshList(
				clearDataList
				, rankDataList
				, perfectDataList
				, scoreDataList
				);
			// Each of these waits polls once per frame until the view clears its flag.
			while( myView.isRefreshing ){
				yield return null;
			};

			// メイン項目の出現.
			myView.AppearMain();
			while( myView.isPlayTransition ){
				yield return null;
			};
			// サブ項目の出現.
			myView.AppearSub();
			// Sub items only begin appearing after the main transition has finished.
			while( myView.isPlayTransition ){
				yield return null;
			};

			// 出現終了後コールバック.
			if( onCallbackAppeared != null ){
				onCallbackAppeared();
			}
		}
	}


	/// <summary>
	/// エリア報酬定数.
	/// </summary>
	public class AreaRwrdConst
	{
		/// <summary>
		/// 条件タイプ.
		/// </summary>
		public enum ConditionType
		{
			/// <summary>
			/// Score is 0 and Rank is 1.
			/// </summary>
			Score	= 0,	// スコア.
			Rank	= 1,	// ランク.
		}
	}
}
