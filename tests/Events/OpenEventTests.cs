using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LandeLor.Servers;
using UnityEngine;
using Xunit;
using AreaSelect1001 = LandeLor.Game.Dy.EventBig1001.AreaSelect;
using Select1011 = LandeLor.Game.Dy.EventBig1011.Select;
using RootMenu1021 = LandeLor.Game.Dy.EventBig1021.RootMenu;
using RootMenu1041 = LandeLor.Game.Dy.EventBig1041.RootMenu;
using RootMenu1051 = LandeLor.Game.Dy.EventBig1051.RootMenu;
using RootMenu1071 = LandeLor.Game.Dy.EventBig1071.RootMenu;

namespace LandeLor.Tests.Events
{
	/// <summary>
	/// The open events' own root menus (EventBig10xx/11xx): the quest list's big-event quest joins the event and opens
	/// the root menu, which asks for the event's info and shows it.
	/// </summary>
	public class OpenEventTests : EventTest
	{
		public OpenEventTests()
		{
			// No treasure waits (the root menus look for one once they are in).
			m_server.On("event/getTreasure", r => new GameServer.Reply { returnCode = (long)NetConst.ReturnCode.EVENT_NOT_TREASURE });
			// Ranking: rank 12, 3400 points, no ranking list, no next reward.
			m_server.On("event/getRanking", r => new object[] { 12L, 3400L, new object[0], new object[0] });
		}

		/// <summary>Halloween (1021): its info, ranking and sub-ranking; the root menu shows the rank, points and the sub-event's round.</summary>
		[Fact]
		public void Halloween1021ShowsTheRankingOfTheEvent()
		{
			m_server.On("event/getHalloweenInfo", r => new object[] { 1L });
			// Sub-ranking: sub-event 10213 (round 3), rank, top 5 %, score 800, 40 points to come, open, ends.
			m_server.On("event/getSubRanking", r => new object[] { 10213L, 7L, 5L, 800L, 40L, 1L, 1700100000L });

			RootMenu1021 menu = OpenEvent<RootMenu1021>(DyConst.QuestType.BigEvent, 1021, UIAssetManager.Type.EvBig1021RootMenu);
			// The treasure check is sent only once the menu is in. Without this wait, the
			// getTreasure lookup below could find no request.
			WaitRequest("event/getTreasure");

			Assert.Contains("event/getHalloweenInfo,event/getRanking,event/getSubRanking", Actions());
			// The ranking is asked for with the event's own id.
			Assert.Equal(1021, Convert.ToInt32(Sent("event/getRanking")[0].parameters[0]));
			// Once in, it looks for a treasure of the event: the event, the box and no chance, each once.
			Assert.Equal(new long[] { 1021, 0, 0 }, Array.ConvertAll(Sent("event/getTreasure")[0].parameters, Convert.ToInt64));
			LandeLor.Game.Dy.EventBig1021.RootMenuView view = menu.GetComponent<LandeLor.Game.Dy.EventBig1021.RootMenuView>();
			// Rank and points are the getRanking stub's 12 and 3400.
			Assert.Equal((12, 3400, 2), (view.rank, view.eventPoint, view.openNo));
		}
		/// <summary>
		/// A treasure of the event waits once in the root menu (Halloween's): its window shows the boxes, and a box opened
		/// sends the event, the box and no chance, and shows what it held.
		/// </summary>
		[Fact]
		public void Halloween1021OpensATreasureBox()
		{
			m_server.On("event/getHalloweenInfo", r => new object[] { 1L });
			m_server.On("event/getSubRanking", r => new object[] { 10213L, 7L, 5L, 800L, 40L, 1L, 1700100000L });
			// Three boxes of item 1000001 (10, 20, 30), the second a rare one; after the first box opened, it is open and held 10.
			m_server.On("event/getTreasure", r => Sent("event/getTreasure").Count == 1
				? new object[] { new object[] { Box(10, 0, 0), Box(20, 0, 1), Box(30, 0, 0) }, new object[0], 0L, 0L, 0L, 1L, 0L, 0L, 0L }
				: new object[] { new object[] { Box(10, 1, 0), Box(20, 0, 1), Box(30, 0, 0) }, new object[] { new object[] { 1000001L, 10L } }, 0L, 0L, 10L, 1L, 0L, 0L, 0L });
			// The first getTreasure request gets closed boxes. Any later one sees the first box
			// opened and its 10 held.
			OpenEvent<RootMenu1021>(DyConst.QuestType.BigEvent, 1021, UIAssetManager.Type.EvBig1021RootMenu);
			RunUntil(() => UnityEngine.Object.FindObjectOfType<EvBigTreasureWindow>() != null, 30f, "the treasure window");
			// Sixty more frames after the window appears, before the box is pressed.
			Engine.Run(60);

			Device().Command("press OnClick_Box 1");

			// The second getTreasure request is the opened box's. The first was the check made on
			// entering.
			Assert.Equal(new long[] { 1021, 1, 0 }, Array.ConvertAll(WaitRequest("event/getTreasure", 2).parameters, Convert.ToInt64));
			AssertNoErrors();
		}

