/*
 * Button for the area select screen, dispatching by its serialized type: SelectArea and Reward go
 * to the parent ChrQstStageSelectListItem, and ChangeType goes to the parent ChrQstStageSelect
 * menu. The click fires on the Off to OffIdle state change, after the base handler runs. If the
 * needed parent is missing, or the type is Illegal, nothing happens.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class ChrQstStageSelectBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			SelectArea,
			ChangeType,
			Reward,
		}


		[SerializeField]
		private PartsType m_buttonType;	// ボタンの機能の種類


		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState,nextState);
			if(preState == State.Off && nextState == State.OffIdle) CallbackDecide();
		}

		private void CallbackDecide()
		{
			switch (m_buttonType) {
			case PartsType.SelectArea:
				{
					ChrQstStageSelectListItem item = LayoutUGUIUtility.GetParentComponent<ChrQstStageSelectListItem>(this.transform);
					if(item == null) return;

					item.OnClickQstStageSelectBtn();
				}
				break;
			case PartsType.ChangeType:
				{
					// ChangeType acts on the whole menu, so it looks for the menu, not a row,
					// among its parents.
					ChrQstStageSelect listView = LayoutUGUIUtility.GetParentComponent<ChrQstStageSelect>(this.transform);
					if(listView == null) return;

					listView.OnClickChangeButtonType();
				}
				break;
			case PartsType.Reward:
				{
					ChrQstStageSelectListItem item = LayoutUGUIUtility.GetParentComponent<ChrQstStageSelectListItem>(this.transform);
					if(item == null) return;
					item.OnClickQstStageSelectRewardBtn();
				}
				break;
			default:
				break;
			}
		}
	}
}
