/*
 * Button on a ranking page that forwards a completed press to its EventBigRanking root. When the
 * button state changes from Off to OffIdle, it runs CallbackDecide. That method calls the root's
 * OnClick_Back or OnClick_GoEvent from EventBigDetailMenuBase, according to the serialized part
 * type. EventBigFriendRankingBtnParts reuses this class unchanged.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	// イベントランキングボタンパーツ
	public class EventBigRankingBtnParts : AnimButtonBaseEx
	{
		//--------------------------------------------------------------------------------
		// メンバ変数定義
		//--------------------------------------------------------------------------------
		// パーツ種別
		public enum PartsType
		{
			/// <summary>
			/// Default value. A button left at Illegal does nothing when pressed, because
			/// CallbackDecide has no case for it.
			/// </summary>
			Illegal = 0,
			Back,
			GoEvent,
		}

		[UnityEngine.SerializeField]
		PartsType m_partsType = PartsType.Illegal;
		public PartsType partsType { get { return m_partsType; } }

		[UnityEngine.SerializeField]
		EventBigRanking m_root = null;

		//--------------------------------------------------------------------------------
		// メンバ関数追加
		//--------------------------------------------------------------------------------
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			return true;
		}

		//--------------------------------------------------------------------------------
		// 継承関数
		//--------------------------------------------------------------------------------
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			// Base handling runs first. Only the change from Off to OffIdle counts as a decision.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		//--------------------------------------------------------------------------------
		// 汎用処理
		//--------------------------------------------------------------------------------
		// 決定時
		private void CallbackDecide()
		{
			// Without a root reference, the press is dropped.
			if (m_root == null) { return; }

			switch (m_partsType)
			{
			case PartsType.Back:
				m_root.OnClick_Back();
				break;
			case PartsType.GoEvent:
				m_root.OnClick_GoEvent();
				break;
			}
		}
	}
}