		/// <summary>A treasure box of event/getTreasure: item 1000001, its number, opened or not, rare or not.</summary>
		static object[] Box(int num, int open, int rare)
		{
			return new object[] { 1000001L, (long)num, (long)open, (long)rare };
		}

		/// <summary>Halloween (1021) sub stages: the round's stage lists its areas on its area buttons; the first opens the formation of the round's first area.</summary>
		[Fact]
		public void Halloween1021SubStageAreaOpensTheFormation()
		{
			m_server.On("event/getHalloweenInfo", r => new object[] { 1L });
			m_server.On("event/getSubRanking", r => new object[] { 10213L, 7L, 5L, 800L, 40L, 1L, 1700100000L });
			m_server.On("battle/getStage", r => Stage(Area(1), Area(2)));
			RootMenu1021 menu = OpenEvent<RootMenu1021>(DyConst.QuestType.BigEvent, 1021, UIAssetManager.Type.EvBig1021RootMenu);

			// The view's button callback is called directly with the SubStage category.
			menu.GetComponent<LandeLor.Game.Dy.EventBig1021.RootMenuView>().OnClick_Execute(LandeLor.Game.Dy.EventBig1021.RootMenuViewBtnParts.CategoryType.SubStage);
			WaitScreen<LandeLor.Game.Dy.EventBig1021.SubStg>(UIAssetManager.Type.EvBig1021SubStg);
			// The round's stage is named after sub-event 10213.
			Assert.Equal("B_01_001_N_10213", Sent("battle/getStage")[0].parameters[0]);
			Device().Command("press CommonStgBtnParts 0");

			// The round's first area adds _01 to that stage.
			Assert.Equal("B_01_001_N_10213_01", WaitFormation());
			AssertNoErrors();
		}
		/// <summary>
		/// Hot spring (1041): the events, its spa info, the ranking and the girls' conditions; the root menu shows the rank,
		/// the points and the tickets, and its normal stage's first area opens the formation.
		/// </summary>
		[Fact]
		public void Spa1041ShowsTheRankingAndTicketsAndOpensItsStage()
		{
			// Spa info: no rare boss, active event open (no girls chosen yet), 2 tickets.
			m_server.On("event/getSpaInfo", r => new object[] { 0L, 0L, 1L, new object[0], 2L });

			RootMenu1041 menu = OpenEvent<RootMenu1041>(DyConst.QuestType.BigEvent, 1041, UIAssetManager.Type.EvBig1041RootMenu);

			Assert.Contains("event/getEvent,event/getSpaInfo,event/getRanking,closet/getCharacterConditionList", Actions());
			Assert.Equal(1041, Convert.ToInt32(Sent("event/getSpaInfo")[0].parameters[0]));
			LandeLor.Game.Dy.EventBig1041.RootMenuView view = menu.GetComponent<LandeLor.Game.Dy.EventBig1041.RootMenuView>();
			// These are private fields. The ticket count 2 is the spa info's last value.
			Assert.Equal((12, 3400, 2), (Value<int>(view, "rankNo"), Value<int>(view, "eventPoint"), Value<int>(view, "m_activeEventTicketNum")));

			m_server.On("battle/getStage", r => Stage(Area(1), Area(2)));
			LandeLor.Start.Device device = Device();
			// The normal stage button, chosen by its name.
			device.Command("press OnClick_Transition StageNml");
			WaitScreen<TransitionRoot>(UIAssetManager.Type.EvBig1041Stage1);
			device.Command("press OnClick_AreaSelect 0");
			Assert.Equal("B_01_001_N_1041_01", WaitFormation());
			AssertNoErrors();
		}

