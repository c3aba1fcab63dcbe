using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LandeLor.Servers;
using Xunit;

namespace LandeLor.Tests.Quests
{
	/// <summary>
	/// Present box: the gifts waiting for the user (present/getPresentList), received one by one or all at once
	/// (present/receiptPresent with the gift's id or 0), after which the user's status and the list are reloaded.
	/// </summary>
	public class PresentBoxTests : QuestTest
	{
		/// <summary>
		/// Set by the receipt handler, so the reload after receiving returns an empty list.
		/// </summary>
		bool m_received;

		public PresentBoxTests()
		{
			// Two gifts (jewels and a condition item) until they are received; room for 100.
			m_server.On("present/getPresentList", r => new object[] { 100L, m_received ? new object[0] : new object[]
			{
				new object[] { 7L, 1L, 50L, 1699990000L, 1800000000L, "login" },
				new object[] { 8L, 5000003L, 2L, 1699990000L, 1800000000L, "event" },
			} });
		}

		PresentBox OpenPresentBox()
		{
			OpenHome();
			DyScene.Instance.CommonMenu.OnClick_NoticeButton((int)CommonMenu.eNoticeButton.PRESENT);
			return WaitScreen<PresentBox>(UIAssetManager.Type.PresentBox);
		}

		[Fact]
		public void ReceivingAllGiftsReloadsTheStatusAndEmptiesTheBox()
		{
			m_server.On("present/receiptPresent", r =>
			{
				m_received = true;
				return new object[0];
			});
			PresentBox box = OpenPresentBox();
			// The two served gifts give a notice count of 2.
			Assert.Equal(2, Database.Instance.user.presentNoticeCount);
			int n = m_server.requests.Count;

			box.OnClick_AllRecieve();
			Press(0, "the received notice");
			// The first list request was the box opening; the second is the reload after
			// receiving.
			RunUntil(() => Sent("present/getPresentList").Count == 2 && !box.GetComponent<PrsntView>().isRefreshing, 30f, "the box to reload");

			Assert.Equal("present/receiptPresent,user/status,present/getPresentList", ActionsSince(n));
			// Receiving all sends id 0 instead of a gift's id.
			Assert.Equal(0L, Convert.ToInt64(Sent("present/receiptPresent")[0].parameters[0]));
			Assert.Equal(0, Database.Instance.user.presentNoticeCount);
			AssertNoErrors();
		}

		[Fact]
		public void AGiftGoneMeanwhileIsReportedAndTheBoxReloaded()
		{
			// The gift expired (or was taken) before the user took it.
			m_server.On("present/receiptPresent", r => new GameServer.Reply { returnCode = (long)NetConst.ReturnCode.PRESENT_NOT_FOUND });
			PresentBox box = OpenPresentBox();
			int n = m_server.requests.Count;

			// 8 is the second gift's id.
			box.OnClick_Present(8);
			Press(0, "the not-found notice");
			RunUntil(() => Sent("present/getPresentList").Count == 2 && !box.GetComponent<PrsntView>().isRefreshing, 30f, "the box to reload");
			// (A second notice, "received", would follow the reload within moments.)
			DateTime settled = DateTime.UtcNow.AddSeconds(1);
			RunUntil(() => GameManager.Instance.systemPopup.visible || DateTime.UtcNow > settled, 30f, "the box to settle");

			Assert.Equal(8L, Convert.ToInt64(Sent("present/receiptPresent")[0].parameters[0]));
			// No user/status reload when the receipt fails.
			Assert.Equal("present/receiptPresent,present/getPresentList", ActionsSince(n));
			Assert.False(GameManager.Instance.systemPopup.visible);
			AssertNoErrors();
		}
	}
}
