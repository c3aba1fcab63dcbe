/*
 * Entry menu that decides where the point exchange shop goes. On a back transition it steps back
 * again. Otherwise it passes the shop type, event ID and sub type on to ShopPtExchange when the
 * event ID is positive, or opens ShopPtTop.
 */
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ポイント交換ショップのルートクラス
	/// </summary>
	public class ShopPtRoot : MenuBase
	{
		//=========================================================================
		// コルーチン (public)
		//=========================================================================
		/// <summary>
		/// 遷移開始
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// Co_Execute is started without waiting, so the entry transition finishes at once.
			StartCoroutine(Co_Execute());
			yield break;
		}
		// 遷移終了
		protected override IEnumerator ExecuteExitTransition()
		{
			yield break;
		}

		// メイン処理
		private IEnumerator Co_Execute()
		{
			if (IsBackTrans) {
				// 戻り遷移
				DyScene.Instance.PrevTransition(true, null);
			} else {
				ExchangeShopType shopType = ExchangeShopType.Event;
				int eventID = -1;
				// Defaults used when fewer than three arguments are given: Event shop, event -1,
				// sub type 0, which leads to ShopPtTop.
				int subType = 0;

				//	引数処理.
				if (TransitionArgs != null && 3 <= TransitionArgs.Length) {
					int argIdx = 0;
					shopType = (ExchangeShopType)TransitionArgs[argIdx++];
					eventID = (int)TransitionArgs[argIdx++];
					subType = (int)TransitionArgs[argIdx++];
				}

				//	イベントIDチェック.
				if (0 < eventID) {
					//	ポイント交換へ.
					DyScene.Instance.MenuTransition(UIAssetManager.Type.ShopPtExchange, false, new object[] { shopType, eventID, subType });
				} else {
					//	大元へ.
					DyScene.Instance.MenuTransition(UIAssetManager.Type.ShopPtTop, false, null);
				}
			}
			yield break;
		}
	}
}
