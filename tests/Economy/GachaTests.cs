using System;
using System.Text;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LandeLor.Servers;
using Xunit;

namespace LandeLor.Tests.Economy
{
	/// <summary>
	/// Gacha: the draws on offer (gacha/getGachaList); drawing once for MC, after the confirmation, goes to the result,
	/// which sends the draw (gacha/execute); without enough MC the confirmation leads to the MC shop instead.
	/// </summary>
	public class GachaTests : EconomyTest
	{
		/// <summary>
		/// Used both in the served list and as the first parameter the draw must send.
		/// </summary>
		const int GACHA = 301;

		/// <summary>The user's free MC (the gacha list tells it).</summary>
		long m_freeMC = 100;

		public GachaTests()
		{
			// Premium draw 301 for free MC: once for 50, ten times for 500; nothing to download.
			m_server.On("gacha/getGachaList", r => new object[] { 0L, m_freeMC, new object[0], new object[] { new object[]
			{
				(long)GACHA, 0L, 1000001L, 0L, 0L, 1800000000L, new object[] { new object[] { 1L, 50L, 0L }, new object[] { 10L, 500L, 0L } },
				new object[0], "", 0L,
			} } });
		}

		/// <summary>Presses the draw-once button of gacha 301 (the view reports it to the screen), then YES in the confirmation.</summary>
		void DrawOnce(GachaTop top)
		{
			top.OnClick_Gacha(GACHA, 1);
			GachaConfirmWindow window = null;
			// YES is pressed only once the window is visible, done with its transition, and has
			// its YES handler set.
			RunUntil(() => (window = WindowManager.Instance.currentWindow as GachaConfirmWindow) != null && window.isVisible && !window.isTransition
				&& window.onClickYes != null, 30f, "the confirmation");
			window.OnClick_Yes();
		}

		GachaTop OpenGacha()
		{
			OpenHome();
			// The footer's GACHA.
			DyScene.Instance.CommonMenu.OnClick_PlayableButton((int)CommonMenu.ePlayableButton.GACHA);
			return WaitScreen<GachaTop>(UIAssetManager.Type.GachaTop);
		}

		[Fact]
		public void DrawingOnceForMCSendsTheDraw()
		{
			// The second value, 50, is the MC left after paying 50 of 100.
			m_server.On("gacha/execute", r => new object[] { 0L, 50L, new object[0], new object[] { new object[] { 5000003L, 1L, 1L } }, new object[0] });
			m_server.On("closet/getEquipEffectList", r => new object[] { new object[0] });
			GachaTop top = OpenGacha();
			Assert.Single(Sent("gacha/getGachaList"));
			// Marks the requests made so far, so ActionsSince(n) lists only those caused by the
			// draw.
			int n = m_server.requests.Count;

			DrawOnce(top);
			// The equip effect list is asked only after the draw's reply, so its arrival marks the
			// draw done.
			RunUntil(() => Sent("closet/getEquipEffectList").Count == 1, 30f, "the draw");

			GameServer.Request sent = Sent("gacha/execute")[0];
			Assert.Equal((long)GACHA, Convert.ToInt64(sent.parameters[0]));
			Assert.Equal(1L, Convert.ToInt64(sent.parameters[1]));
			Assert.Equal("gacha/execute,closet/getEquipEffectList", ActionsSince(n));
			// The draw's reply: the MC left (50 of 100).
			Assert.Equal(50L, Database.Instance.user.totalMC);
			// The result loads its effects (school_fx/gacha_result) and plays the draw.
			GchRsltViewBase view = Value<GchRsltViewBase>(GachaResult.instance, "m_myView");
			// An error popup also ends the wait, instead of a timeout. The next line then fails on
			// it.
			RunUntil(() => view.isDirecting || GameManager.Instance.systemPopup.visible, 30f, "the draw's show");
			Assert.False(GameManager.Instance.systemPopup.visible);
			AssertNoErrors();
		}

