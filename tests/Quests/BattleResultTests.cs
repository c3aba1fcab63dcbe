using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Sh;
using LandeLor.Servers;
using LandeLor.Start;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Quests
{
	/// <summary>
	/// Battle result: after a cleared battle the shooter's result controller opens the Result screen, which reports the
	/// battle (battle/result: area, win, score, time, each girl's shot-down enemies), shows the rewards and the girls'
	/// experience, and leads Home, or back to the formation to play the area again.
	/// </summary>
	public class BattleResultTests : QuestTest
	{
		/// <summary>
		/// Set by the shooter scene's factory, showing that scene was loaded.
		/// </summary>
		bool m_shooter;

		public BattleResultTests()
		{
			ServeSortie();
			// Player exp 120 of level 3, the next area, training points, rank S (1), no new student; girl 11 gains 40 exp;
			// the clear reward item 5001 x1; 10 paid and 20 free MC.
			m_server.On("battle/result", r => new object[]
			{
				50L, 120L, 3L, 0L, "N_01_001_N_0001_03", 5L, 15L, 0L, 1L, 0L,
				new object[] { new object[] { 11L, 40L, 140L, 10L, 0L } },
				new object[] { new object[] { 5001L, 1L, 1L } }, new object[0], new object[0], new object[0],
				10L, 20L, 0L, 0L, new object[0],
			});
			// The shooter scene as far as the result needs it: its menu canvas (TransitionManager), the result controller and
			// the players' controller with the girl the battle's clear scene puts on top (her voice ends the result's show).
			Engine.RegisterScene("shooter", () =>
			{
				m_shooter = true;
				GameWorld.Start();
				Prefab.Create<TransitionManager>("TransitionManager");
				Prefab.Create<ShResultMenuController>("ResultMenuController");
				GameObject girl = new GameObject("Player");
				// The girl stays inactive; only her components are needed by the result.
				girl.SetActive(false);
				ShPlayer top = girl.AddComponent<ShPlayer>();
				top.SetupID(0, 11, false);
				// The voice is set by reflection on the property.
				typeof(ShPlayer).GetProperty("voice").SetValue(top, new ShSoundPlayerVoice(top));
				Prefab.Create<ShPlayerController>("PlayerController").resultTopPlayer = top;
			});
		}

		/// <summary>Goes to the battle of the story's area 2 with girls 11 and 12 and ends it cleared, as the shooter records it.</summary>
		ShResultMenuController ClearBattle()
		{
			Formation formation = OpenFormation(11, 12);
			formation.frmView.onClickDecide();
			// Both the scene's factory and the controller's instance are awaited before the record
			// is written.
			RunUntil(() => m_shooter && ShResultMenuController.Instance != null, 30f, "the shooter scene");

			SortieResultData result = Database.Instance.school.sortieResultData;
			// Cleared first, so the report holds only the values set here.
			result.Clear();
			result.score = 12345;
			result.time = 90;
			// Girl 11 shot down enemy 101 three times; the report must carry 101 and 3.
			result.RegistCharacter(11).AddShotDownEnemy(101, 3);
			// Girl 12 not alive is reported with 0 where girl 11 has 1.
			result.RegistCharacter(12).isAlive = false;
			ShResultMenuController controller = ShResultMenuController.Instance;
			controller.RequestStart();
			return controller;
		}

		/// <summary>Whether the menus' buttons take touches (their layer, which the result turns off while it shows a page).</summary>
		static bool TakesTouches()
		{
			// One bit per menu layer: the List layer's bit set means the buttons take touches.
			return (MenuTouchManager.Instance.touchFlags & (1 << (int)MenuDefines.Layer.List)) != 0;
		}

		[Fact]
		public void TheResultReportsTheBattleAndLeadsHome()
		{
			ShResultMenuController controller = ClearBattle();
			Result screen = WaitScreen<Result>(UIAssetManager.Type.Result);
			// The third condition list is awaited as the sign the report is handled; the expired
			// test below sees only two.
			RunUntil(() => Sent("closet/getCharacterConditionList").Count >= 3, 30f, "the report");

			object[] report = Sent("battle/result")[0].parameters;
			// The reported area is the one played (_02), not the next area the reply names (_03).
			Assert.Equal("N_01_001_N_0001_02", report[0]);
			Assert.Equal((long)Net.NetConst.ResultType.Win, Convert.ToInt64(report[1]));
			Assert.Equal(12345L, Convert.ToInt64(report[2]));
			Assert.Equal(90L, Convert.ToInt64(report[3]));
			object[] girls = (object[])report[4];
			Assert.Equal(new object[] { 11L, 1L }, new object[] { Convert.ToInt64(((object[])girls[0])[0]), Convert.ToInt64(((object[])girls[0])[1]) });
			Assert.Equal(new long[] { 101, 3 }, Array.ConvertAll((object[])((object[])((object[])girls[0])[2])[0], Convert.ToInt64));
			Assert.Equal(0L, Convert.ToInt64(((object[])girls[1])[1]));
			// Free MC 20 comes from the reply, not the paid 10.
			Assert.Equal(20L, UserData.Instance.freeMC);

			// The user touches NEXT once the player's page has been shown, and HOME once the girls' page has (the screen takes
			// touches again after each show).
			RunUntil(TakesTouches, 30f, "the player's page");
			screen.GetComponent<ResUsrView>().OnClick_Next();
			RunUntil(TakesTouches, 30f, "the girls' page");
			screen.GetComponent<ResChrView>().OnClick_Home();
			RunUntil(() => !controller.isRunning, 30f, "the result to end");
			// HOME ends the result without playing the area again.
			Assert.False(controller.doContinue);
			AssertNoErrors();
		}

		[Fact]
		public void AQuestThatEndedMeanwhileIsNotRewardedAndLeadsHome()
		{
			// The area's period ended during the battle.
			m_server.On("battle/result", r => new GameServer.Reply { returnCode = (long)Net.NetConst.ReturnCode.BATTLE_OUT_PERIOD });
			ShResultMenuController controller = ClearBattle();

			Press(0, "the expired notice");
			RunUntil(() => !controller.isRunning, 30f, "the result to end");

			Assert.False(controller.doContinue);
			// Only two condition lists went out: the rewarded result's refresh never ran.
			Assert.Equal(2, Sent("closet/getCharacterConditionList").Count);
			// No MC was granted, so free MC stays 0.
			Assert.Equal(0L, UserData.Instance.freeMC);
			AssertNoErrors();
		}
	}
}
