/*
 * Animated button for the profile panel that reports a finished press to its PrflView. When the
 * button's state moves from Off to OffIdle, CallbackDecide calls the PrflView handler that matches
 * the serialized part type. Illegal, or a missing root, does nothing. ForceDecideIdle lets
 * PrflView hold the selected tab button in its decided look.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/** プロフィール画面 ボタン アニメーション共通パーツ */
	public class PrflViewBtnParts : AnimButtonBaseEx
	{
		/** パーツ種別 列挙型 */
		public enum PartsType
		{
			Illegal = 0,
			Character,
			Close,
			ProfileTab,
			StatusTab,
		}

		#region UI variables

		[SerializeField]
		private PartsType m_partsType;
		[SerializeField]
		private PrflView m_root;

		#endregion

		/** パーツ種別を取得 */
		public PartsType partsType { get { return m_partsType; } }


		/** 強制的に決定後の待機状態にする */
		public void ForceDecideIdle()
		{
			if (absLyt != null)
			{
				// Using the same label for start and stop holds the button on the decided pose;
				// without a layout nothing happens.
				absLyt.StartSiblingAnimGoStop("st_bot_decide","st_bot_decide");
			}
		}

		#region overried functions

		/** 状態の切替えをチェック */
		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// アウト終了をきっかけ
			if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
			{
				CallbackDecide();
			}
		}
		#endregion

		/** 決定時の動作を追加 */
		void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}

			switch(m_partsType)
			{
			case PartsType.Character:
				m_root.OnClick_Character();
				break;
			case PartsType.Close:
				m_root.OnClick_Close();
				break;
			case PartsType.ProfileTab:
				m_root.OnClick_ProfileTab();
				break;
			case PartsType.StatusTab:
				m_root.OnClick_StatusTab();
				break;
			}
		}
	}
}
