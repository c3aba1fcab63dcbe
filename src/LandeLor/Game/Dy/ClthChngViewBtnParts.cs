/*
 * Button on the costume-change screen that forwards a decision to its owning view. The serialized
 * parts type picks which view handler runs, and the tab or arrow value chosen in the inspector is
 * passed along as that handler's argument.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// コスチェン画面ボタンクラス
	/// </summary>
	public class ClthChngViewBtnParts : AnimButtonBaseEx
	{
		[SerializeField]
		private PartsType m_partsType;
		[SerializeField]
		private DyConst.EquipmentType m_tabType;
		[SerializeField]
		private ArrowType m_arrowType;
		[SerializeField]
		private ClthChngView m_root;

		/// <summary>
		/// パーツの種類
		/// </summary>
		public PartsType partsType
		{
			get { return m_partsType; }
		}

		/// <summary>
		/// 矢印の種類
		/// </summary>
		public ArrowType arrowType
		{
			get { return m_arrowType; }
		}

		/// <summary>
		/// 状態が変化した時のコールバック
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			
			// The decision fires only on the change from Off to OffIdle; every other transition
			// gets just the base handling.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定時のコールバック
		/// </summary>
		private void CallbackDecide()
		{
			// With no root view assigned, a decision does nothing.
			if (m_root == null)
			{
				return;
			}

			// Illegal, and any value not listed, matches no case, so no handler is called.
			switch (m_partsType)
			{
				case PartsType.Reset:
					m_root.OnClick_Reset();
					break;
				case PartsType.Tab:
					m_root.OnClick_EquipTab(m_tabType);
					break;
				case PartsType.Arrow:
					m_root.OnClick_Arrow(m_arrowType);
					break;
				case PartsType.CharaChange:
					m_root.OnClick_ChangeChara();
					break;
				case PartsType.CharaChangeArrow:
					m_root.OnClick_ChangeCharaArrow(m_arrowType);
					break;
			}
		}

		/// <summary>
		/// 矢印のタイプ
		/// </summary>
		public enum ArrowType
		{
			Prev,
			Next,
		}

		public enum PartsType
		{
			Illegal,
			Reset,
			Tab,
			Arrow,
			CharaChange,
			CharaChangeArrow,
		}
	}
}
