/*
 * A page button part that, when its state goes from Off to OffIdle, calls OnClick_PagePrev or
 * OnClick_PageNext on its m_root page item according to m_partsType.
 */
using UnityEngine;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ChrCmmnt.
	/// キャラ挨拶の、ページ変更ボタン（未押下状態のパーツ）
	/// </summary>
	public class ChrCmmntPageListItemBtnParts : AnimButtonBaseEx
	{
		//--------------------------------
		// 列挙
		//--------------------------------

		public enum PartsType
		{
			Illegal = 0,
			PagePrev,
			PageNext,
		}

		//--------------------------------
		// Inspector
		//--------------------------------

		[SerializeField]
		private PartsType m_partsType = PartsType.Illegal;

		[SerializeField]
		private ChrCmmntPageListItem m_root = null;

		//--------------------------------
		// プロパティ
		//--------------------------------

		public PartsType partsType { get { return m_partsType; } }

		//--------------------------------
		// 状態遷移コールバック
		//--------------------------------

		protected override void CallbackChangeState(State preState, State nextState)
		{
			// Every other state change is ignored, so the page action fires once per such
			// transition.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary>
		/// 確認時アクションを実行する
		/// </summary>
		private void CallbackDecide()
		{
			if (null == m_root)
			{
				return;
			}

			switch (partsType)
			{
				case PartsType.PagePrev:
					m_root.OnClick_PagePrev();
					break;
				case PartsType.PageNext:
					m_root.OnClick_PageNext();
					break;
				// Illegal, the inspector default, matches no case, so an unset part calls neither
				// handler.
				default:
					break;
			}
		}
	}
}
