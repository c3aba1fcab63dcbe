using System;
using System.IO;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Dy.EventPic.Base;
using LandeLor.Start;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Events
{
	/// <summary>
	/// The mini-games (active events) that the event root menus open: 3001's wakeup, 3003's cleaning, 3004's cooking and
	/// 1091's maid cafe, each with girl 1 (whom event/getActiveEventInfo names) and the script the file server ships for
	/// her, played with the device's fingers or the game scene's buttons until the result is sent (event/activeEventResult)
	/// and its popup is closed, back at the root menu; and girl 1's single communication when she is depressed at Home.
	/// </summary>
	public class MiniGameTests : EventTest
	{
		/// <summary>
		/// Kept for the whole test, with the same seconds-to-frames conversion as
		/// EventTest.Device().
		/// </summary>
		readonly Device m_device = new Device(new StringWriter(), seconds => Engine.Run(Mathf.Max(1, (int)(seconds / Engine.frameTime))));

		public MiniGameTests()
		{
			m_server.On("battle/getStage", r => Stage(Area(1), Area(2)));
			// Girl 1 is the first value. The mini-games are played with her.
			m_server.On("event/getActiveEventInfo", r => new object[] { 1L, 0L });
			m_server.On("event/activeEventResult", r => new object[] { new object[0], 0L });
			// Girl 1, present and well.
			m_server.On("closet/getCharacterList", r => new object[] { new object[] { new object[]
			{
				1L, 10L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, new object[0], 0L, 0L, 0L, 0L,
			} } });
			m_server.On("closet/getCharacterConditionList", r => new object[] { new object[] { new object[]
			{
				1L, (long)DyConst.Condition.Normal, 0L, (long)DyConst.AttendanceType.Career, new object[0], 0L, 0L, 0L,
			} }, new object[0] });
		}

		/// <summary>Waits until the mini-game's scene (a child screen of the type) stands in and a few frames on.</summary>
		T WaitGame<T>(UIAssetManager.Type type) where T : TransitionRoot
		{
			T scene = null;
			// The assignment inside the condition keeps the last lookup. It is returned once the
			// scene is active and not mid-transition.
			RunUntil(() => (scene = TransitionManager.Get(type) as T) != null && scene.gameObject.activeInHierarchy && !scene.IsExecTransition, 60f, type.ToString());
			// Ten frames more before the first tap or press.
			Engine.Run(10);
			return scene;
		}

		/// <summary>A tap of the device's finger on girl 1's touch point of the name (hit_head, hit_breast, ...).</summary>
		void Tap(string point)
		{
			DyPlayer girl = DyScene.Instance.PlayerManager.GetPlayerScript(1);
			GameObject hit = girl.PlayerHit.ObjList.Find(o => o.name == point);
			// The collider's bounds centre in screen pixels, truncated to whole pixels for the
			// touch command.
			Vector3 p = Camera.main.WorldToScreenPoint(hit.GetComponent<Collider>().bounds.center);
			m_device.Command("touch " + (int)p.x + " " + (int)p.y);
			// Half a second after every tap before the next command.
			m_device.Command("wait 0.5");
		}

		/// <summary>Waits for the result to be sent, presses the result popup's OK and waits for the root menu of the type.</summary>
		string Result(UIAssetManager.Type rootMenu)
		{
			// The popup is pressed only after the result request has gone out.
			WaitRequest("event/activeEventResult");
			string text = Press(1, "the result popup").bodyText;
			WaitScreen<TransitionRoot>(rootMenu);
			AssertNoErrors();
			return text;
		}

		/// <summary>
		/// 3001 with a pajama ticket: the room button's confirmation opens the wakeup in her room; two taps on her head
		/// (her script's TAP_HEAD fills half the gauge each) wake her: the result is sent with her id and says so.
		/// </summary>
		[Fact]
		public void TwoTapsOnHerHeadWakeHerUp()
		{
			// One of item 5000006, the item the shop's exchange row offers in the next test. With
			// it, the room button asks for confirmation instead of offering the shop.
			m_server.On("user/getItemList", r => new object[] { new object[] { new object[] { 5000006L, 1L, 0L } } });
			LandeLor.Game.Dy.EventPic3001.RootMenu menu = OpenEvent<LandeLor.Game.Dy.EventPic3001.RootMenu>(DyConst.QuestType.PickUp, 3001, UIAssetManager.Type.EvPic3001RootMenu);
			menu.OnClick_GoToRoom();
			Press(1, "the confirmation");
			WaitGame<CommuSingleScene>(UIAssetManager.Type.CommuSingle);

			Tap("hit_head");
			Tap("hit_head");

			Assert.Contains("woke up", Result(UIAssetManager.Type.EvPic3001RootMenu));
			object[] sent = Sent("event/activeEventResult")[0].parameters;
			// The result carries the event id first and the girl ids in its second parameter.
			Assert.Equal(3001, Convert.ToInt32(sent[0]));
			Assert.Equal(1, Convert.ToInt32(((object[])sent[1])[0]));
		}

		/// <summary>3001 without a pajama ticket: the room button offers the shop, whose goods (store/getExchangeList) show.</summary>
		[Fact]
		public void WithoutATicketTheRoomButtonOpensTheShop()
		{
			m_server.On("store/getExchangeList", r => new object[] { 0L, 0L, 0L, new object[] { new object[] { "st-1", 5000006L, 1L, 1L, 0L, 100L, 0L, 0L, 0L, 0L, -1L } } });
			LandeLor.Game.Dy.EventPic3001.RootMenu menu = OpenEvent<LandeLor.Game.Dy.EventPic3001.RootMenu>(DyConst.QuestType.PickUp, 3001, UIAssetManager.Type.EvPic3001RootMenu);
			menu.OnClick_GoToRoom();
			Press(1, "the shop's offer");

			WaitRequest("store/getExchangeList");
			Assert.IsType<ShopWindow>(WindowManager.Instance.currentWindow);
			AssertNoErrors();
		}

		/// <summary>
		/// 3003: after the countdown, quick taps carry the camera to its goal before she reaches hers: the cleaning went well; taps
		/// kept up past the win don't cut short the result's wait, and the popup's OK returns to the root menu.
		/// </summary>
		[Fact]
		public void QuickTapsWinTheCleaning()
		{
			BaseRootMenu menu = OpenEvent<BaseRootMenu>(DyConst.QuestType.PickUp, 3003, UIAssetManager.Type.EvPic3003RootMenu);
			menu.OnClick_UseEventItem();
			Press(1, "the confirmation");
			WaitGame<ActiveCleaningScene>(UIAssetManager.Type.ActiveCleaningScene);

			// At most 200 touches, stopping as soon as the result is sent. If the touches never
			// win, the test fails in Result's wait instead of looping on.
			for (int i = 0; i < 200 && Sent("event/activeEventResult").Count == 0; i++)
			{
				m_device.Command("touch 640 600");
			}

			Assert.Contains("went well", Result(UIAssetManager.Type.EvPic3003RootMenu));
		}

		/// <summary>3004: the board and the shrimp are set before her; touches on her breast anger her until the cooking fails.</summary>
		[Fact]
		public void HerAngerEndsTheCooking()
		{
			BaseRootMenu menu = OpenEvent<BaseRootMenu>(DyConst.QuestType.PickUp, 3004, UIAssetManager.Type.EvPic3004RootMenu);
			menu.OnClick_UseEventItem();
			Press(1, "the confirmation");
			WaitGame<ActiveCookingScene>(UIAssetManager.Type.ActiveCookingScene);
			// Touches start only once the scheduler holds the shrimp item, within 30 seconds.
			RunUntil(() => DyScene.Instance.TalkManager.Scheduler.GetItemDictionary((int)DyEventItemManager.eType.cooking_shrimp) != null, 30f, "the shrimp");

			// (Past full anger, each touch angers her too much at the setting's chance.)
			for (int i = 0; i < 30 && Sent("event/activeEventResult").Count == 0; i++)
			{
				Tap("hit_breast");
			}

			Assert.Contains("did not go well", Result(UIAssetManager.Type.EvPic3004RootMenu));
		}

		/// <summary>1091: girl 1 chosen in the girls' window serves at the maid cafe; she eats and the end button ends it well.</summary>
		[Fact]
		public void AGirlWhoAteEndsTheMaidCafeWell()
		{
			BaseRootMenu menu = OpenEvent<BaseRootMenu>(DyConst.QuestType.BigEvent, 1091, UIAssetManager.Type.EvBig1091RootMenu);
			menu.OnClick_UseEventItem();
			LandeLor.Game.Dy.EventCommon.EvCmnCharaSelectWindow select = null;
			// Execute is called only once the window is current and no longer in transition.
			RunUntil(() => (select = WindowManager.Instance.currentWindow as LandeLor.Game.Dy.EventCommon.EvCmnCharaSelectWindow) != null && !select.isTransition, 30f, "the girls' window");
			// Girl 1, chosen in the character category.
			select.OnClick_Execute(LandeLor.Game.Dy.EventCommon.EvCmnCharaSelectBtnParts.CategoryType.SelChara, 1);
			ActiveMaidCafeScene cafe = WaitGame<ActiveMaidCafeScene>(UIAssetManager.Type.ActiveMaidCafe);

			cafe.OnClick(ActiveMaidCafeScene.ButtonType.Eat);
			// Three seconds for her eating before the end button.
			m_device.Command("wait 3");
			cafe.OnClick(ActiveMaidCafeScene.ButtonType.End);

			Assert.Contains("went well", Result(UIAssetManager.Type.EvBig1091RootMenu));
		}

		/// <summary>
		/// Girl 1 depressed at Home: a tap on her and yes open her single communication; two taps on her head (her script's
		/// TAP_HEAD fills half the gauge each) cheer her up: the result is sent with her id and the popup's OK returns to Home.
		/// </summary>
		[Fact]
		public void TwoTapsOnHerHeadCheerUpADepressedGirl()
		{
			// Girl 1 in the Depress state, the one change from the shared stubs. It is what lets a
			// tap at Home open her communication.
			m_server.On("school/getSchoolStatus", r => new object[] { 1L, 0L, new object[] { new object[] { 1L, (long)DyConst.Condition.Normal, (long)DyConst.AttendanceType.Career, (long)DyConst.CharacterState.Depress, 5L, 0L, 0L } }, new object[0], new object[0] });
			m_server.On("school/communicationResult", r => new object[0]);
			OpenHome();
			DyPlayer girl = null;
			// Also waits until no script is loading, so the touch does not land during a load.
			RunUntil(() => (girl = DyScene.Instance.PlayerManager.GetPlayerScript(1)) != null && girl.gameObject.activeInHierarchy && !DyScene.Instance.TalkManager.IsLoadingScript(), 60f, "girl 1 at Home");
			// A point one unit above her position, turned into screen pixels.
			Vector3 p = Camera.main.WorldToScreenPoint(girl.transform.position + Vector3.up);
			m_device.Command("touch " + (int)p.x + " " + (int)p.y);
			Press(1, "the communication popup");
			WaitGame<CommuSingleScene>(UIAssetManager.Type.CommuSingle);

			// (She reacts to one tap at a time: the next waits for her reaction's end.)
			Tap("hit_head");
			m_device.Command("wait 1");
			Tap("hit_head");

			WaitRequest("school/communicationResult");
			Press(1, "the result popup");
			WaitScreen<TransitionRoot>(UIAssetManager.Type.Home);
			// The communication result's first parameter is her id.
			Assert.Equal(1, Convert.ToInt32(Sent("school/communicationResult")[0].parameters[0]));
			AssertNoErrors();
		}
	}
}
