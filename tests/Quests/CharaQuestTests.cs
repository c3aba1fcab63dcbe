/*
 * Walks the character quest path from the quest select to a girl's chain and on to the formation.
 * The server replies offer girl 3's chain under event 2003 and one stage with two areas. Tests
 * pick an area by calling the list's handler, by pressing its row through the text device, or with
 * a locked area built on the spot. They then check the sortie data, or that the screen stayed put.
 */
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using Xunit;

namespace LandeLor.Tests.Quests
{
	/// <summary>
	/// Character quests: the girls with a quest chain (battle/getCharacterStage), a girl's areas (battle/getStage of her
	/// chain) and the chosen area set for the sortie with her as the forced member.
	/// </summary>
	public class CharaQuestTests : QuestTest
	{
		public CharaQuestTests()
		{
			ServeQuests();
			// Girl 3's chain (event 2003), open.
			m_server.On("battle/getCharacterStage", r => new object[] { new object[] { new object[] { 3L, 2003L, "", 0L, 1L } } });
			m_server.On("battle/getStage", r => new object[] { new object[] { Stage(1, Area(1, true), Area(2, false)) } });
		}

		ChrQstStageSelect OpenChain()
		{
			QuestSelect quests = OpenQuestSelect();
			// The handler is not public, so Call reaches it by reflection, passing the character
			// quest type.
			Call(quests.GetComponent<QstSelView>(), "OnClick_Quest", (int)DyConst.QuestType.Chara, 2);
			ChrQstSelect girls = WaitScreen<ChrQstSelect>(UIAssetManager.Type.ChrQstSelect);
			girls.OnClickButton(3);
			return WaitScreen<ChrQstStageSelect>(UIAssetManager.Type.ChrQstStageSelect);
		}

		[Fact]
		public void AGirlsQuestAreaGoesToTheFormationWithHer()
		{
			ChrQstStageSelect chain = OpenChain();
			Assert.Equal(3, chain.CharaId);
			Assert.Equal("C_01_001_N_2003", Sent("battle/getStage")[0].parameters[0]);

			// This is the second normal area of the first stage, and its id ends in _02 below.
			NetBattleGetStage.AreaData area = ((NetBattleGetStage)typeof(ChrQstStageSelect).GetField("m_net_battle_getStage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(chain)).retStageList[0].diffStageDic[DyConst.DifficultyType.Normal].areaList[1];
			chain.OnClickStageSelectButton(area);
			// Either condition ends the wait, since the screen may already have moved on to the
			// formation by the time it is checked.
			RunUntil(() => chain.nextTransition == UIAssetManager.Type.Formation || TransitionRoot.crnt.transitionName == UIAssetManager.Type.Formation, 30f, "the formation");

			SortieData sortie = Database.Instance.school.sortieData;
			Assert.Equal("C_01_001_N_2003_02", sortie.playAreaID.areaID);
			Assert.Equal(-1, sortie.endEventID);
			AssertNoErrors();
		}

		[Fact]
		public void AnAreaRowPressedOnTheDeviceGoesToTheFormation()
		{
			ChrQstStageSelect chain = OpenChain();
			System.IO.StringWriter output = new System.IO.StringWriter();
			// Waits that the device asks for become whole frames, at least one, so a wait shorter
			// than a frame still runs the engine once.
			LandeLor.Start.Device device = new LandeLor.Start.Device(output, seconds => UnityEngine.Engine.Run(System.Math.Max(1, (int)(seconds / UnityEngine.Engine.frameTime))));
			RunUntil(() =>
			{
				// The screen listing is polled until row #2 shows up, because the rows exist only
				// once the list is built.
				device.Command("screen");
				return output.ToString().Contains("#2 (ChrQstStageSelectListItem)");
			}, 30f, "the areas' rows");

			device.Command("press #2 OnClickQstStageSelectBtn");
			RunUntil(() => chain.nextTransition == UIAssetManager.Type.Formation || TransitionRoot.crnt.transitionName == UIAssetManager.Type.Formation, 30f, "the formation");

			Assert.Contains("pressed OnClickQstStageSelectBtn on row #2", output.ToString());
			Assert.Equal("C_01_001_N_2003_02", Database.Instance.school.sortieData.playAreaID.areaID);
			AssertNoErrors();
		}

		[Fact]
		public void ALockedAreaStaysOnTheList()
		{
			ChrQstStageSelect chain = OpenChain();
			NetBattleGetStage.AreaData locked = new NetBattleGetStage.AreaData { index = 3, isUnlocked = false };

			chain.OnClickStageSelectButton(locked);
			// Thirty frames give any transition time to start before the screen and nextTransition
			// are checked.
			for (int i = 0; i < 30; i++)
			{
				UnityEngine.Engine.Tick();
			}

			Assert.Same(chain, TransitionRoot.crnt);
			Assert.Equal(UIAssetManager.Type.UNDEFINED, chain.nextTransition);
			AssertNoErrors();
		}
	}
}
