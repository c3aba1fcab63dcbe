using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Tests.Social;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Events
{
	/// <summary>
	/// Picture event 3001: the quest list's event entry (the event joined, then EvPic3001RootMenu) asks for the event's
	/// stage (battle/getStage of the pick-up quest) and the items, loads the event's settings and message sheet, and
	/// lists the stage's normal areas.
	/// </summary>
	public class PicEventTests : ScreenTest
	{
		const int EVENT = 3001;

		/// <summary>An area of battle/getStage: unlocked, no rewards.</summary>
		static object[] Area(int index)
		{
			return new object[] { (long)index, 0L, 1L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, new object[0], new object[0], new object[0], new object[0], new object[0], 0L, 0L, 0L, 0L, 0L };
		}

		public PicEventTests()
		{
			PutSheet("pic_event_3001", "label\tpic");
			ListOf<LandeLor.Game.Dy.EventPic3001.RootMenuView>("m_scroll");
			m_server.On("battle/getStage", r => new object[] { new object[] { new object[] { 1L, new object[] { new object[] { "N", "", new object[] { Area(1), Area(2), Area(3) } } } } } });
		}

		[Fact]
		public void RootMenuListsTheAreasOfTheEventStage()
		{
			GameWorld.RegisterUI(UIAssetManager.Type.EvPic3001RootMenu, typeof(LandeLor.Game.Dy.EventPic3001.RootMenu));
			OpenHome();
			OpenEventSoundSetting sound = ScriptableObject.CreateInstance<OpenEventSoundSetting>();
			sound.name = "OpenEventSoundSetting";
			GameWorld.PutLoadedBundle(GameAssetManager.FileType.OpenEventSetting, EVENT, sound);

			Database.Instance.school.joinOpenEventData.EventID = EVENT;
			DyScene.Instance.MenuTransition(UIAssetManager.Type.EvPic3001RootMenu);
			LandeLor.Game.Dy.EventPic3001.RootMenu menu = WaitScreen<LandeLor.Game.Dy.EventPic3001.RootMenu>(UIAssetManager.Type.EvPic3001RootMenu);

			GameServer.Request getStage = m_server.requests.Find(r => r.action == "battle/getStage");
			Assert.Equal(Database.Instance.school.sortieData.playAreaID.stageID, getStage.parameters[0]);
			Assert.Equal(EVENT, Database.Instance.school.sortieData.playAreaID.eventID);
			Assert.Equal(3, Part<System.Collections.IList>(menu.GetComponent<LandeLor.Game.Dy.EventPic3001.RootMenuView>(), "m_areaDataList").Count);
		}
	}
}
