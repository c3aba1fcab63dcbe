/*
 * Provides a close button for RecordWindowView. After the base state handling, the change from Off
 * to OffIdle runs CallbackDecide, which calls the linked window's OnClick_Close for a Close
 * button. Without a linked window, or for Illegal, nothing happens.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 記録レイアウトのボタンパーツ
	/// NOTE: 生成する可能性があるので独立する.
	/// </summary>
	public class RecordWindowViewBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// ボタンの種類.
		/// </summary>
		public enum PartsType
		{
			/// <summary>
			/// This is the default. An Illegal button ignores presses.
			/// </summary>
			Illegal = 0,
			Close,		// クリック後にルートが閉じる.
		}
		
		[SerializeField] private PartsType m_partsType = PartsType.Illegal;
		
		// アニメを持たせたオブジェクトは createLayout 毎に作る必要があるので、ルートを自分で管理しますよ、というフリ.
		[SerializeField] private RecordWindowView m_root;
		
		#region ステート切り替えイベント
		
		// ステートを変更する
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// すでに別処理が予約されているかもしれないので、上書きしない.
			base.CallbackChangeState(preState, nextState);

			// ボタンが押されてアニメ終了したときに起動判定を行う.
			if(preState == State.Off && nextState == State.OffIdle)
			{
				// Only the Off to OffIdle change reaches the decision.
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定後のコールバック処理
		/// </summary>
		private void CallbackDecide()
		{
			// まだ作られてないらしい.
			if(m_root == null)
				return;

			switch(m_partsType)
			{
			case PartsType.Close: // とじる
				m_root.OnClick_Close();
				break;
			}
		}
		#endregion	// ステート切り替えイベント
	}
}
