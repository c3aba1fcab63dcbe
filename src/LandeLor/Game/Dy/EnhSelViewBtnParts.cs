/*
 * Acts as one button part of EnhSelView. When the inherited button state goes from Off to OffIdle,
 * it treats that as a press and calls the page handler on the linked EnhSelView that matches the
 * serialized PartsType. EnhSelView reads partsType to decide which arrow parts to show or hide.
 */
namespace LandeLor.Game.Dy
{
	using UnityEngine;
	using LandeLor.Game.Common;
	using LanbeTix;

	public class EnhSelViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal = 0,
			//. プレイヤー装備欄ページ送り左矢印.
			EquipLeftArrow,
			//. プレイヤー装備欄ページ送り右矢印.
			EquipRightArrow,
			//. クローゼット欄ページ送り左矢印.
			ClosetLeftArrow,
			//. クローゼット欄ページ送り右矢印.
			ClosetRightArrow,
		}

		[SerializeField]
		PartsType m_partsType;

		[SerializeField]
		DyConst.EquipmentType m_tabType;

		[SerializeField]
		EnhSelView m_root;

		/// <summary>
		/// Read by EnhSelView's arrow update methods to find the parts to show or hide.
		/// </summary>
		public PartsType partsType { get { return m_partsType; } }

		protected override void CallbackChangeState(State preState, State nextState)
		{
			// The base handler runs first, then the press is detected.
			base.CallbackChangeState(preState, nextState);

			//. 押して離した時にOffIdleに遷移するので、Off→OffIdleを検知したら、ボタンを押したと判定する.
			if(preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			// Without a linked view the press is ignored; Illegal matches no case and does
			// nothing.
			if(m_root == null)
			{
				return;
			}

			//. 左右送り.
			switch(m_partsType)
			{
				case PartsType.EquipLeftArrow:
					//. 左矢印.
					m_root.OnClick_PrevPage();
					break;
				case PartsType.EquipRightArrow:
					//. 右矢印.
					m_root.OnClick_NextPage();
					break;
				case PartsType.ClosetLeftArrow:
					m_root.OnClick_PrevClosetPage();
					break;
				case PartsType.ClosetRightArrow:
					m_root.OnClick_NextClosetPage();
					break;
			}
		}

	}
}
