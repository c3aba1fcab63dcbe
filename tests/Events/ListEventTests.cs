using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Dy.EventPic.Base;
using Xunit;

namespace LandeLor.Tests.Events
{
	/// <summary>
	/// The list events (EventBig1061, 1091, 1111, 1131, 1151) are built on the picture events' root menu (EventPic.Base):
	/// the quest list's big-event quest opens the root menu, which asks for the event's active-event info (and the event
	/// points, where it shows them), lists the event stage's areas and shows how far the active event is off.
	/// </summary>
	public class ListEventTests : EventTest
	{
		public ListEventTests()
		{
			// Two areas, so the root menu's area list must count 2.
			m_server.On("battle/getStage", r => Stage(Area(1), Area(2)));
			// The condition text is asserted as "2 more to go" against this reply.
			m_server.On("event/getActiveEventInfo", r => new object[] { 7L, 2L });
			// The root menus that show points must show 35 from this reply.
			m_server.On("event/getEventData", r => new object[] { 120L, 35L });
		}

		[Theory]
		[InlineData(1061, typeof(LandeLor.Game.Dy.EventBig1061.RootMenu), typeof(LandeLor.Game.Dy.EventBig1061.RootMenuView))]
		[InlineData(1091, typeof(LandeLor.Game.Dy.EventBig1091.RootMenu), typeof(LandeLor.Game.Dy.EventBig1091.RootMenuView))]
		[InlineData(1111, typeof(LandeLor.Game.Dy.EventBig1111.RootMenu), typeof(LandeLor.Game.Dy.EventBig1111.RootMenuView))]
		[InlineData(1131, typeof(LandeLor.Game.Dy.EventBig1131.RootMenu), typeof(LandeLor.Game.Dy.EventBig1131.RootMenuView))]
		[InlineData(1151, typeof(LandeLor.Game.Dy.EventBig1151.RootMenu), typeof(LandeLor.Game.Dy.EventBig1151.RootMenuView))]
		public void ListRootMenuShowsTheEventInfo(int eventID, Type menuType, Type viewType)
		{
			// Enum.Parse throws if the id has no EvBigNNNNRootMenu member.
			UIAssetManager.Type type = (UIAssetManager.Type)Enum.Parse(typeof(UIAssetManager.Type), "EvBig" + eventID + "RootMenu");
			// Only views with an eventPointHave property show points. For them, event/getEventData
			// is expected between the info and the stage.
			bool points = viewType.GetProperty("eventPointHave") != null;

			BaseRootMenu menu = OpenEvent<BaseRootMenu>(DyConst.QuestType.BigEvent, eventID, type);

			Assert.IsType(menuType, menu);
			// EndsWith leaves unpinned the login and quest list requests that come before the
			// event's own.
			Assert.EndsWith("event/getEvent,event/getActiveEventInfo," + (points ? "event/getEventData," : "") + "battle/getStage,user/getItemList,closet/getCharacterConditionList", Actions());
			Assert.Equal(eventID, Convert.ToInt32(Sent("event/getActiveEventInfo")[0].parameters[0]));
			// The stage asked for is the stage id held in the database's sortie data.
			Assert.Equal(Database.Instance.school.sortieData.playAreaID.stageID, Sent("battle/getStage")[0].parameters[0]);
			Assert.Equal(2, menu.AreaDataList.Count);
			Assert.Equal("2 more to go", Value<UnityEngine.UI.Text>(menu.GetComponent(viewType), "m_txtCondition").text);
			if (points)
			{
				Assert.StartsWith("35", Value<ReplaceTextFont>(menu.GetComponent(viewType), "m_rptxtEvPointHave").uiText.text);
			}
		}

		/// <summary>A list event's area (the root menu's area button, as 1061's) opens the formation of that area.</summary>
		[Fact]
		public void ListEventAreaOpensTheFormation()
		{
			OpenEvent<BaseRootMenu>(DyConst.QuestType.BigEvent, 1061, UIAssetManager.Type.EvBig1061RootMenu);

			Device().Command("press OnClick_Area 0");

			// Area 0 is the first area, whose briefed stage ends in _01.
			Assert.Equal("B_01_001_N_1061_01", WaitFormation());
			AssertNoErrors();
		}
	}
}
