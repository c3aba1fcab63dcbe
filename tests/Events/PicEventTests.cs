using System;
using LandeLor.Game;
using LandeLor.Game.Dy.EventPic;
using LandeLor.Game.Dy.EventPic.Base;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using Xunit;

namespace LandeLor.Tests.Events
{
	/// <summary>
	/// Picture events (EventPic30xx): the quest list's pick-up quest joins the event and opens its root menu, which asks
	/// for the event's stage (battle/getStage of the pick-up quest), loads the event's settings and message sheet, and
	/// lists the stage's normal areas.
	/// </summary>
	public class PicEventTests : EventTest
	{
		public PicEventTests()
		{
			// Every stage request gets the same three-area stage, so each menu is expected to list
			// 3 areas.
			m_server.On("battle/getStage", r => Stage(Area(1), Area(2), Area(3)));
		}

		[Fact]
		public void Pic3001ListsTheAreasOfTheEventStage()
		{
			LandeLor.Game.Dy.EventPic3001.RootMenu menu = OpenEvent<LandeLor.Game.Dy.EventPic3001.RootMenu>(DyConst.QuestType.PickUp, 3001, UIAssetManager.Type.EvPic3001RootMenu);

			// The stage the menu asks for must be the one the sortie data holds for the pick-up
			// quest.
			Assert.Equal(Database.Instance.school.sortieData.playAreaID.stageID, Sent("battle/getStage")[0].parameters[0]);
			Assert.Equal(3001, Database.Instance.school.sortieData.playAreaID.eventID);
			Assert.Equal(3, Value<System.Collections.IList>(menu.GetComponent<LandeLor.Game.Dy.EventPic3001.RootMenuView>(), "m_areaDataList").Count);
		}

		/// <summary>
		/// The later picture events share EventPic.Base: 3002 is opened by the quest list itself, 3003-3005 through the menu
		/// their settings name (EventPicSetting.MainMenuAssetName). The root menu asks for the event's info (3005 only for the
		/// events and the stage), lists the stage's areas and, where the active event opens once a count reaches zero, shows
		/// the count in the message sheet's format; the settings name its mini-game (EventPicSetting.ActiveEventAssetName).
		/// </summary>
		[Theory]
		[InlineData(3002, typeof(LandeLor.Game.Dy.EventPic.P3002.RootMenu), typeof(LandeLor.Game.Dy.EventPic.P3002.RootMenuView), EventPicCommon.eActiveEventCond.UseEventItem, UIAssetManager.Type.ActiveHeroDrink)]
		[InlineData(3003, typeof(LandeLor.Game.Dy.EventPic.P3003.RootMenu), typeof(LandeLor.Game.Dy.EventPic.P3003.RootMenuView), EventPicCommon.eActiveEventCond.AchieveZeroCond, UIAssetManager.Type.ActiveCleaning)]
		[InlineData(3004, typeof(LandeLor.Game.Dy.EventPic.P3004.RootMenu), typeof(LandeLor.Game.Dy.EventPic.P3004.RootMenuView), EventPicCommon.eActiveEventCond.AchieveZeroCond, UIAssetManager.Type.ActiveCooking)]
		[InlineData(3005, typeof(LandeLor.Game.Dy.EventPic.P3005.RootMenu), typeof(LandeLor.Game.Dy.EventPic.P3005.RootMenuView), EventPicCommon.eActiveEventCond.None, UIAssetManager.Type.UNDEFINED)]
		public void PicRootMenuShowsTheEventInfo(int eventID, Type menuType, Type viewType, EventPicCommon.eActiveEventCond cond, UIAssetManager.Type active)
		{
			// The root menu's asset type is named after the event, e.g. 3002 gives
			// EvPic3002RootMenu; Enum.Parse throws if no such member exists.
			UIAssetManager.Type type = (UIAssetManager.Type)Enum.Parse(typeof(UIAssetManager.Type), "EvPic" + eventID + "RootMenu");
			// The second value, 2, is the count the zero-count events show as "2 more to go".
			m_server.On("event/getActiveEventInfo", r => new object[] { 7L, 2L });

			BaseRootMenu menu = OpenEvent<BaseRootMenu>(DyConst.QuestType.PickUp, eventID, type);

			Assert.IsType(menuType, menu);
			// 3005 asks neither for the active event info nor, after the stage, for the items and
			// the girls' conditions.
			string info = eventID == 3005 ? "" : "event/getActiveEventInfo,";
			Assert.EndsWith("event/getEvent," + info + "battle/getStage" + (eventID == 3005 ? "" : ",user/getItemList,closet/getCharacterConditionList"), Actions());
			Assert.Equal(Database.Instance.school.sortieData.playAreaID.stageID, Sent("battle/getStage")[0].parameters[0]);
			Assert.Equal(3, menu.AreaDataList.Count);
			Assert.Equal(cond, menu.ActiveEventCond);
			Assert.Equal(active, menu.ActiveEventTransition);
			// Only the events that open once a count reaches zero send their id for the info and
			// fill the condition text.
			if (cond == EventPicCommon.eActiveEventCond.AchieveZeroCond)
			{
				Assert.Equal(eventID, Convert.ToInt32(Sent("event/getActiveEventInfo")[0].parameters[0]));
				Assert.Equal("2 more to go", Value<UnityEngine.UI.Text>(menu.GetComponent(viewType), "m_txtCondition").text);
			}
		}
	}
}
