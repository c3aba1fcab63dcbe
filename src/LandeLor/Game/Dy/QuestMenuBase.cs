/*
 * Extends the base network error handling for quest menus. After the base handler runs, the
 * expired-quest and missing-treasure return codes show a single-button popup and wait for it to
 * close. The code then hides the indicator and tips, clears the school database's
 * return-from-shooter state, and sends the player to Home. Other codes get only the base handling.
 */
using System.Collections;
using LanbeTix;
using LandeLor.Game.Common;
using Network = LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class QuestMenuBase : MenuBase
	{
		protected override IEnumerator Co_CatchNetExceptionError(Network.NetConst.ReturnCode _returnCode, Network.NetBase _net = null)
		{
			yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));

			string strErrMsgId = null;

			switch (_returnCode){
				case Network.NetConst.ReturnCode.EVENT_NOT_FOUND:
				case Network.NetConst.ReturnCode.BATTLE_OUT_PERIOD:
				case Network.NetConst.ReturnCode.EVENT_OUT_PERIOD:
				case Network.NetConst.ReturnCode.EXPLORE_OUT_PERIOD:
					strErrMsgId = "net_error_quest_expired";
					break;
				case Network.NetConst.ReturnCode.EVENT_NOT_TREASURE:
					strErrMsgId = "net_error_not_treasure";
					break;
			}

			if (strErrMsgId != null)
			{
				var sysPop = GameManager.Instance.systemPopup;
				sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
				
				string strMessage = Singleton<MessageManager>.Instance.GetMessage("common", strErrMsgId);
				sysPop.SetupText(string.Empty, strMessage);
				
				
				sysPop.Open();
				// Waits until the player closes the popup before moving to Home.
				while (sysPop.visible)
				{
					yield return null;
				}

				var indc = Singleton<IndicatorController>.Instance;
				indc.Hide();
				indc.HideTips();

				SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
				sdb.ClearReturnMenuFromShooter();
				
				DyScene.Instance.MenuTransition(UIAssetManager.Type.Home, true, null);

				yield break;
			}
		}
	}
}
