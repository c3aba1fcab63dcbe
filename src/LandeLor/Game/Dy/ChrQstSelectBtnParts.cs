/*
 * Button on a character list item; on the Off to OffIdle state change it finds the parent
 * ChrQstSelectListItem and forwards the click to it, or does nothing if none exists.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class ChrQstSelectBtnParts : AnimButtonBaseEx
	{

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState,nextState);
			if(preState == State.Off && nextState == State.OffIdle) CallbackDecide();
		}

		private void CallbackDecide()
		{
			ChrQstSelectListItem item = LayoutUGUIUtility.GetParentComponent<ChrQstSelectListItem>(this.transform);
			if(item == null) return;

			item.OnClickQstSelectBtn();
		}
	}
}
