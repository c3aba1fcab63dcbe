using System;
using System.Linq;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Servers;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Quests
{
	/// <summary>
	/// Formation / sortie: the team for the chosen area (closet/getCharacterList, formation/getTeamList, battle/briefing),
	/// the decision (partners: friend/getBattlePartnerList; conditions), battle/start with the team, then DyScene.GotoShooter
	/// loads the shooter scene.
	/// </summary>
	public class FormationTests : QuestTest
	{
		string m_loaded;

		public FormationTests()
		{
			ServeSortie();
			m_server.On("battle/briefing", r => new object[] { new object[0], new object[0], 0L, 12000L, 10000L, 10000L, 0L });
			m_server.On("battle/start", r => new object[] { new object[] { new object[] { 2L, 3L } } });
			Engine.RegisterScene("shooter", () => m_loaded = "shooter");
		}

		[Fact]
		public void DecidingTheTeamStartsTheBattleAndLoadsTheShooter()
		{
			Formation formation = OpenFormation(11, 12);
			Assert.Equal("N_01_001_N_0001_02", Sent("battle/briefing")[0].parameters[0]);
			int n = m_server.requests.Count;

			formation.frmView.onClickDecide();
			RunUntil(() => m_loaded != null, 30f, "the shooter scene");

			Assert.Equal("friend/getBattlePartnerList,closet/getCharacterConditionList,battle/start", ActionsSince(n));
			// The area, no guest, the team with its leader first.
			object[] start = Sent("battle/start")[0].parameters;
			Assert.Equal("N_01_001_N_0001_02", start[0]);
			Assert.Equal(0L, Convert.ToInt64(start[1]));
			Assert.Equal(new long[] { 11, 12 }, Array.ConvertAll((object[])start[2], Convert.ToInt64));
			SortieData sortie = Database.Instance.school.sortieData;
			Assert.Equal(new[] { -1, -1, 11, 12, -1 }, sortie.sortieCharaList);
			Assert.Equal(2, sortie.leaderPositionIndex);
			Assert.Equal(3, sortie.scheduledDropItemGroup[0].quantity);
			Assert.True(Database.Instance.school.IsFromQuest);
			AssertNoErrors();
		}

		/// <summary>Auto opens the sort popup on its auto keys; its OK arranges the team by the key chosen (HP).</summary>
		[Fact]
		public void AutoOpensTheSortPopupWhoseKeyArrangesTheTeam()
		{
			Formation formation = OpenFormation(11, 12);

			formation.frmView.OnClick_Auto();
			CmnSortListPopupMenu popup = WaitWindow<CmnSortListPopupMenu>(UIAssetManager.Type.CmnSortListPopup, w => true);
			// (A key's row calls the popup's handler with its key.)
			CmnSortListPopup view = popup.GetComponent<CmnSortListPopup>();
			view.OnClick_Key(CmnSortListButtonItem.UseType.Auto, (int)DataConst.AutoKey.HP);
			view.OnClick_OK();
			RunUntil(() => !popup.IsVisible, 30f, "the popup to close");

			Assert.Equal(DataConst.AutoKey.HP, popup.selectedAutoKey);
			Assert.Equal(new[] { -1, 12, 11, -1, -1 }, new[] { 0, 1, 2, 3, 4 }.Select(formation.frmView.currentTeamData.GetCharacterID).ToArray());
			AssertNoErrors();
		}

		/// <summary>
		/// A partner (user 501 with her girl 11) joins: the supporter's setting shows the team's five places, the place
		/// tapped (1) is hers, and its decision starts the battle with her as the guest at that place.
		/// </summary>
		[Fact]
		public void APartnerJoinsAtThePlaceChosenInTheSupportersSetting()
		{
			m_server.On("friend/getBattlePartnerList", r => new object[] { new object[] { new object[]
			{
				501L, "Mio", 0L, "", 11L, 10L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, new object[0], 1L, 5L, 0L, 0L,
			} } });
			Formation formation = OpenFormation(11, 12);
			formation.frmView.onClickDecide();
			RunUntil(() => Sent("friend/getBattlePartnerList").Count == 1 && !formation.IsExecTransition, 30f, "the partners");
			Engine.Run(30);

			formation.OnClick_Partner(501);
			SupporterSettingWindow window = WaitWindow<SupporterSettingWindow>(UIAssetManager.Type.SupporterSettingWindow, w => true);
			// (A place's item calls the view's handler with its place and girl.)
			SpprtrSettingWindowView view = window.GetComponent<SpprtrSettingWindowView>();
			view.OnClick_Position(1, -1);
			Engine.Run(5);
			view.OnClick_Decide();
			RunUntil(() => m_loaded != null, 30f, "the shooter scene");

			object[] start = Sent("battle/start")[0].parameters;
			Assert.Equal(501L, Convert.ToInt64(start[1]));
			Assert.Equal(1, Database.Instance.school.sortieData.supporterPositionIndex);
			AssertNoErrors();
		}

		/// <summary>A partner's accessory (12, 13) and the accessory she wears (14, 15) reach the formation's partner list apart.</summary>
		[Fact]
		public void APartnersAccessoryAndTheOneSheWearsAreKeptApart()
		{
			m_server.On("friend/getBattlePartnerList", r => new object[] { new object[] { new object[]
			{
				501L, "Mio", 0L, "", 11L, 10L, 0L, 0L, 0L, 0L, 0L, 0L, 6200001L, 3L, -1L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, new object[0], 1L, 5L, 0L, 0L,
			} } });
			Formation formation = OpenFormation(11, 12);
			formation.frmView.onClickDecide();
			RunUntil(() => Sent("friend/getBattlePartnerList").Count == 1 && !formation.IsExecTransition, 30f, "the partners");
			Engine.Run(30);

			CharacterStatusData status = formation.prtnerView.GetPartnerData(501).characterStatus;
			Assert.Equal(new[] { 6200001, 3, -1, 0 }, new[] { status.equipAccessoryID, status.equipAccessoryLv, status.wearAccessoryID, status.wearAccessoryLv });
			AssertNoErrors();
		}

		/// <summary>
		/// With no event running (the story's row names event 0), the briefing's rich box power (12000 of 10000) shows as a
		/// lottery bonus of 20 (per cent).
		/// </summary>
		[Fact]
		public void TheRichBoxPowerShowsAsTheLotteryBonusOutsideEvents()
		{
			m_server.On("battle/briefing", r => new object[] { new object[0], new object[0], 0L, 10000L, 10000L, 12000L, 0L });
			m_quest = 0;
			Formation formation = OpenFormation(11, 12);
			Engine.Run(30);

			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			object info = typeof(FrmView).GetField("m_effectInfo", flags).GetValue(formation.frmView);
			Assert.Equal(20, typeof(FrmEffectInfo).GetField("m_crntLotteryRateUpValue", flags).GetValue(info));
			AssertNoErrors();
		}

		[Fact]
		public void AGirlTooTiredAtTheStartSendsTheUserBackHome()
		{
			// The server finds a girl's condition down when the battle starts (-11408).
			m_server.On("battle/start", r => new GameServer.Reply { returnCode = -11408 });
			Formation formation = OpenFormation(11, 12);

			formation.frmView.onClickDecide();
			Press(0, "the condition notice");
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == UIAssetManager.Type.Home, 30f, "Home");

			Assert.Null(m_loaded);
			Assert.False(Database.Instance.school.IsExistReturnMenu);
			AssertNoErrors();
		}
	}
}