		/// <summary>
		/// Christmas (1051): the events, its Christmas info, the ranking and the girls' conditions; the root menu shows the
		/// rank and points. Its boss button opens the boss menu (the boss's info), whose battle, once confirmed, opens the
		/// formation of the boss's area.
		/// </summary>
		[Fact]
		public void Xmas1051ShowsTheRankingAndFightsTheBoss()
		{
			// Xmas info: no rare boss, 30 AP, the boss's area, 120 EP, tree at 3, no girls' socks or presents.
			m_server.On("event/getXmasInfo", r => new object[] { 0L, 0L, 30L, "B_01_001_N_1051_99", 120L, 3L, new object[0], 0L, 1L, 5L });
			// Boss info: none defeated, escapes later, 3 AP of 3, a battle costs 1.
			m_server.On("event/getSpaBossInfo", r => new object[] { 0L, 100000L, 100000L, 1900000000L, 3L, -1L, 3L, 1L, 3L, 100000L, 100000L, -1L });

			RootMenu1051 menu = OpenEvent<RootMenu1051>(DyConst.QuestType.BigEvent, 1051, UIAssetManager.Type.EvBig1051RootMenu);

			Assert.Contains("event/getEvent,event/getXmasInfo,event/getRanking,closet/getCharacterConditionList", Actions());
			LandeLor.Game.Dy.EventBig1051.RootMenuView view = menu.GetComponent<LandeLor.Game.Dy.EventBig1051.RootMenuView>();
			Assert.Equal((12, 3400), (Value<int>(view, "rankNo"), Value<int>(view, "eventPoint")));

			LandeLor.Start.Device device = Device();
			// The same button index opens the boss menu here and starts the battle inside the boss
			// menu.
			device.Command("press BaseMenuBtnParts 2");
			WaitScreen<LandeLor.Game.Dy.EventBig1051.BossMenu>(UIAssetManager.Type.EvBig1051BossMenu);
			// The boss info has to arrive before its battle button is pressed.
			WaitRequest("event/getSpaBossInfo");
			device.Command("press BaseMenuBtnParts 2");
			Press(1, "the battle's confirmation");
			// The formation's stage is the boss's area named in the Xmas info.
			Assert.Equal("B_01_001_N_1051_99", WaitFormation());
			AssertNoErrors();
		}
		/// <summary>
		/// Sengoku nabe (1071): the events and its Sengoku info (with the boss first-seen flag kept), the girls' conditions;
		/// the root menu shows the points had and won, and its stage button opens the stage menu, whose area opens the formation.
		/// </summary>
		[Fact]
		public void Sengoku1071ShowsTheEventPointsAndOpensItsStages()
		{
			// Sengoku info: no boss, 30 AP, 900 EP won, patrols 1/5, active event closed, no nabe items, 250 EP had, no girls.
			m_server.On("event/getSengokuInfo", r => new object[] { 0L, 0L, 30L, "", 900L, 1L, 5L, 0L, new object[0], 250L, new object[0], -1L });

			RootMenu1071 menu = OpenEvent<RootMenu1071>(DyConst.QuestType.BigEvent, 1071, UIAssetManager.Type.EvBig1071RootMenu);

			Assert.Contains("event/getEvent,event/getSengokuInfo,closet/getCharacterConditionList", Actions());
			// The info request carries the event id and then a 1.
			Assert.Equal(new long[] { 1071L, 1L }, Array.ConvertAll(Sent("event/getSengokuInfo")[0].parameters, Convert.ToInt64));
			LandeLor.Game.Dy.EventBig1071.RootMenuView view = menu.GetComponent<LandeLor.Game.Dy.EventBig1071.RootMenuView>();
			// 250 and 900 are the Sengoku info's points had and won.
			Assert.StartsWith("250", Value<ReplaceTextFont>(view, "m_rptxtEvPointHave").uiText.text);
			Assert.StartsWith("900", Value<ReplaceTextFont>(view, "m_rptxtEvPointTotal").uiText.text);
			OpenStageFormation(1071);
		}

		/// <summary>
		/// Presses the root menu's stage button (the second of its transition buttons, StageNml), waits for the event's stage
		/// menu and touches its first area: the formation opens for the area's stage.
		/// </summary>
		void OpenStageFormation(int eventID)
		{
			m_server.On("battle/getStage", r => Stage(Area(1), Area(2)));
			LandeLor.Start.Device device = Device();
			// The second of the root menu's transition buttons is the stage button.
			device.Command("press BaseMenuBtnParts 1");
			// Enum.Parse throws unless the event has an EvBigNNNNStageMenu member.
			WaitScreen<TransitionRoot>((UIAssetManager.Type)Enum.Parse(typeof(UIAssetManager.Type), "EvBig" + eventID + "StageMenu"));
			device.Command("press OnClick_Area 0");

			// Only the suffix is checked, because the stage's prefix differs by event.
			Assert.EndsWith("_01", WaitFormation());
			AssertNoErrors();
		}

