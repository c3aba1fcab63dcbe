using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LandeLor.Servers;
using Xunit;

namespace LandeLor.Tests.Economy
{
	/// <summary>
	/// Shop (exchange): the goods on sale for MC (store/getExchangeList); pressing one, choosing the count and confirming
	/// exchanges it (store/exchange), after which the status, the items and the goods are reloaded.
	/// </summary>
	public class ShopTests : EconomyTest
	{
		/// <summary>An item of the MC shop: store item "st-1", 3 stamina drinks (item 5000003) for 100 MC, no limit.</summary>
		static readonly object[] s_goods = { "st-1", 5000003L, 3L, 3L, 0L, 100L, 0L, 0L, 0L, 0L, -1L };

		public ShopTests()
		{
			m_server.On("store/getExchangeList", r => new object[] { 0L, 0L, 0L, new object[] { s_goods } });
		}

		ShopMenu OpenShop()
		{
			OpenHome();
			// The footer's SHOP.
			DyScene.Instance.CommonMenu.OnClick_PlayableButton((int)CommonMenu.ePlayableButton.SHOP);
			return WaitScreen<ShopMenu>(UIAssetManager.Type.Shop);
		}

		/// <summary>Presses the first goods of the list (the shop's inner view), buys one and confirms.</summary>
		void Exchange(ShopMenu shop)
		{
			ShpView view = ((Shop)Value<object>(shop, "m_ctrlObj")).myView;
			((ShpInternalView)Value<object>(view, "m_internalView")).OnClick_Item(0);
			// Presses button 1 on each step, first choosing the count and then confirming. The
			// exchange then sends a count of 1.
			Press(1, "the count to exchange");
			Press(1, "the confirmation");
		}

		[Fact]
		public void ExchangingGoodsSendsTheExchangeAndReloadsTheGoods()
		{
			ServeStatus(500, 0);
			// 400 is the MC left after the goods' 100 from 500.
			m_server.On("store/exchange", r => new object[] { 400L, 0L, 5000003L, 3L });
			ShopMenu shop = OpenShop();
			Assert.Single(Sent("store/getExchangeList"));
			int n = m_server.requests.Count;

			Exchange(shop);
			Press(0, "the exchanged notice");

			// A success reloads the status, the item list twice and then the goods, in this order.
			Assert.Equal("store/exchange,user/status,user/getItemList,user/getItemList,store/getExchangeList", ActionsSince(n));
			GameServer.Request sent = Sent("store/exchange")[0];
			Assert.Equal("st-1", sent.parameters[0]);
			Assert.Equal(1L, Convert.ToInt64(sent.parameters[1]));
			AssertNoErrors();
		}

		[Fact]
		public void GoodsOverTheirLimitAreReportedAndTheGoodsReloaded()
		{
			ServeStatus(500, 0);
			m_server.On("store/exchange", r => new GameServer.Reply { returnCode = (long)NetConst.ReturnCode.STORE_PURCHASE_PURCHASE_LIMIT_OVER });
			ShopMenu shop = OpenShop();
			int n = m_server.requests.Count;

			Exchange(shop);
			Press(0, "the limit notice");
			RunUntil(() => Sent("store/getExchangeList").Count == 2, 30f, "the goods to reload");

			// On the limit error there is no status reload, only the items and the goods.
			Assert.Equal("store/exchange,user/getItemList,store/getExchangeList", ActionsSince(n));
			// MC is unchanged at 500 because nothing was charged.
			Assert.Equal(500L, Database.Instance.user.totalMC);
			AssertNoErrors();
		}
	}
}
