/*
 * Button on the search result view that reports its m_ButtonType to the parent view when its state
 * changes from Off to OffIdle. If no parent view is set, nothing is reported.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy.EventBig1001
{
	public class SearchResultViewBtn : AnimButtonBaseEx
	{
		[HideInInspector]
		public SearchResultView		m_parent_view;

		public AdventureMapView.ButtonType	m_ButtonType = AdventureMapView.ButtonType.None;

		/// <summary>
		/// ボタン状態変更できた際.
		/// </summary>
		protected override void CallbackChangeState( State preState, State nextState ) {
			if( preState == State.Off && nextState == State.OffIdle ) {
				// 選択演出終了時に実行.
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定.
		/// </summary>
		private void CallbackDecide() {
			if( this.m_parent_view == null ) { return; }
			this.m_parent_view.NotifiedClickButton( this.m_ButtonType );
		}
	}
}
