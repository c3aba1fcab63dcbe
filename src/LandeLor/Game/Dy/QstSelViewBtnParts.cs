/*
 * Part of an animated button that watches its own state changes. It runs the decision step only
 * when the state moves from Off to OffIdle, which it treats as the moment a press is confirmed. It
 * holds a part type and a reference to the owning quest selection view, set in the Inspector.
 */
using UnityEngine;
namespace LandeLor.Game.Dy
{
	/// <summary>ダイバー選択メインボタンのパーツ.</summary>
	public class QstSelViewBtnParts : AnimButtonBaseEx
	{
		//--------------------------------------------------------------
		// Type
		//--------------------------------------------------------------
		/// <summary>ボタン種別.</summary>
		public enum PartsType
		{
			/// <summary>未定義.</summary>
			Illegal = 0,
		}

		//--------------------------------------------------------------
		// Field
		//--------------------------------------------------------------
		/// <summary>このパーツの種別.</summary>
		[SerializeField]
		private PartsType m_partsType;

		/// <summary>ルートオブジェクト.</summary>
		[SerializeField]
		private QstSelView m_root;

		//--------------------------------------------------------------
		// 振る舞いに関するコールバック.
		//--------------------------------------------------------------
		/// <summary>アニメーションの切り替え.</summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// OffからOffIdleへの遷移時のみ呼ぶ.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary>ボタン押し下げが確定したタイミングでのコールバック処理.</summary>
		private void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}
		}
	}
}
