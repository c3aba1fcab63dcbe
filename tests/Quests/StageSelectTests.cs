/*
 * Tests the stage select reached by touching the normal story's chapter 1 in the quest select. The
 * constructor serves the quest list and one stage, and each test serves its own battle/getWorld
 * reply before OpenStory waits for the stage select. The first test drives world, stage and area
 * and checks the sortie data; the second shows that a world reply whose first value is 2 opens
 * straight on that world's stages.
 */
using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using Xunit;

namespace LandeLor.Tests.Quests
{
	/// <summary>
	/// Stage select (story quests): the worlds of the chosen quest (battle/getWorld), a world's stages with their areas
	/// (battle/getStage), and the chosen area set for the sortie before the formation.
	/// </summary>
	public class StageSelectTests : QuestTest
	{
		public StageSelectTests()
		{
			ServeQuests();
			// Stage 1 holds area 1, cleared with reward item 5001, and area 2, not cleared.
			m_server.On("battle/getStage", r => new object[] { new object[] { Stage(1, Area(1, true, 5001), Area(2, false)) } });
		}

		StageSelect OpenStory()
		{
			QuestSelect quests = OpenQuestSelect();
			Call(quests.GetComponent<QstSelView>(), "OnClick_Quest", (int)DyConst.QuestType.Normal, 1);
			return WaitScreen<StageSelect>(UIAssetManager.Type.StageSelect);
		}

		[Fact]
		public void StageSelectLeadsFromAWorldToTheFormationOfAnArea()
		{
			// The story's first world is open, none played yet.
			m_server.On("battle/getWorld", r => new object[] { 0L, new object[] { new object[] { 1L, 1L }, new object[] { 2L, 0L } } });
			StgSelView view = OpenStory().GetComponent<StgSelView>();
			Assert.Equal(StgSelConst.Mode.WorldSelect, view.currentMode);

			view.OnClick_World(1);
			// A stage is touched only once the view shows stages and has finished rebuilding and
			// its transition.
			RunUntil(() => view.currentMode == StgSelConst.Mode.StageSelect && !view.isRebuilding && !view.isPlayTransition, 30f, "the stages");
			Assert.Equal("N_01_000_E_0001", Sent("battle/getStage")[0].parameters[0]);

			view.OnClick_Stage(1);
			// The areas must finish opening before one is touched.
			RunUntil(() => !view.isOpenOrCloseArea, 30f, "the areas");
			view.OnClick_Area(2);
			// Either condition ends the wait, whether or not the formation has become the current
			// screen yet.
			RunUntil(() => TransitionRoot.crnt.nextTransition == UIAssetManager.Type.Formation || TransitionRoot.crnt.transitionName == UIAssetManager.Type.Formation, 30f, "the formation");

			SortieData sortie = Database.Instance.school.sortieData;
			Assert.Equal("N_01_001_N_0001_02", sortie.playAreaID.areaID);
			Assert.Equal(-1, sortie.beginEventID);
			AssertNoErrors();
		}

		[Fact]
		public void AStoryPlayedBeforeOpensAtItsLatestWorld()
		{
			m_server.On("battle/getWorld", r => new object[] { 2L, new object[] { new object[] { 1L, 1L }, new object[] { 2L, 1L } } });
			StgSelView view = OpenStory().GetComponent<StgSelView>();

			Assert.Equal(StgSelConst.Mode.StageSelect, view.currentMode);
			Assert.Equal(2, Database.Instance.school.sortieData.playAreaID.worldIndex);
			// Only the stage select's fetches are counted, leaving out the quest select's
			// battle/getQuest, so no world touch was needed to fetch the stages.
			Assert.Equal("battle/getWorld,battle/getStage", string.Join(",", m_server.requests.FindAll(r => r.action.StartsWith("battle/get") && r.action != "battle/getQuest").ConvertAll(r => r.action)));
			AssertNoErrors();
		}
	}
}