		/// <summary>
		/// Drawing ten times (gacha/execute for 10) shows the ten results: the draws' cut-in, skipped, leads to the list of
		/// the ten, and a result's detail shows its drawn model.
		/// </summary>
		[Fact]
		public void DrawingTenTimesShowsTheTenResults()
		{
			// 1000 covers the ten-draw price of 500. The reply's 500 is what is left.
			m_freeMC = 1000;
			object[] draws = new object[10];
			for (int i = 0; i < draws.Length; i++)
			{
				draws[i] = new object[] { 5000003L, 1L, 1L };
			}
			m_server.On("gacha/execute", r => new object[] { 0L, 500L, new object[0], draws, new object[0] });
			m_server.On("closet/getEquipEffectList", r => new object[] { new object[0] });
			// The result's effects (GachaResult's seven, as its effect bundle lists them).
			m_files.Put("school_fx/gacha_result", FileServer.Bundle(("DyFxCustomList.asset", Encoding.UTF8.GetBytes(
				"{\"type\": \"LandeLor.Game.Dy.DyFxCustomList\", \"m_effectList\": [" + string.Join(", ", Array.ConvertAll(
				new[] { "prime", "mid", "normal", "prime_11shot", "mid_11shot", "normal_11shot", "total_bg" },
				fx => "\"" + fx + ": UnityEngine.ParticleSystem, LandeLor.Game.Dy.DyFxParticleObject\"")) + "]}"))));
			GachaTop top = OpenGacha();

			top.OnClick_Gacha(GACHA, 10);
			GachaConfirmWindow window = null;
			RunUntil(() => (window = WindowManager.Instance.currentWindow as GachaConfirmWindow) != null && window.isVisible && !window.isTransition
				&& window.onClickYes != null, 30f, "the confirmation");
			window.OnClick_Yes();
			GchRsltMultiView view = null;
			// The skip flag below is set only once skipping is valid.
			RunUntil(() => (view = UnityEngine.Object.FindObjectOfType<GchRsltMultiView>()) != null && view.isDirecting && view.isValidSkip, 30f, "the draws' cut-in");
			// A tap skips the cut-in; the first result shows, whose skip button skips the rest.
			view.isSkipStep = true;
			GchRsltMltDirectItem first = view.GetComponentInChildren<GchRsltMltDirectItem>();
			RunUntil(() => Value<object>(first, "m_resultData") != null && view.isValidSkip, 30f, "the first result");
			view.OnClick_Skip();
			RunUntil(() => !view.isDirecting, 30f, "the list of the results");
			// Index 9 is the last of the ten results.
			view.OnClick_Detail(9);
			RunUntil(() => !view.isPlayTransition, 30f, "the detail");

			Assert.Equal(10L, Convert.ToInt64(Sent("gacha/execute")[0].parameters[1]));
			Assert.Equal(10, Value<System.Collections.IList>(view, "m_dataList").Count);
			AssertNoErrors();
		}

		[Fact]
		public void WithoutEnoughMCTheConfirmationLeadsToTheMCShopAndNothingIsDrawn()
		{
			// 30 is below the single draw's price of 50.
			m_freeMC = 30;
			m_server.On("store/getProductList", r => new object[] { 0L, 0L, 0L, new object[0] });
			GachaTop top = OpenGacha();
			int n = m_server.requests.Count;

			DrawOnce(top);
			ShopMCWindow shop = null;
			RunUntil(() => (shop = WindowManager.Instance.currentWindow as ShopMCWindow) != null && shop.isVisible && Sent("store/getProductList").Count == 1, 30f, "the MC shop");

			Assert.Equal("store/getProductList", ActionsSince(n));
			// The MC shop opens as a window, so the gacha top stays the current screen.
			Assert.Same(top, TransitionRoot.crnt);
			AssertNoErrors();
		}
	}
}
