/*
 * Forwards a click on one part of the equipment-change screen to its EqpChngView. The button
 * reacts only when its state moves from Off to OffIdle. It then picks the root handler from the
 * serialized PartsType, passing the tab or arrow setting to the handlers that take one.
 */
using App = LandeLor.Game;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class EqpChngViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal = 0,
			Reset,
			Tab,
			Arrow,
			StatusClose,
			CharaChange,
            CharaChangeArrow,
            EquipDecide,
        }
		public enum ArrowType
		{
			Prev = 0,
			Next,
		}
		[SerializeField]
		private PartsType m_partsType = PartsType.Illegal;
		[SerializeField]
		private DyConst.EquipmentType m_tabType;
		[SerializeField]
		private ArrowType m_arrowType = ArrowType.Prev;
		[SerializeField]
		private EqpChngView m_root;

		public PartsType partsType
		{
			get
			{
				return this.m_partsType;
			}
		}

		public DyConst.EquipmentType tabType
		{
			get
			{
				return this.m_tabType;
			}
		}

		public ArrowType arrowType
		{
			get
			{
				return this.m_arrowType;
			}
		}

		/// <summary>
		/// Only the Off-to-OffIdle transition dispatches an action; every other transition just
		/// runs the base handling.
		/// </summary>
		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			if (preState != AnimButtonBaseEx.State.Off)
			{
				return;
			}
			if (nextState != AnimButtonBaseEx.State.OffIdle)
			{
				return;
			}
			this.CallbackDecide();
		}

		/// <summary>
		/// Without an assigned root nothing happens. Illegal, the default type, matches no case and
		/// is ignored.
		/// </summary>
		private void CallbackDecide()
		{
			if (this.m_root == null)
			{
				return;
			}
			switch (this.m_partsType)
			{
			case PartsType.Reset:
				this.m_root.OnClick_Reset();
				break;
			case PartsType.Tab:
				this.m_root.OnClick_Tab(this.m_tabType);
				break;
			// Arrow and CharaChangeArrow both read m_arrowType; only Tab reads m_tabType.
			case PartsType.Arrow:
				this.m_root.OnClick_Arrow(this.m_arrowType);
				break;
			case PartsType.StatusClose:
				this.m_root.OnClick_EquipStatusClose();
				break;
			case PartsType.CharaChange:
				this.m_root.OnClick_ChangeChara();
				break;
			case PartsType.CharaChangeArrow:
				this.m_root.OnClick_ChangeCharaArrow(this.m_arrowType);
				break;
            case PartsType.EquipDecide:
                this.m_root.OnClick_Equipment();
                break;
            }
		}
	}
}