		/// <summary>
		/// The events whose root menu shares one plan (Valentine 1081, Alice 1101, spring 1121, RPG 1141, wedding 1161): the
		/// events, the event's info (its boss, AP, patrols...), the ranking and the girls' conditions, then a treasure check
		/// once in; the root menu shows the rank and the AP, and its stage button opens the stage menu, whose area opens the
		/// formation.
		/// </summary>
		[Theory]
		[InlineData(1081, "event/getValentineInfo", typeof(LandeLor.Game.Dy.EventBig1081.RootMenu), typeof(LandeLor.Game.Dy.EventBig1081.RootMenuView))]
		[InlineData(1101, "event/getAliceInfo", typeof(LandeLor.Game.Dy.EventBig1101.RootMenu), typeof(LandeLor.Game.Dy.EventBig1101.RootMenuView))]
		[InlineData(1121, "event/getSpringInfo", typeof(LandeLor.Game.Dy.EventBig1121.RootMenu), typeof(LandeLor.Game.Dy.EventBig1121.RootMenuView))]
		[InlineData(1141, "event/getRpgInfo", typeof(LandeLor.Game.Dy.EventBig1141.RootMenu), typeof(LandeLor.Game.Dy.EventBig1141.RootMenuView))]
		[InlineData(1161, "event/getWeddingInfo", typeof(LandeLor.Game.Dy.EventBig1161.RootMenu), typeof(LandeLor.Game.Dy.EventBig1161.RootMenuView))]
		public void BossEventRootMenuShowsTheRankAndApAndOpensItsStages(int eventID, string info, Type menuType, Type viewType)
		{
			// Info: no boss, 30 AP, no boss area, then zeros and empty lists (Valentine's fields differ after the patrols).
			object[] reply = eventID == 1081
				? new object[] { 0L, 0L, 30L, "", 0L, 1L, 5L, 0L, new object[0], 0L, 0L, 0L, 0L, 0L }
				: new object[] { 0L, 0L, 30L, "", 0L, 0L, 1L, 5L, 0L, -1L, 0L, 0L, 0L, new object[0], 0L, 0L, 1L };
			// The same reply array is returned on every request.
			m_server.On(info, r => reply);
			m_server.On("friend/getEffectFriendHist", r => new object[] { new object[0] });
			UIAssetManager.Type type = (UIAssetManager.Type)Enum.Parse(typeof(UIAssetManager.Type), "EvBig" + eventID + "RootMenu");

			TransitionRoot menu = OpenEvent<TransitionRoot>(DyConst.QuestType.BigEvent, eventID, type);
			// As for Halloween, the treasure check comes only after the menu is in.
			WaitRequest("event/getTreasure");

			Assert.IsType(menuType, menu);
			Assert.Contains("event/getEvent," + info + ",event/getRanking,closet/getCharacterConditionList", Actions());
			Assert.Equal(eventID, Convert.ToInt32(Sent(info)[0].parameters[0]));
			Component view = menu.GetComponent(viewType);
			// 30 is the AP in the info reply's third field.
			Assert.Equal((12, 30), (Value<int>(view, "rankNo"), Value<int>(view, "m_nowAP")));
			OpenStageFormation(eventID);
		}
		/// <summary>Summer adventure (1001): the event's areas and the ranking; the area select shows each open area's clear count.</summary>
		[Fact]
		public void Adventure1001ShowsTheOpenAreas()
		{
			// Areas: no. 1 (cleared 4 times) and no. 2 (not yet), open over the period, no bonus time.
			m_server.On("event/getEventArea", r => new object[] { new object[] { new object[] { 1L, "", 1690000000L, 1710000000L, 0L, 4L }, new object[] { 2L, "", 1690000000L, 1710000000L, 0L, 0L } } });

			AreaSelect1001 menu = OpenEvent<AreaSelect1001>(DyConst.QuestType.BigEvent, 1001, UIAssetManager.Type.EvBig1001AreaSelect);

			// The area request and then the ranking must come last.
			Assert.EndsWith("event/getEventArea,event/getRanking", Actions());
			Assert.Equal(1001, Convert.ToInt32(Sent("event/getEventArea")[0].parameters[0]));
			LandeLor.Game.Dy.EventBig1001.AreaSelectView view = menu.GetComponent<LandeLor.Game.Dy.EventBig1001.AreaSelectView>();
			// Clear counts 4 and 0 come from the reply's two areas.
			Assert.Equal(new[] { "4回クリア", "0回クリア" }, new[] { view.m_Btns[0].TextClearNum.text, view.m_Btns[1].TextClearNum.text });
			// A third button with no area behind it shows no count.
			Assert.True(view.m_Btns[2].TextClearNum.text == null || view.m_Btns[2].TextClearNum.text == "");
		}

