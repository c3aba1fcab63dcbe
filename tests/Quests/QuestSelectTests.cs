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
	/// Quest select: Home's START opens it; it asks for the quest banners (battle/getQuest), the event quests
	/// (event/getEventQuest) and the battle scene's banners (event/getEventList), and a quest leads to its screen.
	/// </summary>
	public class QuestSelectTests : QuestTest
	{
		public QuestSelectTests()
		{
			ServeQuests();
		}

		[Fact]
		public void QuestSelectListsTheQuestsAndOpensTheChosenStory()
		{
			QuestSelect screen = OpenQuestSelect();
			// EndsWith, because the login's requests come first.
			Assert.EndsWith("battle/getQuest,event/getEventQuest,event/getEventList", Actions());
			// [^1] takes the last event/getEventList, the one quest select sent.
			Assert.Equal((long)BannerSceneType.Battle, Convert.ToInt64(Sent("event/getEventList")[^1].parameters[0]));

			// The user touches the normal story's chapter 1 (its list item calls the view's quest callback).
			Call(screen.GetComponent<QstSelView>(), "OnClick_Quest", (int)DyConst.QuestType.Normal, 1);
			RunUntil(() => screen.nextTransition == UIAssetManager.Type.StageSelect, 30f, "the stage select");

			SortieData sortie = Database.Instance.school.sortieData;
			Assert.Equal((int)DyConst.QuestType.Normal, sortie.playAreaID.questType);
			Assert.Equal(1, sortie.playAreaID.eventID);
			AssertNoErrors();
		}

		[Theory]
		[InlineData(DyConst.QuestType.Chara, 2, UIAssetManager.Type.ChrQstSelect)]
		[InlineData(DyConst.QuestType.BigEvent, 1021, UIAssetManager.Type.EvBig1021RootMenu)]
		[InlineData(DyConst.QuestType.VS, 7, UIAssetManager.Type.PvpRootMenu)]
		public void EachQuestTypeOpensItsScreen(DyConst.QuestType type, int eventID, UIAssetManager.Type next)
		{
			QuestSelect screen = OpenQuestSelect();

			Call(screen.GetComponent<QstSelView>(), "OnClick_Quest", (int)type, eventID);
			// Some types finish on a screen that is already current, others only set
			// nextTransition, so either one ends the wait.
			RunUntil(() => screen.nextTransition == next || TransitionRoot.crnt.transitionName == next, 30f, next.ToString());

			// The event a quest belongs to is kept for the sortie (PvP keeps none).
			Assert.Equal(type == DyConst.QuestType.VS ? 0 : eventID, Database.Instance.school.joinOpenEventData.EventID);
			AssertNoErrors();
		}

		[Fact]
		public void AnExpiredQuestListReturnsToHome()
		{
			m_server.On("battle/getQuest", r => new GameServer.Reply { returnCode = (long)NetConst.ReturnCode.EVENT_OUT_PERIOD });
			OpenHome();
			int n = m_server.requests.Count;
			// Opens the quest select without WaitScreen, since the error keeps it from becoming
			// the current screen.
			DyScene.Instance.CommonMenu.OnClick_HomeOnlyButton(0);

			// The quest-expired notice; closing it goes back to Home without asking for the rest.
			Press(0, "the expired notice");
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == UIAssetManager.Type.Home, 30f, "Home");
			// The trailing "," also lets the prefix match when battle/getQuest is the only action.
			Assert.StartsWith("battle/getQuest,", ActionsSince(n) + ",");
			Assert.DoesNotContain("event/getEventQuest", ActionsSince(n));
			AssertNoErrors();
		}
	}
}
