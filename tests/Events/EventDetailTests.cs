using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Menu;
using LandeLor.Net;
using LandeLor.Servers;
using Xunit;
using AreaSelect1001 = LandeLor.Game.Dy.EventBig1001.AreaSelect;
using AreaSelectView1001 = LandeLor.Game.Dy.EventBig1001.AreaSelectView;

namespace LandeLor.Tests.Events
{
	/// <summary>
	/// The event hub (EventBigDetail): opened from an event's info button, it loads the event's detail settings (its menus
	/// and the parts of its top page), asks for the ranking of each related event and shows the top page; its buttons lead
	/// to the rankings (overall, friends, past rounds) and back to the event.
	/// </summary>
	public class EventDetailTests : EventTest
	{
		const int EVENT = 1001;

		public EventDetailTests()
		{
			// The summer adventure's area select (the way in): one area.
			m_server.On("event/getEventArea", r => new object[] { new object[] { new object[] { 1L, "", 1690000000L, 1710000000L, 0L, 0L } } });
			m_server.On("event/getRanking", r => new object[] { 12L, 3400L, new object[0], new object[0] });
		}

		/// <summary>Opens the event's area select and touches its info button; waits until the detail's top page is in.</summary>
		EventBigDetail OpenDetail()
		{
			AreaSelect1001 areas = OpenEvent<AreaSelect1001>(DyConst.QuestType.BigEvent, EVENT, UIAssetManager.Type.EvBig1001AreaSelect);
			areas.GetComponent<AreaSelectView1001>().NotifySelected(0);
			EventBigDetail detail = WaitScreen<EventBigDetail>(UIAssetManager.Type.EventBigDetail);
			WaitRequest("event/getRanking", 2);
			RunUntil(() => detail.GetComponentInChildren<EventBigDetailRankItem>() != null && !Menu<EventBigDetailTop>(detail).isPlayTransition, 30f, "the detail's top page");
			AssertNoErrors();
			return detail;
		}

		/// <summary>The detail's current page, if it is of the type.</summary>
		static T Menu<T>(EventBigDetail detail) where T : EventBigDetailMenuBase
		{
			return Value<EventBigDetailMenuBase>(detail, "m_currentMenu") as T;
		}

		[Fact]
		public void DetailShowsTheRankAndListsTheFriendsRanking()
		{
			m_server.On("event/getFriendRanking", r => new object[] { 2L, 3400L, new object[] { new object[] { 5000L, 501L, "Mio", 1L, 5000L }, new object[] { 3400L, 9L, "Akari", 1L, 3400L } } });
			EventBigDetail detail = OpenDetail();

			// The top page's rank part shows the rank of the ranking it asked for.
			Assert.Equal(2, Sent("event/getRanking").Count);
			Assert.Equal(EVENT, Convert.ToInt32(Sent("event/getRanking")[1].parameters[0]));
			EventBigDetailRankItem rank = detail.GetComponentInChildren<EventBigDetailRankItem>();
			Assert.Contains("12", Value<UnityEngine.UI.Text>(rank, "m_uiRank").text);

			// Its friends' ranking button: the friends' ranking of the event, listed on the friends' page.
			rank.OnClick_FriendRanking();
			WaitRequest("event/getFriendRanking");
			RunUntil(() => Menu<EventBigFriendRanking>(detail) != null && !Menu<EventBigFriendRanking>(detail).isPlayTransition, 30f, "the friends' ranking");
			Assert.Equal(EVENT, Convert.ToInt32(Sent("event/getFriendRanking")[0].parameters[0]));
			Assert.Equal(2, Value<System.Collections.IList>(Menu<EventBigFriendRanking>(detail), "m_userList").Count);
			AssertNoErrors();
		}
		/// <summary>
		/// A detail setting that counts the held points (IsTotalPoint false) puts a point part on the top page: it shows the
		/// held points of the ranking reply (1200), not the total (3400).
		/// </summary>
		[Fact]
		public void ThePointPartShowsTheHeldPointsWhenTheSettingCountsThem()
		{
			m_files.Put("open_event_setting/id_1001", FileServer.Bundle(("EventDetailSetting.asset", System.Text.Encoding.UTF8.GetBytes(
				"{\"type\": \"LandeLor.Game.Dy.EventDetailSetting\", \"TopMenuPartSettings\": [\"EventBigDetailRankItem\", \"EventBigDetailPointItem\"], " +
				"\"MenuSettings\": [{\"MenuType\": \"Top\", \"MenuAsset\": \"EventBigDetailTop\"}], \"RelationalEventIDs\": [1001], \"IsTotalPoint\": false}"))));
			m_server.On("event/getRanking", r => new object[] { 12L, 3400L, new object[0], new object[0], 1L, "2024/08/31", new object[0], 0L, "", 1200L });
			EventBigDetail detail = OpenDetail();

			Assert.Equal("1200", Value<UnityEngine.UI.Text>(detail.GetComponentInChildren<EventBigDetailPointItem>(), "m_uiHavePoint").text);
		}

