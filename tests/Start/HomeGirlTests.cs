using System;
using System.Globalization;
using System.IO;
using System.Text;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Servers;
using LandeLor.Start;
using LandeLor.Tests.Quests;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Start
{
	/// <summary>
	/// The girls at Home: a new girl's admission before Home (school/updAdmissionPlayFlag); the morning's talk stands
	/// girl 1 in the classroom, where a long tap on her opens the flower menu and a tap on her, when she is depressed,
	/// offers the communication.
	/// </summary>
	public class HomeGirlTests : QuestTest
	{
		/// <summary>
		/// The morning's talk: girl 1 (the group's first member) stands at the classroom's first point, 3 m in front of
		/// the camera, and the talk goes on for a minute.
		/// </summary>
		void ServeTalk()
		{
			string pos = "posCLASS_ROOM\n\tCamera\n\t\tcamera_00: LandeLor.Game.Dy.DyCameraSetting\n\tPoint\n\t\tpoint_00\n\t\t\t.localPosition = {\"x\": 0, \"y\": 0, \"z\": 3}\n";
			m_files.Put("event/normaltalk/" + NORMAL_TALK + "_ch0000", FileServer.Bundle(
				("script.bytes", TestArt.Script("SetPosition", "0,0,idle_00", "WaitSecond", "60")), ("pos.prefab", Encoding.UTF8.GetBytes(pos))));
			ServeGirls(1);
		}

		/// <summary>Logs in to Home and waits until girl 1 stands in the talk; returns the device.</summary>
		Device OpenHomeWithGirl(out DyPlayer girl)
		{
			OpenHome();
			DyPlayer player = null;
			RunUntil(() => (player = DyScene.Instance.PlayerManager.GetPlayerScript(1)) != null && player.gameObject.activeInHierarchy, 30f, "girl 1 in the talk");
			girl = player;
			return new Device(new StringWriter(), seconds => Engine.Run(Mathf.Max(1, (int)(seconds / Engine.frameTime))));
		}

		/// <summary>Where the girl's body is on the screen (a metre above her feet), as the device's command takes it.</summary>
		static string ScreenPoint(DyPlayer girl)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(girl.transform.position + Vector3.up);
			return string.Format(CultureInfo.InvariantCulture, "{0} {1}", (int)p.x, (int)p.y);
		}

		/// <summary>
		/// A new girl (2) joins: the gate plays her admission (closet/getCharacterList, school/updAdmissionPlayFlag with
		/// her id) before Home; once it is seen, the school tells no more new girls and Home opens.
		/// </summary>
		[Fact]
		public void ANewGirlsAdmissionPlaysBeforeHome()
		{
			ServeGirls(1, 2);
			// (The girls know each other.)
			m_server.On("closet/getCharacterRelation", r => new object[] { new object[]
			{ new object[] { 1L, new object[] { new object[] { 2L, 0L, 0L, 0L } } }, new object[] { 2L, new object[] { new object[] { 1L, 0L, 0L, 0L } } } } });
			bool admitted = false;
			m_server.On("school/updAdmissionPlayFlag", r => { admitted = true; return new object[0]; });
			m_server.On("school/getSchoolStatus", r => new object[] { 1L, 0L, new object[0], new object[0], admitted ? new object[0] : new object[] { 2L } });
			SaveAccount("login-9", 9);
			OpenTitle().GetComponent<TtlView>().OnClick_Start();
			Entrance entrance = WaitScreen<Entrance>(UIAssetManager.Type.NewCharacterCutScene);
			EntrncView view = entrance.GetComponent<EntrncView>();
			RunUntil(() => view.isPlayingEvent, 30f, "the admission");

			Assert.Equal(2L, Convert.ToInt64(Sent("school/updAdmissionPlayFlag")[0].parameters[0]));
			view.OnClick_Skip();
			WaitScreen<HomeScene>(UIAssetManager.Type.Home);
			Assert.Single(Sent("school/updAdmissionPlayFlag"));
			AssertNoErrors();
		}

		/// <summary>
		/// The girls' friendliness (closet/getCharacterRelation) is kept for each of them, whichever girl the list names
		/// first.
		/// </summary>
		[Fact]
		public void TheGirlsFriendlinessIsKeptWhicheverGirlComesFirst()
		{
			ServeGirls(1, 2);
			m_server.On("closet/getCharacterRelation", r => new object[] { new object[]
			{ new object[] { 2L, new object[] { new object[] { 1L, 300L, 0L, 0L } } }, new object[] { 1L, new object[] { new object[] { 2L, 200L, 0L, 0L } } } } });
			OpenHome();

			Assert.Equal(2, Database.Instance.chara.GetData_(1).GetFriendlyLevel(2));
			Assert.Equal(3, Database.Instance.chara.GetData_(2).GetFriendlyLevel(1));
			AssertNoErrors();
		}

		/// <summary>
		/// A notice of event/getEvent with two items shows a popup for each item, one after the other, before Home goes on.
		/// </summary>
		[Fact]
		public void ANoticeWithTwoItemsShowsEachItem()
		{
			m_server.On("event/getEvent", r => new object[] { new object[0], new object[] { new object[] { "Gift", new object[] { new object[] { 1000001L, 2L }, new object[] { 1000001L, 3L } }, 0L } }, new object[0] });
			SaveAccount("login-9", 9);
			Title title = OpenTitle();
			PopupWindow popup = LandeLor.Game.GameManager.Instance.systemPopup;
			var quantities = new System.Collections.Generic.List<int>();

			title.GetComponent<TtlView>().OnClick_Start();
			for (int i = 0; i < 2; i++)
			{
				RunUntil(() => popup.visible && popup.bodyText == "Gift", 30f, "the item " + i);
				quantities.Add(popup.itemNum);
				Press(0, "the item " + i);
			}

			Assert.Equal(new[] { 2, 3 }, quantities);
			AssertNoErrors();
		}

		/// <summary>
		/// A long tap on girl 1 (a finger held a second on her) hits her body on the Player layer: the camera comes to her
		/// and the flower menu opens on her; its Profile panel opens her profile.
		/// </summary>
		[Fact]
		public void ALongTapOnAGirlOpensTheFlowerMenuAndItsProfile()
		{
			ServeTalk();
			DyPlayer girl;
			Device device = OpenHomeWithGirl(out girl);

			device.Command("drag " + ScreenPoint(girl) + " " + ScreenPoint(girl) + " 1");
			FlowerMenu flower = DyScene.Instance.FlowerMenu;
			RunUntil(() => flower.IsOpen, 30f, "the flower menu");
			Assert.True(DyScene.Instance.CameraControl.IsApproachCharacter);

			// (The panel's button calls the menu's handler with its number: 0, PROFILE.)
			flower.OnClick_Panel(0);
			Profile profile = WaitScreen<Profile>(UIAssetManager.Type.Profile);
			Assert.Equal(1, profile.TransitionArgs[0]);
			AssertNoErrors();
		}

		/// <summary>A tap on a depressed girl asks whether to talk with her (the communication popup); No leaves her be.</summary>
		[Fact]
		public void ATapOnADepressedGirlOffersTheCommunication()
		{
			ServeTalk();
			PutSheet("day", "commusingle_start\tTalk with {0}?");
			m_server.On("school/getSchoolStatus", r => new object[] { 1L, 0L, new object[] { new object[] { 1L, (long)DyConst.Condition.Normal, (long)DyConst.AttendanceType.Career, (long)DyConst.CharacterState.Depress, 5L, 0L, 0L } }, new object[0], new object[0] });
			DyPlayer girl;
			Device device = OpenHomeWithGirl(out girl);

			device.Command("touch " + ScreenPoint(girl));
			PopupWindow popup = Press(0, "the communication popup");
			Assert.StartsWith("Talk with", popup.bodyText);
			Assert.Empty(Sent("school/communicationResult"));
			AssertNoErrors();
		}
	}
}
