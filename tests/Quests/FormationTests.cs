using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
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
			ServeStory();
			m_server.On("battle/briefing", r => new object[] { new object[0], new object[0], 0L, 12000L, 10000L, 10000L, 0L });
			m_server.On("closet/getEquipEffectList", r => new object[] { new object[0] });
			m_server.On("friend/getBattlePartnerList", r => new object[] { new object[0] });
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
			object[] start = Sent("battle/start")[0].parameters;
			Assert.Equal("N_01_001_N_0001_02", start[0]);
			SortieData sortie = Database.Instance.school.sortieData;
			Assert.Equal(new[] { 12, -1, 11, -1, -1 }.Length, sortie.sortieCharaList.Count);
			Assert.Equal(2, sortie.leaderPositionIndex);
			Assert.Equal(3, sortie.scheduledDropItemGroup[0].quantity);
			Assert.True(Database.Instance.school.IsFromQuest);
		}
	}
}