		/// <summary>An event whose settings hold no detail setting opens the default top page, which asks for the event's ranking.</summary>
		[Fact]
		public void AnEventWithoutADetailSettingOpensTheDefaultTopPage()
		{
			m_files.Put("open_event_setting/id_1001", FileServer.Bundle(("OpenEventSoundSetting.asset", System.Text.Encoding.UTF8.GetBytes(
				"{\"type\": \"LandeLor.Game.Dy.OpenEventSoundSetting\", \"SoundDefineList\": []}"))));
			AreaSelect1001 areas = OpenEvent<AreaSelect1001>(DyConst.QuestType.BigEvent, EVENT, UIAssetManager.Type.EvBig1001AreaSelect);
			areas.GetComponent<AreaSelectView1001>().NotifySelected(0);
			EventBigDetail detail = WaitScreen<EventBigDetail>(UIAssetManager.Type.EventBigDetail);

			RunUntil(() => Menu<EventBigDetailTop>(detail) != null && !Menu<EventBigDetailTop>(detail).isPlayTransition, 30f, "the detail's top page");
			WaitRequest("event/getRanking", 2);
			Assert.Equal(EVENT, Convert.ToInt32(Sent("event/getRanking")[1].parameters[0]));
			AssertNoErrors();
		}

		/// <summary>
		/// "Go to the event": while the event runs it joins the event and goes where the settings say (back to its area
		/// select); once it ended, or before it opens, a notice says so and the detail stays.
		/// </summary>
		[Theory]
		[InlineData(Kernel.eOpenEndFlag.OPENING, null)]
		[InlineData(Kernel.eOpenEndFlag.ENDED, "このイベントは終了しました。")]
		[InlineData(Kernel.eOpenEndFlag.NOT_OPENED, "このイベントは開催されていません")]
		public void GoingToTheEventNeedsItOpen(Kernel.eOpenEndFlag flag, string notice)
		{
			m_server.On("event/getRanking", r => new object[] { 12L, 3400L, new object[0], new object[0], (long)flag, "2024/08/31" });
			EventBigDetail detail = OpenDetail();
			Database.Instance.school.joinOpenEventData.Clear();

			Menu<EventBigDetailTop>(detail).OnClick_GoEvent();

			if (notice == null)
			{
				WaitScreen<AreaSelect1001>(UIAssetManager.Type.EvBig1001AreaSelect);
				Assert.Equal(EVENT, Database.Instance.school.joinOpenEventData.EventID);
				Assert.Equal((int)DyConst.QuestType.JoinOpenEvent, Database.Instance.school.sortieData.playAreaID.questType);
			}
			else
			{
				PopupWindow popup = Press(0, "the notice");
				Assert.Equal(notice, popup.bodyText);
				Assert.Equal(UIAssetManager.Type.EventBigDetail, TransitionRoot.crnt.transitionName);
			}
		}
	}
}
