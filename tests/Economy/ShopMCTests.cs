using System;
using LandeLor.Core;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LanbeTix;
using LandeLor.Servers;
using LandeLor.Tests.Data;
using Xunit;

namespace LandeLor.Tests.Economy
{
	/// <summary>
	/// Paid currency (MC) shop: the products the server sells (store/getProductList) that the store lists; pressing one
	/// asks the server whether it may be bought (store/check), then pays at the store. The store stand-in answers unpaid,
	/// so nothing is sent for a receipt and nothing is granted.
	/// </summary>
	public class ShopMCTests : EconomyTest
	{
		const string PRODUCT = "mc_pack_100";

		public ShopMCTests()
		{
			// The store's state is static, so it is reset before each test sets its product.
			Purchase.Store.Reset();
			Purchase.Store.SetProduct(new PurchaseProductInfo(PRODUCT, "100 MC", "MC", "120", 120000000, "JPY"));
			// The texts of the purchase's errors (the common sheet, downloaded at login).
			m_files.Put("message/message_common_jp_00000000", FileServer.Bundle(("message_common_jp_00000000.bytes",
				System.Text.Encoding.UTF8.GetBytes("shop_mc_error_cancel\tpurchase canceled\nshop_mc_error_appstore\tstore error\n"))));
			// One product on sale: no bonus, no purchase limit, no pack, no end.
			m_server.On("store/getProductList", r => new object[] { 0L, 0L, 0L, new object[] { new object[] { PRODUCT, 0L, 0L, -1L, new object[0], 0L, 0L } } });
		}

		ShopMCMenu OpenShopMC()
		{
			OpenHome();
			// The footer's MC.
			DyScene.Instance.CommonMenu.OnClick_PlayableButton((int)CommonMenu.ePlayableButton.MC);
			return WaitScreen<ShopMCMenu>(UIAssetManager.Type.ShopMC);
		}

		/// <summary>Presses the first product of the list (the MC shop's inner view).</summary>
		static void PressProduct(ShopMCMenu shop)
		{
			// The controller and its inner view are private fields, so they are reached through
			// Value.
			ShpMCView view = ((ShopMC)Value<object>(shop, "m_ctrlObj")).myView;
			((ShpMCInternalView)Value<object>(view, "m_internalView")).OnClick_Item(0);
		}

		[Fact]
		public void AnUnpaidPurchaseIsReportedAndGrantsNothing()
		{
			// 50 free MC. The assert below expects it unchanged after the failed payment.
			ServeStatus(0, 50);
			m_server.On("store/check", r => new object[0]);
			ShopMCMenu shop = OpenShopMC();
			Assert.Single(Sent("store/getProductList"));
			int n = m_server.requests.Count;

			PressProduct(shop);
			AnswerPopup("purchase canceled", PopupWindow.ButtonIndex.Single_or_Double_Right);

			Assert.Equal("store/check", ActionsSince(n));
			Assert.Equal(PRODUCT, Sent("store/check")[0].parameters[0]);
			// The store reports the payment unpaid, so the purchase ends Failed and no receipt is
			// left to send.
			Assert.Equal(PurchaseState.Failed, SingletonMonoBehaviour<PurchaseController>.Instance.purchaseState);
			Assert.Equal(50L, Database.Instance.user.totalMC);
			Assert.Equal(0, Purchase.GetUnsentReceiptCount());
			AssertNoErrors();
		}

		[Fact]
		public void AUserWithoutAnAgeIsAskedForItBeforeAnyPayment()
		{
			// The server refuses the purchase until the user's age is known.
			m_server.On("store/check", r => new GameServer.Reply { returnCode = (long)NetConst.ReturnCode.STORE_BIRTH_NOT_SET });
			m_server.On("user/registBirth", r => new object[0]);
			ShopMCMenu shop = OpenShopMC();
			int n = m_server.requests.Count;

			PressProduct(shop);
			ShopMCConfirmAge window = null;
			RunUntil(() => (window = WindowManager.Instance.currentWindow as ShopMCConfirmAge) != null && window.isVisible && !window.isTransition
				&& window.onClickAge != null, 30f, "the age confirmation");
			// The user picks the second age band.
			window.OnClick_Age(2);
			RunUntil(() => Sent("user/registBirth").Count == 1, 30f, "the age to be sent");

			Assert.Equal("store/check,user/registBirth", ActionsSince(n));
			Assert.Equal(2L, Convert.ToInt64(Sent("user/registBirth")[0].parameters[0]));
			// The state never moved past GotProductList, so no payment was started.
			Assert.Equal(PurchaseState.GotProductList, Purchase.state);
			Assert.Equal(0, Purchase.GetUnsentReceiptCount());
			AssertNoErrors();
		}
	}
}