		/// <summary>
		/// School festival (1011): its settings, the campus info (guardian cards, bonus time) and the ranking; the select
		/// screen keeps the cards and shows the rank. Its shooting lists the festival's areas, whose easy one opens the formation.
		/// </summary>
		[Fact]
		public void Festival1011ShowsTheCardsAndRankAndOpensItsShooting()
		{
			m_server.On("campus/getInfo", r => new object[] { 6L, 0L });

			Select1011 menu = OpenEvent<Select1011>(DyConst.QuestType.BigEvent, 1011, UIAssetManager.Type.EvBig1011Select);

			Assert.EndsWith("campus/getInfo,event/getRanking", Actions());
			// The six cards in campus/getInfo's first value reach the school data.
			Assert.Equal(6, Database.Instance.school.haveSchoolFesCard);
			LandeLor.Game.Dy.EventBig1011.SelectView view = menu.GetComponent<LandeLor.Game.Dy.EventBig1011.SelectView>();
			Assert.Equal((6, 12, 3400), (Value<int>(view, "haveCard"), Value<int>(view, "rank"), Value<int>(view, "eventPoint")));

			// Shooting areas: easy, normal and hard, each with its stage, not yet played.
			m_server.On("campus/getShootingList", r => new object[] { new object[] { ShootingArea(1), ShootingArea(2), ShootingArea(3) } });
			LandeLor.Start.Device device = Device();
			device.Command("press OnClick_Play Shooting");
			WaitScreen<TransitionRoot>(UIAssetManager.Type.EvBig1011AreaSelect);
			// Easy is the first shooting area, whose stage ends in _01.
			device.Command("press OnClick_Area Easy");
			Assert.Equal("B_01_001_N_1011_01", WaitFormation());
			AssertNoErrors();
		}

		/// <summary>
		/// School festival (1011) walking (with the shipped master DB): three girls go out (the member list), the walk plays the short event's
		/// courtyard or corridor sections (the placeholder's) and the screen's taps walk on until campus/execute is sent.
		/// </summary>
		[Fact]
		public void Festival1011WalkingSendsTheWalk()
		{
			m_server.On("campus/getInfo", r => new object[] { 6L, 0L });
			// The walk's result: chocolate banana, no items, 100 points won, no schedule change, 100 points had.
			m_server.On("campus/execute", r => new object[] { 11L, new object[0], 100L, 0L, 100L });
			// Logs in with three girls, so the member list below has girls 1 to 3 to pick from.
			OpenHomeWithThreeGirls();
			DyScene.Instance.MenuTransition(UIAssetManager.Type.QuestSelect);
			// Opens the festival as OpenEvent would, but after the three-girl login and without
			// its error check.
			WaitScreen<QuestSelect>(UIAssetManager.Type.QuestSelect).GetComponent<QstSelView>().touchQuest((int)DyConst.QuestType.BigEvent, 1011);
			WaitScreen<Select1011>(UIAssetManager.Type.EvBig1011Select);

			LandeLor.Start.Device device = Device();
			device.Command("press OnClick_Play Walk");
			WaitScreen<TransitionRoot>(UIAssetManager.Type.EvBig1011MemberList);
			device.Command("press OnClick_Chara 1");
			device.Command("press OnClick_Chara 2");
			device.Command("press OnClick_Chara 3");
			device.Command("press OnClick_GoSearch");
			WaitScreen<LandeLor.Game.Dy.EventBig1011.Walking>(UIAssetManager.Type.EvBig1011Walking);
			// Each check taps and then waits a second, up to 60 seconds in all.
			RunUntil(() =>
			{
				device.Command("press OnClick_ScreenTap");
				device.Command("wait 1");
				return Sent("campus/execute").Count > 0;
			}, 60f, "campus/execute");

			Assert.Equal(1011, Convert.ToInt32(Sent("campus/execute")[0].parameters[0]));
			AssertNoErrors();
		}

		/// <summary>A row of campus/getShootingList: the area, its stage, no plays, no rewards.</summary>
		static object[] ShootingArea(int area)
		{
			// "_0" + area gives _01 for area 1. An area of 10 or more would give a three-digit
			// suffix.
			return new object[] { (long)area, "B_01_001_N_1011_0" + area, 0L, 0L, 0L, 0L, 0L, new object[0], new object[0], new object[0], new object[0], new object[0] };
		}
	}
}
